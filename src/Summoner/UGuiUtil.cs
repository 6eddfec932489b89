/*
 * Changes a RectTransform's anchors, and optionally its pivot and position, one axis at a time
 * while keeping the element where it appears. SetAnchor runs SetLayoutModeForAxis on axis 0 and
 * then axis 1, with vertical Min and Max swapped. Per axis, the pivot may first move through
 * SetPivotSmart, and then both anchors are set through SetAnchorSmart, which offsets
 * anchoredPosition and sizeDelta by the anchor change times the parent's size. With doPosition the
 * element is then moved onto its anchors and, for Stretch, sized to fill them.
 */
using UnityEngine;

namespace Summoner
{
    public class UGuiUtil
    {
        /// <summary>
        /// Pivot value per layout mode, indexed by the mode's integer value, so this order must
        /// follow the LayoutMode declaration.
        /// </summary>
        static float[] kPivotsForModes = { 0f, 0.5f, 1f, 0.5f, 0.5f };

        public static void SetAnchor(ref RectTransform rectTransform, LayoutMode hMode, LayoutMode vmode, bool doPivot = false, bool doPosition = false)
        {
            SetLayoutModeForAxis(ref rectTransform, 0, hMode, doPivot, doPosition);
            // Swapping puts a vertical Min at anchor 1, the top in Unity's upward y axis, and a
            // vertical Max at anchor 0.
            SetLayoutModeForAxis(ref rectTransform, 1, SwappedVMode(vmode), doPivot, doPosition);
        }

        static LayoutMode SwappedVMode(LayoutMode vMode)
        {
            if (vMode == LayoutMode.Min)
                return LayoutMode.Max;
            if (vMode == LayoutMode.Max)
                return LayoutMode.Min;
            return vMode;
        }

        static void SetLayoutModeForAxis(ref RectTransform rectTransform, int axis, LayoutMode layoutMode, bool doPivot, bool doPosition)
        {
            // The pivot moves before the anchors so that the anchor compensation below uses the
            // new pivot; Undefined leaves the pivot alone.
            if (doPivot && layoutMode != LayoutMode.Undefined)
                SetPivotSmart(ref rectTransform, kPivotsForModes[(int)layoutMode], axis, true);

            // Stays zero for Undefined, so doPosition then moves nothing on this axis.
            var offsetToModify = Vector2.zero;

            switch (layoutMode)
            {
                // Min, Middle and Max set both anchors to one value, giving a fixed size on this
                // axis; offsetToModify picks the matching edge or the centre relative to that
                // anchor.
                case LayoutMode.Min:
                    SetAnchorSmart(ref rectTransform, 0f, axis, false, true, true);
                    SetAnchorSmart(ref rectTransform, 0f, axis, true, true, true);
                    offsetToModify = rectTransform.offsetMin;
                    break;
                case LayoutMode.Middle:
                    SetAnchorSmart(ref rectTransform, 0.5f, axis, false, true, true);
                    SetAnchorSmart(ref rectTransform, 0.5f, axis, true, true, true);
                    offsetToModify = (rectTransform.offsetMin + rectTransform.offsetMax) * 0.5f;
                    break;
                case LayoutMode.Max:
                    SetAnchorSmart(ref rectTransform, 1f, axis, false, true, true);
                    SetAnchorSmart(ref rectTransform, 1f, axis, true, true, true);
                    offsetToModify = rectTransform.offsetMax;
                    break;
                case LayoutMode.Stretch:
                    SetAnchorSmart(ref rectTransform, 0f, axis, false, true, true);
                    SetAnchorSmart(ref rectTransform, 1f, axis, true, true, true);
                    // sizeDelta is zeroed below, and then the offsets' centre is the anchored
                    // position, whatever the pivot.
                    offsetToModify = rectTransform.anchoredPosition;
                    break;
            }

            if (doPosition)
            {
                var pos = rectTransform.anchoredPosition;
                // Subtracting the offset moves that edge or centre onto the anchor; e.g. for Min
                // with offsetMin.x 30 and anchoredPosition.x 80, x becomes 50 and the left edge
                // sits on the anchor.
                pos[axis] -= offsetToModify[axis];
                rectTransform.anchoredPosition = pos;

                if (layoutMode == LayoutMode.Stretch)
                {
                    var sizeDelta = rectTransform.sizeDelta;
                    // With sizeDelta zero the size equals the span between anchors 0 and 1, the
                    // parent's full extent.
                    sizeDelta[axis] = 0;
                    rectTransform.sizeDelta = sizeDelta;
                }
            }
        }

        static Vector3 GetRectReferenceCorner(RectTransform gui)
        {
            // rect.min is relative to the pivot, so adding localPosition gives the lower-left
            // corner in the parent's space.
            return (Vector3)gui.rect.min + gui.transform.localPosition;
        }

        static void SetPivotSmart(ref RectTransform rect, float value, int axis, bool smart)
        {
            Vector3 prevCorner = GetRectReferenceCorner(rect);
            var pivot = rect.pivot;
            pivot[axis] = value;
            rect.pivot = pivot;

            if (smart)
            {
                // When we modify pivot we want to compensate for the change in position and keep the rect in the same place.
                Vector3 newCorner = GetRectReferenceCorner(rect);
                // E.g. width 100 with pivot x from 0 to 0.5: rect.min.x goes from 0 to -50, diff.x
                // is -50 and anchoredPosition.x rises by 50.
                Vector3 diff = newCorner - prevCorner;
                rect.anchoredPosition -= (Vector2)diff;
                Vector3 localpos = rect.transform.position;
                localpos.z -= diff.z;
                rect.transform.position = localpos;
            }
        }

        static bool ShouldDoIntSnapping(RectTransform rect)
        {
            // GetComponentInParent also checks this object; snapping is off under a world-space
            // canvas and when no canvas is found.
            Canvas c = rect.gameObject.GetComponentInParent<Canvas>();
            return c != null && c.renderMode != RenderMode.WorldSpace;
        }

        static float Round(float value)
        {
            // Rounds halves upward, e.g. 2.5 to 3 and -2.5 to -2, unlike Mathf.Round, which rounds
            // halves to even.
            return Mathf.Floor(0.5f + value);
        }

        // Modifies the anchoredPosition of the `rect` when the anchor is changed so that the element retains its visual position.
        static void SetAnchorSmart(ref RectTransform rect, float value, int axis, bool isMax, bool smart, bool enforceExactValue)
        {
            RectTransform rectParent = null;
            // Without a parent RectTransform there is no size to turn the anchor change into
            // units, so the anchor is set without compensation.
            if (rect.transform.parent == null)
            {
                smart = false;
            }
            else
            {
                rectParent = rect.transform.parent.GetComponent<RectTransform>();
                if (rectParent == null)
                {
                    smart = false;
                }
            }

            value = Mathf.Clamp01(value);

            float diffAnchorValue = 0;
            float diffPosValue = 0;
            float diffPivValue = 0;
            if (smart)
            {
                float localPosition = !isMax ? rect.anchorMin[axis] : rect.anchorMax[axis];
                diffAnchorValue = value - localPosition;
                // Anchor change in parent units; e.g. anchorMin from 0.5 to 0 in an 800-wide
                // parent gives -400.
                diffPosValue = diffAnchorValue * rectParent.rect.size[axis];

                // Modify the position to correspond to a snapped version of the rect, but only if the parent rect is snapped.
                float snap = 0;
                if (ShouldDoIntSnapping(rect))
                {
                    // Screen-space canvases shift by a whole number of units.
                    snap = Mathf.Round(diffPosValue) - diffPosValue;
                }
                diffPosValue += snap;
                if (!enforceExactValue)
                {
                    // Here the snapping is folded back into the anchor value, which is rounded to
                    // three decimals when within 0.1 of a thousandth.
                    value += snap / rectParent.rect.size[axis];
                    if (Mathf.Abs(Round(value * 1000f) - value * 1000f) < 0.1f)
                    {
                        value = Round(value * 1000f) * 0.001f;
                    }
                    value = Mathf.Clamp01(value);
                }
                // The pivot's reference point is lerp(anchorMin, anchorMax, pivot), so moving the
                // min anchor by d moves it by d*(1-pivot), and the max anchor by d*pivot.
                diffPivValue = !isMax ? diffPosValue * (1 - rect.pivot[axis]) : diffPosValue * rect.pivot[axis];
            }
            if (isMax)
            {
                var anchorMax = rect.anchorMax;
                anchorMax[axis] = value;
                rect.anchorMax = anchorMax;
                var anchorMin = rect.anchorMin;
                rect.anchorMin = anchorMin;
            }
            else
            {
                var anchorMin = rect.anchorMin;
                anchorMin[axis] = value;
                rect.anchorMin = anchorMin;
                var anchorMax = rect.anchorMax;
                rect.anchorMax = anchorMax;
            }
            if (smart)
            {
                var pos = rect.anchoredPosition;
                pos[axis] -= diffPivValue;
                rect.anchoredPosition = pos;
                var sizeDelta = rect.sizeDelta;
                // sizeDelta is size minus anchor span, so raising anchorMin by d needs +d and
                // raising anchorMax needs -d to keep the visible size.
                sizeDelta[axis] += diffPosValue * (isMax ? -1 : 1);
                rect.sizeDelta = sizeDelta;
            }
        }
    }
}
