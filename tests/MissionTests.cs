using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static GameTest;

/// <summary>Scene building shared by MissionTests, EquipTests and CourseTests.</summary>
static class MenuSceneKit
{
    /// <summary>Goes to a scene as SceneManager.LoadScene does; its Start runs in the next frame.</summary>
    internal static void Go(string scene, Action build)
    {
        Host.RegisterScene(scene, build);
        SceneManager.LoadScene(scene);
        Host.Frame();
    }


    internal static string Text(Transform t, string child) => t.Find(child).GetComponent<Text>().text;
}

public class MissionTests : GameTest
{
    MissionUIManager ui;
    TopUiManager top;

    /// <summary>Scene "MissionSelect": the MissionUIManager on "MissionUiController" with its panels and the item prefab.</summary>
    void BuildMissionScene()
    {
        ui = Ui<MissionUIManager>("MissionUiController");
        Transform r = ui.transform;
        ui.contentMissions = Ui<GridLayoutGroup>("contentMissions", r).gameObject;
        ui.txtAllMissionFinished = Obj("txtAllMissionFinished", r);
        ui.cvsMission = Ui<Canvas>("cvsMission");
        ui.txtGold = Ui<Text>("txtGold", r); ui.txtTicket = Ui<Text>("txtTicket", r);
        ui.palPayForSkip = Ui<Image>("palPayForSkip", r); Ui<Button>("btnOk", ui.palPayForSkip.transform);
        ui.palPayForSkip.gameObject.SetActive(false);
        ui.palMask = Ui<Image>("palMask", r); ui.palMaskMission = Ui<Image>("palMaskMission", r);
        ui.palAdv = Ui<Image>("palAdv", r);
        ui.txtComplete = Ui<Text>("txtComplete", r);
        Ui<Image>("btmTicket", Obj("txtFinishAward", r).transform);
        ui.topUiManager = top = BuildTopBar();

        GameObject item = Host.NewPrefab("missionItem");
        foreach (string t in new[] { "txtTarget", "txtGold", "txtMissionIdx" }) Ui<Text>(t, item.transform);
        foreach (string b in new[] { "btnFinish", "btnStart", "btnSkip" }) Ui<Button>(b, item.transform);
        Ui<Image>("btmTicket", item.transform);
        item.AddComponent<Image>(); item.AddComponent<MissionItemManager>();
        ui.missionItem = item;
        ui.imgAwardModel = Host.NewPrefab("imgAward"); ui.imgAwardModel.AddComponent<Image>();
        GameObject ticket = Host.NewPrefab("btmTicket"); ticket.AddComponent<Image>();
        Host.RegisterAsset("prefeb/UI/btmTicket", ticket);
        GameObject reward = Host.NewPrefab("txtGetReward"); reward.AddComponent<Text>();
        Host.RegisterAsset("prefeb/UI/txtGetReward", reward);
    }

    List<Transform> Items() => Enumerable.Range(0, ui.contentMissions.transform.childCount)
        .Select(i => ui.contentMissions.transform.GetChild(i)).ToList();

    void SkipFirst()
    {
        Items()[0].GetComponent<MissionItemManager>().ClickSkipBtn();
        ui.ClickSkipYes();
        Host.Frames(30, 1f / 30);
    }

    [Fact]
    public void J8_Missions()
    {
        PlayerPrefsX.SetIntList("MissionPool", new List<int> { 0, 1, 2, 3, 9 });   // the pool an earlier session kept
        StartGame();
        MissionDataManager.FinishOneMission(9);                                    // passed in the game
        MenuSceneKit.Go("MissionSelect", BuildMissionScene);
        Host.Frames(2, 1f / 30);

        List<Transform> items = Items();
        Assert.Equal(5, items.Count);
        Assert.Equal("1/20", ui.txtComplete.text);
        Assert.False(ui.palAdv.gameObject.activeSelf);
        Assert.Equal("MISSION1", MenuSceneKit.Text(items[0], "txtMissionIdx"));
        Assert.Equal("Minimum point required: 20", MenuSceneKit.Text(items[0], "txtTarget"));
        Assert.Equal("x 50", MenuSceneKit.Text(items[0], "txtGold"));
        Assert.False(items[0].Find("btmTicket").gameObject.activeSelf);
        Assert.Equal("Minimum point required: 40\nHit at 10 ring: 1", MenuSceneKit.Text(items[4], "txtTarget"));
        Assert.Equal("x 150", MenuSceneKit.Text(items[4], "txtGold"));
        Assert.True(items[4].Find("btmTicket").gameObject.activeSelf && items[4].Find("btnFinish").gameObject.activeSelf);

        // Refresh is refused while mission 9 waits to be collected: a "collect" text shows instead.
        ui.ViewAdvForReflushMissions();
        Assert.NotNull(ui.transform.Find("txtGetReward(Clone)"));
        Assert.Equal(new[] { 0, 1, 2, 3, 9 }, MissionDataManager.GetCurMissionsPool());

        // Skip without gold opens the coin panel.
        SkipFirst();
        Assert.True(top.palMask.activeSelf);
        Assert.False(MissionDataManager.GetBitmapMission(0));

        // Collect mission 9 (last item, at a phone's 30 fps): gold by difficulty, a ticket from 3 up, the item fades.
        items[4].GetComponent<MissionItemManager>().RemoveAfterAward();
        Host.Frames(60, 1f / 30);
        Assert.Equal(150, GameDataManager.gold);
        Assert.Equal(GameConfig.ticketCount + 1, GameDataManager.ticket);
        Assert.Equal("150", ui.txtGold.text);
        Assert.Equal(new[] { 0, 1, 2, 3 }, MissionDataManager.GetCurMissionsPool());
        Assert.Equal(4, Items().Count);

        // Skip for gold: mission 0 is done, the others move up.
        SkipFirst();
        Assert.Equal(50, GameDataManager.gold);
        Assert.True(MissionDataManager.GetBitmapMission(0));
        Assert.Equal("2/20", ui.txtComplete.text);
        Items()[2].GetComponent<MissionItemManager>().GotoGameCallBack();   // the item showing mission 3
        Assert.Equal(3, MissionDataManager.GetCurMissionDataId());

        // Finishing the last three of the batch gives a ticket and the next five in order.
        GameDataManager.ChangeGold(250);
        MenuSceneKit.Go("MissionSelect", BuildMissionScene);
        Host.Frames(2, 1f / 30);
        for (int i = 0; i < 3; i++) SkipFirst();
        Host.Frames(90, 1f / 30);
        Assert.Equal(GameConfig.ticketCount + 2, GameDataManager.ticket);
        Assert.Equal(new[] { 4, 5, 6, 7, 8 }, MissionDataManager.GetCurMissionsPool());
        Assert.Equal(5, Items().Count);
        Assert.Equal("5/20", ui.txtComplete.text);

        // Nothing waits to be collected: without the SDK the refresh happens at once and rebuilds the list.
        List<Transform> before = Items();
        ui.ViewAdvForReflushMissions();
        Host.Frame();
        Assert.All(before, t => Assert.True(t == null));
        Assert.Equal(new[] { 4, 5, 6, 7, 8 }, MissionDataManager.GetCurMissionsPool());

        // Start one: the chosen pool index is kept and the loading screen opens.
        Items()[1].GetComponent<MissionItemManager>().GotoGameCallBack();
        Host.Frame();
        Assert.Equal(5, MissionDataManager.GetCurMissionDataId());
        Assert.Equal("Loading", Host.CurrentScene);
    }

    /// <summary>With prepMissionCount done and nothing waiting, the refresh panel shows; on a phone the
    /// video's reward (the SDK's callback) draws a new pool from the unfinished missions and rebuilds the list.</summary>
    [Fact]
    public void Refresh_ByVideo_WhenNothingWaits()
    {
        StartGame();
        for (int id = 0; id < 12; id++) MissionDataManager.FinishOneMission(id);
        MissionDataManager.GenerateBatchMission();
        MenuSceneKit.Go("MissionSelect", BuildMissionScene);
        Host.Frames(2);
        Assert.True(ui.palAdv.gameObject.activeSelf);
        List<Transform> before = Items();

        Host.Platform = RuntimePlatform.Android;
        GameConfig.isUseSDK = true;
        Host.AndroidAnswers["canShowVideo"] = true;
        ui.ViewAdvForReflushMissions();
        Assert.Contains(Host.AndroidCalls, c => c.Method == "onVideoAdsEvent");
        GameSDKManager.s_instance.OnMessageVideoReward("1");
        Host.Frames(2);

        Assert.All(before, t => Assert.True(t == null));
        Assert.Equal(5, Items().Count);
        Assert.All(MissionDataManager.GetCurMissionsPool(), id => Assert.InRange(id, 12, 19));
        Assert.True(ui.palAdv.gameObject.activeSelf);
    }

    /// <summary>The in-game skip (GameUiManger's skip panel, outside the rest of the game scene): pays
    /// skipGoldNeed, finishes the mission and drops it from the pool; without the gold nothing changes.
    /// Either way the mission list opens.</summary>
    [Theory]
    [InlineData(100, true)]
    [InlineData(99, false)]
    public void InGameSkip(int gold, bool skipped)
    {
        MissionDataManager.InitMissionData();
        GameDataManager.gameMode = GameMode.mission;
        MissionDataManager.curIndex = 2;
        GameDataManager.ChangeGold(gold);
        GameObject controller = new GameObject("GameUiController");
        controller.SetActive(false);
        controller.AddComponent<GameUiManger>().ClickSkipYes();
        Host.Frame();

        Assert.Equal("MissionSelect", Host.CurrentScene);
        Assert.Equal(skipped, MissionDataManager.GetBitmapMission(2));
        Assert.Equal(skipped ? new[] { 0, 1, 3, 4 } : new[] { 0, 1, 2, 3, 4 }, PlayerPrefsX.GetIntList("MissionPool"));
        Assert.Equal(skipped ? 0 : 99, GameDataManager.gold);
    }

    static void FinishFirst(int count)
    {
        for (int id = 0; id < count; id++) MissionDataManager.FinishOneMission(id);
    }

    [Fact]
    public void Pool_FirstBatchesInOrder_ThenRandomFromUnfinished()
    {
        MissionDataManager.InitMissionData();
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, MissionDataManager.GetCurMissionsPool());
        FinishFirst(5);
        MissionDataManager.GenerateBatchMission();
        Assert.Equal(new[] { 5, 6, 7, 8, 9 }, MissionDataManager.GetCurMissionsPool());

        FinishFirst(GameConfig.prepMissionCount);
        var seen = new HashSet<int>();
        for (int n = 0; n < 20; n++)
        {
            Assert.Equal(5, MissionDataManager.GenerateBatchMission());
            List<int> pool = MissionDataManager.GetCurMissionsPool();
            Assert.Equal(5, pool.Distinct().Count());
            Assert.All(pool, id => Assert.InRange(id, 10, 19));
            seen.UnionWith(pool);
        }
        Assert.True(seen.Count > 5);
    }

    /// <summary>With six left the draw is random; with five or fewer the pool is all of them, and the count is returned.</summary>
    [Theory]
    [InlineData(14, 5)]
    [InlineData(15, 5)]
    public void Pool_Tail(int done, int expected)
    {
        MissionDataManager.InitMissionData();
        FinishFirst(done);
        Assert.Equal(expected, MissionDataManager.GenerateBatchMission());
        List<int> pool = MissionDataManager.GetCurMissionsPool();
        Assert.Equal(expected, pool.Distinct().Count());
        Assert.All(pool, id => Assert.InRange(id, done, 19));
    }

    /// <summary>Refresh needs prepMissionCount done and more than five left.</summary>
    [Theory]
    [InlineData(9, false)]
    [InlineData(10, true)]
    [InlineData(15, false)]
    public void CanReflushMission_Limits(int done, bool allowed)
    {
        MissionDataManager.InitMissionData();
        FinishFirst(done);
        Assert.Equal(allowed, MissionDataManager.CanReflushMission());
    }

    [Fact]
    public void FinishedBitsAndPool_SurviveARestart()
    {
        MissionDataManager.InitMissionData();
        MissionDataManager.FinishOneMission(3);
        MissionDataManager.FinishOneMission(19);
        MissionDataManager.SetBitmapMission(19, false);
        MissionDataManager.RemoveMissionAfterAward(1);
        Restart();
        MissionDataManager.InitMissionData();

        Assert.True(MissionDataManager.GetBitmapMission(3));
        Assert.False(MissionDataManager.GetBitmapMission(19));
        Assert.Equal(19, MissionDataManager.GetUncompleteMissionCount());
        Assert.Equal(new[] { 0, 2, 3, 4 }, MissionDataManager.GetCurMissionsPool());
    }
}
