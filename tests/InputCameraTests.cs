/*
 * Drives input-handling and camera components the way a running game would. Each step sets the
 * emulated Input state or sends an EventSystem pointer event, then runs one engine frame. Event
 * handlers append readable strings to a log, so a whole gesture sequence is checked in one ordered
 * comparison. The camera tests build the scene the player builds for a camera script and read the
 * private state machine through reflection. They end by destroying the component to show it stops
 * reacting while its target survives.
 */
using System.Collections.Generic;
using Summoner;
using Summoner.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class InputCameraTests
{
    /// <summary>Runs one frame with the input the action gives it.</summary>
    private static void Frame(System.Action input = null)
    {
        // Input is set before RunFrame so the frame's scripts see it in that same frame.
        input?.Invoke();
        Engine.RunFrame();
    }

    private static List<string> Record(MTGManager m)
    {
        var log = new List<string>();
        // Vectors print with two decimals, which is the form the expected logs use.
        m.TouchDownEvent += p => log.Add("down " + p);
        m.TouchMoveEvent += p => log.Add("move " + p);
        m.TouchMoveDeltaEvent += d => log.Add("delta " + d);
        m.TouchUpEvent += p => log.Add("up " + p);
        m.TouchTapEvent += p => log.Add("tap " + p);
        m.DoubleTouchEvent += p => log.Add("double " + p);
        m.TouchFlickEvent += v => log.Add("flick");
        m.TouchFlickDeltaEvent += d => log.Add("flickdelta " + d);
        m.TouchPinchEvent += d => log.Add("pinch " + d);
        m.TouchCancelEvent += p => log.Add("cancel " + p);
        m.BackButtonEvent += () => log.Add("back");
        m.HomeButtonEvent += () => log.Add("home");
        m.PitchYawRollEvent += e => log.Add("gyro " + e);
        return log;
    }

    [Fact]
    public void MTGManager_raises_desktop_events_from_the_mouse()
    {
        Scene.New();
        MTGManager manager = MTGManager.Instance;
        List<string> log = Record(manager);
        // An empty first frame lets the manager set up before any input arrives.
        Frame();
        // A press released after a 10-pixel move reports down, move and delta, then a tap before
        // the up.
        Frame(() => Input.PressMouse(new Vector2(100, 100)));
        Frame(() => Input.MoveMouse(new Vector2(110, 100)));
        Frame(() => Input.ReleaseMouse(new Vector2(110, 100)));
        // A press 2 pixels from the tap, on the very next frame, counts as a double touch, with no
        // second tap.
        Frame(() => Input.PressMouse(new Vector2(112, 100)));
        Frame(() => Input.ReleaseMouse(new Vector2(112, 100)));
        // A 200-pixel move ends as a flick with its delta instead of a tap.
        Frame(() => Input.PressMouse(new Vector2(300, 300)));
        Frame(() => Input.ReleaseMouse(new Vector2(500, 300)));
        // Releasing at x = -5, off the screen, cancels the touch; no up and no tap follow.
        Frame(() => Input.PressMouse(new Vector2(10, 10)));
        Frame(() => Input.ReleaseMouse(new Vector2(-5, 10)));
        // A wheel step of 2 is reported as a pinch of 20. Escape is the back button and Home is
        // the home button.
        Frame(() => Input.Scroll(2));
        Frame(() => Input.PressKey(KeyCode.Escape));
        for (int i = 0; i < 7; i++) Frame();
        Frame(() => Input.PressKey(KeyCode.Home));
        Assert.Equal(new[]
        {
            "down (100.00, 100.00)", "move (110.00, 100.00)", "delta (10.00, 0.00)", "tap (110.00, 100.00)", "up (110.00, 100.00)",
            "down (112.00, 100.00)", "double (112.00, 100.00)", "up (112.00, 100.00)",
            "down (300.00, 300.00)", "move (500.00, 300.00)", "delta (200.00, 0.00)", "flick", "flickdelta (200.00, 0.00)", "up (500.00, 300.00)",
            "down (10.00, 10.00)", "move (-5.00, 10.00)", "delta (-15.00, 0.00)", "cancel (-5.00, 10.00)",
            "pinch 20", "back", "home",
        }, log);
    }

    [Fact]
    public void MTGManager_raises_touch_events_on_mobile_and_gyro_events_on_a_device_with_one()
    {
        Scene.New();
        Application.isMobilePlatform = true;
        SystemInfo.supportsGyroscope = SystemInfo.supportsAccelerometer = true;
        MTGManager manager = MTGManager.Instance;
        List<string> log = Record(manager);
        Frame();
        Assert.True(manager.GyroEnabled);
        // Clearing drops anything logged while the manager set up, so only the next two frames are
        // compared. The gyro reading is reported on both of them.
        log.Clear();
        Frame(() => { Input.SetGyro(new Vector3(10, 20, 0)); Input.SetTouch(0, TouchPhase.Began, new Vector2(50, 50)); });
        Frame(() => Input.SetTouch(0, TouchPhase.Ended, new Vector2(52, 50)));
        Assert.Equal(new[] { "down (50.00, 50.00)", "gyro (10.00, 20.00, 0.00)", "tap (52.00, 50.00)", "up (52.00, 50.00)", "gyro (10.00, 20.00, 0.00)" }, log);
    }

    [Fact]
    public void TouchInput_pinches_once_a_frame_and_drags_on_from_where_the_finger_is()
    {
        Scene.New();
        Application.isMobilePlatform = true;
        var touch = new TouchInput();
        var log = new List<string>();
        touch.TouchPinchEvent += d => log.Add("pinch " + d);
        touch.TouchMoveDeltaEvent += d => log.Add("delta " + d);
        touch.OnInit();
        // OnInit and OnUpdate are called by hand, before each RunFrame. Two fingers 100 pixels
        // apart move to 120 apart: that gives one pinch of 20 and no drag delta while both fingers
        // are down.
        Frame(() => { Input.SetTouch(0, TouchPhase.Began, new Vector2(100, 100)); Input.SetTouch(1, TouchPhase.Began, new Vector2(200, 100)); touch.OnUpdate(); });
        Frame(() => { Input.SetTouch(0, TouchPhase.Moved, new Vector2(90, 100)); Input.SetTouch(1, TouchPhase.Moved, new Vector2(210, 100)); touch.OnUpdate(); });
        Frame(() => { Input.SetTouch(1, TouchPhase.Ended, new Vector2(210, 100)); touch.OnUpdate(); });
        // Finger 1 has lifted, and finger 0 moves from 90 to 95. The delta is 5, measured from
        // where the finger was, not from its first touch at 100.
        Frame(() => { Input.SetTouch(0, TouchPhase.Moved, new Vector2(95, 100)); touch.OnUpdate(); });
        Assert.Equal(new[] { "pinch 20", "delta (5.00, 0.00)" }, log);
    }

    /// <summary>A camera scene as the player builds it: the main camera and a target with a renderer.</summary>
    private static T CameraScene<T>(out GameObject camera, out Transform target) where T : MonoBehaviour
    {
        // Mirrors the player's camera setup. The component is added while its object is inactive,
        // and gets its private _Target before activation starts it.
        Scene.New();
        camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 1f, -10f);
        var scene = new GameObject("scene");
        scene.SetActive(false);
        T util = scene.AddComponent<T>();
        target = new GameObject("Target", typeof(MeshRenderer)).transform;
        typeof(T).GetField("_Target", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(util, target);
        scene.SetActive(true);
        return util;
    }

    private static CameraMode Mode(object util)
    {
        // Reads the current state of the component's private _fsm.
        return ((FsmLitFactory<CameraMode>)util.GetType().GetField("_fsm", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(util)).curState;
    }

    [Fact]
    public void Camera3DRPGUtil_focuses_orbits_zooms_shakes_and_resets()
    {
        var rpg = CameraScene<Camera3DRPGUtil>(out GameObject camera, out Transform target);
        int focused = 0;
        var distances = new List<float>();
        rpg.onFocused += () => focused++;
        rpg.onDistanceChanged += distances.Add;
        // A shake during the opening focus plays over it, and the focus still ends in Follow.
        Scene.Capture(() => { Frame(); rpg.Shake(); for (int i = 0; i < 120 && focused == 0; i++) Frame(); });
        Assert.Equal(1, focused);
        Assert.Equal(CameraMode.Follow, Mode(rpg));
        // The focus ends with the camera at TargetPos.
        Assert.True(Vector3.Distance(camera.transform.position, rpg.TargetPos) < 0.01f);

        // After this drag XAngle is 40. Scrolling -5 then sets the distance to 7, and a large
        // scroll stops at MaxValue, which onDistanceChanged also reports.
        Frame(() => Input.PressMouse(new Vector2(500, 500)));
        Frame(() => Input.MoveMouse(new Vector2(600, 400)));
        Frame(() => Input.ReleaseMouse(new Vector2(600, 400)));
        Assert.Equal(40f, rpg.XAngle);
        Frame(() => Input.Scroll(-5));
        Assert.Equal(7f, rpg.CurValue, 3);
        Frame(() => Input.Scroll(-50));
        Frame();
        Assert.Equal(rpg.MaxValue, rpg.CurValue);
        Assert.Contains(rpg.MaxValue, distances);

        rpg.Shake();
        Frame();
        // Reset restores distance 10 and angle 30. A scroll afterwards changes the distance while
        // the mode stays Follow.
        rpg.Reset();
        Assert.Equal(10f, rpg.CurValue);
        Assert.Equal(30f, rpg.XAngle);
        Frame(() => Input.Scroll(1));
        Assert.Equal(CameraMode.Follow, Mode(rpg));
        Assert.NotEqual(10f, rpg.CurValue);

        // Destroyed in play, the camera keeps the caller's target and hears no more input.
        Object.Destroy(rpg);
        Frame();
        float last = rpg.CurValue;
        Frame(() => Input.Scroll(1));
        Assert.Equal(last, rpg.CurValue);
        // target == null uses Unity's overloaded equality, so this checks the target was not
        // destroyed together with the camera script.
        Assert.False(target == null);
    }

    [Fact]
    public void CameraRTSUtil_follows_zooms_focuses_and_waits()
    {
        var rts = CameraScene<CameraRTSUtil>(out GameObject camera, out Transform target);
        // Ninety frames let the camera settle; the target then moves to x = 5, and ninety more
        // frames let the camera follow it there.
        for (int i = 0; i < 90; i++) Frame();
        target.position = new Vector3(5f, 0f, 0f);
        for (int i = 0; i < 90; i++) Frame();
        Assert.Equal(5f, rts.TargetPos.x, 3);
        Assert.Equal(5f, camera.transform.position.x, 1);
        // A scroll of 5 leaves the distance at 5; after Reset, a scroll of 5 takes 5 off whatever
        // distance Reset gave.
        Frame(() => Input.Scroll(5));
        Assert.Equal(5f, rts.CurValue, 3);

        int focused = 0;
        rts.onFocused += () => focused++;
        // With Smooth off, the focus finishes within two frames, fires onFocused once and returns
        // to Follow.
        rts.Smooth = false;
        rts.FocusTarget();
        Assert.Equal(CameraMode.Focus, Mode(rts));
        Frame();
        Frame();
        Assert.Equal(1, focused);
        Assert.Equal(CameraMode.Follow, Mode(rts));

        // msg_enter_delay switches the camera to Wait as soon as it is broadcast, and
        // msg_exit_delay returns it to Follow.
        MSG.Broadcast("msg_enter_delay");
        Assert.Equal(CameraMode.Wait, Mode(rts));
        rts.Shake();
        for (int i = 0; i < 30; i++) Frame();
        MSG.Broadcast("msg_exit_delay");
        Assert.Equal(CameraMode.Follow, Mode(rts));
        rts.Shake();
        Frame();
        rts.Reset();
        float distance = rts.CurValue;
        Frame(() => Input.Scroll(5));
        Assert.Equal(CameraMode.Follow, Mode(rts));
        Assert.Equal(distance - 5f, rts.CurValue, 3);

        Object.Destroy(rts);
        Frame();
        float last = rts.CurValue;
        Frame(() => Input.Scroll(5));
        // After Destroy, neither the scroll nor the delay message changes the distance or the
        // mode.
        MSG.Broadcast("msg_enter_delay");
        Assert.Equal(last, rts.CurValue);
        Assert.Equal(CameraMode.Follow, Mode(rts));
        Assert.False(target == null);
        Engine.Quit();
    }

    [Fact]
    public void CameraView_and_range_checks_tell_inside_from_outside()
    {
        Scene.New();
        var camera = new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>();
        var view = camera.gameObject.AddComponent<CameraView>();
        view.Camera = camera;
        // The default camera sits at the origin looking along +z. A box 5 ahead is in render and
        // view range, and one behind is out of render range. One 11 ahead is outside the view
        // range but inside the preload range.
        var near = new Bounds(new Vector3(0f, 0f, 5f), Vector3.one);
        var middle = new Bounds(new Vector3(0f, 0f, 11f), Vector3.one);
        var behind = new Bounds(new Vector3(0f, 0f, -5f), Vector3.one);
        Assert.True(view.CheckInRenderRange(near));
        Assert.False(view.CheckInRenderRange(behind));
        Assert.True(view.CheckInViewRange(near));
        Assert.False(view.CheckInViewRange(middle));
        Assert.True(view.CheckInPreloadRange(middle));
        Assert.True(RangeDetectUtil.CheckInRenderRange(camera, near));
        Assert.False(RangeDetectUtil.CheckInRenderRange(camera, new Bounds(new Vector3(50f, 0f, 5f), Vector3.one)));
        Assert.False(RangeDetectUtil.CheckInPreloadRange(camera, 70f, 2f, 12f, new Bounds(new Vector3(0f, 0f, 20f), Vector3.one)));
        // The first corner list lies on the near plane and the second on the far plane, as their z
        // values show.
        List<Vector3[]> corners = RangeDetectUtil.CameraFrustumRange(camera.projectionMatrix * camera.worldToCameraMatrix);
        Assert.Equal(camera.nearClipPlane, corners[0][0].z, 3);
        Assert.InRange(corners[1][2].z, camera.farClipPlane - 1f, camera.farClipPlane + 1f);

        // A box straight ahead projects to a rectangle centred on the screen's horizontal middle.
        Rect screen = camera.BoundsToScreenRect(near);
        Assert.Equal(Screen.width / 2f, screen.center.x, 1);
        Assert.True(screen.width > 0f);
        camera.orthographic = true;
        camera.transform.position = new Vector3(3f, 2f, -10f);
        // In orthographic mode, the screen's right edge at mid-height maps to the camera's x plus
        // orthographicSize × aspect, and to the camera's own y.
        Vector3 world = camera.ScreenToWorldPos2D(new Vector2(Screen.width, Screen.height / 2f));
        Assert.Equal(3f + camera.orthographicSize * camera.aspect, world.x, 3);
        Assert.Equal(2f, world.y, 3);
        // On a 16:9 view a box 3 wide needs half a height of 3 / (16/9) / 2; one 3 tall needs 1.5.
        Assert.Equal(0.845f, camera.GetCameraMaxSize2D(new Bounds(Vector3.zero, new Vector3(3f, 1f, 1f))), 3);
        Assert.Equal(1.5f, camera.GetCameraMaxSize2D(new Bounds(Vector3.zero, new Vector3(1f, 3f, 1f))), 3);
        // A box centred at (3, 2) gives a world rectangle centred at (3, 2).
        Rect worldRect = camera.InWorldRect2D(new Bounds(new Vector3(3f, 2f, 0f), new Vector3(2f, 2f, 2f)));
        Assert.Equal(3f, worldRect.center.x, 3);
        Assert.Equal(2f, worldRect.center.y, 3);
    }

    private static GameObject Canvas()
    {
        // Unlike the player's canvas, this one has no CanvasScaler.
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        return canvas;
    }

    [Fact]
    public void Joystick_moves_with_the_pointer_and_springs_back()
    {
        Scene.New();
        GameObject canvas = Canvas();
        var area = Prefabs.UI("Area", canvas.transform, typeof(Image), typeof(Joystick));
        var stick = area.GetComponent<Joystick>();
        stick.background = (RectTransform)Prefabs.UI("Background", area.transform, typeof(Image)).transform;
        stick.controller = (RectTransform)Prefabs.UI("Knob", stick.background, typeof(Image)).transform;
        stick.responseClick = true;
        var moves = new List<JoystickData>();
        int downs = 0, ups = 0, longs = 0;
        stick.onTouchDown += () => downs++;
        stick.onTouchMove += d => moves.Add(new JoystickData { angle = d.angle, power = d.power });
        stick.onTouchUp += () => ups++;
        stick.onStartLongPress += () => longs++;
        Frame();
        Vector3 home = stick.controller.localPosition;

        // Dragging 200 pixels straight up from the press gives angle 90 and full power, and moves
        // the knob 200 up. Holding for 12 frames raises one long press.
        EventSystem.PointerDown(area, new Vector2(300, 300));
        EventSystem.PointerDrag(area, new Vector2(300, 500));
        Assert.Equal(1, downs);
        Assert.Equal(90f, moves[0].angle, 3);
        Assert.Equal(1f, moves[0].power, 3);
        Assert.True(home + new Vector3(0f, 200f, 0f) == stick.controller.localPosition);
        for (int i = 0; i < 12; i++) Frame();
        Assert.Equal(1, longs);
        // After release, the knob is back home within six frames.
        EventSystem.PointerUp(area, new Vector2(300, 500));
        Assert.Equal(1, ups);
        for (int i = 0; i < 6; i++) Frame();
        Assert.True(home == stick.controller.localPosition);

        stick.useKeyboard = true;
        // With the keyboard on, a Horizontal axis of -1 points the stick at 180 degrees. Returning
        // the axis to 0 counts as a second release.
        Frame(() => Input.SetAxis("Horizontal", -1f));
        Assert.Equal(180f, moves[moves.Count - 1].angle, 3);
        Frame(() => Input.SetAxis("Horizontal", 0f));
        Assert.Equal(2, ups);

        // Switched off, the stick ignores presses and drags.
        stick.Enabled = false;
        int moved = moves.Count, pressed = downs;
        EventSystem.PointerDown(area, new Vector2(300, 300));
        EventSystem.PointerDrag(area, new Vector2(300, 500));
        Assert.Equal(pressed, downs);
        Assert.Equal(moved, moves.Count);
        Assert.True(home == stick.controller.localPosition);
    }

    [Fact]
    public void LongPressButton_tells_a_click_from_a_long_press_and_repeats()
    {
        Scene.New();
        var button = Prefabs.UI("Fire", Canvas().transform, typeof(Image), typeof(LongPressButton)).GetComponent<LongPressButton>();
        var log = new List<string>();
        button.onClick.AddListener(() => log.Add("click"));
        button.onLongPress.AddListener(() => log.Add("long"));
        button.onRelease.AddListener(() => log.Add("release"));
        button.onRepeated.AddListener(() => log.Add("repeat"));
        Frame();
        // A press released after one frame is a click. A press held 40 frames gives a long press
        // and then a release. With repeat on, holding 9 frames fires repeat twice and logs neither
        // click nor release.
        EventSystem.PointerDown(button.gameObject, Vector2.zero);
        Frame();
        EventSystem.PointerUp(button.gameObject, Vector2.zero);
        EventSystem.PointerDown(button.gameObject, Vector2.zero);
        for (int i = 0; i < 40; i++) Frame();
        EventSystem.PointerUp(button.gameObject, Vector2.zero);
        button.repeat = true;
        EventSystem.PointerDown(button.gameObject, Vector2.zero);
        for (int i = 0; i < 9; i++) Frame();
        EventSystem.PointerUp(button.gameObject, Vector2.zero);
        Assert.Equal(new[] { "click", "long", "release", "repeat", "repeat" }, log);
    }

    [Fact]
    public void Click_forwards_drags_and_scrolls_to_its_scroll_rect()
    {
        Scene.New();
        var scroll = Prefabs.UI("Scroll", Canvas().transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
        ((RectTransform)scroll.transform).sizeDelta = new Vector2(100f, 100f);
        var content = (RectTransform)Prefabs.UI("Content", scroll.transform).transform;
        content.sizeDelta = new Vector2(100f, 500f);
        scroll.content = content;
        // NonDrawingGraphic's mesh is left with no vertices, as the check below shows.
        var item = Prefabs.UI("Item", content, typeof(NonDrawingGraphic), typeof(Click)).GetComponent<Click>();
        item.PointerDown = new UnityEngine.Events.UnityEvent();
        item.PointerUp = new UnityEngine.Events.UnityEvent();
        var log = new List<string>();
        item.PointerDown.AddListener(() => log.Add("down"));
        item.PointerUp.AddListener(() => log.Add("up"));
        Frame();

        // A plain press and release reaches the item as down and up. A press that turns into a
        // drag gives no up; the 100-pixel drag moves the content instead.
        EventSystem.PointerDown(item.gameObject, new Vector2(50, 50));
        EventSystem.PointerUp(item.gameObject, new Vector2(50, 50));
        EventSystem.PointerDown(item.gameObject, new Vector2(50, 50));
        EventSystem.PointerDrag(item.gameObject, new Vector2(50, 150));
        EventSystem.PointerUp(item.gameObject, new Vector2(50, 150));
        Assert.Equal(new[] { "down", "up", "down" }, log);
        Assert.Equal(100f, content.anchoredPosition.y);
        // A wheel delta of -30 moves the content from 100 to 110.
        EventSystem.Scroll(item.gameObject, new Vector2(0f, -30f));
        Assert.Equal(110f, content.anchoredPosition.y);
        var vh = new VertexHelper();
        typeof(NonDrawingGraphic).GetMethod("OnPopulateMesh", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(item.GetComponent<NonDrawingGraphic>(), new object[] { vh });
        Assert.Equal(0, vh.currentVertCount);

        var optimizer = item.gameObject.AddComponent<ScrollOptimizer>();
        optimizer.UINameList.Add("Chess");
        // With a single name in UINameList, PrefabName is that name.
        Assert.Equal("Chess", optimizer.PrefabName);
    }
}
