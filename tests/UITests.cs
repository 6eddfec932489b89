/*
 * Tests for the UI layer: binding holders, panel routing, scroll lists, dialogues, popups, follow
 * HUDs and panel show, hide and rollback. Most tests build a World, which gives temporary folders,
 * a local file server and reset singletons, and then open a panel on a new canvas through
 * OpenPanel. Time moves only through Scene.Frames and Scene.Until, so asynchronous work is checked
 * after frames have run. Scene.Capture collects the log for assertions. Two tests read private
 * fields through reflection, so renaming those fields breaks the tests when they run.
 */
using System.Collections.Generic;
using System.Linq;
using IxlaTia;
using Summoner;
using Summoner.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UITests
{
    /// <summary>
    /// A click is a pointer-down followed by a pointer-up on the same target, in that order; both
    /// events use the zero position.
    /// </summary>
    private static void Click(GameObject target)
    {
        EventSystem.PointerDown(target, Vector2.zero);
        EventSystem.PointerUp(target, Vector2.zero);
    }

    private static GameObject Child(Component root, string name)
    {
        // The search includes inactive children because of the true argument. First throws
        // InvalidOperationException when no child has the name, and takes the first match in
        // hierarchy order when several do.
        return root.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
    }

    [Fact]
    public void BindingHolder_creates_its_controller_binds_elements_and_runs_button_functions()
    {
        // Disposing the World resets the engine, stops the file server and deletes the temporary
        // root, so each test starts without files left by another.
        using (var world = new World())
        {
            RectTransform canvas = world.OpenPanel("Game");
            // The cast throws InvalidCastException if the router's current panel is not the Game
            // controller.
            var game = (GameUIController)UIRouter.Instance.CurrentUI;
            BindingHolder holder = game.Holder;
            // The holder must have bound each field to the child object of the same name.
            Assert.Same(Child(holder, "Tex_OneA").GetComponent<Text>(), game.Tex_OneA);
            Assert.Same(Child(holder, "chessBoardRect").transform, game.chessBoardRect);

            // The logic-bound texts are checked only after one frame has run.
            Scene.Frames(1);
            // GetField returns null if the _module field is renamed or moved, and GetValue then
            // throws NullReferenceException.
            var module = (GameModule)typeof(UIControllerBase).GetField("_module", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(game);
            Assert.Equal(module.oneQ.ToString(), Child(holder, "oneQ").GetComponent<Text>().text);
            Assert.Equal("0", Child(holder, "setpNum").GetComponent<Text>().text);

            Click(game.Btn_Setting.gameObject);
            Scene.Frames(1);
            // Without the includeInactive flag, this finds only active buttons, so Btn_Exit must
            // be in a shown panel.
            var exit = canvas.GetComponentsInChildren<Button>().First(b => b.name == "Btn_Exit");
            Click(exit.gameObject);
            Assert.True(Engine.QuitRequested);
        }
    }

    [Fact]
    public void A_button_runs_every_function_chosen_for_it_and_a_failing_listener_is_logged()
    {
        using (var world = new World())
        {
            world.InitAssets();
            GameObject root = Prefabs.UI("Setting", null);
            // The binding is done by controller type name, with no canvas or router involved.
            BindingHolder holder = Prefabs.Bind(root, "SettingController");
            Prefabs.Button(holder, "Btn_Exit", "Exit");
            Prefabs.Action(holder, "Btn_Exit", "ExitGame");
            // A second function with the parameter "x" is chosen for the same button, so one click
            // must run both ExitGame and Popup.
            Prefabs.Action(holder, "Btn_Exit", "Popup", "x");
            var exit = ((SettingController)holder.UIController).Btn_Exit;
            // If this exception escaped the click, Capture would throw and the test would fail.
            // The click must therefore catch it, log it as an error line and still let ExitGame
            // request the quit.
            exit.onClick.AddListener(() => throw new System.InvalidOperationException("listener failed"));
            string log = Scene.Capture(() => Click(exit.gameObject));
            Assert.True(Engine.QuitRequested);
            Assert.Contains("[Error] System.InvalidOperationException: listener failed", log);
        }
    }

    [Fact]
    public void Editor_binding_API_lists_controllers_fields_and_functions()
    {
        // Only a new scene is made, with no World, server or asset system, so the editor lists
        // come from the prefab binding alone.
        Scene.New();
        BindingHolder holder = Prefabs.Bind(Prefabs.UI("Panel", null), "GameUIController");
        Assert.Contains("StartUIController", holder.UINameList);
        Assert.Equal("IxlaTia.GameUIController", holder.TypeString);
        Assert.Contains("Tex_OneA", holder.Name2ObjectList.Select(e => e.name));
        // Assert.Equal compares sequences in order, so the logic fields must be listed exactly in
        // this order.
        Assert.Equal(new[] { "oneQ", "twoQ", "threeQ", "fourQ", "setpNum", "rankNum" }, holder.LogicName2ObjectList.Select(e => e.name));
        var functions = holder.Name2TypeFunList.Select(f => f.funName).ToList();
        Assert.Contains("Next", functions);
        Assert.Contains("Forward", functions);
        // FunNameList runs parallel to Name2TypeFunList and holds each entry's showName.
        Assert.Equal(holder.Name2TypeFunList.Select(f => f.showName), holder.FunNameList);

        FunChooser chooser = Prefabs.Action(holder, "Btn_Gooning", "Forward", "Start");
        Assert.Equal(new List<string> { "Start" }, chooser.parameters);
        // FunNameType names the type that declares the chosen function, here the router.
        Assert.Equal("Summoner.UI.UIRouter", chooser.FunNameType);

        // Choosers follow their function by name when the list is reordered or shortened.
        FunChooser first = Prefabs.Action(holder, "Btn_First", functions[0]);
        // Sub-events let one chooser carry several functions, each with its own index.
        first.CreateSubEvents();
        string lastName = functions[functions.Count - 1];
        first.subEvents[1].SelectIdx = functions.Count - 1;
        FunChooser end = Prefabs.Action(holder, "Btn_End", lastName);
        // Example: with functions [f0, f1, ..., fn], removing f0 and rebuilding gives [f1, ...,
        // fn, f0]. Choosers that named f0 must still name f0, although its index is now the last
        // one.
        holder.Name2TypeFunList.RemoveAt(0);
        holder.CreateUIProperties();
        Assert.Equal(functions[0], holder.Name2TypeFunList.Last().funName);
        Assert.Equal(functions[0], first.FunName);
        Assert.Equal(functions[0], first.subEvents[0].FunName);

        // Switching the type rebuilds the field and function lists for the Start controller.
        holder.SelectType = holder.UINameList.IndexOf("StartUIController");
        // Choosers keep their function names across the type switch instead of taking whatever now
        // sits at their index.
        Assert.Equal(lastName, end.FunName);
        Assert.Equal(lastName, first.subEvents[1].FunName);
        Assert.Equal("IxlaTia.StartUIController", holder.TypeString);
        Assert.Equal(new[] { "Btn_StartGame" }, holder.Name2ObjectList.Select(e => e.name));
        Assert.DoesNotContain("Next", holder.Name2TypeFunList.Select(f => f.funName));
        Assert.Equal("Forward", chooser.FunName);
    }

    [Fact]
    public void UIRouter_moves_between_panels()
    {
        using (var world = new World())
        {
            RectTransform canvas = world.OpenPanel("Start");
            UIRouter router = UIRouter.Instance;
            // CanvasRect is the canvas given to InitPanel.
            Assert.Same(canvas, router.CanvasRect);
            UIPanelControllerBase start = router.CurrentUI;
            Assert.IsType<StartUIController>(start);
            var startRect = (RectTransform)start.Holder.transform;
            // The opened panel is stretched to the canvas size.
            Assert.Equal(canvas.rect.size, startRect.rect.size);

            router.Forward("Game");
            Assert.IsType<GameUIController>(router.CurrentUI);
            // Forward hides the previous panel and keeps its instance for Backward.
            Assert.False(start.Holder.gameObject.activeSelf);
            router.Backward();
            Assert.Same(start, router.CurrentUI);
            Assert.True(start.Holder.gameObject.activeSelf);
            // Backward with a single panel in the history only logs a warning.
            Assert.Contains("[Warning] There are no panel to rollback !", Scene.Capture(() => router.Backward()));

            router.OverLay("Game");
            router.Replace("Start");
            Assert.IsType<StartUIController>(router.CurrentUI);
            // Replace builds a new Start instance rather than reusing the first one.
            Assert.NotSame(start, router.CurrentUI);
            router.BackTo("Start");
            // BackTo with a name absent from the history logs a warning and does not throw.
            Assert.Contains("[Warning] There is no panel Game to roll back", Scene.Capture(() => router.BackTo("Game")));

            router.ResetTo("Game");
            Assert.IsType<GameUIController>(router.CurrentUI);
            router.Forward("Start");
            // Reset returns to the panel given to ResetTo, even after a Forward.
            router.Reset();
            Assert.IsType<GameUIController>(router.CurrentUI);
            Scene.Frames(1);
            // Only one active Game holder may remain after a frame. Without includeInactive,
            // hidden holders are not counted.
            Assert.Single(canvas.GetComponentsInChildren<BindingHolder>(), h => h.name.StartsWith("Game"));
        }
    }

    [Fact]
    public void DefualtUILauncher_opens_the_start_panel_under_its_canvas()
    {
        using (var world = new World())
        {
            // The launcher is run by type name with command-line settings, both asset paths
            // pointing at the test server, and 200 frames. The --dump flag prints the hierarchy.
            string output = Scene.Play("Summoner.UI.DefualtUILauncher", "--set", "defaultPanel=Start", "--net-path", world.Server.Url, "--update-path", world.Server.Url, "--frames", "200", "--dump");
            // Carriage returns are removed so the two-line match holds whatever line endings the
            // dump uses.
            Assert.Contains("Canvas (960.00, 540.00, 0.00)\n  Start(Clone)", output.Replace("\r", ""));
            Assert.Contains("      Text (960.00, 540.00, 0.00) | Text \"Start Game\"", output);
        }
    }

    [Fact]
    public void UIListController_follows_its_modules()
    {
        using (var world = new World())
        {
            RectTransform canvas = world.OpenPanel("Start");
            UIPanelControllerBase panel = UIRouter.Instance.CurrentUI;
            // This builds a Scroll, Viewport and Content chain, in which only Scroll gets a
            // ScrollRect, and content is the innermost transform.
            var content = (RectTransform)Prefabs.UI("Content", Prefabs.UI("Viewport", Prefabs.UI("Scroll", canvas, typeof(ScrollRect)).transform).transform).transform;
            var scroll = content.parent.parent.GetComponent<ScrollRect>();
            scroll.content = content;
            content.sizeDelta = new Vector2(100f, 1000f);
            ((RectTransform)scroll.transform).sizeDelta = new Vector2(100f, 200f);
            var modules = new List<LogicModuleBase> { new ItemChessModule(), new ItemChessModule(), new ItemChessModule() };
            UIListController list = panel.AddList("Chess", content, modules);
            // Items are created asynchronously, so the test waits until all three exist.
            Scene.Until(() => list.Count == 3);
            Assert.Equal(3, content.Children().Length);
            Assert.All(Enumerable.Range(0, 3), i => Assert.IsType<ItemChessController>(list[i]));
            // Putting a module of another type into a slot must swap the controller at that index.
            modules[2] = new RankingModule("RankingDialogue");
            Scene.Until(() => list[2] is RankingController);
            modules[2] = new ItemChessModule();
            Scene.Frames(1);

            modules.Add(new Step2RankModule("StepingDialogue"));
            Scene.Until(() => list.Count == 4);
            Assert.IsType<Step2RankController>(list[3]);
            modules[1] = new Step2RankModule("StepingDialogue");
            Scene.Frames(1);
            Assert.IsType<Step2RankController>(list[1]);

            // Removing modules 2 and 3 must shrink the list and release their views within one
            // frame.
            modules.RemoveRange(2, 2);
            Scene.Frames(1);
            Assert.Equal(2, list.Count);
            Assert.Equal(2, content.GetComponentsInChildren<BindingHolder>().Length);

            list.ScrollToBottom();
            Assert.Equal(0f, scroll.normalizedPosition.y);
            list.ScrollUp(3f);
            // The third argument makes the comparison round to three decimals.
            Assert.Equal(0.1f, scroll.normalizedPosition.y, 3);
            list.ScrollToTop();
            Assert.Equal(1f, scroll.normalizedPosition.y);

            // An item scrolled out and back in is bound to the copy the pool hands it.
            var item = (ItemChessController)list[0];
            BindingHolder old = item.Holder;
            // Leaving the scroll rect releases the item's view to the pool.
            item.GetOutOfScrollRect();
            // Pooled copies are taken until the released one comes back. The item then has to
            // receive a different copy when it returns.
            while (AssetManager.LoadGameObjectPooledSync("Chess") != old.gameObject) { }
            item.GetInsideOfScrollRect();
            Assert.NotSame(old, item.Holder);
            // The new holder's Btn_Click must be bound back into the controller's field.
            Assert.Same(item.Holder.Name2UIObjects["Btn_Click"].obj, item.Btn_Click);
            // A controller built from a null view has no holder.
            Assert.Null(new ItemChessController(null).Holder);

            modules.Add(new ItemChessModule());
            modules.Add(new Step2RankModule("StepingDialogue"));
            Scene.Until(() => list.Count == 4);
            modules.Clear();
            // Close empties the list at once, and the views disappear after the next frame.
            list.Close();
            Assert.Equal(0, list.Count);
            Scene.Frames(1);
            Assert.Empty(content.GetComponentsInChildren<BindingHolder>());
        }
    }

    [Fact]
    public void Dialogues_show_one_at_a_time_and_call_back_with_their_close_value()
    {
        using (var world = new World())
        {
            RectTransform canvas = world.OpenPanel("Start");
            UIPanelControllerBase panel = UIRouter.Instance.CurrentUI;
            var results = new List<object>();
            // Two dialogues are queued on the same anchor. Each close value is passed to
            // results.Add.
            panel.CreateDialogue("StepingDialogue", new Step2RankModule("", 0f, true), results.Add, TextAnchor.MiddleCenter);
            panel.CreateDialogue("RankingDialogue", new RankingModule("", 0.1f), results.Add, TextAnchor.MiddleCenter);
            Scene.Frames(1);
            Transform root = canvas.Child("MiddleCenter");
            // Only the first dialogue is shown, together with the ModelPanelBG backdrop under the
            // MiddleCenter anchor.
            Assert.Equal(new[] { "ModelPanelBG", "StepingDialogue" }, root.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));

            string log = Scene.Capture(() => Click(Child(root, "Btn_CloseStep2Rank")));
            Assert.Contains("[Log] Click Dialogue !", log);
            // Closing the step dialogue calls back synchronously with true.
            Assert.Equal(new object[] { true }, results);
            Scene.Frames(1);
            Assert.Equal(new[] { "RankingDialogue" }, root.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
            Scene.Frames(5);
            // After five more frames, the ranking dialogue, made with 0.1, has closed and called
            // back with null.
            Assert.Equal(new object[] { true, null }, results);
            Assert.DoesNotContain(root.Cast<Transform>(), t => t.gameObject.activeSelf);

            // A modal dialogue disposed without Hide gives its backdrop back too.
            var modal = new DialogueMessage("StepingDialogue", new Step2RankModule("", 0f, true), (RectTransform)root, null);
            modal.Show();
            modal.Dispose();
            Assert.DoesNotContain(root.Cast<Transform>(), t => t.gameObject.activeSelf);

            // Ending the feature drops what is still queued.
            panel.CreateDialogue("StepingDialogue", new Step2RankModule("", 0f, true), results.Add, TextAnchor.MiddleCenter);
            panel.CreateDialogue("RankingDialogue", new RankingModule("", 0.1f), results.Add, TextAnchor.MiddleCenter);
            Scene.Frames(1);
            // The feature is reached through the private _dialogueFeature field on
            // UIControllerBase.
            var feature = (DialogueFeature)typeof(UIControllerBase).GetField("_dialogueFeature", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(panel);
            feature.End();
            string ended = Scene.Capture(() => Scene.Frames(6));
            // After End, the two queued dialogues never call back, and the frames that follow log
            // no error.
            Assert.Equal(2, results.Count);
            Assert.DoesNotContain("[Error]", ended);
        }
    }

    [Fact]
    public void Popups_show_under_their_anchor_until_their_lifetime_ends()
    {
        using (var world = new World())
        {
            RectTransform canvas = world.OpenPanel("Start");
            UIPanelControllerBase panel = UIRouter.Instance.CurrentUI;
            // The view comes back from the pool after a controller closed it.
            AssetManager.LoadGameObjectPooledSync("StepingDialogue").GetComponent<BindingHolder>().UIController.Dispose();
            panel.PopupMessage("StepingDialogue", new Step2RankModule(""), TextAnchor.UpperCenter, 0.1f);
            Transform popup = canvas.Child("UpperCenter").Children()[0];
            Assert.True(popup.gameObject.activeSelf);
            Assert.Equal(Vector3.one, popup.localScale);
            // The anchor gets a VerticalLayoutGroup, which stacks popups under it.
            Assert.NotNull(canvas.Child("UpperCenter").GetComponent<VerticalLayoutGroup>());
            // With a lifetime of 0.1, the popup is hidden within four frames.
            Scene.Frames(4);
            Assert.False(popup.gameObject.activeSelf);
        }
    }

    [Fact]
    public void FollowHud_follows_its_world_position_and_goes_back_to_the_pool_once()
    {
        using (var world = new World())
        {
            RectTransform canvas = world.OpenPanel("Start");
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            var huds = new FollowHudController(camera);
            var module = new FollowHudModuleBase { Position = new Vector3(0f, 0f, 10f), Offset = new Vector2(5f, 7f) };
            huds.AddFollowHud("StepingDialogue", "hero", module);
            huds.Update();
            var hud = canvas.GetComponentsInChildren<BindingHolder>().First(h => h.name == "StepingDialogue");
            // At the camera's centre, the anchored position equals the offset (5, 7).
            Assert.Equal(new Vector2(5f, 7f), ((RectTransform)hud.transform).anchoredPosition);
            module.Position = camera.ViewportToWorldPoint(new Vector3(0.75f, 0.5f, 10f));
            huds.Update();
            // Moving to viewport x 0.75 adds 480 to x on top of the offset: 5 + 480 = 485.
            Assert.Equal(new Vector2(485f, 7f), ((RectTransform)hud.transform).anchoredPosition);

            huds.RemoveFollowHud("hero");
            Assert.False(huds.HasHudAlready("hero"));
            var again = new FollowHudModuleBase { Position = new Vector3(0f, 0f, 10f) };
            huds.AddFollowHud("StepingDialogue", "again", again);
            huds.Update();
            Assert.True(huds.HasHudAlready("again"));
            // The removed marker's view is reused by the next marker instead of a second copy
            // being created.
            Assert.Same(hud, canvas.GetComponentsInChildren<BindingHolder>().Single(h => h.name == "StepingDialogue"));
            Assert.Equal(Vector2.zero, ((RectTransform)hud.transform).anchoredPosition);
            // A marker whose view is destroyed elsewhere is dropped, and the others still follow.
            huds.AddFollowHud("StepingDialogue", "gone", new FollowHudModuleBase());
            Object.DestroyImmediate(canvas.GetComponentsInChildren<BindingHolder>().First(h => h.name == "StepingDialogue" && h != hud).gameObject);
            huds.Update();
            // Update drops a marker whose view was destroyed elsewhere.
            Assert.False(huds.HasHudAlready("gone"));
            again.Position = camera.ViewportToWorldPoint(new Vector3(0.75f, 0.5f, 10f));
            huds.Update();
            // The surviving marker has no offset, so the same move gives (480, 0).
            Assert.Equal(new Vector2(480f, 0f), ((RectTransform)hud.transform).anchoredPosition);
            huds.End();
            Assert.Empty(canvas.GetComponentsInChildren<BindingHolder>().Where(h => h.name == "StepingDialogue"));
            GameObject first = AssetManager.LoadGameObjectPooledSync("StepingDialogue");
            GameObject second = AssetManager.LoadGameObjectPooledSync("StepingDialogue");
            // Two distinct pooled loads show that End returned the view to the pool once, not
            // twice.
            Assert.NotSame(first, second);
        }
    }

    [Fact]
    public void Panels_show_hide_and_roll_back_to_a_holder()
    {
        using (var world = new World())
        {
            RectTransform canvas = world.OpenPanel("Start");
            UIPanelControllerBase panel = UIRouter.Instance.CurrentUI;
            BindingHolder holder = panel.Holder;
            bool hidden = false, shown = false;
            // Hide runs its callback before returning and deactivates the holder.
            panel.Hide(() => hidden = true);
            Assert.True(hidden);
            Assert.False(holder.gameObject.activeSelf);
            panel.Show(() => shown = true);
            Assert.True(shown);
            Assert.True(holder.gameObject.activeSelf);

            // LoadGameObjectSync gives a new instance that is not taken from the pool.
            BindingHolder other = AssetManager.LoadGameObjectSync("Start").GetComponent<BindingHolder>();
            // Rollback reparents the given holder under the canvas and rebinds the controller's
            // fields to it.
            panel.Rollback(other);
            Assert.Same(other, panel.Holder);
            Assert.Same(canvas, other.transform.parent);
            Assert.Same(other.GetComponentsInChildren<Button>()[0], ((StartUIController)panel).Btn_StartGame);
        }
    }
}
