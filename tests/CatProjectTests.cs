/*
 * Tests the game layer on top of the asset system: GameLauncher start-up, the GameController stage
 * machine, and timed HP buffs on profiles. Private state is read through reflection (Field), so
 * the tests depend on the field names _controller, _fsm, _curController, _buffFeature and
 * disposedValue. Stage changes are driven by broadcasting "msg_change_game_part" with a GamePart,
 * and buffs advance by running engine frames and then calling the profile's Update, at 30 frames
 * per second.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CatProject;
using Summoner;
using Summoner.DB;
using UnityEngine;
using Xunit;

public class CatProjectTests
{
    /// <summary>
    /// Walks up the base types because GetField with NonPublic does not return private fields
    /// declared on a base class; an unknown name throws MissingFieldException.
    /// </summary>
    private static object Field(object target, string name)
    {
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            if (f != null) return f.GetValue(target);
        }
        throw new System.MissingFieldException(name);
    }

    private static bool Disposed(object target) { return (bool)Field(target, "disposedValue"); }

    /// <summary>The GameLauncher scene as the player builds it: a canvas parent, the start panel, this machine's server.</summary>
    private static GameLauncher Launch(World world)
    {
        var scene = new GameObject("GameLauncher");
        // Kept inactive until all fields are set, so the launcher's start-up code runs with them
        // in place.
        scene.SetActive(false);
        var launcher = scene.AddComponent<GameLauncher>();
        launcher.parent = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).transform;
        launcher.defaultPanel = "Start";
        launcher.netPath = world.Server.Url;
        // An unreachable address, so the assertion on NetPath can show that the launcher replaced
        // it with its own netPath.
        AssetPath.NetPath = "http://127.0.0.1:9";
        scene.SetActive(true);
        return launcher;
    }

    [Fact]
    public void GameLauncher_updates_opens_the_database_and_panel_and_enters_login()
    {
        using (var world = new World())
        {
            GameLauncher launcher = null;
            Scene.Capture(() =>
            {
                launcher = Launch(world);
                // A child under the canvas marks the end of the update and the opening of the
                // start panel.
                Scene.Until(() => launcher.parent.Children().Length > 0);
            });
            Assert.Equal(world.Server.Url, AssetPath.NetPath);
            Assert.True(File.Exists(Path.Combine(AssetPath.DocumentsPath, "start.unity3d")));
            Assert.True(File.Exists(Path.Combine(AssetPath.DocumentsPath, "profile.txt")));
            Assert.Equal("Start(Clone)", launcher.parent.Children()[0].name);
            var controller = (GameController)Field(launcher, "_controller");
            var fsm = (FsmLitFactory<GamePart>)Field(controller, "_fsm");
            Assert.Equal(GamePart.Login, fsm.curState);
            Assert.IsType<LoginController>(Field(controller, "_curController"));

            // Quitting must dispose the controller and the database and clear the machine's
            // states, so indexing a former state throws.
            Engine.Quit();
            Assert.True(Disposed(controller));
            Assert.True(Disposed(DBMgr.Instance));
            Assert.Throws<KeyNotFoundException>(() => fsm[GamePart.Login]);
        }
    }

    [Fact]
    public void GameController_moves_between_stages_on_the_message()
    {
        using (var world = new World())
        {
            world.InitAssets();
            var controller = new GameController();
            controller.Start();
            var fsm = (FsmLitFactory<GamePart>)Field(controller, "_fsm");
            var login = (BaseController)Field(controller, "_curController");
            Assert.IsType<LoginController>(login);

            // Each stage change disposes the controller it leaves and creates the one for the new
            // stage.
            MSG.Broadcast("msg_change_game_part", GamePart.Lobby);
            Assert.Equal(GamePart.Lobby, fsm.curState);
            Assert.True(Disposed(login));
            var lobby = (BaseController)Field(controller, "_curController");
            Assert.IsType<LobbyController>(lobby);
            controller.Update();

            MSG.Broadcast("msg_change_game_part", GamePart.PveBattle);
            Assert.Equal(GamePart.PveBattle, fsm.curState);
            Assert.True(Disposed(lobby));
            var pve = (BaseController)Field(controller, "_curController");
            Assert.IsType<PveBattleController>(pve);
            MSG.Broadcast("msg_change_game_part", GamePart.PvpBattle);
            Assert.True(Disposed(pve));
            Assert.IsType<PvpBattleController>(Field(controller, "_curController"));
            Assert.False(Disposed(Field(controller, "_curController")));
            // After End the message no longer reaches the machine, so the stage stays PvpBattle.
            controller.End();
            MSG.Broadcast("msg_change_game_part", GamePart.Login);
            Assert.Equal(GamePart.PvpBattle, fsm.curState);
        }
    }

    private class Hero : BaseProfile
    {
        public Hero() : base(1, -2)
        {
            RegisterProperty(PropertyEnum.HP, 50);
            RegisterProperty(PropertyEnum.Energy, 60);
            RegisterProperty(PropertyEnum.Level, 10);
        }
    }

    /// <summary>
    /// Every buff built here acts on HP; the rule, amount, duration in seconds, number of
    /// applications and optional bound properties vary.
    /// </summary>
    private static BuffDef Buff(RuleType rule, int amount, int duration, int count, PropertyEnum max = PropertyEnum.None, PropertyEnum min = PropertyEnum.None, bool removed = false)
    {
        return new BuffDef { ActionProperty = (int)PropertyEnum.HP, Amount = amount, RuleType = (int)rule, Duration = duration, ActiveCount = count,
            MaxProperty = (int)max, MinProperty = (int)min, RemovedIfDisactive = removed, Description = rule.ToString() };
    }

    /// <summary>Runs the hero's buffs for that many seconds of frames.</summary>
    private static void Run(Hero hero, float seconds)
    {
        // At 30 frames a second, 0.1 s is 3 frames and 2.1 s is 63.
        for (int i = 0; i < Mathf.RoundToInt(seconds * 30f); i++)
        {
            Engine.RunFrame();
            hero.Update();
        }
    }

    [Fact]
    public void Buffs_apply_on_their_schedule_are_capped_and_removed()
    {
        Scene.New();
        var once = new Hero();
        // A single +20 that is taken back after its 2 s because of the removed flag: 70, then 50
        // again.
        once.AddBuff(Buff(RuleType.Once, 20, 2, 1, removed: true));
        Run(once, 0.1f);
        Assert.Equal(70f, once[PropertyEnum.HP]);
        Run(once, 2.1f);
        Assert.Equal(50f, once[PropertyEnum.HP]);

        var regen = new Hero();
        regen.AddBuff(Buff(RuleType.LoopNow, 20, 1, 3, max: PropertyEnum.Energy));
        Run(regen, 0.1f);
        Assert.Equal(70f, regen[PropertyEnum.HP]);
        Run(regen, 1.1f);
        Assert.Equal(60f, regen[PropertyEnum.HP]);
        Run(regen, 3f);
        Assert.Equal(60f, regen[PropertyEnum.HP]);
        ((BuffFeature)Field(regen, "_buffFeature")).RemoveAllBuff();
        Assert.Equal(50f, regen[PropertyEnum.HP]);

        Scene.New();
        var hero = new Hero();
        hero.AddBuff(Buff(RuleType.LoopNormal, -5, 1, 3));
        // LoopNormal waits for its first period: no change at 0.5 s, and 45 after the first
        // second.
        Run(hero, 0.5f);
        Assert.Equal(50f, hero[PropertyEnum.HP]);
        Run(hero, 1.1f);
        Assert.Equal(45f, hero[PropertyEnum.HP]);
        ((BuffFeature)Field(hero, "_buffFeature")).RemoveAllBuff();
        Assert.Equal(50f, hero[PropertyEnum.HP]);
    }

    [Fact]
    public void The_configured_buffs_do_what_their_descriptions_say()
    {
        // Reads buffs from the configured database tables, and disposes the database before the
        // World closes.
        using (var world = DatabaseTests.OpenDatabase())
        {
            var hero = new Hero();
            hero.RegisterProperty(PropertyEnum.Speed, 10);
            hero.AddBuff(DBMgr.GetConfigTableValue<BuffDef>("1"));
            hero.AddBuff(DBMgr.GetConfigTableValue<BuffDef>("4"));
            Run(hero, 1f);
            Assert.Equal(12f, hero[PropertyEnum.Speed]);
            Run(hero, 5f);
            Assert.Equal(70f, hero[PropertyEnum.HP]);
            Assert.Equal(10f, hero[PropertyEnum.Speed]);

            var wounded = new Hero();
            wounded.AddBuff(DBMgr.GetConfigTableValue<BuffDef>("3"));
            Run(wounded, 6f);
            Assert.Equal(10f, wounded[PropertyEnum.HP]);
            wounded.AddBuff(DBMgr.GetConfigTableValue<BuffDef>("2"));
            Run(wounded, 2.1f);
            Assert.Equal(15f, wounded[PropertyEnum.HP]);
            Run(wounded, 20f);
            Assert.Equal(50f, wounded[PropertyEnum.HP]);
            DBMgr.Instance.Dispose();
        }
    }

    [Fact]
    public void A_buff_stops_at_its_lower_bound_and_its_removal_takes_the_correction_too()
    {
        Scene.New();
        var floored = new Hero();
        floored.AddBuff(Buff(RuleType.LoopNormal, -30, 1, 3, min: PropertyEnum.Level));
        var drained = new Hero();
        drained.AddBuff(Buff(RuleType.Complete, -30, 1, 0));
        var restored = new Hero();
        restored.AddBuff(Buff(RuleType.Complete, -30, 1, 0, removed: true));
        var lastNow = new Hero();
        lastNow.AddBuff(Buff(RuleType.LoopNow, -30, 1, 2));
        var lastNormal = new Hero();
        lastNormal.AddBuff(Buff(RuleType.LoopNormal, -30, 1, 2));
        // 100 frames is about 3.3 s, enough for every buff here to run out.
        for (int i = 0; i < 100; i++)
        {
            Engine.RunFrame();
            floored.Update();
            drained.Update();
            restored.Update();
            lastNow.Update();
            lastNormal.Update();
        }
        // A Level of 10 acts as the lower bound, so HP stops at 10 and not below.
        Assert.Equal(10f, floored[PropertyEnum.HP]);
        Assert.Equal(0f, drained[PropertyEnum.HP]);
        Assert.Equal(50f, restored[PropertyEnum.HP]);
        // Two hits of -30 from 50 would give -10, but HP ends at 0 for both loop rules.
        Assert.Equal(0f, lastNow[PropertyEnum.HP]);
        Assert.Equal(0f, lastNormal[PropertyEnum.HP]);
    }
}
