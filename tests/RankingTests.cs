using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Challenge ranking, social dialogs, the SDK step flows and the challenge rank rules.</summary>
public class RankingTests : GameTest
{
    const string NoPicture = "error :Empty URL";   // without the SDK every face URL is empty: the download fails


    static string Txt(Component parent, string child) => parent.transform.Find(child).GetComponent<Text>().text;

    static string[] Rows(GameObject content) => Enumerable.Range(0, content.transform.childCount)
        .Select(i => content.transform.GetChild(i))
        .Select(r => Txt(r, "txtRank") + " " + Txt(r, "txtName") + " " + Txt(r, "txtResult")).ToArray();

    static int NoPictureCount() => Host.LogMessages.Count(l => l == NoPicture);

    /// <summary>Scene "ChallegeRank": the top bar, then "UIControl" with the ranking screen and the SDK listener.</summary>
    static ChallengeRankingManager BuildRankScene()
    {
        TopUiManager top = BuildTopBar();

        ChallengeRankingManager m = Ui<ChallengeRankingManager>("UIControl");
        m.gameObject.AddComponent<SDKListenner>();
        m.topUiManager = top;
        m.cvsGame = Ui<Canvas>("cvsGame");
        m.content = new GameObject("content");
        m.RankingItemModel = Host.NewPrefab("RankingItem");
        foreach (string t in new[] { "txtRank", "txtName", "txtResult" }) Ui<Text>(t, m.RankingItemModel.transform);
        Ui<Image>("imgHead", m.RankingItemModel.transform);
        m.palMedalsPodium = Ui<Image>("palMedalsPodium");
        for (int i = 1; i <= 3; i++)
        {
            Ui<Text>("txtName" + i, m.palMedalsPodium.transform);
            Ui<Image>("imgHead" + i, m.palMedalsPodium.transform);
            Ui<Text>("txtResult" + i, m.palMedalsPodium.transform);
        }
        m.palTopRank = Ui<Image>("palTopRank");
        m.palRank = Ui<Image>("palRank");
        Ui<Text>("txtAwardGold", m.palRank.transform); Ui<Text>("txtRiseData", m.palRank.transform);
        m.palRank.gameObject.SetActive(false);
        m.txtMyRank = Ui<Text>("txtMyRank");
        m.palWaitingForRank = Ui<Image>("palWaitingForRank");
        Ui<Image>("imgLoding", Ui<Image>("imgLoadingBtm", m.palWaitingForRank.transform).transform);
        Ui<Text>("txtPrompt", m.palWaitingForRank.transform);
        m.palMask = Ui<Image>("palMask");
        m.btnPlay = Ui<Button>("btnPlay");
        m.txtNoRank = Ui<Text>("txtNoRank");
        m.palGotoMission = new GameObject("palGotoMission");
        GameObject floating = Host.NewPrefab("txtCastTicket");
        floating.AddComponent<Text>();
        Host.RegisterAsset("prefeb/UI/txtCastTicket", floating);
        return m;
    }

    /// <summary>The menu's challenge button: scene "ChallegeRank" built and started.</summary>
    static ChallengeRankingManager OpenRanking()
    {
        ChallengeRankingManager m = null;
        Host.RegisterScene("ChallegeRank", () => m = BuildRankScene());
        UIBaseManager.PushAndGoto("ChallegeRank");
        Host.Frames(2);
        return m;
    }

    [Fact]
    public void J9_ChallengeRanking()
    {
        StartGame();
        // No tickets left: the mission panel instead of the board, and Play says "Not Enough".
        GameDataManager.ChangeTicket(-GameConfig.ticketCount);
        ChallengeRankingManager m = OpenRanking();
        Assert.True(m.palGotoMission.activeSelf);
        Assert.False(m.palWaitingForRank.gameObject.activeSelf || m.palMask.gameObject.activeSelf || m.isLoading);
        Assert.False(GameSDKManager.s_instance.isGoogleLogin);
        m.ClickBtnPlay();
        Host.Frames(2);
        Assert.Equal("Not Enough", m.palTopRank.GetComponentInChildren<Text>().text);
        Host.Frames(120);
        Assert.Equal(0, m.palTopRank.transform.childCount);
        Assert.Equal("ChallegeRank", Host.CurrentScene);

        // A ticket and a best of 250 rings: signed in, the board loads.
        GameDataManager.ChangeTicket(1);
        ChallengeDataManager.SaveChallengeBestRings(250);
        int gold = GameDataManager.gold, pictures = NoPictureCount();
        m = OpenRanking();
        Assert.False(m.palGotoMission.activeSelf || m.palWaitingForRank.gameObject.activeSelf || m.palMask.gameObject.activeSelf);
        Assert.True(m.btnPlay.interactable);
        Assert.Equal("LocalArcher", m.topUiManager.txtName.text);
        Assert.Equal(new[] { "SampleArcher001 480", "SampleArcher002 400", "SampleArcher003 320" },
            Enumerable.Range(1, 3).Select(i => Txt(m.palMedalsPodium, "txtName" + i) + " " + Txt(m.palMedalsPodium, "txtResult" + i)));
        Assert.Equal(new[] { "4 SampleArcher004 250", "5 LocalArcher 250", "6 SampleArcher005 180", "7 SampleArcher006 120", "8 SampleArcher007 60" },
            Rows(m.content));
        Assert.Equal("Your rank:5", m.txtMyRank.text);
        // First rank: levels 1 to 3 crossed pay challegeLevReward[1] + [2]; no earlier rank, so no rise.
        Assert.True(m.palRank.gameObject.activeSelf);
        Assert.Equal("+250", Txt(m.palRank, "txtAwardGold"));
        Assert.Equal("", Txt(m.palRank, "txtRiseData"));
        Assert.Equal(gold + 250, GameDataManager.gold);
        Assert.Equal((gold + 250).ToString(), Txt(m.topUiManager.btnGold, "txtGold"));
        // Every face is fetched: the podium's 3, each of the 5 rows and the top bar's.
        Host.Frame();
        Assert.Equal(pictures + 9, NoPictureCount());

        // Play spends the ticket, resets the last challenge and its opponents, shows "-1", goes to "Loading".
        ChallengeDataManager.curIndex = 2; ChallengeDataManager.curRings = 37;
        AIChallegeDataManager.isChallengeAIReady = true;
        m.ClickBtnPlay();
        m.ClickBtnPlay();   // a second tap while waiting spends nothing
        Assert.Equal(0, GameDataManager.ticket);
        Assert.Equal(GameMode.challenge, GameDataManager.gameMode);
        Assert.Equal((0, 0), (ChallengeDataManager.curIndex, ChallengeDataManager.curRings));
        Assert.Equal(100, ChallengeDataManager.rank);
        Assert.False(AIChallegeDataManager.isChallengeAIReady);
        Host.Frames(2);
        Assert.Equal("-1", m.cvsGame.GetComponentInChildren<Text>().text);
        Text tickets = m.topUiManager.btnTicket.transform.Find("txtTicket").GetComponent<Text>();
        Assert.True(Host.RunUntil(() => Host.CurrentScene == "Loading", 120));
        Assert.Equal("0", tickets.text);
    }

    [Fact]
    public void J14_SocialDialogs()
    {
        StartGame();
        ChallengeDataManager.SaveChallengeBestRings(200);
        ChallengeRankingManager m = OpenRanking();
        m.topUiManager.ClickFacebookEnd();   // Facebook sign-in from the top bar
        m.ClickLoadRanklist();               // the friends' scores and pictures
        Host.Frame();
        Host.Platform = RuntimePlatform.Android;   // the dialogs' buttons reach the device bridge

        GameObject layerObj = new GameObject("palFacebookRank");
        layerObj.SetActive(false);
        FacebookRankLayer layer = layerObj.AddComponent<FacebookRankLayer>();
        layer.content = new GameObject("content");
        layer.content.transform.SetParent(layerObj.transform, false);
        layer.itemPrefab = Host.NewPrefab("FacebookRankItem");
        foreach (string t in new[] { "txtRank", "txtName", "txtResult" }) Ui<Text>(t, layer.itemPrefab.transform);
        Ui<Image>("imgHead", layer.itemPrefab.transform);
        layer.itemPrefab.AddComponent<FacebookRankItem>();
        GameObject fbObj = new GameObject("palFacebook");
        fbObj.SetActive(false);
        FacebookDialog fb = fbObj.AddComponent<FacebookDialog>();
        fb.facebookRankingLayer = layerObj;
        GoogleDialog google = Ui<GoogleDialog>("palGoogle");

        fbObj.SetActive(true);
        fb.LikeBtnCallback(); fb.ShareBtnCallback();
        google.LikeBtnCallback(); google.ShareBtnCallback(); google.RankBtnCallback();
        Assert.Equal(new[] { "facebookGetScore", "facebookLike", "facebookShare", "googleLike", "googleShare", "googleLB" },
            Host.AndroidCalls.Select(c => c.Method));

        ArrayList friends = GameSDKManager.s_instance.GetFacebookRankList();
        friends.Reverse();   // the SDK may give the friends in any order
        int pictures = NoPictureCount();
        fb.RankBtnCallback();
        Assert.False(fbObj.activeSelf);
        string[] expected = { "1 SampleArcher001 480", "2 SampleArcher002 400", "3 SampleArcher003 320", "4 SampleArcher004 250",
            "5 LocalArcher 200", "6 SampleArcher005 180", "7 SampleArcher006 120", "8 SampleArcher007 60" };
        Assert.Equal(expected, Rows(layer.content));
        Host.Frame();
        Assert.Equal(pictures + 8, NoPictureCount());

        // Reopened: the old rows go, the list is rebuilt.
        layer.CloseBtnCallback();
        fb.RankBtnCallback();
        Host.Frame();
        Assert.Equal(expected, Rows(layer.content));
        google.CloseBtnCallback();
        Assert.False(google.gameObject.activeSelf);
    }

    /// <summary>Each step flow, answered by SDKTestCaseManager, runs to its end (the SDK idle again).</summary>
    [Theory]
    [InlineData("BeginLoginProc")]
    [InlineData("BeginLoginWithUsrInfoProc")]
    [InlineData("BeginSumbitFBScoreProc")]
    [InlineData("BeginGetFBRankProc")]
    [InlineData("BeginLoginGetFBRankProc")]
    [InlineData("BeginGGPLoginWithUsrInfoProc")]
    [InlineData("BeginSumbitGGPScoreProc")]
    [InlineData("BeginLoadGGPLBProc")]
    public void SdkStepFlows_CompleteOnSuccess(string flow)
    {
        StartGame();
        ChallengeDataManager.SaveChallengeBestRings(250);
        GameDataManager.ChangeTicket(-GameConfig.ticketCount);   // the screen itself starts no flow
        ChallengeRankingManager m = OpenRanking();
        GameSDKManager sdk = GameSDKManager.s_instance;
        TopUiManager top = m.topUiManager;
        switch (flow)
        {
            case "BeginLoginProc": sdk.BeginLoginProc(); Assert.True(sdk.GetFacebookLoginStatus()); break;
            case "BeginLoginWithUsrInfoProc":
                sdk.BeginLoginWithUsrInfoProc(top);
                Assert.Equal("LocalArcher 250", sdk.selfInfo.name + " " + sdk.selfInfo.score);
                break;
            case "BeginSumbitFBScoreProc": sdk.BeginSumbitFBScoreProc(250); break;
            case "BeginGetFBRankProc":
            case "BeginLoginGetFBRankProc":
                if (flow == "BeginGetFBRankProc") { sdk.BeginLoginProc(); sdk.BeginGetFBRankProc(m); }
                else sdk.BeginLoginGetFBRankProc(top, m);
                Assert.Equal(8, sdk.GetFacebookRankList().Count);
                Assert.All(sdk.GetFacebookRankList().Cast<FacebookUserInfo>(), f => Assert.NotNull(f.imageSource));
                Assert.True(m.btnPlay.interactable);   // LoadSucCallback
                break;
            case "BeginGGPLoginWithUsrInfoProc":
                sdk.BeginGGPLoginWithUsrInfoProc(top);
                Assert.Equal("LocalArcher", top.txtName.text);
                Assert.Equal(5, sdk.selfGGPLB.rank);
                break;
            case "BeginSumbitGGPScoreProc": sdk.BeginSumbitGGPScoreProc(250); break;
            case "BeginLoadGGPLBProc":
                sdk.BeginGGPLoginWithUsrInfoProc(top);
                sdk.BeginLoadGGPLBProc(m);
                Assert.Equal("Your rank:5", m.txtMyRank.text);
                Assert.True(m.btnPlay.interactable);
                break;
        }
        Assert.Equal(SDKStatus.idle, GameSDKManager.status);
    }

    /// <summary>On a device, a refused or unanswered sign-in and an empty friends' score answer end
    /// the ranking flows as their fail steps say: Play stays off.</summary>
    [Theory]
    [InlineData("sign-in refused")]
    [InlineData("sign-in unanswered")]
    [InlineData("friends' scores empty")]
    public void SdkStepFlows_FailureKeepsPlayOff(string failure)
    {
        Host.Platform = RuntimePlatform.Android;
        StartGame();
        ChallengeRankingManager m = OpenRanking();
        GameSDKManager sdk = GameSDKManager.s_instance;
        Assert.Contains(Host.AndroidCalls, c => c.Method == "onPlayEvent" && (int)c.Args[0] == 10);   // the sign-in request
        if (failure == "sign-in refused")
            sdk.OnMessageGoogleLogin("false");   // the flow fails: no board
        else if (failure == "sign-in unanswered")
            Host.Frames((int)(GameConfig.waitingTimeForSDK * 10) + 2, 0.1f);   // SDKListenner gives up
        else
        {
            m.topUiManager.ClickFacebookEnd();
            sdk.OnMessageFacebookLogin("true");
            sdk.OnMessageFBGetSelfInfo("{\"id\":\"f1\",\"name\":\"Me\",\"picture\":{\"data\":{\"url\":\"\"}}}");
            sdk.OnMessageFacebookGetScore("[{\"data\":[]}]");
            m.ClickLoadRanklist();
            sdk.OnMessageFacebookGetScore("");   // LoadFailCallback
        }
        if (failure != "sign-in unanswered")   // a fail step says so and stops the spinner
        {
            Assert.Equal("Loading Rankings Failed, Please back and enjoy other mode.", Txt(m.palWaitingForRank, "txtPrompt"));
            Assert.False(m.palWaitingForRank.transform.Find("imgLoadingBtm").gameObject.activeSelf);
        }
        Assert.Equal(SDKStatus.idle, GameSDKManager.status);
        Assert.False(sdk.isGoogleLogin);
        Assert.False(m.btnPlay.interactable);
        Assert.Empty(sdk.GetGGPLBList());
        Assert.DoesNotContain(Host.AndroidCalls, c => c.Method == "onPlayEvent" && (int)c.Args[0] == 16);   // the board was never asked for
    }

    /// <summary>A better best gives a better rank; each rank reward is paid once.</summary>
    [Fact]
    public void BetterBestScore_GivesBetterRank_PaysRewardOnce()
    {
        StartGame();
        ChallengeDataManager.SaveChallengeBestRings(250);
        int gold = GameDataManager.gold;
        ChallengeRankingManager m = OpenRanking();
        Assert.Equal("Your rank:5", m.txtMyRank.text);
        Assert.Equal(gold + 250, GameDataManager.gold);

        m = OpenRanking();   // signed in already: the board reloads; same rank, nothing paid, no rise
        Assert.Equal("Your rank:5", m.txtMyRank.text);
        Assert.Equal(gold + 250, GameDataManager.gold);
        Assert.False(m.palRank.gameObject.activeSelf);

        ChallengeDataManager.SaveChallengeBestRings(350);
        m = OpenRanking();
        Assert.Equal("Your rank:3", m.txtMyRank.text);
        Assert.Equal("LocalArcher", Txt(m.palMedalsPodium, "txtName3"));
        Assert.Equal("2", Txt(m.palRank, "txtRiseData"));
        Assert.Equal("+200", Txt(m.palRank, "txtAwardGold"));   // level 3 to 4: challegeLevReward[3]
        Assert.Equal(gold + 450, GameDataManager.gold);
        Assert.Equal(3, ChallengeDataManager.GetGoogleHistRank());
    }

    /// <summary>The ten rank rows after a round: AI i holds place i + 1 with 100 - i rings; "P" marks the player.</summary>
    [Theory]
    [InlineData(98, "1,2,3P,4,5,6,7,8,9,10")]        // ties AI 2: the AI stays ahead
    [InlineData(93, "1,2,3,4,5,6,7,8P,9,10")]        // rank 8: top three, then the window to two below
    [InlineData(1, "1,2,3,94,95,96,97,98,99,100P")]  // last: the window stops at 100, the player appended
    public void UpdateRank_TenRowsAroundThePlayer(int playerRings, string expected)
    {
        AIChallegeDataManager.GeneralAiPlayerByLev(0);
        for (int i = 0; i < AIChallegeDataManager.GetAiPlayerCount(); i++)
        {
            AIPlayer ai = AIChallegeDataManager.GetAiPlayerData(i);
            ai.InitLevData();
            ai.aiChallengeData.totalRings = 100 - i;
        }
        RingsManager.totalScore = playerRings;
        ChallengeDataManager.UpdateRank(playerRings, Ui<AIManager>("AiController"));

        int player = AIChallegeDataManager.playerCount, rank = ChallengeDataManager.rank;
        Assert.Equal(expected, string.Join(",", ChallengeDataManager.curRankList.Select(r => r.rank + (r.id == player ? "P" : ""))));
        // An AI row shows its own place above the player and one more below.
        Assert.All(ChallengeDataManager.curRankList.Where(r => r.id != player), r => Assert.Equal(r.id + 1 < rank ? r.id + 1 : r.id + 2, r.rank));
    }

    [Fact]
    public void CheckBreakRecord_KeepsDeepestRoundAndMostRings()
    {
        ChallengeDataManager.InitChallengeData();
        (int round, int rings, bool record)[] challenges = { (2, 40, true), (1, 50, true), (2, 30, false) };
        foreach (var (round, rings, record) in challenges)
        {
            ChallengeDataManager.curIndex = round;
            ChallengeDataManager.curRings = rings;
            ChallengeDataManager.CheckBreakRecord();
            Assert.Equal(record, ChallengeDataManager.IsBreakRecord());
        }
        Restart();
        ChallengeDataManager.InitChallengeData();
        Assert.Equal(3, ChallengeDataManager.GetChallengeBestRound());   // round index 2, kept one-based
        Assert.Equal(50, ChallengeDataManager.GetChallengeBestRings());
    }
}
