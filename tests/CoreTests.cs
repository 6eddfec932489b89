/*
 * Checks the library's core helpers one fact at a time, each driving a helper through a fixed
 * sequence and comparing a recorded log or value with the expected trace. The messenger, the
 * singletons and SyncTime hold process-wide state. So the tests use event names of their own, put
 * back the messenger mode and time zone when done, and start a fresh scene with Scene.New before
 * asking for a MonoBehaviour singleton.
 */
using System;
using System.Collections.Generic;
using Summoner;
using UnityEngine;
using Xunit;

public class CoreTests
{
    private enum Mode { Idle, Walk, Run }

    [Fact]
    public void FSMFactory_runs_actions_follows_transitions_and_reports_changes()
    {
        var fsm = new FSMFactory<Mode>();
        var log = new List<string>();
        bool tired = false;
        foreach (Mode m in Enum.GetValues(typeof(Mode)))
        {
            Mode state = m;
            fsm[state].onEnterAction = () => log.Add("enter " + state);
            fsm[state].onUpdateAction = () => log.Add("update " + state);
            fsm[state].onExitAction = () => log.Add("exit " + state);
        }
        // Both conditions must hold; the first is always true, so the transition waits only for
        // tired.
        fsm[Mode.Run].TransitionList.Add(new Transition<Mode> { conditions = new Func<bool>[] { () => true, () => tired }, nextState = Mode.Idle });
        var changes = new List<Mode>();
        fsm.RegisterStateChangeEvent(changes.Add);

        // Start enters Walk and reports it. ChangeState exits Walk and enters Run. The first Run
        // update finds tired false and logs "update Run". Once tired is true, the next Update
        // takes the transition instead of updating, so no second "update Run" appears.
        fsm.Start(Mode.Walk);
        fsm.Update();
        fsm.ChangeState(Mode.Run);
        fsm.Update();
        tired = true;
        fsm.Update();
        Assert.Equal(Mode.Idle, fsm.curState);
        Assert.Equal(Mode.Run, fsm.lastState);

        // The Update while paused and the Update after Stop add nothing to the log; only the
        // Update after Resume logs "update Idle".
        fsm.Pause();
        fsm.Update();
        fsm.Resume();
        fsm.Update();
        fsm.Stop();
        fsm.Update();
        fsm.End();

        Assert.Equal(new[] { "enter Walk", "update Walk", "exit Walk", "enter Run", "update Run", "exit Run", "enter Idle", "update Idle", "exit Idle" }, log);
        Assert.Equal(new[] { Mode.Walk, Mode.Run, Mode.Idle }, changes);
        // After End the states are gone, so the indexer throws.
        Assert.Throws<KeyNotFoundException>(() => fsm[Mode.Idle]);
    }

    [Fact]
    public void MSG_hands_each_broadcast_to_its_listeners_until_removed()
    {
        var got = new List<int>();
        int plain = 0;
        Action<int> onNumber = got.Add;
        Action onPlain = () => plain++;
        // MSG is static and shared by every test, so these events use names of their own and each
        // listener is removed again.
        MSG.AddListener<int>("test_number", onNumber);
        MSG.AddListener("test_plain", onPlain);
        MSG.Broadcast("test_number", 7);
        MSG.Broadcast("test_plain");
        MSG.RemoveListener<int>("test_number", onNumber);
        MSG.RemoveListener("test_plain", onPlain);
        MSG.Broadcast("test_number", 8);
        MSG.Broadcast("test_plain");
        Assert.Equal(new[] { 7 }, got);
        Assert.Equal(1, plain);
    }

    [Fact]
    public void MSG_reports_a_payload_type_that_does_not_match_and_a_missing_listener_when_required()
    {
        Action<int> onNumber = n => { };
        MSG.AddListener<int>("test_typed", onNumber);
        try
        {
            // An event's payload type is fixed by its first listener. A string listener or a
            // string broadcast on an int event throws, and the finally removes the int listener
            // even if an assertion fails.
            Assert.Throws<InvalidOperationException>(() => MSG.AddListener<string>("test_typed", s => { }));
            Assert.Throws<InvalidOperationException>(() => MSG.Broadcast("test_typed", "text"));
        }
        finally
        {
            MSG.RemoveListener<int>("test_typed", onNumber);
        }
        // In the default mode, a broadcast nobody hears passes silently. REQUIRE_LISTENER turns it
        // into an exception, and the mode is put back for the other tests.
        MSG.Broadcast("test_nobody");
        MSG.mode = MessengerMode.REQUIRE_LISTENER;
        try
        {
            Assert.Throws<InvalidOperationException>(() => MSG.Broadcast("test_nobody"));
        }
        finally
        {
            MSG.mode = MessengerMode.DONT_REQUIRE_LISTENER;
        }
    }

    private class Pooled : IDisposable
    {
        public readonly int Id;
        public bool Disposed;
        public Pooled(int id) { Id = id; }
        public void Dispose() { Disposed = true; }
    }

    private class Config { public int Value; }

    private class Manager : MonoBehaviour { }

    [Fact]
    public void ObjectPool_and_singletons_reuse_their_instances()
    {
        var pool = new ObjectPool<Pooled>();
        // Putting the object back lets Get(2) hand out the same instance. The pool is then empty,
        // so the next Get(2) builds a new object with Id 2.
        Pooled first = pool.Get(1);
        pool.Put(first);
        Assert.Same(first, pool.Get(2));
        Assert.Equal(2, pool.Get(2).Id);
        pool.Put(first);
        // Clear disposes the object still waiting in the pool.
        pool.Clear();
        Assert.True(first.Disposed);

        SingletonC<Config>.Instance.Value = 5;
        Assert.Equal(5, SingletonC<Config>.Instance.Value);

        Scene.New();
        // The MonoBehaviour singleton creates its own GameObject, named after the type, and
        // returns that same component on every later access.
        Manager manager = SingletonM<Manager>.Instance;
        Assert.Same(manager, SingletonM<Manager>.Instance);
        Assert.Equal("Manager", manager.gameObject.name);
    }

    [Fact]
    public void LRUDictionary_indexer_evicts_past_capacity_and_a_missed_read_leaves_no_key()
    {
        var lru = new LRUDictionary<string, int>(2);
        lru["a"] = 1;
        lru["b"] = 2;
        Assert.Throws<KeyNotFoundException>(() => lru["missing"]);
        // Reading "a" marks it most recent, so adding "c" past the capacity of 2 evicts "b", the
        // least recently used. The failed read of "missing" added no entry.
        Assert.Equal(1, lru["a"]);
        lru["c"] = 3;
        Assert.Equal(2, lru.Count);
        Assert.False(lru.ContainsKey("b"));
        // Shrinking the capacity to 1 keeps only the most recently used key, "c".
        lru.Capacity = 1;
        Assert.Equal(new[] { "c" }, lru.Keys);
    }

    [Fact]
    public void SyncTime_counts_milliseconds_finds_midnight_and_local_stamps_invert()
    {
        // The zone offset is 8, with a reference timestamp in milliseconds. A 300 ms sleep must
        // measure between 250 and 2000 ms.
        SyncTime.SyncGMT(8, 1700000000000L);
        long before = SyncTime.GetSystemTimeLong();
        System.Threading.Thread.Sleep(300);
        long elapsed = SyncTime.GetSystemTimeLong() - before;
        Assert.InRange(elapsed, 250, 2000);
        Assert.Equal(1700000000000L, SyncTime.TimeStampToLocal(1700000000000L).LocalToTimeStamp());
        Assert.Equal(1700000000000L, SyncTime.TimeStampToUTC(1700000000000L).UTCToTimeStamp());
        // Every one of the hundred reads of UtcToday and Today must land exactly on midnight.
        for (int i = 0; i < 100; i++)
        {
            Assert.Equal(System.TimeSpan.Zero, SyncTime.UtcToday.TimeOfDay);
            Assert.Equal(System.TimeSpan.Zero, SyncTime.Today.TimeOfDay);
        }
        // 2023-11-14 22:13:20 UTC is already the 15th at GMT+8.
        Assert.Equal("2023-11-15", SyncTime.TimeStampToLocalDateString(1700000000000L));
        // The offset goes back to 0 so later tests see the time zone they expect.
        SyncTime.SyncGMT(0, 1700000000000L);
    }

    [Fact]
    public void UnityStrcutParse_reads_back_the_printed_structs_in_any_culture()
    {
        var comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        System.Globalization.CultureInfo old = System.Globalization.CultureInfo.CurrentCulture;
        // With ',' as the decimal mark, "1.5" would be misread by a parser that used the current
        // culture. The culture is restored in finally.
        System.Globalization.CultureInfo.CurrentCulture = comma;
        try
        {
            Assert.Equal(new Vector3(1.5f, 2.25f, -3f), UnityStrcutParse.Vector3Parse("(1.5, 2.25, -3.0)"));
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = old;
        }
        Assert.Equal(new Vector2(1.5f, -2f), UnityStrcutParse.Vector2Parse(new Vector2(1.5f, -2f).ToString()));
        Assert.Equal(new Vector3(1f, 2.25f, -3f), UnityStrcutParse.Vector3Parse(new Vector3(1f, 2.25f, -3f).ToString()));
        Assert.Equal(new Vector4(1f, 2f, 3f, 4f), UnityStrcutParse.Vector4Parse(new Vector4(1f, 2f, 3f, 4f).ToString()));
        Assert.Equal(new Color(0f, 1f, 0.5f, 1f), UnityStrcutParse.ColorParse(new Color(0f, 1f, 0.5f, 1f).ToString()));
        Assert.Equal(new Rect(1f, 2f, 30f, 40f), UnityStrcutParse.RectParse(new Rect(1f, 2f, 30f, 40f).ToString()));
    }

    [Fact]
    public void Vector3Extension_Formatting_cuts_the_vector_itself_to_three_decimals()
    {
        var v = new Vector3(1.23456f, -2.5f, 0.0004f);
        // Formatting changes v itself, and it cuts rather than rounds: 1.23456 becomes 1.234, not
        // 1.235, and 0.0004 becomes 0.
        v.Formatting();
        Assert.Equal(1.234f, v.x, 4);
        Assert.Equal(-2.5f, v.y, 4);
        Assert.Equal(0f, v.z, 4);
    }

    [Fact]
    public void PropertyCube_skips_a_block_whose_group_has_no_child_left()
    {
        var unit = new PropertyCube(0).RegisterProperty(1, 100, PropertyBlock.ValueAction.Addon);
        var bonus = new PropertyCube(1).RegisterProperty(1, 20, PropertyBlock.ValueAction.Addon);
        var percent = new PropertyCube(2).RegisterProperty(1, 10, PropertyBlock.ValueAction.Multiplication, 1);
        unit.Attach(bonus).Attach(percent);
        // (100 + 20) × 1.1 = 132: the addon blocks add up before group 1's 10% multiplication
        // applies. With bonus detached the result is the plain 100, not 110.
        Assert.Equal(132f, unit.GetResult(1), 3);
        unit.Detach(bonus);
        Assert.Equal(100f, unit.GetResult(1), 3);
    }
}
