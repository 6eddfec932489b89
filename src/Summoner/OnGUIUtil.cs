/*
 * A single shared component that passes Unity's OnGUI calls on to any number of registered drawing
 * callbacks. Instance finds an existing one in the scene, or else creates a GameObject carrying
 * one, and keeps it. AddGUI and RemoveGUI add to or take from a private event that runs on each
 * GUI pass.
 */
using UnityEngine;

namespace Summoner
{
    public class OnGUIUtil : MonoBehaviour
    {
        private static OnGUIUtil _instance = null;

        public static OnGUIUtil Instance
        {
            get
            {
                // Unity's == treats a destroyed component as null, so the lookup runs again after
                // the object is destroyed.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<OnGUIUtil>();
                }
                if (_instance == null)
                {
                    _instance = new GameObject("OnGUIUtil").AddComponent<OnGUIUtil>();
                }
                return _instance;
            }
        }

        private event System.Action _onGUIEvent = null;

        public static void AddGUI(System.Action gui)
        {
            Instance._onGUIEvent += gui;
        }

        public static void RemoveGUI(System.Action gui)
        {
            Instance._onGUIEvent -= gui;
        }

        private void OnGUI()
        {
            if (_onGUIEvent != null)
            {
                _onGUIEvent();
            }
        }
    }
}
