/*
 * A lighter state machine without transitions. FsmLit maps enum values to StateIns objects, each
 * holding optional enter, update and exit callbacks, and it moves only on Start or ChangeState.
 * FsmLitFactory fills that map with one StateIns per value of S at construction, forwards calls
 * and adds ReturnToLastState. Start must run first: ChangeState and Update are ignored until the
 * running flag is set, and Stop and Pause clear that flag.
 */
namespace Summoner
{
    using System;
    using System.Collections.Generic;

    public class FsmLit<S> where S : struct, IConvertible
    {
        private S _curState;
        private S _lastState;
        private StateIns<S> _curStateIns = null;
        private Dictionary<S, StateIns<S>> _state2Ins = null;
        private bool _isRun = false;

        public event Action<S> OnStateChanged = null;

        public FsmLit()
        {
            _state2Ins = new Dictionary<S, StateIns<S>>();
            _isRun = false;
        }

        /// <summary>
        /// Returns the existing instance for a repeated value, so aliased enum values do not throw
        /// here.
        /// </summary>
        public StateIns<S> CreateState(S state)
        {
            if (!_state2Ins.ContainsKey(state))
            {
                _state2Ins[state] = new StateIns<S>(state);
            }

            return _state2Ins[state];
        }

        public void ChangeState(S state)
        {
            // While paused, stopped or not yet started, requests are dropped, not queued.
            if (_isRun == false)
            {
                return;
            }

            // Re-entering the current state runs no exit or enter callback and raises no event.
            if (_curState.Equals(state))
            {
                return;
            }

            if (_state2Ins.ContainsKey(state))
            {
                // The order is: exit the old state, record it as last, switch, enter the new
                // state, then notify. Recording last before the switch is what ReturnToLastState
                // reads.
                _curStateIns.OnEnd();
                _lastState = _curState;
                _curState = state;
                _curStateIns = _state2Ins[state];
                _curStateIns.OnStart();
                if (OnStateChanged != null)
                {
                    OnStateChanged(state);
                }
            }
            else
            {
                Console.WriteLine("State is not exist!");
            }
        }

        /// <summary>
        /// Start does not check whether the machine is already running, and it never calls OnEnd on
        /// a previous instance. Last is set equal to current, so ReturnToLastState does nothing
        /// until a change happens.
        /// </summary>
        public void Start(S state)
        {
            if (_state2Ins.ContainsKey(state))
            {
                _isRun = true;
                _curState = state;
                _lastState = state;
                _curStateIns = _state2Ins[state];
                _curStateIns.OnStart();
                if (OnStateChanged != null)
                {
                    OnStateChanged(state);
                }
            }
            else
            {
                Console.WriteLine("State is not exist!");
            }
        }

        public void Update()
        {
            if (_isRun == false)
            {
                return;
            }

            if (_curStateIns != null)
            {
                _curStateIns.OnUpdate();
            }
        }

        public void End()
        {
            // This acts only while running. After Pause or Stop, End neither calls the exit
            // callback nor clears the map.
            if (_isRun && _curStateIns != null)
            {
                _isRun = false;
                _curStateIns.OnEnd();
                _curStateIns = null;

                _state2Ins.Clear();
            }
        }

        /// <summary>
        /// Fsm停止状态
        /// </summary>
        public void Stop()
        {
            this._isRun=false;
            // Before Start or after End there is no current instance and no exit action. The
            // instance is kept, so Resume continues updates without running the enter action
            // again.
            this._curStateIns?.OnEnd();
        }

        /// <summary>
        /// Fsm暂停状态
        /// </summary>
        public void Pause()
        {
            this._isRun=false;
        }

        /// <summary>
        /// Fsm恢复状态
        /// </summary>
        public void Resume()
        {
            // Before Start or after End there is no instance, so the machine stays stopped.
            if(this._curStateIns != null) {
                this._isRun=true;
            }
        }

        public S curState { get { return _curState; } }
        public S lastState { get { return _lastState; } }
    }

    /// <summary>
    /// Holds a state value and three optional callbacks; a null callback is skipped.
    /// </summary>
    public class StateIns<S> where S : struct, IConvertible
    {
        private S _curState;
        public Action onEnterAction = null;
        public Action onUpdateAction = null;
        public Action onExitAction = null;

        public StateIns(S state)
        {
            _curState = state;
        }

        public void OnStart()
        {
            if (onEnterAction != null)
            {
                onEnterAction();
            }
        }

        public void OnUpdate()
        {
            if (onUpdateAction != null)
            {
                onUpdateAction();
            }
        }

        public void OnEnd()
        {
            if (onExitAction != null)
            {
                onExitAction();
            }
        }

        public S curState { get { return _curState; } }
    }

    public class FsmLitFactory<S> where S : struct, IConvertible
    {
        private FsmLit<S> _fsm = null;
        private Array _enumList = null;
        private Dictionary<S, StateIns<S>> _enum2State = null;

        public FsmLitFactory()
        {
            _enumList = Enum.GetValues(typeof(S));
            _enum2State = new Dictionary<S, StateIns<S>>();

            BuildFsm();
        }

        private void BuildFsm()
        {
            _fsm = new FsmLit<S>();

            for (int i = 0; i < _enumList.Length; ++i)
            {
                // The enum value comes back from Array.GetValue as an object, and Enum.ToObject
                // turns it into S.
                S state = (S)Enum.ToObject(typeof(S), _enumList.GetValue(i));
                StateIns<S> stateIns = _fsm.CreateState(state);

                _enum2State[state] = stateIns;
            }
        }

        public void ChangeState(S state)
        {
            _fsm.ChangeState(state);
        }

        /// <summary>
        /// 返回上一个状态
        /// </summary>
        public void ReturnToLastState()
        {
            // This compares enum names. Example: after Start(A) then ChangeState(B), last is A, so
            // this moves back to A and last becomes B; repeated calls then toggle between the two.
            if (curState.ToString() != lastState.ToString())
            {
                _fsm.ChangeState(lastState);
            }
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
            // The factory map is cleared even when FsmLit.End did nothing because the machine was
            // not running. After that the indexer throws KeyNotFoundException.
            _enum2State.Clear();
        }

        /// <summary>
        /// Throws KeyNotFoundException for a value not in the map, including every value after End.
        /// </summary>
        public StateIns<S> this[S state]
        {
            get
            {
                return _enum2State[state];
            }
        }

        public S curState { get { return _fsm.curState; } }
        public S lastState { get { return _fsm.lastState; } }
    }
}
