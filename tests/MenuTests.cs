using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>Builds scene "MainMenu": the MenuUiManager with its panel, mask, switches and buttons.</summary>
    internal static MenuUiManager BuildMenuScene()
    {
        MenuUiManager menu = new GameObject("MenuUiManager").AddComponent<MenuUiManager>();
        menu.palSetting = Ui<Image>("palSetting").gameObject;
        menu.palSetting.transform.localPosition = new Vector3(0, 700, 0);
        menu.palMask = new GameObject("palMask");
        menu.palMask.SetActive(false);
        menu.btnMusicInSet = Switch("btnMusicInSet");
        menu.btnSoundInSet = Switch("btnSoundInSet");
        menu.btnTrain = Ui<Button>("btnTrain");
        menu.btnMissions = Ui<Button>("btnMissions");
        menu.btnOlympics = Ui<Button>("btnOlympics");
        menu.btnAdv = Ui<Button>("btnAdv");
        Ui<Text>("txtPrice", Ui<Image>("imgPrice", menu.btnAdv.transform).transform);
        Ui<Text>("txtCutdown", menu.btnAdv.transform);
        menu.coinsShopUi = ShopTopBarTests.BuildCoinShop();
        return menu;
    }

    /// <summary>Starts the program as Unity does (scene "Loading") and runs it into the main menu.</summary>
    internal static MenuUiManager StartToMenu()
    {
        MenuUiManager menu = null;
        StartGame(() => menu = BuildMenuScene());
        Host.Frame();
        return menu;
    }

    static Text Countdown(MenuUiManager menu) => menu.btnAdv.transform.Find("txtCutdown").GetComponent<Text>();
    static float MaskX(Button button) => button.transform.Find("imgMask").localPosition.x;

    [Fact]
    public void J2_MainMenu()
    {
        MenuUiManager menu = StartToMenu();
        Assert.Equal("+" + GameConfig.goldPerAdv, menu.btnAdv.transform.Find("imgPrice/txtPrice").GetComponent<Text>().text);
        float onX = MaskX(menu.btnSoundInSet);
        Assert.False(CloseShown(menu.btnSoundInSet));

        // The switches flip, move their mask and show the close mark; the state is saved for the next start.
        menu.ClickBtnSoundInSet();
        menu.ClickBtnMusicInSet();
        Assert.False(MusicManager.isSoundEnable);
        Assert.False(MusicManager.isMusicEnable);
        Assert.True(MaskX(menu.btnSoundInSet) > onX && MaskX(menu.btnMusicInSet) > onX);
        Assert.True(CloseShown(menu.btnSoundInSet) && CloseShown(menu.btnMusicInSet));
        menu.ClickBtnMusicInSet();
        Assert.True(MusicManager.isMusicEnable);
        Assert.Equal(onX, MaskX(menu.btnMusicInSet));

        // The settings panel slides in to y 0 behind the mask and back out to where it rested.
        menu.ClickBtnSetting();
        Host.Frames(40);
        Assert.True(menu.palMask.activeSelf);
        Assert.Equal(0f, menu.palSetting.transform.localPosition.y, 2);
        menu.ClickCloseSetting();
        Host.Frames(40);
        Assert.False(menu.palMask.activeSelf);
        Assert.Equal(700f, menu.palSetting.transform.localPosition.y, 2);

        // Without the SDK the reward button pays the gold at once, then counts its cooldown down.
        menu.ClickBtnAdvEnd();
        Assert.Equal(GameConfig.goldPerAdv, GameDataManager.gold);
        Assert.True(CDManager.IsAdvGoldInCD());
        Assert.False(menu.btnAdv.interactable);
        Assert.Matches("^0[45]:[0-9]{2}$", Countdown(menu).text);

        // The mode buttons set the mode and push their screen.
        menu.ClickBtnMissionEnd();
        Host.Frame();
        Assert.Equal(GameMode.mission, GameDataManager.gameMode);
        Assert.Equal("MissionSelect", Host.CurrentScene);
        UIBaseManager.BackAndRemove();
        Host.Frame();
        Assert.Equal("MainMenu", Host.CurrentScene);
        menu = UnityEngine.Object.FindObjectOfType<MenuUiManager>();
        menu.ClickBtnTrainEnd();
        Host.Frame();
        Assert.Equal(GameMode.train, GameDataManager.gameMode);
        Assert.Equal("TrainLevelSelect", Host.CurrentScene);

        // At the next start the switches open as they were left.
        Restart();
        menu = StartToMenu();
        Assert.False(MusicManager.isSoundEnable);
        Assert.True(MusicManager.isMusicEnable);
        Assert.True(CloseShown(menu.btnSoundInSet));
        Assert.False(CloseShown(menu.btnMusicInSet));
    }

    [Fact]
    public void RewardVideo_OnADeviceWithAVideoReady_StartsTheCooldown_AndPaysWhenWatched()
    {
        Host.Platform = RuntimePlatform.Android;
        Host.AndroidAnswers["canShowVideo"] = true;
        MenuUiManager menu = StartToMenu();

        menu.ClickBtnAdvEnd();
        Assert.True(CDManager.IsAdvGoldInCD());
        Assert.False(menu.btnAdv.interactable);
        Assert.Matches("^0[45]:[0-9]{2}$", Countdown(menu).text);
        Assert.Single(Host.AndroidCalls, c => c.Method == "onVideoAdsEvent");
        Assert.Equal(0, GameDataManager.gold);

        // The device answers that the video was watched: the reward is paid.
        GameSDKManager.s_instance.OnMessageVideoReward("1");
        Assert.Equal(GameConfig.goldPerAdv, GameDataManager.gold);

        // During the cooldown the button asks for no other video.
        menu.ClickBtnAdvEnd();
        Assert.Single(Host.AndroidCalls, c => c.Method == "onVideoAdsEvent");
        Host.Frames(90);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Spending_ShortOfFunds_IsRefused_AndTheBalanceIsKeptForTheNextStart(bool gold)
    {
        StartToMenu();
        Func<int, bool> change = gold ? GameDataManager.ChangeGold : GameDataManager.ChangeTicket;
        Func<int> balance = () => gold ? GameDataManager.gold : GameDataManager.ticket;
        int start = gold ? 0 : GameConfig.ticketCount;
        Assert.Equal(start, balance());

        Assert.True(change(30 - start));
        Assert.False(change(-31));
        Assert.Equal(30, balance());

        // The next start reads the balance left, not the refused one nor the start value.
        Restart();
        StartToMenu();
        Assert.Equal(30, balance());
        Assert.True(change(-30));
        Assert.Equal(0, balance());
        Assert.False(change(-1));
        Assert.Equal(0, balance());
    }

    [Fact]
    public void RewardVideoCooldown_SurvivesRestart_AndRunsOut()
    {
        StartToMenu();
        CDManager.SetAdvGoldCD();   // what the reward button does when a video is ready

        Restart();
        MenuUiManager menu = StartToMenu();
        Assert.True(CDManager.IsAdvGoldInCD());
        Assert.False(menu.btnAdv.interactable);
        Assert.Matches("^04:5[0-9]$", Countdown(menu).text);

        Host.Frames(60, 1f);
        Assert.Matches("^03:5[0-9]$", Countdown(menu).text);
        Assert.False(menu.btnAdv.interactable);

        Assert.True(Host.RunUntil(() => menu.btnAdv.interactable, 250, 1f));
        Assert.False(CDManager.IsAdvGoldInCD());
        Assert.Equal("00:00", Countdown(menu).text);
    }

    [Theory]
    [InlineData(100, true)]
    [InlineData(301, false)]
    public void RewardVideoCooldown_CountsTheTimeTheGameWasClosed(int secondsAgo, bool inCooldown)
    {
        // A cooldown saved by an earlier session that started secondsAgo.
        PlayerPrefs.SetString("AdvGoldCD", DateTime.Now.AddSeconds(-secondsAgo).ToString());
        PlayerPrefs.Save();
        Restart();

        MenuUiManager menu = StartToMenu();
        Assert.Equal(inCooldown, CDManager.IsAdvGoldInCD());
        Assert.Equal(!inCooldown, menu.btnAdv.interactable);
        Assert.Matches(inCooldown ? "^03:[12][0-9]$" : "^00:00$", Countdown(menu).text);
    }
}
