/*
 * UI Text that raises LayoutDirty with itself each time the base marks its layout dirty, letting
 * listeners respond.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SRF.UI {
    [AddComponentMenu("SRF/UI/SRText")]
    public class SRText : Text {
        public event Action<SRText> LayoutDirty;
        public override void SetLayoutDirty() {
            base.SetLayoutDirty();
            if (this.LayoutDirty != null) {
                this.LayoutDirty(this);
            }
        }
    }
}
