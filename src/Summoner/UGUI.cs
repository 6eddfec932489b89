/*
 * Builds uGUI controls in code from a Rect whose x and y mark its top-left corner in a y-down
 * convention. Each factory asks CodableGUI for a control sized to the rect's width and height. It
 * then attaches the control to the given parent, or to the static CodableGUI.canvas when the
 * parent is null, and sets localPosition from the rect through ConvertPositionToLocal. The class
 * keeps no state of its own, so CodableGUI.canvas must already be assigned before any factory runs
 * with a null parent. Panel differs: it takes no rect, keeps its local values when reparented and
 * is then anchored to stretch on both axes through UGuiUtil.SetAnchor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
namespace Summoner
{
    public class UGUI
    {
        /// <summary>
        /// Passes the fixed first argument "Canvas" and the given settings to CodableGUI.Canvas; by
        /// default the canvas renders in camera space and its scaler scales with screen size.
        /// </summary>
        public static Canvas Canvas(int sortingOrder = 0, RenderMode renderMode = RenderMode.ScreenSpaceCamera, CanvasScaler.ScaleMode scaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize)
        {
            var canvas = CodableGUI.Canvas("Canvas", sortingOrder, renderMode, scaleMode);
            return canvas;
        }

        /// <summary>
        /// Returns the position for a child of localTrans whose rect is given top-left and y-down;
        /// only the corner goes through the transform, so width and height are taken in
        /// localTrans's units as they are.
        /// </summary>
        public static Vector3 ConvertPositionToLocal(RectTransform localTrans, Rect rect)
        {
            // rect.x and rect.y are read as a world-space point and brought into localTrans's
            // space, so localTrans's position, rotation and scale all affect the result.
            Vector3 point = localTrans.InverseTransformPoint(new Vector3(rect.x, rect.y, 0));

            // Adding half the width and subtracting half the height after negating y turns the
            // y-down top-left corner into the rect's centre in Unity's y-up space; e.g. with
            // localTrans at the world origin, unrotated and unscaled, rect (100, 50, 200, 40)
            // gives (200, -70, 0).
            return new Vector3(point.x + rect.width / 2, -point.y - rect.height / 2, 0);
        }

        /// <summary>
        /// Treats localPos as a point in the camera's local space and returns it in world space.
        /// </summary>
        public static Vector3 LocalPositiontoWorld(Vector3 localPos)
        {
            // Camera.main is null when no enabled camera is tagged MainCamera; the fallback uses
            // Camera.current, the camera rendering at the time of the call.
            if (Camera.main != null)
            {
                return Camera.main.transform.TransformPoint(localPos);
            }
            else
            {
                return Camera.current.transform.TransformPoint(localPos);
            }
        }

        /// <summary>
        /// textAligment defaults to MiddleCenter and is handed to CodableGUI.Label together with
        /// the rect size and the content.
        /// </summary>
        public static Text Label(Rect rect, string content,RectTransform parent = null, TextAnchor textAligment = TextAnchor.MiddleCenter)
        {
            var text = CodableGUI.Label("Text", rect.width, rect.height, content, textAligment);
            if (parent == null)
            {
                // SetParent with one argument keeps the world position, rotation and scale, so the
                // local scale is adjusted to cancel the canvas's scale; only localPosition is
                // overwritten afterwards.
                text.rectTransform.SetParent(CodableGUI.canvas.transform);
                // Position is set after reparenting because localPosition is relative to the new
                // parent; here the rect is read against the canvas's RectTransform.
                text.rectTransform.localPosition = ConvertPositionToLocal(CodableGUI.canvas.GetComponent<RectTransform>(), rect);
            }
            else
            {
                text.rectTransform.SetParent(parent);
                // With a parent given, rect is interpreted against that parent's transform instead
                // of the canvas.
                text.rectTransform.localPosition = ConvertPositionToLocal(parent, rect);
            }
            return text;
        }

        /// <summary>
        /// Same placement as Label; the RectTransform is fetched with GetComponent because Button,
        /// unlike Text and Image, has no rectTransform property.
        /// </summary>
        public static Button Button(Rect rect, string content, RectTransform parent = null)
        {
            var button = CodableGUI.Button("Button", rect.width, rect.height,content);
            if (parent == null)
            {
                button.GetComponent<RectTransform>().SetParent(CodableGUI.canvas.transform);
                button.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(CodableGUI.canvas.GetComponent<RectTransform>(), rect);
            }
            else
            {
                button.GetComponent<RectTransform>().SetParent(parent);
                button.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(parent, rect);
            }
            return button;
        }

        /// <summary>
        /// sprite may be null and is handed to CodableGUI.Image unchanged; parent comes before
        /// sprite in the parameter list.
        /// </summary>
        public static Image Image(Rect rect, RectTransform parent = null, Sprite sprite = null)
        {
            var image = CodableGUI.Image("Image", rect.width, rect.height, sprite);
            if (parent == null)
            {
                image.rectTransform.SetParent(CodableGUI.canvas.transform);
                image.rectTransform.localPosition = ConvertPositionToLocal(CodableGUI.canvas.GetComponent<RectTransform>(), rect);
            }
            else
            {
                image.rectTransform.SetParent(parent);
                image.rectTransform.localPosition = ConvertPositionToLocal(parent, rect);
            }
            return image;
        }

        /// <summary>
        /// Takes no texture; only the size and position come from rect.
        /// </summary>
        public static RawImage RawImage(Rect rect, RectTransform parent = null)
        {
            var image = CodableGUI.RawImage("RawImage", rect.width, rect.height);
            if (parent == null)
            {
                image.rectTransform.SetParent(CodableGUI.canvas.transform);
                image.rectTransform.localPosition = ConvertPositionToLocal(CodableGUI.canvas.GetComponent<RectTransform>(), rect);
            }
            else
            {
                image.rectTransform.SetParent(parent);
                image.rectTransform.localPosition = ConvertPositionToLocal(parent, rect);
            }
            return image;
        }

        /// <summary>
        /// Takes no rect, so the panel's size and starting position come from CodableGUI.Panel and
        /// from where it is attached.
        /// </summary>
        public static Image Panel(RectTransform parent = null)
        {
            var panel = CodableGUI.Panel("Panel");
            if (parent == null)
            {
                // worldPositionStays false keeps the panel's local position, rotation and scale
                // instead of rescaling it to cancel the parent's scale as the other factories do.
                panel.rectTransform.SetParent(CodableGUI.canvas.transform, false);
            }
            else
            {
                panel.rectTransform.SetParent(parent, false);
            }
            // SetAnchor takes its RectTransform by ref, which needs this local variable rather
            // than the property.
            var rt = panel.rectTransform;
            // SetAnchorSmart compensates anchoredPosition and sizeDelta, so the panel keeps its
            // current visual rect and only resizes with its parent from then on; e.g. a 100-wide
            // centred panel in an 800-wide parent ends with anchors 0 to 1, sizeDelta.x of -700
            // and an unchanged anchoredPosition.
            UGuiUtil.SetAnchor(ref rt, LayoutMode.Stretch, LayoutMode.Stretch);
            return panel;
        }


        /// <summary>
        /// content, "Enter text..." by default, is passed to CodableGUI.InputField along with the
        /// rect size.
        /// </summary>
        public static InputField InputField(Rect rect, string content = "Enter text...", RectTransform parent = null)
        {
            var input = CodableGUI.InputField("InputField", rect.width, rect.height, content);
            if (parent == null)
            {
                input.GetComponent<RectTransform>().SetParent(CodableGUI.canvas.transform);
                input.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(CodableGUI.canvas.GetComponent<RectTransform>(), rect);
            }
            else
            {
                input.GetComponent<RectTransform>().SetParent(parent);
                input.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(parent, rect);
            }
            return input;
        }

        public static Slider Slider(Rect rect, RectTransform parent = null)
        {
            var slider = CodableGUI.Slider("Slider", rect.width, rect.height);
            if (parent == null)
            {
                slider.GetComponent<RectTransform>().SetParent(CodableGUI.canvas.transform);
                slider.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(CodableGUI.canvas.GetComponent<RectTransform>(), rect);
            }
            else
            {
                slider.GetComponent<RectTransform>().SetParent(parent);
                slider.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(parent, rect);
            }
            return slider;
        }

        /// <summary>
        /// The default is written with the full namespace because inside this class the bare name
        /// Scrollbar in an expression refers to this method, not the type.
        /// </summary>
        public static Scrollbar Scrollbar(Rect rect, Scrollbar.Direction direction = UnityEngine.UI.Scrollbar.Direction.LeftToRight, RectTransform parent = null)
        {
            var scrollbar = CodableGUI.Scrollbar("Scrollbar", rect.width, rect.height, direction);
            if (parent == null)
            {
                scrollbar.GetComponent<RectTransform>().SetParent(CodableGUI.canvas.transform);
                scrollbar.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(CodableGUI.canvas.GetComponent<RectTransform>(), rect);
            }
            else
            {
                scrollbar.GetComponent<RectTransform>().SetParent(parent);
                scrollbar.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(parent, rect);
            }
            return scrollbar;
        }

        /// <summary>
        /// group may be null; it is passed to CodableGUI.Toggle together with the rect size and the
        /// label text.
        /// </summary>
        public static Toggle Toggle(Rect rect,string content, RectTransform parent = null, ToggleGroup group = null)
        {
            var toggle = CodableGUI.Toggle("Toggle",rect.width,rect.height,content,group);
            if (parent == null)
            {
                toggle.GetComponent<RectTransform>().SetParent(CodableGUI.canvas.transform);
                toggle.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(CodableGUI.canvas.GetComponent<RectTransform>(), rect);
            }
            else
            {
                toggle.GetComponent<RectTransform>().SetParent(parent);
                toggle.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(parent, rect);
            }
            return toggle;
        }

        /// <summary>
        /// scrollbarwidth, 17 by default, goes to CodableGUI.ScrollView beside the rect's width and
        /// height, which cover the whole view.
        /// </summary>
        public static ScrollRect ScrollView(Rect rect,float scrollbarwidth = 17, RectTransform parent = null) 
        {
            var scrollView = CodableGUI.ScrollView("ScrollView", rect.width, rect.height,scrollbarwidth);
            if (parent == null)
            {
                scrollView.GetComponent<RectTransform>().SetParent(CodableGUI.canvas.transform);
                scrollView.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(CodableGUI.canvas.GetComponent<RectTransform>(), rect);
            }
            else
            {
                scrollView.GetComponent<RectTransform>().SetParent(parent);
                scrollView.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(parent, rect);
            }
            return scrollView;
        }

        /// <summary>
        /// Differs from ScrollView only in the CodableGUI method it calls; the first argument stays
        /// "ScrollView".
        /// </summary>
        public static ScrollRect HorizontalScrollView(Rect rect, float scrollbarwidth = 17, RectTransform parent = null)
        {
            var scrollView = CodableGUI.HorizontalScrollView("ScrollView", rect.width, rect.height, scrollbarwidth);
            if (parent == null)
            {
                scrollView.GetComponent<RectTransform>().SetParent(CodableGUI.canvas.transform);
                scrollView.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(CodableGUI.canvas.GetComponent<RectTransform>(), rect);
            }
            else
            {
                scrollView.GetComponent<RectTransform>().SetParent(parent);
                scrollView.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(parent, rect);
            }
            return scrollView;
        }

        /// <summary>
        /// Same as HorizontalScrollView but calls CodableGUI.VerticalScrollView, again with the
        /// first argument "ScrollView".
        /// </summary>
        public static ScrollRect VerticalScrollView(Rect rect, float scrollbarwidth = 17, RectTransform parent = null)
        {
            var scrollView = CodableGUI.VerticalScrollView("ScrollView", rect.width, rect.height, scrollbarwidth);
            if (parent == null)
            {
                scrollView.GetComponent<RectTransform>().SetParent(CodableGUI.canvas.transform);
                scrollView.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(CodableGUI.canvas.GetComponent<RectTransform>(), rect);
            }
            else
            {
                scrollView.GetComponent<RectTransform>().SetParent(parent);
                scrollView.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(parent, rect);
            }
            return scrollView;
        }

        /// <summary>
        /// The control returned is a Slider built by CodableGUI.Processbar, placed like the other
        /// controls.
        /// </summary>
        public static Slider Processbar(Rect rect, RectTransform parent = null)
        {
            var processbar = CodableGUI.Processbar("Processbar", rect.width, rect.height);
            if (parent == null)
            {
                processbar.GetComponent<RectTransform>().SetParent(CodableGUI.canvas.transform);
                processbar.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(CodableGUI.canvas.GetComponent<RectTransform>(),rect);
            }
            else
            {
                processbar.GetComponent <RectTransform>().SetParent(parent);
                processbar.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(parent, rect);
            }
            return processbar;
        }

        /// <summary>
        /// dir, 0 by default, is forwarded unchanged to CodableGUI.HorizontalBar; the returned
        /// control is an Image.
        /// </summary>
        public static Image HorizontalBar(Rect rect, RectTransform parent = null, int dir = 0)
        {
            var bar = CodableGUI.HorizontalBar("HorizontalBar", rect.width, rect.height, dir);
            if (parent == null)
            {
                bar.GetComponent<RectTransform>().SetParent(CodableGUI.canvas.transform);
                bar.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(CodableGUI.canvas.GetComponent<RectTransform>(), rect);
            }
            else
            {
                bar.GetComponent<RectTransform>().SetParent(parent);
                bar.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(parent, rect);
            }
            return bar;
        }

        public static Image VerticalBar(Rect rect, RectTransform parent = null, int dir = 0)
        {
            var bar = CodableGUI.VerticalBar("VerticalBar", rect.width, rect.height, dir);
            if (parent == null)
            {
                bar.GetComponent<RectTransform>().SetParent(CodableGUI.canvas.transform);
                bar.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(CodableGUI.canvas.GetComponent<RectTransform>(), rect);
            }
            else
            {
                bar.GetComponent<RectTransform>().SetParent(parent);
                bar.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(parent, rect);
            }
            return bar;
        }

        /// <summary>
        /// dir and clockwise are forwarded unchanged to CodableGUI.Radial360Bar; the 180 and 90
        /// variants below follow the same pattern.
        /// </summary>
        public static Image Radial360Bar(Rect rect, RectTransform parent = null, int dir = 0, bool clockwise = true)
        {
            var bar = CodableGUI.Radial360Bar("Radial360Bar", rect.width, rect.height, dir,clockwise);
            if (parent == null)
            {
                bar.GetComponent<RectTransform>().SetParent(CodableGUI.canvas.transform);
                bar.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(CodableGUI.canvas.GetComponent<RectTransform>(), rect);
            }
            else
            {
                bar.GetComponent<RectTransform>().SetParent(parent);
                bar.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(parent, rect);
            }
            return bar;
        }

        public static Image Radial180Bar(Rect rect, RectTransform parent = null, int dir = 0, bool clockwise = true)
        {
            var bar = CodableGUI.Radial180Bar("Radial180Bar", rect.width, rect.height, dir, clockwise);
            if (parent == null)
            {
                bar.GetComponent<RectTransform>().SetParent(CodableGUI.canvas.transform);
                bar.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(CodableGUI.canvas.GetComponent<RectTransform>(), rect);
            }
            else
            {
                bar.GetComponent<RectTransform>().SetParent(parent);
                bar.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(parent, rect);
            }
            return bar;
        }

        public static Image Radial90Bar(Rect rect, RectTransform parent = null, int dir = 0, bool clockwise = true)
        {
            var bar = CodableGUI.Radial90Bar("Radial90Bar", rect.width, rect.height, dir, clockwise);
            if (parent == null)
            {
                bar.GetComponent<RectTransform>().SetParent(CodableGUI.canvas.transform);
                bar.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(CodableGUI.canvas.GetComponent<RectTransform>(), rect);
            }
            else
            {
                bar.GetComponent<RectTransform>().SetParent(parent);
                bar.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(parent, rect);
            }
            return bar;
        }

        /// <summary>
        /// options may be null and is forwarded as it is to CodableGUI.Dropdown.
        /// </summary>
        public static Dropdown DropDown(Rect rect, RectTransform parent = null, List<Dropdown.OptionData> options = null)
        {
            var drop = CodableGUI.Dropdown("DropDown", rect.width, rect.height, options);
            if (parent == null)
            {
                drop.GetComponent<RectTransform>().SetParent(CodableGUI.canvas.transform);
                drop.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(CodableGUI.canvas.GetComponent<RectTransform>(), rect);
            }
            else
            {
                drop.GetComponent<RectTransform>().SetParent(parent);
                drop.GetComponent<RectTransform>().localPosition = ConvertPositionToLocal(parent, rect);
            }
            return drop;
        }
    }
}
