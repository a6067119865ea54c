/*
 * Drives the menu's navigation and the training level picker through scripted frames.
 * BuildTrainLevelSelectScene supplies the "TrainLevelSelect" scene, which StartToMenu registers
 * before the menu starts; each time that scene loads, its builder stores the grid in the static
 * field. J3_Navigation moves forward and back between scenes with back calls and Escape presses,
 * then checks the recorded scene history and the quit flag. J4_TrainingLevelSelect seeds progress
 * and stars, then checks each level button and what pressing one does.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NavigationTests : GameTest
{
    /// <summary>The level button prefab: Button, TrainBtn, txtLevel, imgLock and the hidden imgResult.</summary>
    static GameObject BuildLevelButtonPrefab()
    {
        GameObject model = Host.NewPrefab("btnTrainLev");
        Ui<Text>("txtLevel", model.transform);
        Ui<Image>("imgLock", model.transform);
        // imgResult starts hidden; J4 relies on it staying hidden for a level with no stars, such
        // as level 3.
        Ui<Image>("imgResult", model.transform).gameObject.SetActive(false);
        model.AddComponent<Image>();
        model.AddComponent<Button>();
        model.AddComponent<TrainBtn>();
        return model;
    }

    /// <summary>Builds scene "TrainLevelSelect": TranlevUiManager with its palMask, and the level grid.</summary>
    static TrainLeveBtnManager BuildTrainLevelSelectScene()
    {
        TranlevUiManager ui = new GameObject("TranlevUiManager").AddComponent<TranlevUiManager>();
        ui.palMask = Ui<Image>("palMask");
        TrainLeveBtnManager grid = Ui<GridLayoutGroup>("grid").gameObject.AddComponent<TrainLeveBtnManager>();
        grid.buttonModel = BuildLevelButtonPrefab();
        return grid;
    }

    /// <summary>
    /// Static, and set by the registered scene builder on every load of "TrainLevelSelect", so it
    /// always points at the most recently built grid.
    /// </summary>
    static TrainLeveBtnManager grid;

    static MenuUiManager StartToMenu()
    {
        // Registered before the menu starts so the builder is in place whenever navigation loads
        // "TrainLevelSelect".
        Host.RegisterScene("TrainLevelSelect", () => grid = BuildTrainLevelSelectScene());
        return MenuTests.StartToMenu();
    }

    static void PressEscape()
    {
        // Held for one frame and released on the next, so each call is a single press and the
        // following call starts from a released key.
        Host.SetKey(KeyCode.Escape, true);
        Host.Frame();
        Host.SetKey(KeyCode.Escape, false);
        Host.Frame();
    }

    [Fact]
    public void J3_Navigation()
    {
        MenuUiManager menu = StartToMenu();
        menu.ClickBtnTrainEnd();
        Host.Frame();
        Assert.Equal("TrainLevelSelect", Host.CurrentScene);

        // A screen pushed from there and left with back returns to it; Escape goes back one more.
        Object.FindObjectOfType<TranlevUiManager>().ClickEquipShopBtn();
        Host.Frame();
        Assert.Equal("EquipShop", Host.CurrentScene);
        UIBaseManager.BackAndRemove();
        Host.Frame();
        Assert.Equal("TrainLevelSelect", Host.CurrentScene);
        PressEscape();
        Assert.Equal("MainMenu", Host.CurrentScene);

        // Escape closes the open settings panel first and stays on the menu; then back quits.
        menu = Object.FindObjectOfType<MenuUiManager>();
        menu.ClickBtnSetting();
        Host.Frames(40);
        PressEscape();
        Host.Frames(40);
        Assert.Equal("MainMenu", Host.CurrentScene);
        Assert.False(menu.palMask.activeSelf);
        // 700 is the settings panel's y once its close has run within the 40 frames, compared to
        // two decimals.
        Assert.Equal(700f, menu.palSetting.transform.localPosition.y, 2);
        Assert.False(Host.QuitCalled);
        PressEscape();
        Assert.True(Host.QuitCalled);
        // TrainLevelSelect appears twice because going back from EquipShop loads that scene again.
        Assert.Equal(new[] { "Loading", "MainMenu", "TrainLevelSelect", "EquipShop", "TrainLevelSelect", "MainMenu" }, Host.SceneHistory);
    }

    [Fact]
    public void BackAtOutermostScreen_OnAndroid_AsksTheSdkToExit()
    {
        Host.Platform = RuntimePlatform.Android;
        StartToMenu();
        PressEscape();
        Assert.False(Host.QuitCalled);
        // On Android, back at the outermost screen sends onAdEvent with argument 5 to the device
        // bridge instead of quitting, and the scene stays.
        Assert.Contains(Host.AndroidCalls, c => c.Method == "onAdEvent" && c.Args.SequenceEqual(new object[] { 5 }));
        Assert.Equal("MainMenu", Host.CurrentScene);
    }

    [Fact]
    public void J4_TrainingLevelSelect()
    {
        foreach (int icon in new[] { 13, 14, 15 })
            Host.RegisterAsset("UISprite/Game/archery_icon_" + icon, Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero));
        MenuUiManager menu = StartToMenu();
        // Progress as finished levels leave it: levels 1..3 open, level 1 with three stars, level 2 with one.
        GameDataManager.SetUnlockTrainLev(3);
        GameDataManager.SetTrainStar(1, 3);
        GameDataManager.SetTrainStar(2, 1);
        menu.ClickBtnTrainEnd();
        Host.Frames(2);

        TrainBtn[] buttons = Enumerable.Range(0, grid.transform.childCount).Select(i => grid.transform.GetChild(i).GetComponent<TrainBtn>()).ToArray();
        Assert.Equal(GameDataManager.totalTrainLevel, buttons.Length);
        // Worked example: unlocking 3 makes buttons 1 to 3 interactable without a lock, and
        // buttons 4 onward locked; three stars show archery_icon_13, one star shows
        // archery_icon_15, and level 3 with no stars keeps imgResult hidden.
        for (int i = 0; i < buttons.Length; i++)
        {
            Assert.Equal((i + 1).ToString(), buttons[i].transform.Find("txtLevel").GetComponent<Text>().text);
            Assert.Equal(i < 3, buttons[i].GetComponent<Button>().interactable);
            Assert.Equal(i >= 3, buttons[i].transform.Find("imgLock").gameObject.activeSelf);
        }
        Image[] results = buttons.Select(b => b.transform.Find("imgResult").GetComponent<Image>()).ToArray();
        Assert.Equal("archery_icon_13", results[0].overrideSprite.name);
        Assert.Equal("archery_icon_15", results[1].overrideSprite.name);
        Assert.False(results[2].gameObject.activeSelf);

        buttons[1].ClickBtn();
        Host.Frame();
        Assert.Equal(2, GameDataManager.curTrainLevel);
        // Pressing level 2 sets curTrainLevel and loads that level's targets: three of them, the
        // first needing 35, before the loading scene opens.
        Assert.Equal(3, GameLevTargetManager.GetTargetCount());
        Assert.Equal(35, GameLevTargetManager.GetTargetConf(0).passData);
        Assert.Equal("loading", Host.CurrentScene, ignoreCase: true);
    }
}
