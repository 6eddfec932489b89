/*
 * Every control is built through Create, which makes a GameObject with a RectTransform, sets its
 * size and adds components, and Fill, which stretches a child across its parent less margins. The
 * public factories combine the two and wire the children into the control's own fields, such as
 * targetGraphic, fillRect, handleRect and placeholder. Top-level controls are returned with no
 * parent, so the caller places them; only their inner parts are parented. Canvas stores the last
 * canvas it built in the static canvas field.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Summoner
{
    /// <summary>
    /// Builds uGUI controls in code, each as the editor's default control: the GameObjects it is made
    /// of, with a RectTransform of the given size. UGUI places them; Canvas makes the canvas they go
    /// under by default.
    /// </summary>
    public static class CodableGUI
    {
        /// <summary>
        /// Null until Canvas is called; each call replaces it.
        /// </summary>
        public static Canvas canvas = null;

        /// <summary>
        /// A new RectTransform has centred anchors, so sizeDelta here is the control's actual width
        /// and height.
        /// </summary>
        static GameObject Create(string name, float width, float height, Transform parent, params System.Type[] parts)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            // SetParent with false keeps local position, scale and size as set, instead of
            // adjusting them to keep the world pose.
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
            foreach (System.Type part in parts)
            {
                go.AddComponent(part);
            }
            return go;
        }

        /// <summary>
        /// A child that fills its parent, less the given margins.
        /// </summary>
        static RectTransform Fill(string name, Transform parent, float left = 0, float right = 0, float bottom = 0, float top = 0, params System.Type[] parts)
        {
            // The zero size from Create is overwritten by the offsets below.
            RectTransform rt = (RectTransform)Create(name, 0, 0, parent, parts).transform;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            // Margins are inward from each edge. A child with left 10 and right 10 in a 200-wide
            // parent is 180 wide.
            rt.offsetMin = new Vector2(left, bottom);
            rt.offsetMax = new Vector2(-right, -top);
            return rt;
        }

        public static Canvas Canvas(string name, int sortingOrder, RenderMode renderMode, CanvasScaler.ScaleMode scaleMode)
        {
            GameObject go = new GameObject(name, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            Canvas c = go.GetComponent<Canvas>();
            c.sortingOrder = sortingOrder;
            c.renderMode = renderMode;
            // Only camera-space canvases need a camera; Camera.main is null when no camera is
            // tagged MainCamera.
            if (renderMode == RenderMode.ScreenSpaceCamera)
            {
                c.worldCamera = Camera.main;
            }
            CanvasScaler scaler = go.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = scaleMode;
            // With the reference resolution equal to the screen at creation, a ScaleWithScreenSize
            // canvas starts at a scale factor of 1.
            scaler.referenceResolution = new Vector2(Screen.width, Screen.height);
            // Replaces any canvas stored by an earlier call.
            canvas = c;
            return c;
        }

        public static Text Label(string name, float width, float height, string content, TextAnchor anchor)
        {
            Text text = Create(name, width, height, null, typeof(Text)).GetComponent<Text>();
            text.text = content;
            text.alignment = anchor;
            return text;
        }

        public static Button Button(string name, float width, float height, string content)
        {
            GameObject go = Create(name, width, height, null, typeof(Image), typeof(Button));
            // The image is what the button tints on hover and press.
            go.GetComponent<Button>().targetGraphic = go.GetComponent<Image>();
            // No margins, so the label covers the whole button.
            Text label = Fill("Text", go.transform, parts: typeof(Text)).GetComponent<Text>();
            label.text = content;
            label.alignment = TextAnchor.MiddleCenter;
            return go.GetComponent<Button>();
        }

        public static Image Image(string name, float width, float height, Sprite sprite)
        {
            Image image = Create(name, width, height, null, typeof(Image)).GetComponent<Image>();
            image.sprite = sprite;
            return image;
        }

        public static RawImage RawImage(string name, float width, float height)
        {
            return Create(name, width, height, null, typeof(RawImage)).GetComponent<RawImage>();
        }

        /// <summary>
        /// Stretched to fill whatever parent it is given, like the editor's panel.
        /// </summary>
        public static Image Panel(string name)
        {
            // Anchors are stretched, so once the caller parents it the panel takes the parent's
            // full size.
            Image panel = Fill(name, null, parts: typeof(Image)).GetComponent<Image>();
            panel.color = new Color(1f, 1f, 1f, 0.392f);
            return panel;
        }

        public static InputField InputField(string name, float width, float height, string content)
        {
            GameObject go = Create(name, width, height, null, typeof(Image), typeof(InputField));
            InputField input = go.GetComponent<InputField>();
            // Placeholder and text share the same margins and so overlap; the field shows the
            // placeholder while its text is empty.
            Text placeholder = Fill("Placeholder", go.transform, 10, 10, 6, 7, typeof(Text)).GetComponent<Text>();
            placeholder.text = content;
            input.placeholder = placeholder;
            input.textComponent = Fill("Text", go.transform, 10, 10, 6, 7, typeof(Text)).GetComponent<Text>();
            return input;
        }

        public static Slider Slider(string name, float width, float height)
        {
            GameObject go = Create(name, width, height, null, typeof(Slider));
            Slider slider = go.GetComponent<Slider>();
            // The track is inset a quarter of the height top and bottom. At height 20 it is 10
            // tall, centred.
            Fill("Background", go.transform, 0, 0, height / 4, height / 4, typeof(Image));
            // Fill area is inset 5 on the left and 15 on the right.
            RectTransform fillArea = Fill("Fill Area", go.transform, 5, 15, height / 4, height / 4);
            // The slider moves the fill's anchors with its value, so the fill needs no size of its
            // own.
            slider.fillRect = Fill("Fill", fillArea, parts: typeof(Image));
            // Insetting the handle area by 10 each side keeps the handle's centre inside the bar
            // at both ends.
            RectTransform handleArea = Fill("Handle Slide Area", go.transform, 10, 10);
            // A square handle as tall as the slider.
            slider.handleRect = (RectTransform)Create("Handle", height, height, handleArea, typeof(Image)).transform;
            slider.targetGraphic = slider.handleRect.GetComponent<Image>();
            return slider;
        }

        public static Scrollbar Scrollbar(string name, float width, float height, Scrollbar.Direction direction)
        {
            GameObject go = Create(name, width, height, null, typeof(Image), typeof(Scrollbar));
            Scrollbar scrollbar = go.GetComponent<Scrollbar>();
            scrollbar.direction = direction;
            // The sliding area is inset 10 on every side and the handle offsets of -10 push back
            // out by 10. In a 200-wide bar the area is 180 wide and the handle spans the full 200
            // at its largest.
            RectTransform area = Fill("Sliding Area", go.transform, 10, 10, 10, 10);
            scrollbar.handleRect = Fill("Handle", area, -10, -10, -10, -10, typeof(Image));
            scrollbar.targetGraphic = scrollbar.handleRect.GetComponent<Image>();
            return scrollbar;
        }

        public static Toggle Toggle(string name, float width, float height, string content, ToggleGroup group)
        {
            GameObject go = Create(name, width, height, null, typeof(Toggle));
            Toggle toggle = go.GetComponent<Toggle>();
            // A square box at the left, as tall as the toggle, whose checkmark is the same size
            // inside it.
            Image background = Create("Background", height, height, go.transform, typeof(Image)).GetComponent<Image>();
            toggle.targetGraphic = background;
            toggle.graphic = Create("Checkmark", height, height, background.transform, typeof(Image)).GetComponent<Image>();
            // The label starts height + 5 from the left, so at height 20 the text begins at 25,
            // clear of the box.
            Text label = Fill("Label", go.transform, height + 5, 0, parts: typeof(Text)).GetComponent<Text>();
            label.text = content;
            toggle.group = group;
            // The toggle starts checked.
            toggle.isOn = true;
            return toggle;
        }

        /// <summary>
        /// A scroll view with a viewport, its content, and the scrollbars asked for.
        /// </summary>
        static ScrollRect ScrollRect(string name, float width, float height, float scrollbarwidth, bool horizontal, bool vertical)
        {
            GameObject go = Create(name, width, height, null, typeof(Image), typeof(ScrollRect));
            ScrollRect scroll = go.GetComponent<ScrollRect>();
            scroll.horizontal = horizontal;
            scroll.vertical = vertical;
            // The viewport leaves room for each scrollbar: with width 20 and both bars, 20 is cut
            // from the right and 20 from the bottom.
            scroll.viewport = Fill("Viewport", go.transform, 0, vertical ? scrollbarwidth : 0, horizontal ? scrollbarwidth : 0, 0, typeof(Image));
            // Content starts at the view's size and is pinned top-left, so it grows right and down
            // as children are added.
            RectTransform content = (RectTransform)Create("Content", width, height, scroll.viewport).transform;
            content.anchorMin = new Vector2(0f, 1f);
            content.anchorMax = new Vector2(0f, 1f);
            content.pivot = new Vector2(0f, 1f);
            // A layout group is added only for one-direction views; a two-direction view lays out
            // nothing itself.
            if (vertical && !horizontal)
            {
                content.gameObject.AddComponent<VerticalLayoutGroup>();
            }
            else if (horizontal && !vertical)
            {
                content.gameObject.AddComponent<HorizontalLayoutGroup>();
            }
            // Content must be assigned for the ScrollRect to move it.
            scroll.content = content;
            if (horizontal)
            {
                // Width -scrollbarwidth with stretched anchors makes the bar shorter than the
                // view; a 300-wide view with width 20 gets a 280 by 20 bar. With the pivot at
                // bottom-left the gap lands in the bottom-right corner.
                Scrollbar bar = Scrollbar("Scrollbar Horizontal", vertical ? -scrollbarwidth : 0, scrollbarwidth, UnityEngine.UI.Scrollbar.Direction.LeftToRight);
                bar.transform.SetParent(go.transform, false);
                // Along the bottom edge, short of the vertical bar's corner: its size is relative to the view's.
                RectTransform rt = (RectTransform)bar.transform;
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = new Vector2(1f, 0f);
                rt.pivot = Vector2.zero;
                scroll.horizontalScrollbar = bar;
            }
            if (vertical)
            {
                // Height -scrollbarwidth leaves the bottom corner to the horizontal bar; with the
                // pivot top-right, a 300-tall view gives a bar 20 wide and 280 tall from the top.
                Scrollbar bar = Scrollbar("Scrollbar Vertical", scrollbarwidth, horizontal ? -scrollbarwidth : 0, UnityEngine.UI.Scrollbar.Direction.BottomToTop);
                bar.transform.SetParent(go.transform, false);
                // Along the right edge, above the horizontal bar's corner: its size is relative to the view's.
                RectTransform rt = (RectTransform)bar.transform;
                rt.anchorMin = new Vector2(1f, 0f);
                rt.anchorMax = Vector2.one;
                rt.pivot = Vector2.one;
                scroll.verticalScrollbar = bar;
            }
            return scroll;
        }

        public static ScrollRect ScrollView(string name, float width, float height, float scrollbarwidth)
        {
            // Both directions, both scrollbars.
            return ScrollRect(name, width, height, scrollbarwidth, true, true);
        }

        public static ScrollRect HorizontalScrollView(string name, float width, float height, float scrollbarwidth)
        {
            // Horizontal only, with a HorizontalLayoutGroup on the content.
            return ScrollRect(name, width, height, scrollbarwidth, true, false);
        }

        public static ScrollRect VerticalScrollView(string name, float width, float height, float scrollbarwidth)
        {
            // Vertical only, with a VerticalLayoutGroup on the content.
            return ScrollRect(name, width, height, scrollbarwidth, false, true);
        }

        /// <summary>
        /// A slider that only shows its value: no handle, not interactable.
        /// </summary>
        public static Slider Processbar(string name, float width, float height)
        {
            GameObject go = Create(name, width, height, null, typeof(Slider));
            Slider bar = go.GetComponent<Slider>();
            Fill("Background", go.transform, parts: typeof(Image));
            // The fill area fills the bar with no margins, so a full value covers the whole
            // background.
            bar.fillRect = Fill("Fill", Fill("Fill Area", go.transform), parts: typeof(Image));
            // With no handle and no interaction, only code setting value changes it.
            bar.interactable = false;
            return bar;
        }

        /// <summary>
        /// An image filled by the given method from the given origin.
        /// </summary>
        static Image Bar(string name, float width, float height, Image.FillMethod method, int origin, bool clockwise)
        {
            Image image = Create(name, width, height, null, typeof(Image)).GetComponent<Image>();
            image.type = UnityEngine.UI.Image.Type.Filled;
            image.fillMethod = method;
            // The origin's meaning depends on the method: for Horizontal 0 is left and 1 right,
            // for Vertical 0 is bottom and 1 top, for radial fills 0 to 3 pick bottom, right, top,
            // left.
            image.fillOrigin = origin;
            image.fillClockwise = clockwise;
            return image;
        }

        public static Image HorizontalBar(string name, float width, float height, int dir)
        {
            // Clockwise is passed as true but only radial fills use it.
            return Bar(name, width, height, UnityEngine.UI.Image.FillMethod.Horizontal, dir, true);
        }

        public static Image VerticalBar(string name, float width, float height, int dir)
        {
            return Bar(name, width, height, UnityEngine.UI.Image.FillMethod.Vertical, dir, true);
        }

        public static Image Radial360Bar(string name, float width, float height, int dir, bool clockwise)
        {
            return Bar(name, width, height, UnityEngine.UI.Image.FillMethod.Radial360, dir, clockwise);
        }

        public static Image Radial180Bar(string name, float width, float height, int dir, bool clockwise)
        {
            return Bar(name, width, height, UnityEngine.UI.Image.FillMethod.Radial180, dir, clockwise);
        }

        public static Image Radial90Bar(string name, float width, float height, int dir, bool clockwise)
        {
            return Bar(name, width, height, UnityEngine.UI.Image.FillMethod.Radial90, dir, clockwise);
        }

        public static Dropdown Dropdown(string name, float width, float height, List<Dropdown.OptionData> options)
        {
            GameObject go = Create(name, width, height, null, typeof(Image), typeof(Dropdown));
            Dropdown drop = go.GetComponent<Dropdown>();
            // The caption shows the selected option, inset 25 on the right.
            drop.captionText = Fill("Label", go.transform, 10, 25, 6, 7, typeof(Text)).GetComponent<Text>();
            // The template is four rows tall and hidden; the dropdown copies it to build the list
            // when opened.
            RectTransform template = (RectTransform)Create("Template", width, height * 4, go.transform, typeof(Image)).transform;
            template.gameObject.SetActive(false);
            drop.template = template;
            // The text the dropdown fills with each option's text.
            drop.itemText = Fill("Item Label", template, parts: typeof(Text)).GetComponent<Text>();
            // With null options the dropdown keeps its own empty list.
            if (options != null)
            {
                drop.options = options;
            }
            return drop;
        }
    }
}
