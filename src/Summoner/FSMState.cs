namespace Summoner
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A state of FSM: the callbacks of StateIns, plus the transitions that FSM.Update checks in
    /// list order.
    /// </summary>
    public class FSMState<T> : StateIns<T> where T : struct, IConvertible
    {
        public List<Transition<T>> TransitionList = new List<Transition<T>>();

        public FSMState(T state) : base(state)
        {
        }
    }
}
