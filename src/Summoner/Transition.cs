using System;

namespace Summoner
{
    /// <summary>
    /// Transition.
    /// </summary>
    public class Transition<S> where S : struct, IConvertible
    {
        public Func<bool>[] conditions;
        /// <summary>
        /// The state to switch to once every condition holds.
        /// </summary>
        public S nextState;

        /// <summary>
        /// Ares all condition st isfied.
        /// </summary>
        /// <returns><c>true</c>, if all condition st isfied was ared, <c>false</c> otherwise.</returns>
        public bool AreAllConditionSatisfied()
        {
            // Conditions run in order and stop at the first false. An empty array yields true, and
            // a null array throws NullReferenceException.
            foreach(var condt in conditions)
            {
                if(!condt())
                {
                    return false;
                }
            }
            return true;
        }
    }

}
