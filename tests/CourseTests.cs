using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static MenuSceneKit;

public class CourseTests : GameTest
{
    GameCourseManager course;
    ShootManager shoot;
    Text prompt;

    /// <summary>The tutorial part of a game scene: the GameCourseManager's panels, and the shooter it watches.
    /// The rest of the game scene is not built, so the shooter (and its camera rig) are inactive: the test
    /// moves the shoot status as ShootManager does (beginShoot on a press, aiming after a full draw).</summary>
    void BuildCourseScene()
    {
        GameObject player = Obj("ShootPlayer"); player.SetActive(false);
        shoot = player.AddComponent<ShootManager>();
        shoot.cameraController = Obj("CameraController"); shoot.cameraController.SetActive(false);
        CameraManager cams = shoot.cameraController.AddComponent<CameraManager>();
        cams.shootPlayer = player;
        cams.mapCamera = Ui<Camera>("MapCamera", cams.transform); cams.shootCamera = Ui<Camera>("AimCamera", cams.transform);

        course = Ui<GameCourseManager>("palCourse");
        course.shootManager = shoot;
        course.txtFlow = Ui<Text>("txtFlow");
        Transform r = course.transform;
        prompt = Ui<Text>("txtCoursePrompt", Ui<Image>("palCoursePrompt", r).transform);
        GameObject op = Obj("operatioobj", Ui<Image>("palOperation", r).transform);
        Ui<Image>("imgFinger", op.transform); Ui<Image>("imgPoint", op.transform); op.AddComponent<CircleMovement>();
        Ui<Image>("palCourseMask", r);
    }

    void Play(int level)
    {
        StartGame();
        GameDataManager.gameMode = GameMode.train;
        GameDataManager.curTrainLevel = level;
        Go("TrainLevel", BuildCourseScene);
        Host.Frame();
    }

    /// <summary>A press (ShootManager begins the shot), a release, or a frame with no change.</summary>
    void Input(bool? press)
    {
        if (press == true) { if (shoot.getShootStatus() == ShootStatus.idle) shoot.beginShoot(); Host.SetMouseButton(0, true); }
        if (press == false) Host.SetMouseButton(0, false);
        Host.Frame();
    }

    string Step(int id, int step) => GameCourseDataManager.GetCourseData(id).steps[step - 1].desc;
    bool Shown(string panel) => course.transform.Find(panel).gameObject.activeSelf;

    [Fact]
    public void J7_Tutorials()
    {
        // First play: the shooting tutorial. Drawing pauses the shot at step 1.
        Play(1);
        Assert.False(Shown("palCoursePrompt"));
        Input(true);
        Assert.Equal(ShootStatus.coursePause, shoot.getShootStatus());
        Assert.Equal(Step(1, 1), prompt.text);
        Input(null);
        Assert.Equal(Step(1, 1), prompt.text);
        Input(false);                                      // release: the draw begins again, with the aim prompt
        Assert.Equal(ShootStatus.drawArrow, shoot.getShootStatus());
        Assert.Equal(Step(1, 2), prompt.text);
        Assert.True(Shown("palOperation"));
        Input(true);
        Assert.Equal(Step(1, 3), prompt.text);
        Input(false);                                      // let go before the full draw: back to step 2
        Assert.Equal(Step(1, 2), prompt.text);
        Input(true);
        shoot.setShootStatus(ShootStatus.aiming);          // full draw
        Input(false);                                      // the shot: the tutorial is over and saved
        Assert.True(course == null);
        Assert.True(GameCourseDataManager.GetBitmapCourse(0));

        // A level with a moving target and wind: the moving-target tutorial first, in one step.
        Restart();
        Play(8);
        Input(true);
        Assert.Equal(ShootStatus.coursePause, shoot.getShootStatus());
        Assert.Equal(Step(3, 1), prompt.text);
        Input(false);
        Assert.Equal(ShootStatus.drawArrow, shoot.getShootStatus());
        Assert.True(course == null);

        // Next time the wind tutorial, which lights up the wind readout until the release.
        Restart();
        Play(8);
        Input(true);
        Assert.Equal(Step(2, 1), prompt.text);
        GameObject mask = course.transform.Find("palCourseMask").gameObject;
        Transform flow = course.txtFlow.transform;
        Assert.True(mask.activeSelf);
        Host.Frames(20);
        Assert.True(flow.localScale.x > 1.1f);
        Input(false);
        Assert.Equal(Vector3.one, flow.localScale);
        Assert.False(mask.activeSelf);
        Assert.True(course == null);
        Assert.Equal(new[] { 0b111 }, PlayerPrefsX.GetIntArray("mapsetCourse"));

        // All done: no tutorial on any level.
        Restart();
        Play(8);
        Assert.True(course == null);
    }
}
