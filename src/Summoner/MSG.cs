/*
 * Keeps one combined multicast delegate per message name, so all handlers of a name share a single
 * delegate type. Add refuses a handler whose type differs from the stored one. Remove drops the
 * name once its last handler is gone. A broadcast looks the name up and checks that the stored
 * type matches the payload's Action type, while mode decides whether an unknown name throws or is
 * ignored.
 */
namespace Summoner
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Static message bus. Listeners are kept per message name, and a broadcast of that name hands
    /// its payload to each of them in the order added. One name carries one payload type.
    /// </summary>
    public static class MSG
    {
        /// <summary>
        /// With REQUIRE_LISTENER, a broadcast that nobody listens to is an error.
        /// </summary>
        public static MessengerMode mode = MessengerMode.DONT_REQUIRE_LISTENER;

        /// <summary>
        /// A stored value is never null, because Remove deletes the key when Delegate.Remove leaves
        /// nothing.
        /// </summary>
        private static Dictionary<string, Delegate> _listeners = new Dictionary<string, Delegate>();

        public static void AddListener(string msg, Action handler)
        {
            Add(msg, handler);
        }

        public static void AddListener<T>(string msg, Action<T> handler)
        {
            Add(msg, handler);
        }

        public static void RemoveListener(string msg, Action handler)
        {
            Remove(msg, handler);
        }

        public static void RemoveListener<T>(string msg, Action<T> handler)
        {
            Remove(msg, handler);
        }

        public static void Broadcast(string msg)
        {
            Action action = Listeners(msg, typeof(Action)) as Action;
            if (action != null)
            {
                action();
            }
        }

        public static void Broadcast<T>(string msg, T arg)
        {
            Action<T> action = Listeners(msg, typeof(Action<T>)) as Action<T>;
            if (action != null)
            {
                // The handlers run in the order they were added, and an exception in one stops the
                // ones after it.
                action(arg);
            }
        }

        private static void Add(string msg, Delegate handler)
        {
            Delegate d;
            _listeners.TryGetValue(msg, out d);
            // Example: after an Action<int> listener, adding an Action<string> under the same name
            // throws. When the name is new, d is null and Delegate.Combine simply returns handler.
            if (d != null && d.GetType() != handler.GetType())
            {
                throw new InvalidOperationException(string.Format("Listener of {0} takes {1}, but the message has listeners of {2}", msg, handler.GetType(), d.GetType()));
            }
            _listeners[msg] = Delegate.Combine(d, handler);
        }

        private static void Remove(string msg, Delegate handler)
        {
            Delegate d;
            if (_listeners.TryGetValue(msg, out d))
            {
                // Delegate.Remove takes out only the last occurrence, so a handler added twice
                // stays registered once after one removal. Removing a handler that was never added
                // leaves d unchanged.
                d = Delegate.Remove(d, handler);
                if (d == null)
                {
                    _listeners.Remove(msg);
                }
                else
                {
                    _listeners[msg] = d;
                }
            }
        }

        private static Delegate Listeners(string msg, Type type)
        {
            Delegate d;
            if (!_listeners.TryGetValue(msg, out d))
            {
                if (mode == MessengerMode.REQUIRE_LISTENER)
                {
                    throw new InvalidOperationException(string.Format("Broadcast of {0} has no listener", msg));
                }
                return null;
            }
            // A payload mismatch throws in either mode. Only a name with no listeners is silenced
            // by DONT_REQUIRE_LISTENER.
            if (d.GetType() != type)
            {
                throw new InvalidOperationException(string.Format("Broadcast of {0} sends {1}, but its listeners take {2}", msg, type, d.GetType()));
            }
            return d;
        }
    }
}
