/*
 * FindComponentInParent climbs from the transform's parent toward the root and returns the first
 * ancestor's T, or default(T) when none has one. The starting transform itself is skipped.
 */
using UnityEngine;

namespace Summoner
{
    public class Util
    {
        /// <summary>
        /// 从父物体找目标组件
        /// </summary>
        /// <param name="transform">开始寻找父物体的组件</param>
        public static T FindComponentInParent<T>(Transform transform)
        {
            for (; transform.parent != null; transform = transform.parent)
            {
                T com = transform.parent.GetComponent<T>();
                if(com != null)
                {
                    return com;
                }
            }
            return default(T);
        }
    }
}
