/*
 * A UI Graphic that emits no vertices and ignores material and vertex rebuild requests, so it can
 * receive UI raycasts while drawing nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Summoner.UI {
    [AddComponentMenu("Apple/UI/EmptyUI", 50)]
    public class NonDrawingGraphic : Graphic {
        public override void SetMaterialDirty() {
            return;
        }

        public override void SetVerticesDirty() {
            return;
        }

        protected override void OnPopulateMesh(VertexHelper vh) {
            vh.Clear();
            return;
        }
    }
}
