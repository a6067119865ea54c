/*
 * Tests the Loading scene: BuildLoadingScene gives a LoadingManager its two objects and returns
 * the Text it writes progress into. J1_LoadTheGame runs Loading into MainMenu, checks that the
 * data managers loaded their counts and that a GameSDKManager exists, then loads Loading again in
 * train mode and expects TrainLevel with the same SDK instance.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoadingTests : GameTest
{
    /// <summary>Builds scene "Loading" as the start does: a LoadingManager with imgLoding and txtLoding.</summary>
    internal static Text BuildLoadingScene()
    {
        // GameTest.StartGame builds Loading with this method too, so each test that starts the
        // game goes through this manager.
        LoadingManager manager = new GameObject("LoadingManager").AddComponent<LoadingManager>();
        manager.imgLoding = new GameObject("imgLoding");
        manager.txtLoding = new GameObject("txtLoding");
        return manager.txtLoding.AddComponent<Text>();
    }

    [Fact]
    public void J1_LoadTheGame()
    {
        Text text = null;
        Host.RegisterScene("Loading", () => text = BuildLoadingScene());
        Host.LoadScene("Loading");
        // Ten frames of 0.1 s leave loading still running, and the text shows a whole-number
        // percentage such as "40%".
        Host.Frames(10, 0.1f);
        Assert.Matches("^[0-9]+%$", text.text);
        // Allows up to 200 frames of 0.1 s for Loading to switch to another scene.
        Assert.True(Host.RunUntil(() => Host.CurrentScene != "Loading", 200, 0.1f));

        Assert.Equal("MainMenu", Host.CurrentScene);
        Assert.True(GameDataManager.isTrainDataLoaded && MissionDataManager.isMissionDataLoaded && ChallengeDataManager.isChallengeDataLoaded);
        Assert.Equal(10, GameDataManager.totalTrainLevel);
        Assert.Equal(20, MissionDataManager.GetMissionCount());
        Assert.NotNull(EquipDataManager.GetCurEquipData(EquipType.bow));
        Assert.Equal(3, GameCourseDataManager.GetCourseData(1).steps.Count);
        Assert.Equal(5, RechargeDataManager.GetRechargetDatasCount());
        Assert.Equal(GameConfig.ticketCount, GameDataManager.ticket);
        GameSDKManager sdk = GameSDKManager.s_instance;
        Assert.True(sdk != null);

        // A later pass through Loading in training mode opens the training level; the SDK object stays.
        GameDataManager.gameMode = GameMode.train;
        SceneManagerLoad("Loading");
        Assert.True(Host.RunUntil(() => Host.CurrentScene != "Loading", 200, 0.1f));
        Assert.Equal("TrainLevel", Host.CurrentScene);
        // The SDK instance held before the second load is the same object afterwards, so it
        // outlives the scene change.
        Assert.True(GameSDKManager.s_instance == sdk && sdk != null);
    }

    /// <summary>
    /// Loads through Unity's SceneManager instead of Host.LoadScene, then runs one frame so the
    /// load takes effect.
    /// </summary>
    static void SceneManagerLoad(string name)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(name);
        Host.Frame();
    }
}
