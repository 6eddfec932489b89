using UnityEngine;

namespace Summoner
{
    /// <summary>
    /// The framework's logger: each level goes to the matching Debug call.
    /// </summary>
    public static class ULogger
    {
        public static void Log(string message)
        {
            Debug.Log(message);
        }

        public static void LogWarning(string message)
        {
            Debug.LogWarning(message);
        }

        public static void LogError(string message)
        {
            Debug.LogError(message);
        }
    }
}
