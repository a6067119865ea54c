using System;
using GameInput;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>
/// The shooting scene ("TrainLevel", "MissionMap", "Challenge" are one scene in three modes), built from
/// just the objects the code finds by name, reached through Loading as the game does, and a player
/// that draws, aims with the axes, releases and lets the physics stand-in raise the hit.
/// </summary>
public abstract class ShootSceneTest : GameTest
{
    protected ShootManager shooter;
    protected GameUiManger ui;
    protected CameraManager cam;
    protected EnvironmentManager env;
    protected GameObject gameUiShow, wall, palFinish, palNextRound, palWaiting, palCurRank;
    protected Image palTargetInFinish;

    protected float slowest;    // the lowest time scale while the last arrow flew
    protected ShootStatus Status => shooter.getShootStatus();
    protected Transform Bridle => shooter.bridle.transform;
    protected string Text(GameObject root, string path) => root.transform.Find(path).GetComponent<Text>().text;

    protected static AnimationCurve Curve(params float[] tv)
    {
        var c = new AnimationCurve();
        for (int i = 0; i < tv.Length; i += 2) c.AddKey(tv[i], tv[i + 1]);
        return c;
    }
    static T Panel<T>(Transform parent, string name, params string[] texts) where T : Component
    {
        T panel = Ui<T>(name, parent);
        foreach (string t in texts) Ui<Text>(t, panel.transform);
        return panel;
    }

    /// <summary>Target rows and result fields, as the finish, pause and preview boards carry them.</summary>
    static Image TargetBoard(Transform parent, string name)
    {
        Image board = Panel<Image>(parent, name, "txtRingsData", "txtAwardData", "txtRoundData", "txtArrowCount",
            "txtBestRingsData", "txtRankData", "txtBestRankData");
        for (int i = 1; i <= 3; i++)
        {
            Ui<Text>("txtTarget" + i, board.transform); Ui<Text>("txtTargetData" + i, board.transform);
            Ui<Toggle>("tgTarget" + i, board.transform); Ui<Image>("imgStar" + i, board.transform);
        }
        Ui<Image>("imgResult", board.transform); Ui<Image>("imgNewRecord", board.transform);
        Panel<Image>(board.transform, "palRank", "txtRiseData").gameObject.SetActive(false);
        return board;
    }

    static void RegisterPrefabs()
    {
        GameObject bow = Host.NewPrefab("Bow1");
        Obj("sight", bow.transform).transform.localPosition = new Vector3(0, 0, 0.5f);
        Obj("bowstring", bow.transform);
        Host.RegisterAsset("prefeb/game/Bow1", bow);

        GameObject arrow = Host.NewPrefab("Arrow1");
        arrow.tag = "Arrow";
        Obj("erraweffect", arrow.transform);
        arrow.AddComponent<Rigidbody>().useGravity = false;
        arrow.AddComponent<CapsuleCollider>().height = 0.8f;
        arrow.AddComponent<ArrowObj>();
        Host.RegisterAsset("prefeb/game/Arrow1", arrow);

        foreach (string name in new[] { "StandBridle", "LineMoveBridle" })
        {
            GameObject frame = Host.NewPrefab(name);
            frame.transform.position = new Vector3(0, 1.5f, 0);
            GameObject bridle = Obj("bridle", frame.transform);
            TargetMovement move = frame.AddComponent<TargetMovement>();
            move.target = frame;
            move.curveMove = Curve(0, 0, 1, 1, 3, -1, 4, 0);
            TargetMovement vibrate = bridle.AddComponent<TargetMovement>();
            vibrate.target = bridle; vibrate.movenType = MoveType.vibrate;
            BridleManager manager = bridle.AddComponent<BridleManager>();
            manager.movement = frame; manager.vibrateMovement = bridle;
            Host.RegisterAsset("prefeb/game/" + name, frame);
        }
        foreach (string name in new[] { "txtPoints", "txtAwardArrow" })
            Host.RegisterAsset("prefeb/UI/" + name, Host.NewPrefab(name).AddComponent<Text>().gameObject);
    }

    /// <summary>The shooting scene's objects under the names the code finds them by.</summary>
    void BuildShootScene()
    {
        GameObject gameInfo = Obj("GameInfo");
        gameUiShow = Obj("GameUiShow", gameInfo.transform);
        AimTimeManager aim = gameUiShow.AddComponent<AimTimeManager>();
        aim.txtAimTime = Ui<Text>("txtAimTime", gameUiShow.transform); aim.slider = Ui<Slider>("slider", gameUiShow.transform);
        ArrowCountManager count = gameUiShow.AddComponent<ArrowCountManager>();
        count.text = Ui<Text>("txtArrowCount", gameUiShow.transform); count.txtRoundArrowCount = Ui<Text>("txtRound", gameUiShow.transform);
        gameUiShow.AddComponent<RingsManager>().text = Ui<Text>("txtRings", gameUiShow.transform);

        GameObject player = Obj("ShootPlayer");
        player.transform.position = new Vector3(0, 1.5f, 0);
        GameObject aimCamera = Obj("AimCamera", player.transform);
        Camera shootCamera = Ui<Camera>("ShootCamera", aimCamera.transform);
        shootCamera.gameObject.AddComponent<CameraMotionBlur>(); shootCamera.gameObject.AddComponent<TiltShift>();
        GameObject arm = Obj("RightArm", player.transform);
        GameObject cameraController = Obj("CameraController");
        shooter = player.AddComponent<ShootManager>();
        shooter.gameInfo = gameInfo; shooter.cameraController = cameraController;
        shooter.rightArm = arm; shooter.rightElbow = Obj("RightElbow", arm.transform);
        shooter.curve = Curve(0, 0.25f, 1, 1);           // slow motion easing back to normal speed
        player.AddComponent<shooterMovement>().curve = Curve(0, 0.3f, 1, 0.1f);

        cam = cameraController.AddComponent<CameraManager>();
        cam.mapCamera = Ui<Camera>("MapCamera"); cam.shootCamera = shootCamera;
        cam.shootPlayer = player; cam.gameInfo = gameInfo; cam.curveBack = Curve(0, 0, 1, 1);
        cam.timeWhenshowResult = 2; cam.offset = new Vector3(0.3f, 0.2f, -1.5f);

        GameSenceInitor init = Obj("SenceInit").AddComponent<GameSenceInitor>();
        init.shootPlayer = player; init.gameInfo = gameInfo;
        env = Obj("EnvmController").AddComponent<EnvironmentManager>();
        env.txtWindForce = Ui<Text>("txtWindForce"); env.imgWindForce = Ui<Image>("imgWindForce");
        Obj("AiController").AddComponent<AIManager>();
        wall = Obj("wall");
        wall.AddComponent<OtherColliderManager>();

        Transform cvsGame = Obj("cvsGame").transform;
        palCurRank = Obj("palCurRank", cvsGame);
        for (int i = 1; i <= 10; i++)
        {
            Transform row = Panel<Image>(palCurRank.transform, "palPlayerResult" + i, "txtRank", "txtName").transform;
            foreach (string image in new[] { "imgRankBtm", "imgHead", "imgPlayerFlag", "imgRise" }) Ui<Image>(image, row);
            Panel<Image>(row, "btmArrowRslt", "txtArrowRslt");
        }

        GameObject uiObject = Obj("GameUiController");
        ui = uiObject.AddComponent<GameUiManger>();
        Transform cvsPause = Obj("cvsPause").transform, cvsTarget = Obj("cvsTarget").transform;
        ui.cvsPause = cvsPause.gameObject; ui.cvsTarget = cvsTarget.gameObject; ui.shootPlayer = player; ui.gameUiShow = gameUiShow;
        Ui<Image>("palPause", cvsPause);
        palFinish = Panel<Image>(cvsPause, "palFinish", "txtResult").gameObject;
        palFinish.transform.localPosition = new Vector3(0, 900, 0);
        foreach (string button in new[] { "btnShop", "btnSkip", "btnRestart", "btnGotoLogo" }) Ui<Button>(button, palFinish.transform);
        palWaiting = Panel<Image>(cvsPause, "palWaitingForAi", "txtPrompt").gameObject;
        Ui<Button>("btnFinishGame", palWaiting.transform);
        Ui<Image>("imgLoding", Ui<Image>("imgLoadingBtm", palWaiting.transform).transform);
        palNextRound = Panel<Image>(cvsPause, "palNextRound", "txtPrompt", "txtResult").gameObject;
        palNextRound.SetActive(false);
        Panel<Image>(cvsTarget, "palGameTarget", "txtHistoryData", "txtHistoryRoundData");
        ui.palPassTarget = Panel<Image>(cvsTarget, "palPassTarget", "txtTarget").gameObject;
        ui.palTargetInFinish = palTargetInFinish = TargetBoard(cvsPause, "palTargetInFinish");
        ui.palTargetInPause = TargetBoard(cvsPause, "palTargetInPause");
        ui.palTargetInTarget = TargetBoard(cvsTarget, "palTargetInTarget");
        ui.txtPoints = Ui<Text>("txtPoints", cvsGame); ui.btnPauseGame = Ui<Button>("btnPauseGame", cvsGame);
        ui.panelMask = Ui<Image>("panelMask", cvsPause); ui.btnContinue = Ui<Button>("btnContinue", palFinish.transform);
        ui.txtResult = Ui<Text>("txtResult", cvsPause); ui.txtLevel = Ui<Text>("txtLevel", cvsTarget);
        ui.palOutRange = Panel<Image>(cvsGame, "palOutRange", "txtOuRange").gameObject;
        ui.txtGold = Ui<Text>("txtGold", palFinish.transform).gameObject;
        ui.palPayForMoreArrow = Obj("palPayForMoreArrow", cvsPause); ui.palMaskGame = Obj("palMaskGame", cvsPause);
        ui.palPayForSkip = Ui<Image>("palPayForSkip", cvsPause); Ui<Button>("btnOk", ui.palPayForSkip.transform);
        ui.PalSkipMask = Ui<Image>("PalSkipMask", cvsPause); ui.txtDistance = Ui<Text>("txtDistance", cvsTarget);
        ui.btnMusicInSet = Switch("btnMusicInSet", cvsPause); ui.btnSoundInSet = Switch("btnSoundInSet", cvsPause);
    }

    /// <summary>Starts the game through Loading to the main menu, readies the mode as its menu does
    /// (setup), then passes Loading again into the shooting scene.</summary>
    protected void StartLevel(GameMode mode, Action setup)
    {
        RegisterPrefabs();
        foreach (string scene in new[] { "TrainLevel", "MissionMap", "Challenge" }) Host.RegisterScene(scene, BuildShootScene);
        StartGame();
        GameDataManager.gameMode = mode;
        setup();
        SceneOperator.GotoScene("Loading");
        string target = mode == GameMode.train ? "TrainLevel" : mode == GameMode.mission ? "MissionMap" : "Challenge";
        Assert.True(Host.RunUntil(() => Host.CurrentScene == target, 300, 0.1f));
        Host.Frames(2);
    }

    /// <summary>Runs until the level is judged and the finish panel has slid to the centre.</summary>
    protected void WaitFinishPanel()
    {
        Assert.True(Host.RunUntil(() => Status == ShootStatus.Sucess || Status == ShootStatus.Fail, 900));
        Host.Frames(150);
        Assert.Equal(0f, palFinish.transform.localPosition.y, 2);
    }

    /// <summary>Holds to draw, turns the archer with the axes until the arrow's line meets the point
    /// (dx, dy) off the target's centre, releases, and plays the physics engine's part: the flying
    /// arrow meets the target face (or the wall behind it when it is off the face). Returns the arrow.</summary>
    protected GameObject Shoot(float dx, float dy)
    {
        Assert.True(Host.RunUntil(() => Status == ShootStatus.drawArrow, 900));
        Host.SetMouseButton(0, true);
        Assert.True(Host.RunUntil(() => Status == ShootStatus.aiming, 120));
        GameObject arrow = shooter.GetCurArrow();
        Transform sight = shooter.sight.transform;
        Vector3 goal = Bridle.position + new Vector3(dx, dy, 0);
        // Aim against the wind: the force shown, less the arrow's resistance, drifts it for the flight.
        float wind = float.Parse(env.txtWindForce.text, System.Globalization.CultureInfo.InvariantCulture);
        wind = Mathf.Max(0, wind - EquipDataManager.GetEquipPropData(EquipDataManager.GetCurEquipData(EquipType.arrow), PropType.windResistance));
        goal.x -= (env.windDirection == WindDirection.right ? 1 : -1) * wind * GameConfig.windCoefficient * (goal.z - arrow.transform.position.z) / shooter.arrowImplus;
        float tolerance = 0.6f * 3f / 60f * Mathf.Deg2Rad * (goal.z - sight.position.z);
        for (int i = 0; ; i++)
        {
            Vector3 from = arrow.transform.position, f = shooter.transform.forward;
            from.x = sight.position.x; from.y = sight.position.y;
            Vector3 err = goal - (from + f * ((goal.z - from.z) / f.z));
            float h = Mathf.Abs(err.x) > tolerance ? Mathf.Sign(err.x) : 0, v = Mathf.Abs(err.y) > tolerance ? Mathf.Sign(err.y) : 0;
            GameInputManager.gameInput.SetValue("MoveX", h);
            GameInputManager.gameInput.SetValue("MoveY", v);
            if (h == 0 && v == 0) break;
            Assert.True(i < 500 && Status == ShootStatus.aiming);
            Host.Frame();
        }
        Host.SetMouseButton(0, false);
        slowest = 1;
        Assert.True(Host.RunUntil(() =>
        {
            slowest = Mathf.Min(slowest, Time.timeScale);
            return arrow.transform.position.z >= Bridle.position.z - 0.05f || Status == ShootStatus.showResult;
        }, 900));
        Vector3 off = arrow.transform.position - Bridle.position;
        off.z = 0;
        if (Status == ShootStatus.shooting) Host.Collide(arrow, off.magnitude < 0.4f ? Bridle.gameObject : wall);
        Assert.Equal(ShootStatus.showResult, Status);
        return arrow;
    }
}

public class ShootTests : ShootSceneTest
{
    void StartTraining(int level) => StartLevel(GameMode.train, () =>
    {
        GameDataManager.curTrainLevel = level;           // as TrainBtn's click does
        GameLevTargetManager.ResetTargetData();
    });

    [Fact]
    public void J5_ShootAnArrow()
    {
        StartTraining(1);
        Assert.Equal(ShootStatus.showTarget, Status);    // target preview, the map camera on the range
        Assert.Equal("10m", ui.txtDistance.text);
        Assert.True(cam.mapCamera.gameObject.activeSelf && !cam.shootCamera.gameObject.activeSelf);
        ui.BeginGame();
        Assert.True(cam.shootCamera.gameObject.activeSelf && !cam.mapCamera.gameObject.activeSelf);

        GameObject arrow = Shoot(0, 0);                   // a bullseye only if the axes turned the archer
        Assert.Equal(Bridle, arrow.transform.parent);     // stuck in the target
        Assert.Equal(10, RingsManager.totalScore);        // bullseye counts 10
        Assert.Equal(1f, slowest);                        // no slow motion on a hit before the last arrow
        Assert.Equal("10/25", Text(gameUiShow, "txtRings"));
        Assert.Equal("4/5", Text(gameUiShow, "txtArrowCount"));

        Shoot(0.1f, 0);                                  // 0.1 off the centre: ring 8
        Assert.Equal(18, RingsManager.totalScore);
        GameObject missed = Shoot(0, 0.6f);              // over the face: into the wall
        Assert.Equal(wall.transform, missed.transform.parent);
        Assert.True(slowest < 0.5f);                     // a miss is always shown slowed
        Assert.Equal("18/25", Text(gameUiShow, "txtRings"));
        Assert.Equal("2/5", Text(gameUiShow, "txtArrowCount"));
        Assert.True(Host.RunUntil(() => Status == ShootStatus.drawArrow, 900));
        Assert.NotSame(missed, shooter.GetCurArrow());   // next arrow on the bow

        // Off the face but in the target's trigger: a miss, and the arrow is taken away once it is shown.
        Host.SetMouseButton(0, true);
        Assert.True(Host.RunUntil(() => Status == ShootStatus.aiming, 120));
        Host.SetMouseButton(0, false);
        GameObject outArrow = shooter.GetCurArrow();
        Assert.True(Host.RunUntil(() => outArrow.transform.position.z >= Bridle.position.z - 0.05f, 900));
        outArrow.transform.position = Bridle.position + new Vector3(0, 0.5f, 0);
        Host.Trigger(outArrow, Bridle.gameObject);
        Assert.Equal(ShootStatus.showResult, Status);
        Assert.True(Host.RunUntil(() => outArrow == null, (int)(shooter.timeWhenshowResult * 60) + 2));
    }

    [Fact]
    public void Aiming_DeadZoneKeepsTheLastTurn_AndTheAimTimeRunsOut()
    {
        StartTraining(1);
        ui.BeginGame();
        Host.SetMouseButton(0, true);
        Assert.True(Host.RunUntil(() => Status == ShootStatus.aiming, 120));
        GameInputManager.gameInput.SetValue("MoveX", 1);
        Host.Frame();
        float yaw = shooter.transform.eulerAngles.y;
        GameInputManager.gameInput.SetValue("MoveX", 0.2f);   // inside the wooden bow's dead zone (stability 20)
        Host.Frame();
        Assert.Equal(3f / 60f, (shooter.transform.eulerAngles.y - yaw + 540) % 360 - 180, 3);   // still the full turn
        GameInputManager.gameInput.SetValue("MoveX", 0);
        // Held past GameConfig.maxAimTime, the arrow leaves by itself.
        Assert.True(Host.RunUntil(() => Status != ShootStatus.aiming, 700));
        Assert.Equal(ShootStatus.shootForecast, Status);
        Assert.Equal("0", Text(gameUiShow, "txtAimTime"));
    }

    [Fact]
    public void J6_FinishALevel()
    {
        PlayerPrefs.SetInt("isMusicEnable", 0);
        StartTraining(1);
        Assert.True(CloseShown(ui.btnMusicInSet) && !CloseShown(ui.btnSoundInSet));   // the switches show the state
        ui.ClickBtnSoundInSet();
        Assert.True(CloseShown(ui.btnSoundInSet));
        ui.BeginGame();
        for (int i = 0; i < 4; i++) Shoot(0, 0);
        // The last arrow hits off the bullseye: the camera's cinematic follow times the slow motion.
        Shoot(0.06f, 0);
        Assert.True(slowest < 0.5f);
        WaitFinishPanel();
        Assert.Equal(ShootStatus.Sucess, Status);

        Assert.Equal("PASSED", Text(palFinish, "txtResult"));
        Assert.Equal("49", Text(palTargetInFinish.gameObject, "txtRingsData"));
        // Award: (rings above 6 on each arrow: 4 * 4 + 3, and 10 a star) * difficulty 1.
        Assert.Equal("49", Text(palTargetInFinish.gameObject, "txtAwardData"));
        for (int i = 1; i <= 3; i++) Assert.True(palTargetInFinish.transform.Find("tgTarget" + i).GetComponent<Toggle>().isOn);
        Assert.Equal(49, GameDataManager.gold);
        Assert.Equal("49", ui.txtGold.GetComponent<Text>().text);
        Assert.Equal(2, GameDataManager.GetUnlockTrainLev());
        Assert.Equal(3, GameDataManager.GetTrainStar(1));
        Assert.Equal(49, GameDataManager.GetTrainHisRcd(1));
        Assert.True(ui.btnContinue.gameObject.activeSelf);
        for (int i = 0; i < 3; i++) Assert.True(GameLevTargetManager.IsPassed(i));   // each announced once

        // A worse replay passes but keeps the record.
        ui.ClickBtnRestart();
        Assert.True(Host.RunUntil(() => Status == ShootStatus.showTarget, 60));
        ui.BeginGame();
        for (int i = 0; i < 5; i++) Shoot(0.1f, 0);
        WaitFinishPanel();
        Assert.Equal("PASSED", Text(palFinish, "txtResult"));
        Assert.Equal(49, GameDataManager.GetTrainHisRcd(1));
    }

    [Theory]
    [InlineData(0, new[] { 0f, 0f }, "PASSED", true)]      // 20 rings needed: two bullseyes end it early
    [InlineData(3, new[] { 0f, 0.6f }, "FAILED", false)]   // no miss allowed: the miss ends it early
    public void MissionLevel_EndsEarly_AndIsMarkedDoneOnlyWhenPassed(int poolIndex, float[] dys, string result, bool done)
    {
        StartLevel(GameMode.mission, () =>
        {
            MissionDataManager.curIndex = poolIndex;      // as the mission item's start does
            GameLevTargetManager.ResetTargetData();
        });
        int id = MissionDataManager.GetCurMissionDataId();
        ui.BeginGame();
        foreach (float dy in dys) Shoot(0, dy);
        WaitFinishPanel();
        Assert.Equal(result, Text(palFinish, "txtResult"));
        Assert.True(shooter.arrowCountManager.arrowCount > 0);   // ended with arrows left
        Assert.Equal(done, MissionDataManager.GetBitmapMission(id));
        Assert.Equal(0, GameDataManager.gold);                     // missions pay when collected
    }

    [Fact]
    public void Vibration_EndsWithTheTargetBackAtItsStart()
    {
        GameObject face = new GameObject("face");
        face.transform.position = new Vector3(0, 1.5f, 10);
        TargetMovement vibrate = new GameObject("vibrate").AddComponent<TargetMovement>();
        vibrate.target = face; vibrate.movenType = MoveType.vibrate;
        vibrate.curveMove = Curve(0, 1); vibrate.moveCycle = 0.5f;
        Host.Frame();                                      // its Start
        vibrate.ResetParam();                              // as a hit does
        vibrate.Move();
        Assert.Equal(15f, face.transform.position.z, 3);   // shaken along z
        for (int i = 0; i < 40; i++) { Host.Frame(); vibrate.Move(); }
        Assert.Equal(new Vector3(0, 1.5f, 10), face.transform.position);
        Assert.Equal(Vector3.zero, vibrate.transform.position);
    }

    [Theory]
    [InlineData(0.01f, 11)]    // inside half a ring: bullseye
    [InlineData(0.03f, 10)]
    [InlineData(0.41f, 0)]     // outside the tenth ring: a miss
    public void CalScore_RingsByDistanceFromTheCentre(float distance, int rings)
    {
        var bridle = Host.NewPrefab("bridle").AddComponent<BridleManager>();
        Assert.Equal(rings, bridle.CalScore(distance));
    }

    [Fact]
    public void Wind_ForceFromTheLevel_LessTheArrowsResistance_GrowsInChallenge()
    {
        StartTraining(3);                                   // wind 0.5 to 1.5
        float force = float.Parse(env.txtWindForce.text, System.Globalization.CultureInfo.InvariantCulture);
        Assert.InRange(force, 0.5f, 1.5f);
        Assert.Equal(force, Mathf.Floor(force * 10) / 10);
        var obj = new GameObject("drifting");
        env.AddWindOffset(obj, 2f);
        float side = env.windDirection == WindDirection.right ? 1 : -1;
        // The wooden arrow ignores 0.2 of the force; the rest times windCoefficient 0.1, for 2 s.
        Assert.Equal(side * (force - 0.2f) * 0.1f * 2f, obj.transform.position.x, 4);

        float highest = 0;
        for (int round = 0; round < 18; round++)
            for (int i = 0; i < 20; i++)
            {
                env.resetWindForceForChallenge(round);
                float w = float.Parse(env.txtWindForce.text, System.Globalization.CultureInfo.InvariantCulture);
                Assert.InRange(w, env.minWind, Mathf.Min(round / 3 + 1, GameConfig.maxWindInChallenge));
                if (round >= 12) highest = Mathf.Max(highest, w);
            }
        Assert.True(highest > 3);
    }
}
