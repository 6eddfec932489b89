// Stand-in for the parts of the SRDebugger/SRF asset that the game's copies of its services and UI
// helpers name but do not hold. Only the members the game calls.
using UnityEngine;

namespace SRF
{
    /// <summary>A MonoBehaviour that keeps its own Transform and GameObject at hand.</summary>
    public abstract class SRMonoBehaviour : MonoBehaviour
    {
        private Transform _cachedTransform;
        private GameObject _cachedGameObject;

        public Transform CachedTransform
        {
            get
            {
                if (_cachedTransform == null) _cachedTransform = transform;
                return _cachedTransform;
            }
        }

        public GameObject CachedGameObject
        {
            get
            {
                if (_cachedGameObject == null) _cachedGameObject = gameObject;
                return _cachedGameObject;
            }
        }
    }
}

namespace SRDebugger.Services
{
    /// <summary>A bug report, as the bug report service sends it.</summary>
    public sealed class BugReport
    {
    }

    /// <summary>One line of the debug console.</summary>
    public sealed class ConsoleEntry
    {
    }
}

namespace SRDebugger.Internal
{
    /// <summary>One option of the options panel.</summary>
    public sealed class OptionDefinition
    {
    }
}

namespace CircularBuffer
{
    /// <summary>A fixed-size ring of the latest items, as the profiler keeps its frames.</summary>
    public sealed class CircularBuffer<T>
    {
    }
}
