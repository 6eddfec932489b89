namespace Summoner
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// State machine keyed by the enumeration T. States are added with CreateState, and Update is
    /// meant to be called once per frame to drive it.
    /// </summary>
    public class FSM<T> where T : struct, IConvertible
    {
        /// <summary>
        /// Each ID maps to exactly one state, because CreateState registers states with Add.
        /// </summary>
        public Dictionary<T, FSMState<T>> stateDict;
        private T m_currentStateID;
        private T m_lastStateID;
        private bool _isRun;
        /// <summary>
        /// Called with the new ID after the new state's OnStart has run, both on Start and on every
        /// change.
        /// </summary>
        public Action<T> OnStateChanged = null;

        public FSM()
        {
            this.stateDict = new Dictionary<T, FSMState<T>>();
            this._isRun = false;
        }

        public T currentStateID
        {
            get { return this.m_currentStateID; }
            private set { this.m_currentStateID = value; }
        }

        public T lastStateID
        {
            get { return this.m_lastStateID; }
            private set { this.m_lastStateID = value; }
        }

        public FSMState<T> currentState
        {
            get
            {
                // This indexes the dictionary directly, so it throws KeyNotFoundException when the
                // current ID is not registered, for example after End.
                return this.stateDict[this.currentStateID];
            }
        }

        /// <summary>
        /// Create a new state.
        /// </summary>
        /// <param name="stateID"></param>
        /// <returns></returns>
        public FSMState<T> CreateState(T stateID)
        {
            FSMState<T> newState = new FSMState<T>(stateID);
            // Add throws ArgumentException if this ID is already registered.
            stateDict.Add(stateID, newState);
            return newState;
        }

        /// <summary>
        /// Change the state of the FSM.
        /// </summary>
        /// <param name="newStateID"></param>
        private void ChangeState(T newStateID)
        {
            //  if the new state ID is equal to current state ID, do nothing.
            if (newStateID.Equals(currentStateID))
                return;

            // If the new state is in current FSM, jump to that state.
            if (stateDict.ContainsKey(newStateID))
            {
                // Order is: exit the old state, record it as last, enter the new one, then notify.
                // Listeners therefore see the new state only after its OnStart.
                stateDict[currentStateID].OnEnd();
                this.lastStateID = this.currentStateID;
                this.currentStateID = newStateID;
                stateDict[currentStateID].OnStart();
                if (OnStateChanged != null)
                {
                    OnStateChanged(currentStateID);
                }
            }
            else
            {
                Console.WriteLine("There is no state: " + newStateID);
            }
        }


        // Begin the state machine.
        public void Start(T initialStateID)
        {
            // An unregistered ID leaves the machine not running and prints to the console instead
            // of throwing.
            if (stateDict.ContainsKey(initialStateID))
            {
                this._isRun = true;
                this.currentStateID = initialStateID;
                // Last equals current right after Start, so there is no earlier state to go back
                // to yet.
                this.lastStateID = this.currentStateID;
                this.stateDict[currentStateID].OnStart();
                if (OnStateChanged != null)
                {
                    OnStateChanged(currentStateID);
                }
            }
            else
            {
                Console.WriteLine("Start failed with state: " + initialStateID);
            }
        }

        /// <summary>
        /// Direct jump to a target state.
        /// </summary>
        /// <param name="newStateID"></param>
        public void Jump(T newStateID)
        {

            // Jumping to the current state does nothing: OnEnd and OnStart are not run and no
            // event fires.
            if (this.currentStateID.Equals(newStateID))
            {

                return;
            }

            // Unlike Update, Jump does not check the running flag, so it also switches a paused or
            // stopped machine.
            if (this.stateDict.ContainsKey(newStateID))
            {
                this.stateDict[currentStateID].OnEnd();
                this.lastStateID = this.currentStateID;
                this.currentStateID = newStateID;
                this.stateDict[currentStateID].OnStart();
                if (OnStateChanged != null)
                {
                    OnStateChanged(currentStateID);
                }
            }
            else
            {
                Console.WriteLine("There is no state: " + newStateID);
            }
        }

        /// <summary>
        /// stop the state machine
        /// </summary>
        public void Stop()
        {
            this._isRun = false;
            // Runs the exit action but keeps the current ID. A later Resume restarts updates
            // without calling OnStart again. After End there is no state to exit.
            if (this.stateDict.ContainsKey(currentStateID))
                this.stateDict[currentStateID].OnEnd();
        }

        /// <summary>
        /// pause the state machine
        /// </summary>
        public void Pause()
        {
            this._isRun = false;
        }

        /// <summary>
        /// resume the state machine
        /// </summary>
        public void Resume()
        {
            if (this.stateDict.ContainsKey(this.currentStateID))
            {
                this._isRun = true;
            }
        }

        /// <summary>
        /// call this function on Unity's Update()
        /// </summary>
        public void Update()
        {
            //  when state machine is not in running state , do nothing .
            if (!_isRun)
            {
                return;
            }

            if (this.currentState != null)
            {
                // Transitions are checked in list order and the first one whose conditions all
                // hold wins. OnUpdate is not run on the frame a transition fires.
                foreach (var transition in this.currentState.TransitionList)
                {
                    if (transition.AreAllConditionSatisfied())
                    {
                        ChangeState(transition.nextState);
                        return;
                    }
                }

                this.currentState.OnUpdate();
            }
        }

        /// <summary>
        /// When the state machine end , do this.
        /// </summary>
        public void End()
        {
            this._isRun = false;

            // Removes every state, so the machine needs new states from CreateState before it can
            // start again.
            stateDict.Clear();
        }

    }
}
