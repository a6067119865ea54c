using System.Collections.Generic;
using System.Linq;
using GameInput;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class InputEffectsTests : GameTest
{
    /// <summary>A joystick area at the canvas origin (screen points are world points), its board 200
    /// wide (radius 100) with the knob in it, max value 2; and the InputControl that reads the axes.</summary>
    static VirtualJoy BuildJoy(VirtualJoy.ControlType type, VirtualJoy.AxesType axes = VirtualJoy.AxesType.Both)
    {
        VirtualJoy joy = null;
        Host.RegisterScene("Game", () =>
        {
            GameObject area = new GameObject("JoyArea", typeof(RectTransform));
            GameObject board = new GameObject("joyboard");
            board.transform.SetParent(area.transform, false);
            board.AddComponent<Image>().rectTransform.sizeDelta = new Vector2(200, 200);
            GameObject knob = new GameObject("joy");
            knob.transform.SetParent(board.transform, false);
            knob.AddComponent<Image>();
            joy = area.AddComponent<VirtualJoy>();
            joy.joyboard = board;
            joy.joy = knob;
            joy.controlType = type;
            joy.axesUse = axes;
            joy.axesValueMax = 2f;
            new GameObject("InputControl").AddComponent<AlbeVex.InputControl>();
        });
        Host.LoadScene("Game");
        Host.Frame();
        return joy;
    }

    static PointerEventData Pointer(int id, float x, float y) =>
        new PointerEventData(null) { pointerId = id, pressPosition = new Vector2(x, y), position = new Vector2(x, y) };

    static void Finger(float x, float y)
    {
        Host.SetTouches(new Touch { fingerId = 0, position = new Vector2(x, y), phase = TouchPhase.Moved });
        Host.Frame();
    }

    static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);
    static void AssertAxes(float x, float y) =>
        AssertNear(new Vector3(x, y, 0), new Vector3(GameInputManager.GetAxis("MoveX"), GameInputManager.GetAxis("MoveY"), 0));

    [Fact]
    public void J15_Input()
    {
        VirtualJoy joy = BuildJoy(VirtualJoy.ControlType.Swipe);
        Transform board = joy.joyboard.transform;
        joy.OnPointerDown(Pointer(0, 300, 200));
        AssertNear(new Vector3(300, 200, 0), board.localPosition);

        // Offset (30, 40) of radius 100, times max 2; the knob sits under the finger.
        Finger(330, 240);
        AssertAxes(0.6f, 0.8f);
        AssertNear(new Vector3(330, 240, 0), joy.joy.transform.position);

        // 130 to the right: the board is dragged 30 along and the knob stays at the radius.
        Finger(430, 200);
        AssertAxes(2f, 0f);
        AssertNear(new Vector3(330, 200, 0), board.localPosition);

        // Another finger's release changes nothing; this finger's release writes zeros and resets the board.
        joy.OnPointerUp(Pointer(1, 0, 0));
        Finger(430, 200);
        AssertAxes(2f, 0f);
        joy.OnPointerUp(Pointer(0, 430, 200));
        AssertAxes(0f, 0f);
        AssertNear(Vector3.zero, board.localPosition);

        // KeyMouse mode reads Unity's axes.
        GameInputManager.SwitchInputType(GameInputManager.GameInputType.KeyMouse);
        Host.SetAxis("MoveX", -0.25f);
        Host.SetAxis("MoveY", 1f);
        Host.Frame();
        AssertAxes(-0.25f, 1f);
    }

    [Theory]
    [InlineData(VirtualJoy.ControlType.Absolute, VirtualJoy.AxesType.Horizontal, 1.2f, 0f)]
    [InlineData(VirtualJoy.ControlType.Relative, VirtualJoy.AxesType.Vertical, 0f, -1.6f)]
    public void VirtualJoy_AbsoluteAndRelativePinTheKnobAtTheRadius(VirtualJoy.ControlType type, VirtualJoy.AxesType axes, float x, float y)
    {
        VirtualJoy joy = BuildJoy(type, axes);
        joy.OnPointerDown(Pointer(0, 300, 200));
        // Absolute keeps the board at its rest place, Relative moves it under the press.
        Vector3 center = type == VirtualJoy.ControlType.Absolute ? Vector3.zero : new Vector3(300, 200, 0);

        // 150 out along (0.6, -0.8): the knob is pinned 100 out on that line, the board stays; the
        // unused axis reads 0.
        Finger(center.x + 90, center.y - 120);
        AssertAxes(x, y);
        AssertNear(center, joy.joyboard.transform.localPosition);
        AssertNear(center + new Vector3(60, -80, 0), joy.joy.transform.position);
    }

    [Fact]
    public void J16_SceneEffects()
    {
        GameObjShake shake = null;
        GameObject mountain = null, rock = null;
        Host.RegisterScene("Game", () =>
        {
            GameObject cam = new GameObject("Main Camera");
            cam.transform.localPosition = new Vector3(1, 2, 3);
            shake = cam.AddComponent<GameObjShake>();
            mountain = new GameObject("Mountain");
            mountain.AddComponent<MeshRenderer>();
            mountain.AddComponent<Mountain>();
            rock = new GameObject("ExtraObj");
            rock.AddComponent<ExtraObjManager>();
        });
        Host.LoadScene("Game");
        Host.Frame();
        Assert.Equal(2800, mountain.GetComponent<MeshRenderer>().material.renderQueue);

        // Half a second of shaking around the rest place, both ways on x and y, within shakeAmount.
        Vector3 rest = new Vector3(1, 2, 3);
        shake.BeginShake(0.5f);
        List<Vector3> offsets = new List<Vector3>();
        for (int i = 0; i < 29; i++)
        {
            Host.Frame();
            offsets.Add(shake.transform.localPosition - rest);
        }
        Assert.All(offsets, o => Assert.True(Mathf.Abs(o.x) <= 0.7f && Mathf.Abs(o.y) <= 0.7f && o.z == 0, o.ToString()));
        Assert.True(offsets.Min(o => o.x) < 0 && offsets.Max(o => o.x) > 0);
        Assert.True(offsets.Min(o => o.y) < 0 && offsets.Max(o => o.y) > 0);
        Host.Frames(3);
        AssertNear(rest, shake.transform.localPosition);
        // Between shakes the object is free to move.
        shake.transform.localPosition = new Vector3(4, 5, 6);
        Host.Frame();
        AssertNear(new Vector3(4, 5, 6), shake.transform.localPosition);

        // Every collision and trigger contact is logged.
        GameObject arrow = new GameObject("Arrow");
        Host.Collide(rock, arrow);
        Host.Trigger(rock, arrow);
        Assert.Equal(2, Host.LogMessages.Count(m => m == "something hit me!"));
    }
}
