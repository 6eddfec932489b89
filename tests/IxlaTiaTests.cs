/*
 * Drives the puzzle game through its UI: each test starts a World, opens the start panel, seeds
 * UnityEngine.Random and clicks the start button, then waits until the board has a child for every
 * cell. Game state lives in the GameModule that a helper reads from UIControllerBase's private
 * _module field, and the tests check that state against the board's buttons, images and texts. A
 * click is simulated as a pointer-down followed by a pointer-up on the target's GameObject.
 */
using System.Collections.Generic;
using System.Linq;
using IxlaTia;
using Summoner.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class IxlaTiaTests
{
    private static void Click(Component target)
    {
        EventSystem.PointerDown(target.gameObject, Vector2.zero);
        EventSystem.PointerUp(target.gameObject, Vector2.zero);
    }

    /// <summary>A started game on a seeded board, opened from the start panel's button.</summary>
    private static GameUIController StartGame(World world, int seed)
    {
        world.OpenPanel("Start");
        // The seed is set right before the start click, so each test gets the same board on every
        // run.
        UnityEngine.Random.InitState(seed);
        Click(((StartUIController)UIRouter.Instance.CurrentUI).Btn_StartGame);
        var game = (GameUIController)UIRouter.Instance.CurrentUI;
        // Waits until the board has as many children as width times height, then runs one more
        // frame before returning.
        Scene.Until(() => game.chessBoardRect.Children().Length == Module(game).width * Module(game).height);
        Scene.Frames(1);
        return game;
    }

    private static GameModule Module(GameUIController game)
    {
        // The cast assumes the controller's module is a GameModule.
        return (GameModule)typeof(UIControllerBase).GetField("_module", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(game);
    }

    private static Button Cell(GameUIController game, int col, int row)
    {
        // Cells are laid out row by row: on a board of width 3, column 1 of row 2 is child 2*3+1 =
        // 7, and its button is that child's Btn_Click.
        return game.chessBoardRect.Children()[row * Module(game).width + col].Child("Btn_Click").GetComponent<Button>();
    }

    private static int Fires(ItemChessModule m)
    {
        // Counts how many of the four neighbours hold a fire; a null neighbour counts as none.
        return new[] { m.top, m.down, m.left, m.right }.Count(n => n != null && n.entity == Entity.RedFire);
    }

    private static int[] Counts(GameModule module)
    {
        // Counts the cells for each entity value from 1 to 4, giving a four-element array in that
        // order.
        return Enumerable.Range(1, 4).Select(k => module.pos2Module.Values.Count(m => (int)m.entity == k)).ToArray();
    }

    [Fact]
    public void The_start_button_opens_a_level_one_board_of_three_by_three()
    {
        using (var world = new World())
        {
            GameUIController game = StartGame(world, 1);
            GameModule module = Module(game);
            Assert.Equal(1, module.level);
            Assert.Equal(9, game.chessBoardRect.Children().Length);
            Assert.Equal(module.fireNum, module.pos2Module.Values.Count(m => m.entity == Entity.RedFire));
            // Every cell that is not a fire holds an entity value equal to the number of fires
            // next to it.
            foreach (ItemChessModule cell in module.pos2Module.Values.Where(m => m.entity != Entity.RedFire))
                Assert.Equal(Fires(cell), (int)cell.entity);
            Assert.Equal(Counts(module).Select(c => c.ToString()), new[] { game.Tex_OneA, game.Tex_TwoA, game.Tex_ThreeA, game.Tex_FourA }.Select(t => t.text));
            Assert.Equal(module.oneQ.ToString(), game.Holder.transform.Child("oneQ").GetComponent<Text>().text);
            // The module's targets differ from the board's current counts, so a freshly started
            // board does not already match them.
            Assert.NotEqual(new[] { module.oneQ, module.twoQ, module.threeQ, module.fourQ }.Select(q => (int)q), Counts(module));
            // Finds the first cell showing the Fire sprite and checks that its block uses the
            // BlueBack sprite.
            Image fire = game.chessBoardRect.Cast<Transform>().First(t => t.Child("piece").gameObject.activeSelf && t.Child("piece").GetComponent<Image>().sprite.name == "Fire").Child("block").GetComponent<Image>();
            Assert.Equal("BlueBack", fire.sprite.name);
        }
    }

    [Fact]
    public void A_fire_moves_to_a_neighbour_and_a_solved_board_leads_to_the_next_level()
    {
        using (var world = new World())
        {
            GameUIController game = StartGame(world, 2);
            GameModule module = Module(game);
            // Picks a fire whose right neighbour exists and is not a fire; a null right neighbour
            // becomes RedFire through ?? and is excluded.
            var from = module.pos2Module.First(p => p.Value.entity == Entity.RedFire && (p.Value.right?.entity ?? Entity.RedFire) != Entity.RedFire);
            // The first click selects the fire; clicking its right neighbour then moves the fire
            // there and counts one step.
            Click(Cell(game, from.Key.x, from.Key.y));
            Assert.True(from.Value.isClick);
            Click(Cell(game, from.Key.x + 1, from.Key.y));
            Assert.Equal(Entity.RedFire, from.Value.right.entity);
            Assert.NotEqual(Entity.RedFire, from.Value.entity);
            Assert.Equal(1u, module.setpNum);
            Assert.Equal(Counts(module).Select(c => c.ToString()), new[] { game.Tex_OneA, game.Tex_TwoA, game.Tex_ThreeA, game.Tex_FourA }.Select(t => t.text));

            int[] counts = Counts(module);
            // All targets match the counts except the fourth, which is one too high: a matching
            // text turns green, the mismatch black, and the continue button stays hidden until all
            // four match.
            module.oneQ = (byte)counts[0]; module.twoQ = (byte)counts[1]; module.threeQ = (byte)counts[2]; module.fourQ = (byte)(counts[3] + 1);
            Scene.Frames(1);
            Assert.Equal(Color.green, game.Tex_OneA.color);
            Assert.Equal(Color.black, game.Tex_FourA.color);
            Assert.False(game.Btn_Gooning.gameObject.activeSelf);
            module.fourQ = (byte)counts[3];
            Scene.Frames(1);
            Assert.True(game.Btn_Gooning.gameObject.activeSelf);

            // Clicking the continue button moves to level 2 with rank 30; the two Next calls then
            // raise the level to 4 and the rank by 2, to 32.
            Click(game.Btn_Gooning);
            Assert.Equal(30u, module.rankNum);
            Assert.Equal(2, module.level);
            Assert.False(game.Btn_Gooning.gameObject.activeSelf);
            game.Next();
            game.Next();
            Assert.Equal(4, module.level);
            Assert.Equal(32u, module.rankNum);
            // Level 4 shows 16 active cells.
            Scene.Until(() => game.chessBoardRect.Cast<Transform>().Count(t => t.gameObject.activeSelf) == 16);
        }
    }

    [Fact]
    public void A_cell_takes_only_a_selected_fire_from_its_right()
    {
        using (var world = new World())
        {
            GameUIController game = StartGame(world, 3);
            GameModule module = Module(game);
            // Picks a non-fire cell whose right neighbour is also not a fire and whose top
            // neighbour is not selected; the right neighbour is marked selected by hand, and
            // clicking the cell must change neither that neighbour nor the step count.
            var cell = module.pos2Module.First(p => p.Value.entity != Entity.RedFire && p.Value.right != null && p.Value.right.entity != Entity.RedFire && p.Value.top?.isClick != true);
            Entity right = cell.Value.right.entity;
            cell.Value.right.isClick = true;
            Click(Cell(game, cell.Key.x, cell.Key.y));
            Assert.Equal(right, cell.Value.right.entity);
            Assert.Equal(0u, module.setpNum);
        }
    }

    [Fact]
    public void The_countdown_runs_down_and_its_end_starts_over_at_level_one()
    {
        using (var world = new World())
        {
            GameUIController game = StartGame(world, 4);
            game.Next();
            Assert.Equal(2, Module(game).level);
            // A time scale of 60 speeds the countdown: 45 frames bring the fill to about half, and
            // 50 more end it and show the game-over button.
            Time.timeScale = 60f;
            Scene.Frames(45);
            Assert.InRange(game.TimeCountDown.fillAmount, 0.45f, 0.55f);
            Scene.Frames(50);
            Assert.True(game.Btn_Overing.gameObject.activeSelf);
            // Game over starts again at level 1 with a rank of zero and hides the game-over
            // button.
            Click(game.Btn_Overing);
            Assert.Equal(1, Module(game).level);
            Assert.Equal(0u, Module(game).rankNum);
            Assert.False(game.Btn_Overing.gameObject.activeSelf);
        }
    }

    [Fact]
    public void The_dialogue_buttons_open_dialogues_that_close_go_home_and_quit()
    {
        using (var world = new World())
        {
            GameUIController game = StartGame(world, 5);
            Transform canvas = UIRouter.Instance.CanvasRect;
            // Each dialogue button opens its dialogue under MiddleCenter after one frame, and that
            // dialogue's close button hides it again.
            foreach (var (button, dialogue, close) in new[] { (game.Btn_Steping, "StepingDialogue", "Btn_CloseStep2Rank"), (game.Btn_Ranking, "RankingDialogue", "Btn_CloseRanking"), (game.Btn_Setting, "SettingDialogue", "Btn_CloseSetting") })
            {
                Click(button);
                Scene.Frames(1);
                Transform shown = canvas.Child("MiddleCenter/" + dialogue);
                Assert.True(shown.gameObject.activeSelf);
                Click(shown.Child(close));
                Assert.False(shown.gameObject.activeSelf);
            }

            Click(game.Btn_Setting);
            Scene.Frames(1);
            // Btn_Main returns to the start panel, and one frame later the game panel's clone is
            // gone from the canvas.
            Click(canvas.Child("MiddleCenter/SettingDialogue/Btn_Main"));
            Assert.IsType<StartUIController>(UIRouter.Instance.CurrentUI);
            Scene.Frames(1);
            Assert.Null(canvas.Child("Game(Clone)"));

            Click(((StartUIController)UIRouter.Instance.CurrentUI).Btn_StartGame);
            game = (GameUIController)UIRouter.Instance.CurrentUI;
            Click(game.Btn_Setting);
            Scene.Frames(1);
            // Btn_Exit asks the engine to quit, which shows in Engine.QuitRequested.
            Click(canvas.Child("MiddleCenter/SettingDialogue/Btn_Exit"));
            Assert.True(Engine.QuitRequested);
        }
    }
}
