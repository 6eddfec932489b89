using UnityEngine;
using UnityEngine.UI;

namespace SRF.UI
{
    /// <summary>
    /// Automatically apply "Retina" screen scaling to Unity's CanvasScaler.
    /// </summary>
    [RequireComponent(typeof (CanvasScaler))]
    [AddComponentMenu("SRF/UI/Retina Scaler")]
    public class SRRetinaScaler : SRMonoBehaviour
    {
        [SerializeField] float _retinaScale = 2;

        [SerializeField] int _thresholdDpi = 250;

        /// <summary>
        /// Get the DPI over which the scaling will be applied
        /// </summary>
        public int ThresholdDpi
        {
            get { return _thresholdDpi; }
        }

        /// <summary>
        /// Get the multiplier that will be applied to the CanvasScaler
        /// </summary>
        public float RetinaScale
        {
            get { return _retinaScale; }
        }

        void Start()
        {
            float dpi = Screen.dpi;
            // Screen.dpi is 0 when the platform cannot report it, and then no scaling is applied.
            if (dpi <= 0)
            {
                return;
            }

            // Above the threshold (e.g. 326 dpi with the default 250), this forces constant pixel
            // size and replaces the inspector's scale mode. It runs only once, in Start.
            if (dpi > ThresholdDpi)
            {
                CanvasScaler scaler = GetComponent<CanvasScaler>();
                scaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
                scaler.scaleFactor = RetinaScale;
            }
        }
    }
}
