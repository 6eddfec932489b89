/*
 * On Start, when a parent is set, initialises the asset manager and, in its callback, has the UI
 * router set up the default panel under that parent.
 */
using UnityEngine;

namespace Summoner.UI {
    public class DefualtUILauncher : MonoBehaviour {
        [HideInInspector] public Transform parent = null;

        [HideInInspector] public string defaultPanel ="";

        private void Start() {
            if (parent != null) {
                AssetManager.Init(() => { UIRouter.Instance.InitPanel(parent, null, this.defaultPanel); });
            }
        }
    }
}
