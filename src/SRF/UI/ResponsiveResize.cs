using System;
using UnityEngine;
using UnityEngine.UI;

namespace SRF.UI
{
    [RequireComponent(typeof (RectTransform))]
    [ExecuteInEditMode]
    [AddComponentMenu("SRF/UI/Responsive (Enable)")]
    public class ResponsiveResize : ResponsiveBase
    {
        public Element[] Elements = new Element[0];

        protected override void Refresh()
        {
            Rect rt = RectTransform.rect;

            for (int idx = 0; idx < Elements.Length; idx++)
            {
                Element element = Elements[idx];
                if (element.Target == null)
                {
                    continue;
                }

                // Picks the definition with the largest threshold not above the current width, so
                // array order does not matter. For example, thresholds 0, 400 and 800 at width 600
                // pick 400.
                float thresh = float.MinValue;
                float width = -1;

                for (int d = 0; d < element.SizeDefinitions.Length; d++)
                {
                    Element.SizeDefinition definition = element.SizeDefinitions[d];

                    if (definition.ThresholdWidth <= rt.width)
                    {
                        // The comparison is strict, so the first of two equal thresholds wins.
                        if (definition.ThresholdWidth > thresh)
                        {
                            thresh = definition.ThresholdWidth;
                            width = definition.ElementWidth;
                        }
                    }
                }

                // If no threshold fits, or the chosen width is zero or negative, the target keeps
                // its current size.
                if (width > 0)
                {
                    element.Target.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

                    // Layout groups read preferredWidth, so it is set too. Otherwise a parent
                    // layout could resize the element to a different width.
                    LayoutElement le = element.Target.GetComponent<LayoutElement>();
                    if (le != null)
                    {
                        le.preferredWidth = width;
                    }
                }
            }
        }

        /// <summary>
        /// Definition of an element that will dynamically resize itself
        /// </summary>
        [Serializable]
        public struct Element
        {
            /// <summary>
            /// Target element whose size and layout we're influencing
            /// </summary>
            public RectTransform Target;

            /// <summary>
            /// The sizes and thresholds that tell Target how to size itself
            /// </summary>
            public SizeDefinition[] SizeDefinitions;

            /// <summary>
            /// Defines the size and width threshold of an Element that affects the sizing.
            /// </summary>
            [Serializable]
            public struct SizeDefinition
            {
                /// <summary>
                /// Threshold over which this width will take effect
                /// </summary>
                [Tooltip("Threshold over which this width will take effect")]
                public float ThresholdWidth;

                /// <summary>
                /// Width to apply when over the threshold width
                /// </summary>
                [Tooltip("Width to apply when over the threshold width")]
                public float ElementWidth;
            }
        }
    }
}
