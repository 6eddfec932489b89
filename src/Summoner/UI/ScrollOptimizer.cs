/*
 * Stores a serialized list of prefab names and a selected index, both hidden in the inspector.
 * PrefabName returns the selected entry, and throws ArgumentOutOfRangeException when the index is
 * outside the list, including when the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Summoner.UI
{
    [AddComponentMenu("Apple/UI/ScrollOptimizer", 1)]
    public class ScrollOptimizer : MonoBehaviour
    {
        [HideInInspector]
        [SerializeField]
        public List<string> UINameList = new List<string>();
        [HideInInspector]
        [SerializeField]
        private int _selectIndex = 0;

        public string PrefabName
        {
            get
            {
                return UINameList[_selectIndex];
            }
        }
    }
}
