/*
 * Truncates each Vector3 component toward zero at three decimals, in place.
 */
using UnityEngine;

namespace Summoner
{
    public static class Vector3Extension
    {
        public static void Formatting(this ref Vector3 vector)
        {
            // For example, -1.23456 gives -1234, then about -1.234.
            vector = new Vector3((int)(vector.x * 1000), (int)(vector.y * 1000), (int)(vector.z * 1000));
            vector = new Vector3(vector.x / 1000, vector.y / 1000, vector.z / 1000);
        }
    }
}
