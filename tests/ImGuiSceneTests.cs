/*
 * Plays the immediate-mode GUI sample scenes and helpers, then checks what each frame drew.
 * Scene.Play takes the player's options and returns its console output. GuiLines keeps the "[GUI
 * frame" lines and strips their prefix, leaving each frame's controls joined by " | ". Tests that
 * build their own scene call Scene.New and run frames inside Scene.Capture to collect the same
 * output.
 */
using System.Collections.Generic;
using System.Linq;
using Summoner;
using UnityEngine;
using Xunit;

public class ImGuiSceneTests
{
    private static string[] GuiLines(string output)
    {
        // IndexOf(']') + 2 skips the bracket and the space after it; TrimEnd drops a carriage
        // return left by Windows line ends.
        return output.Split('\n').Where(l => l.StartsWith("[GUI frame")).Select(l => l.Substring(l.IndexOf(']') + 2).TrimEnd('\r')).ToArray();
    }

    [Fact]
    public void FSMDemo_walks_logo_menu_battle_credit_and_resets_the_score()
    {
        // Each press is one frame's input. The score button raises the score to 1. Going back and
        // starting again shows 0, which is the reset.
        string output = Scene.Play("FSMDemo", "--frames", "12",
            "--press", "Welcome to the manually fsm test !", "--press", "Start", "--press", "Click to add score: 0",
            "--press", "Back", "--press", "Credit", "--press", "Back", "--press", "Start");
        Assert.Equal(new[]
        {
            "Button \"Welcome to the manually fsm test !\"",
            "Button \"Start\" | Button \"Credit\"",
            "Button \"Click to add score: 0\" | Button \"Back\"",
            "Button \"Click to add score: 1\" | Button \"Back\"",
            "Button \"Start\" | Button \"Credit\"",
            "Box \"Artister : me\\nDesigner : me\\nProgrammer : me\\nThank you for downloading this !\" | Button \"Back\"",
            "Button \"Start\" | Button \"Credit\"",
            "Button \"Click to add score: 0\" | Button \"Back\"",
        }, GuiLines(output));
    }

    [Fact]
    public void ValueModifierTest_damages_heals_and_clears()
    {
        string output = Scene.Play("Summoner.ValueModifierTest", "--frames", "6",
            "--press", "Damage", "--press", "Damage", "--press", "Heal", "--press", "Clear");
        // Only the first control of each frame, the HP label, is compared. Two Damage presses take
        // 10 each, Heal gives back 5, and Clear returns HP to 100.
        var labels = GuiLines(output).Select(l => l.Split('|')[0].Trim()).ToArray();
        Assert.Equal(new[] { "Label \"HP: 100/100\"", "Label \"HP: 90/100\"", "Label \"HP: 80/100\"", "Label \"HP: 85/100\"", "Label \"HP: 100/100\"" }, labels);
    }

    [Fact]
    public void UlogTest_logs_one_line_at_each_level()
    {
        string output = Scene.Play("UlogTest", "--frames", "1");
        // A single frame logs exactly three lines and no GUI line at all.
        Assert.Equal(new[] { "[Log] Test Log", "[Warning] Test Log Warning", "[Error] Test Log Error" },
            output.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToArray());
    }

    [Fact]
    public void OnGUIUtil_draws_an_added_callback_each_frame_until_removed()
    {
        Scene.New();
        int drawn = 0;
        System.Action gui = () => { drawn++; GUI.Label(new Rect(0, 0, 10, 10), "hud"); };
        string output = Scene.Capture(() =>
        {
            OnGUIUtil.AddGUI(gui);
            Scene.Frames(3);
            OnGUIUtil.RemoveGUI(gui);
            Scene.Frames(2);
        });
        Assert.Equal(3, drawn);
        // The callback draws on all three frames while added; the two frames after removal draw
        // nothing.
        Assert.Equal(new[] { "Label \"hud\"", "(nothing)" }, GuiLines(output));
    }

    private static List<Message> Messages(PopupMessageGUI popup)
    {
        return (List<Message>)typeof(PopupMessageGUI).GetField("messages", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(popup);
    }

    [Fact]
    public void PopupMessageGUI_shows_a_box_at_its_anchor_until_its_time_runs_out()
    {
        Scene.New();
        string output = Scene.Capture(() =>
        {
            PopupMessageGUI.instance.NewMessage("0123456789", Anchor.LowerCenter, 0.1f);
            // A 10-character message at LowerCenter is a 100 × 30 box centred on the bottom edge.
            // A second message pushes the first up by its 30-pixel height.
            Assert.Equal(new Rect(Screen.width / 2 - 50, Screen.height - 30, 100, 30), Messages(PopupMessageGUI.instance)[0].rect);
            PopupMessageGUI.instance.NewMessage("second", Anchor.LowerCenter, 0.1f);
            Assert.Equal(Screen.height - 60, Messages(PopupMessageGUI.instance)[0].rect.y);
            Scene.Frames(4);
        });
        Assert.Equal(new[] { "Box \"0123456789\" | Box \"second\"", "(nothing)" }, GuiLines(output));
        Assert.Contains("[Log] 0123456789", output);
    }

    [Fact]
    public void PopupMessageGUI_counts_down_the_notice_after_one_that_expires()
    {
        Scene.New();
        Scene.Capture(() =>
        {
            PopupMessageGUI.instance.NewMessage("short", Anchor.UpperLeft, 0.05f);
            PopupMessageGUI.instance.NewMessage("long", Anchor.UpperLeft, 0.09f);
            Scene.Frames(3);
        });
        // Both lifetimes run out within three frames, so the second message's countdown went on
        // after the first one expired.
        Assert.Empty(Messages(PopupMessageGUI.instance));
    }
}
