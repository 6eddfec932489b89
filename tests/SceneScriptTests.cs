/*
 * Drives the player's scenes and components without a screen and checks what they build, move or
 * print. Some cases play a named scene through Scene.Play with command-line style options and
 * search its text dump. Others start an empty scene with Scene.New, add components, step time with
 * Scene.Frames and read transforms, meshes or logs. Two cases change process-wide state
 * (Console.Error and Screen.dpi) and set it back before they end.
 */
using System.Collections.Generic;
using System.Linq;
using Servers;
using SRF.UI;
using Summoner;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SceneScriptTests
{
    [Fact]
    public void uGUITest_builds_its_controls_on_a_canvas()
    {
        // Removing carriage returns lets the multi-line expectations below, written with plain
        // newlines, match on any platform.
        string dump = Scene.Play("Summoner.uGUITest", "--frames", "1", "--dump").Replace("\r", "");
        // The leading newline and the two-space indent pin Button at the first depth under its
        // root. The four-space Text line that follows at once is its child, placed at the same
        // point.
        Assert.Contains("\n  Button (960.00, 1060.00, 0.00) | Image (none) | Button\n    Text (960.00, 1060.00, 0.00) | Text \"Enter\"", dump);
        Assert.Contains("Slider 0\n", dump);
        Assert.Contains("  Scrollbar#2 ", dump);
        Assert.Contains("Toggle on", dump);
        Assert.Contains("  Processbar (1010.00, 700.00, 0.00) | Slider 0.5", dump);
        Assert.Contains("Dropdown 1 \"Test B\"", dump);
        Assert.Contains("Text \"Item_30\"", dump);
        Assert.Contains("  Radial360Bar (100.00, 530.00, 0.00) | Image (none) fill 0.23", dump);
    }

    [Fact]
    public void UGuiUtil_SetAnchor_keeps_a_control_in_place()
    {
        Scene.New();
        UGUI.Canvas();
        Image image = UGUI.Image(new Rect(100, 200, 300, 100));
        RectTransform rt = image.rectTransform;
        // Both corners are taken in world space before re-anchoring, so the asserts below show
        // whether SetAnchor changed the offsets to make up for the new anchors.
        Vector3 min = rt.TransformPoint(rt.rect.min), max = rt.TransformPoint(rt.rect.max);
        UGuiUtil.SetAnchor(ref rt, LayoutMode.Stretch, LayoutMode.Min);
        // Stretch sets x anchors to 0 and 1, while Min on the vertical axis puts both y anchors at
        // 1.
        Assert.Equal(new Vector2(0f, 1f), rt.anchorMin);
        Assert.Equal(new Vector2(1f, 1f), rt.anchorMax);
        // The == operator is used because Unity's Vector3 == compares within a small tolerance,
        // and re-anchoring can leave float error.
        Assert.True(min == rt.TransformPoint(rt.rect.min), min + " " + rt.TransformPoint(rt.rect.min));
        Assert.True(max == rt.TransformPoint(rt.rect.max), max + " " + rt.TransformPoint(rt.rect.max));

        rt.pivot = new Vector2(0f, 1f);
        rt.sizeDelta = new Vector2(40f, 30f);
        // With the trailing flags false and true, the 40 by 30 size set just before is dropped and
        // both offsets end at zero, so the rect matches its anchors exactly.
        UGuiUtil.SetAnchor(ref rt, LayoutMode.Stretch, LayoutMode.Stretch, false, true);
        Assert.Equal(Vector2.zero, rt.offsetMin);
        Assert.Equal(Vector2.zero, rt.offsetMax);
    }

    [Fact]
    public void UGUI_panels_fill_their_parent_and_scrollbars_line_the_view_edges()
    {
        Scene.New();
        UGUI.Canvas();
        Image parent = UGUI.Image(new Rect(100, 200, 300, 100));
        RectTransform panel = UGUI.Panel(parent.rectTransform).rectTransform;
        // Rect and position both match, so the panel covers its parent exactly.
        Assert.Equal(parent.rectTransform.rect, panel.rect);
        Assert.True(parent.rectTransform.position == panel.position, panel.position.ToString());

        // The last argument is the scrollbar thickness. Worked: the view is 300 by 200 and the
        // thickness is 20. The bottom bar is then 280 by 20 and the right bar 20 by 180, so the
        // two never share the bottom-right corner.
        ScrollRect view = UGUI.ScrollView(new Rect(100, 200, 300, 200), 20);
        RectTransform rt = (RectTransform)view.transform;
        RectTransform bottom = (RectTransform)view.horizontalScrollbar.transform, right = (RectTransform)view.verticalScrollbar.transform;
        Assert.True(rt.TransformPoint(rt.rect.min) == bottom.TransformPoint(bottom.rect.min));
        Assert.Equal(new Vector2(280f, 20f), bottom.rect.size);
        Assert.True(rt.TransformPoint(rt.rect.max) == right.TransformPoint(right.rect.max));
        Assert.Equal(new Vector2(20f, 180f), right.rect.size);
    }

    [Fact]
    public void CurveLib_lists_each_easing_but_punch_with_an_eight_digit_id()
    {
        var lib = ScriptableObject.CreateInstance<CurveLib>();
        lib.Reset();
        // Assert.Equal on sequences also checks order, so the list must follow the enum's declared
        // order with only punch left out.
        Assert.Equal(System.Enum.GetNames(typeof(EaseType)).Where(n => n != "punch"), lib.CurveList.Select(c => c.Name));
        // Each id is exactly eight digits and never starts with zero. The next line proves that no
        // id repeats.
        Assert.All(lib.CurveList, c => Assert.Matches("^[1-9][0-9]{7}$", c.Guid));
        Assert.Equal(lib.CurveList.Count, lib.CurveList.Select(c => c.Guid).Distinct().Count());
        AnimationCurve quad = lib.CurveList.First(c => c.Name == "easeInQuad").Curve;
        // easeInQuad squares its input, so 0.5 gives 0.25.
        Assert.Equal(0.25f, quad.Evaluate(0.5f), 2);
        Assert.Equal(1f, quad.Evaluate(1f), 3);
        Assert.Equal(-0.0997f, lib.CurveList.First(c => c.Name == "easeInOutBack").Curve.Evaluate(0.25f), 3);
        Assert.Equal(-0.1175f, lib.CurveList.First(c => c.Name == "easeInOutElastic").Curve.Evaluate(0.4f), 3);
        // 5 lies halfway between 2 and 8, matching a linear curve sampled at 0.5.
        Assert.Equal(5f, new EaseFunction().customEase(2f, 8f, 0.5f, lib.CurveList.First(c => c.Name == "linear").Curve), 3);
    }

    [Fact]
    public void CurveDemo_moves_its_cube_along_the_curve_as_the_toggles_and_sliders_say()
    {
        string output = Scene.Play("Summoner.CurveDemo", "--curve", "linear", "--frames", "20", "--slide", "1", "--press", "Use Scale", "--dump");
        Assert.Contains("Slider \"1\" | Label \"1\"", output);
        Assert.Contains("Toggle \"[x] Use Scale\"", output);
        // A mistake in the command is named, and the player ends with 2.
        var errors = new System.IO.StringWriter();
        // The real error writer is kept so it can be put back once both bad runs have written into
        // the buffer.
        System.IO.TextWriter console = System.Console.Error;
        System.Console.SetError(errors);
        // The false argument is passed to both runs. A bad curve name and a value that won't parse
        // each give exit code 2, and the messages appear in run order.
        Assert.Equal(2, Player.Run(new[] { "Summoner.CurveDemo", "--curve", "easeOutBoing" }, false));
        Assert.Equal(2, Player.Run(new[] { "Summoner.CurveDemo", "--set", "endpos=far" }, false));
        System.Console.SetError(console);
        Assert.Equal("no curve named easeOutBoing\n--set endpos: \"far\" is not a Single\n", errors.ToString().Replace("\r", ""));

        Scene.New();
        var demo = new GameObject("demo").AddComponent<CurveDemo>();
        var lib = ScriptableObject.CreateInstance<CurveLib>();
        lib.Reset();
        demo.OnSetCurve(lib.CurveList.First(c => c.Name == "linear"));
        // Scene.New has just cleared the scene, so the cube found by name can only be the one the
        // demo built.
        GameObject cube = Scene.Named("Cube");
        Scene.Frames(15);
        // Worked: after 15 frames y is 1.5. Thirty frames later it is 3 and no higher, so under
        // the default motion the cube stops at the end of the curve.
        Assert.Equal(1.5f, cube.transform.position.y, 2);
        Scene.Frames(30);
        Assert.Equal(3f, cube.transform.position.y, 3);

        demo.tweenType = MotionType.PingPong;
        Scene.Frames(60);
        // The 3.01 upper bound allows float overshoot at the turn of the ping-pong.
        Assert.InRange(cube.transform.position.y, 0f, 3.01f);
        // Judging by the asserts, the second and third switches add turning about y and growing in
        // scale.
        demo.typSw = new[] { false, true, true };
        Scene.Frames(1);
        Assert.NotEqual(0f, cube.transform.eulerAngles.y);
        Assert.True(cube.transform.localScale.x > 1f);

        demo.tweenType = MotionType.Loop;
        var seen = new List<float>();
        // Under Loop, scale is sampled every frame for 40 frames. Seeing both a low value and a
        // high one shows the motion starts over instead of holding at the end.
        for (int i = 0; i < 40; i++) { Scene.Frames(1); seen.Add(cube.transform.localScale.x); }
        Assert.Contains(seen, s => s < 1.2f);
        Assert.Contains(seen, s => s > 2.8f);

        // Turning about X alone past 90 degrees stays a turn about X.
        Scene.New();
        demo = new GameObject("demo").AddComponent<CurveDemo>();
        demo.OnSetCurve(lib.CurveList.First(c => c.Name == "linear"));
        cube = Scene.Named("Cube");
        demo.typSw = new[] { false, true, false };
        demo.rotSw = new[] { true, false, false };
        for (int i = 0; i < 30; i++)
        {
            Scene.Frames(1);
            // The private _clamp is read by reflection, and 270 times it gives the expected X
            // angle. Forward vectors are compared instead of eulerAngles, because Unity
            // re-expresses a turn past 90 degrees about X with other Euler components.
            float angle = 270f * (float)typeof(CurveDemo).GetField("_clamp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(demo);
            Vector3 forward = cube.transform.rotation * Vector3.forward;
            Assert.True(Vector3.Distance(Quaternion.Euler(angle, 0f, 0f) * Vector3.forward, forward) < 0.01f, angle + " " + forward);
        }
    }

    [Fact]
    public void CharacterAssembler_combines_the_parts_into_one_skinned_mesh()
    {
        Scene.New();
        Prefabs.RegisterAll();
        var root = new GameObject("Character");
        // The root stays inactive until its parts exist, so the assembler's startup, which runs on
        // activation, finds every part.
        root.SetActive(false);
        root.AddComponent<CharacterAssembler>();
        Prefabs.Character(root.transform);
        string log = Scene.Capture(() => { root.SetActive(true); Scene.Frames(1); });
        Assert.Contains("[Log] Base mesh successfully loaded with 4 bones.", log);
        Assert.DoesNotContain("[Error]", log);
        SkinnedMeshRenderer combined = root.GetComponent<SkinnedMeshRenderer>();
        Assert.Equal(new[] { "Hips", "Spine", "Neck", "Head" }, combined.bones.Select(b => b.name));
        Mesh mesh = combined.sharedMesh;
        // Sixteen vertices come from the parts. Their uvs land in separate halves, the first eight
        // at x up to 0.5 and the rest from 0.5 up.
        Assert.Equal(16, mesh.vertexCount);
        Vector2[] uv = mesh.uv;
        Assert.All(uv.Take(8), p => Assert.InRange(p.x, 0f, 0.5f));
        Assert.All(uv.Skip(8), p => Assert.InRange(p.x, 0.5f, 1f));
        // Vertices 4 and 5 are bound to bones 2 and 3, the neck and head by the order checked
        // above.
        Assert.Equal(new[] { 2, 3 }, mesh.boneWeights.Skip(4).Take(2).Select(w => w.boneIndex0));
        Assert.Equal(4, mesh.bindposes.Length);
        // No child renderer survives, so only the combined mesh draws.
        Assert.DoesNotContain(root.GetComponentsInChildren<SkinnedMeshRenderer>(), r => r != combined);

        // Turned and scaled, the parts built under the character rest turned and scaled with it;
        // the head (vertices 4 to 7), parented keeping its world pose, rests where it was.
        var turned = new GameObject("Turned");
        turned.SetActive(false);
        turned.AddComponent<CharacterAssembler>();
        Prefabs.Character(turned.transform);
        turned.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        turned.transform.localScale = new Vector3(2f, 2f, 2f);
        Scene.Capture(() => { turned.SetActive(true); Scene.Frames(1); });
        Vector3[] rest = RestPose(combined), turnedRest = RestPose(turned.GetComponent<SkinnedMeshRenderer>());
        for (int i = 0; i < rest.Length; i++)
        {
            // Head vertices must match the first character's world rest pose. Every other vertex
            // is taken into the root's local space and out through the turned character's
            // transform.
            Vector3 expected = i >= 4 && i < 8 ? rest[i] : turned.transform.TransformPoint(root.transform.InverseTransformPoint(rest[i]));
            Assert.True(Vector3.Distance(expected, turnedRest[i]) < 0.001f, i + ": " + turnedRest[i]);
        }
    }

    /// <summary>Where skinning puts each vertex (one bone each, as the player builds them) while the bones stand as they were bound.</summary>
    private static Vector3[] RestPose(SkinnedMeshRenderer smr)
    {
        Matrix4x4[] bindposes = smr.sharedMesh.bindposes;
        // Zip pairs each vertex with its weight by index. Only boneIndex0 is used: its bind pose
        // takes the vertex into bone space, and the bone's localToWorld takes it back out.
        return smr.sharedMesh.vertices.Zip(smr.sharedMesh.boneWeights, (v, w) =>
            smr.bones[w.boneIndex0].localToWorldMatrix.MultiplyPoint3x4(bindposes[w.boneIndex0].MultiplyPoint3x4(v))).ToArray();
    }

    [Fact]
    public void WebsocketTest_echoes_what_is_sent_and_logs_its_close()
    {
        // A port of the test's own, so the servers stub may run beside it.
        int port = FileServer.FreePort();
        string output;
        // Disposing ends the echo server once the scene has run, which frees the port.
        using (new EchoServer(port))
        {
            output = Scene.Play("WebsocketTest", "--set", "url=ws://127.0.0.1:" + port + "/Echo", "--frames", "60", "--type", "Hi", "--press", "Send", "--wait", "40");
        }
        // Only log lines are kept, and trailing carriage returns are trimmed so StartsWith and
        // EndsWith match.
        string[] logs = output.Split('\n').Where(l => l.StartsWith("[Log]")).Select(l => l.TrimEnd('\r')).ToArray();
        // The first log is the open event's arguments, the middle ones are the echoed text, and
        // the last reports the close code.
        Assert.Equal("[Log] System.EventArgs", logs[0]);
        Assert.Contains("[Log] Hi", logs);
        Assert.EndsWith(" - 1005", logs.Last());

        // A second free port that no server listens on makes the connection fail. 1006 is the
        // WebSocket code for a close without a close frame.
        string refused = Scene.Play("WebsocketTest", "--set", "url=ws://127.0.0.1:" + FileServer.FreePort() + "/Echo", "--frames", "2");
        Assert.Contains("[Log] An exception has occurred while connecting. - 1006", refused);
    }

    [Fact]
    public void SRF_components_resize_scale_style_unselect_and_report_layout()
    {
        Scene.New();
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
        var panel = (RectTransform)Prefabs.UI("Panel", canvas.transform).transform;
        panel.sizeDelta = new Vector2(600f, 100f);
        var target = (RectTransform)Prefabs.UI("Target", panel, typeof(LayoutElement)).transform;
        var resize = panel.gameObject.AddComponent<ResponsiveResize>();
        // Thresholds run from widest to narrowest. The passing asserts show that the first
        // threshold not above the panel width picks the width.
        resize.Elements = new[] { new ResponsiveResize.Element { Target = target, SizeDefinitions = new[]
        {
            new ResponsiveResize.Element.SizeDefinition { ThresholdWidth = 800f, ElementWidth = 300f },
            new ResponsiveResize.Element.SizeDefinition { ThresholdWidth = 400f, ElementWidth = 200f },
            new ResponsiveResize.Element.SizeDefinition { ThresholdWidth = 0f, ElementWidth = 100f },
        } } };
        Screen.dpi = 300f;
        canvas.AddComponent<SRRetinaScaler>();
        Scene.Frames(1);
        // Worked: the panel is 600 wide, so 800 is skipped and 400 matches, giving 200. At 900
        // wide, 800 matches, giving 300.
        Assert.Equal(200f, target.rect.width);
        Assert.Equal(200f, target.GetComponent<LayoutElement>().preferredWidth);
        panel.sizeDelta = new Vector2(900f, 100f);
        Scene.Frames(1);
        Assert.Equal(300f, target.rect.width);
        // A dpi of 300 makes the retina scaler set a canvas scale of 2.
        Assert.Equal(2f, canvas.GetComponent<Canvas>().scaleFactor);
        Screen.dpi = 96f;

        var parent = ScriptableObject.CreateInstance<StyleSheet>();
        var sheet = ScriptableObject.CreateInstance<StyleSheet>();
        sheet.Parent = parent;
        // _keys and _styles are read by reflection and filled in step, so the key at index 0 names
        // the style at index 0.
        var keys = typeof(StyleSheet).GetField("_keys", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        var styles = typeof(StyleSheet).GetField("_styles", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        ((List<string>)keys.GetValue(parent)).Add("Button");
        var style = new Style { NormalColor = new Color(1f, 0f, 0f) };
        ((List<Style>)styles.GetValue(parent)).Add(style);
        // The child sheet has no entries of its own, so the style is found through its parent.
        // Passing false stops that search, and the lookup gives null.
        Assert.Same(style, sheet.GetStyle("Button"));
        Assert.Null(sheet.GetStyle("Button", false));
        Assert.Equal(new Color(1f, 0f, 0f), style.Copy().NormalColor);

        var field = Prefabs.UI("Field", canvas.transform, typeof(Unselectable));
        EventSystem.current.SetSelectedGameObject(field);
        // Two frames are stepped so Unselectable can clear the selection it was given.
        Scene.Frames(2);
        Assert.Null(EventSystem.current.currentSelectedGameObject);

        var text = Prefabs.UI("Label", canvas.transform, typeof(SRText)).GetComponent<SRText>();
        int dirty = 0;
        text.LayoutDirty += t => dirty++;
        // Setting the text raises LayoutDirty exactly once.
        text.text = "Hello";
        Assert.Equal(1, dirty);
    }

    [Fact]
    public void Battery_is_full_and_the_network_is_read_off_Android()
    {
        // Away from a device the battery reads as full, at 100.
        Assert.Equal(100f, BatteryLevel.GetBatteryLevel());
        bool reachable = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        // The network flags follow .NET's interface check, while the carrier flag stays false.
        Assert.Equal(!reachable, NetworkState.NotReachability);
        Assert.Equal(reachable, NetworkState.ReachableViaLocalAreaNetwork);
        Assert.False(NetworkState.ReachableViaCarrierDataNetwork);
    }
}
