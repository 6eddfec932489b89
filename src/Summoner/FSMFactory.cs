/*
 * Wraps an FSM so that every value of the enum S becomes a state up front. The constructor reads
 * Enum.GetValues, creates one state per value in a new FSM, and keeps its own enum-to-state map
 * for the indexer. The other calls forward to the FSM. ChangeState goes through Jump, which checks
 * only that the target differs from the current state and exists, not the current state's
 * transitions.
 */
namespace Summoner
{
    using System;
    using System.Collections.Generic;

    public class FSMFactory<S> where S : struct, IConvertible
    {
        private FSM<S> _fsm = null;
        private Array _enumList = null;
        private Dictionary<S, FSMState<S>> _enum2State = null;

        public FSMFactory()
        {
            _enumList = Enum.GetValues(typeof(S));
            _enum2State = new Dictionary<S, FSMState<S>>();

            BuildFsm();
        }

        private void BuildFsm()
        {
            _fsm = new FSM<S>();

            for (int i = 0; i < _enumList.Length; ++i)
            {
                // Precondition: S has no two names sharing a value, because GetValues would then
                // list that value twice and FSM.CreateState's Dictionary.Add throws on the second.
                S state = (S)Enum.ToObject(typeof(S), _enumList.GetValue(i));// 枚举值转换
                FSMState<S> fsmS = _fsm.CreateState(state);

                _enum2State[state] = fsmS;
            }
        }

        public void ChangeState(S state)
        {
            _fsm.Jump(state);
        }

        public void RegisterStateChangeEvent(Action<S> action)
        {
            _fsm.OnStateChanged += action;
        }

        public void UnregisterStateChangeEvent(Action<S> action)
        {
            _fsm.OnStateChanged -= action;
        }

        public void Stop()
        {
            _fsm.Stop();
        }

        public void Pause()
        {
            _fsm.Pause();
        }

        public void Resume()
        {
            _fsm.Resume();
        }

        public void Start(S state)
        {
            _fsm.Start(state);
        }

        public void Update()
        {
            _fsm.Update();
        }

        public void End()
        {
            _fsm.End();
            // Both maps are emptied, so the indexer throws KeyNotFoundException afterwards and a
            // later Start only prints a failure message.
            _enum2State.Clear();
        }

        public FSMState<S> this[S state]
        {
            get
            {
                return _enum2State[state];
            }
        }

        public S curState { get { return _fsm.currentStateID; } }
        public S lastState { get { return _fsm.lastStateID; } }
    }
}
