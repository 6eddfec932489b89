// Stand-in for Unity's uGUI (UnityEngine.UI), its event system (UnityEngine.EventSystems) and
// UnityEngine.Events: the parts hold their state and raise their events; nothing is drawn. The host
// sends pointer events to an object through EventSystem, as Unity's input module would.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }

        // A root canvas covers the screen, as Unity drives it.
        private void Awake()
        {
            var rt = (RectTransform)transform;
            // Sizing happens once, whatever renderMode is; Unity keeps a root screen-space canvas
            // matched to the screen as it changes and leaves a world-space canvas's size alone.
            if (rt.parent != null) return;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.sizeDelta = new Vector2(Screen.width, Screen.height) / scaleFactor;
            rt.anchoredPosition = new Vector2(Screen.width, Screen.height) / 2f;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        /// <summary>
        /// Only listeners added from code are held; Unity's UnityEvent also keeps persistent calls
        /// set up in the inspector and invokes them too.
        /// </summary>
        [NonSerialized] private List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction call in m_Calls.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] private List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Calls.Remove(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_Calls.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 scrollDelta { get; set; }
        public int pointerId { get; set; }
        public bool dragging { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }

    /// <summary>
    /// Sends pointer events to the first object, from the target up through its parents, that
    /// handles them, as Unity's input module does: down, drag (with begin and end), up, and a click
    /// when the pointer comes up without having dragged.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;
        private GameObject m_Selected;
        private static PointerEventData s_Pointer;
        private static GameObject s_PressTarget;
        private static GameObject s_DragTarget;

        public static EventSystem current
        {
            get
            {
                // Unity returns null when no EventSystem exists; here one is found, or created, on
                // first use.
                if (s_Current == null) s_Current = FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
        }

        public GameObject currentSelectedGameObject { get { return m_Selected; } }

        public void SetSelectedGameObject(GameObject selected)
        {
            // Unity first sends OnDeselect to the previous selection and does nothing when the
            // same object is chosen again; here only OnSelect is sent, even for a repeat.
            m_Selected = selected;
            if (selected != null) Send<ISelectHandler>(selected, h => h.OnSelect(new BaseEventData()));
        }

        /// <summary>True while a pointer is down on a UI object.</summary>
        public bool IsPointerOverGameObject() { return s_Pointer != null; }

        /// <summary>
        /// PointerDown leaves pointerId at 0, so only id 0 matches; Unity's check also counts a
        /// pointer hovering over UI without a press.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) { return s_Pointer != null && s_Pointer.pointerId == pointerId; }

        private static GameObject Send<T>(GameObject target, Action<T> action) where T : class, IEventSystemHandler
        {
            for (Transform t = target == null ? null : target.transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                bool handled = false;
                // As in Unity, a handler's exception is logged and the event goes on.
                foreach (Component c in t.gameObject.GetComponents<Component>())
                    if (c is T handler && (!(c is Behaviour b) || b.enabled))
                    {
                        try { action(handler); } catch (Exception e) { Debug.LogException(e); }
                        handled = true;
                    }
                if (handled) return t.gameObject;
            }
            return null;
        }

        /// <summary>The host's input: a pointer goes down on the target at a screen position.</summary>
        public static void PointerDown(GameObject target, Vector2 position)
        {
            s_Pointer = new PointerEventData { position = position };
            s_PressTarget = target;
            s_DragTarget = null;
            Send<IPointerDownHandler>(target, h => h.OnPointerDown(s_Pointer));
        }

        /// <summary>The host's input: the pressed pointer moves to a screen position.</summary>
        public static void PointerDrag(GameObject target, Vector2 position)
        {
            if (s_Pointer == null) PointerDown(target, position);
            s_Pointer.delta = position - s_Pointer.position;
            s_Pointer.position = position;
            // Any move starts a drag here; Unity's input module waits until the pointer has passed
            // the EventSystem's drag threshold before beginning a drag and ruling out a click.
            if (!s_Pointer.dragging)
            {
                s_Pointer.dragging = true;
                s_DragTarget = Send<IBeginDragHandler>(s_PressTarget, h => h.OnBeginDrag(s_Pointer)) ?? s_PressTarget;
            }
            Send<IDragHandler>(s_DragTarget, h => h.OnDrag(s_Pointer));
        }

        /// <summary>The host's input: the pointer comes up; without a drag, the press is a click.</summary>
        public static void PointerUp(GameObject target, Vector2 position)
        {
            if (s_Pointer == null) return;
            s_Pointer.delta = position - s_Pointer.position;
            s_Pointer.position = position;
            PointerEventData data = s_Pointer;
            Send<IPointerUpHandler>(s_PressTarget, h => h.OnPointerUp(data));
            if (data.dragging) Send<IEndDragHandler>(s_DragTarget, h => h.OnEndDrag(data));
            else if (target == s_PressTarget) Send<IPointerClickHandler>(s_PressTarget, h => h.OnPointerClick(data));
            s_Pointer = null;
            s_PressTarget = null;
            s_DragTarget = null;
        }

        /// <summary>The host's input: the wheel scrolls over the target.</summary>
        public static void Scroll(GameObject target, Vector2 scrollDelta)
        {
            Send<IScrollHandler>(target, h => h.OnScroll(new PointerEventData { scrollDelta = scrollDelta }));
        }
    }
}

namespace UnityEngine.UI
{
    public class RectOffset
    {
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }

    public class VertexHelper
    {
        public int currentVertCount { get; private set; }
        public void Clear() { currentVertCount = 0; }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        /// <summary>
        /// These do nothing here; Unity's versions queue the graphic for a material, layout or mesh
        /// rebuild, and its color setter marks the vertices dirty on a change.
        /// </summary>
        public virtual void SetMaterialDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }

        /// <summary>
        /// Unity's default builds a quad over the rect in the graphic's color; here the helper is
        /// only cleared and has no way to take vertices.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;

        /// <summary>A new text changes the layout, as Unity's Text tells its layout.</summary>
        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == (value ?? "")) return;
                m_Text = value ?? "";
                SetLayoutDirty();
            }
        }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }

        internal override string Describe()
        {
            return "Text \"" + m_Text.Replace("\n", "\\n") + "\"" + (color != Color.white ? " " + color : "");
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }
        public enum Origin360 { Bottom = 0, Right = 1, Top = 2, Left = 3 }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private int m_FillOrigin;
        [SerializeField] private bool m_FillClockwise = true;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; } }
        public bool fillClockwise { get { return m_FillClockwise; } set { m_FillClockwise = value; } }

        internal override string Describe()
        {
            string state = "Image " + (m_Sprite != null ? "\"" + m_Sprite.name + "\"" : "(none)");
            if (m_Type == Type.Filled) state += " fill " + m_FillAmount.ToString("0.###", CultureInfo.InvariantCulture);
            return state;
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private bool m_Interactable = true;
        /// <summary>
        /// The target graphic is only stored; Unity tints or swaps it as the selectable turns
        /// normal, highlighted, pressed or disabled.
        /// </summary>
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }

        internal bool IsInteractable() { return m_Interactable && isActiveAndEnabled; }

        /// <summary>The share of the rect's length (times lengthScale) that a drag moves along a direction.</summary>
        internal float DragShare(PointerEventData eventData, bool horizontal, bool reversed, float lengthScale)
        {
            Rect r = ((RectTransform)transform).rect;
            float length = (horizontal ? r.width : r.height) * lengthScale;
            if (length <= 0f) return 0f;
            float step = (horizontal ? eventData.delta.x : eventData.delta.y) / length;
            return reversed ? -step : step;
        }

        /// <summary>
        /// These are empty here; Unity's Selectable selects itself on pointer down and updates its
        /// transition state on down and up.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) m_OnClick.Invoke();
        }

        internal override string Describe() { return "Button" + (interactable ? "" : " (off)"); }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private Graphic m_Graphic;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Graphic graphic { get { return m_Graphic; } set { m_Graphic = value; } }

        public ToggleGroup group
        {
            get { return m_Group; }
            set { m_Group = value; }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                // Setting false always turns the toggle off here; in Unity a toggle in an active
                // group that disallows switching off stays on when no other toggle in that group
                // is on.
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && m_Group != null)
                    foreach (Toggle other in FindObjectsOfType<Toggle>())
                        if (other != this && other.m_Group == m_Group) other.isOn = false;
                m_OnValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable() && !(m_IsOn && m_Group != null && !m_Group.allowSwitchOff)) isOn = !m_IsOn;
        }

        internal override string Describe() { return "Toggle " + (m_IsOn ? "on" : "off"); }
    }

    public class Slider : Selectable, IDragHandler
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_Value;
        [SerializeField] private Direction m_Direction;
        [SerializeField] private RectTransform m_FillRect;
        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
        public RectTransform fillRect { get { return m_FillRect; } set { m_FillRect = value; } }
        public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; } }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public float value
        {
            get { return m_Value; }
            set
            {
                // The range is fixed at 0 to 1 here; Unity clamps to minValue and maxValue and
                // rounds when wholeNumbers is set.
                float v = Mathf.Clamp01(value);
                if (v == m_Value) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        /// <summary>A drag across the slider's rect moves the value along its direction.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsInteractable()) return;
            bool horizontal = m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft;
            bool reversed = m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;
            // Unity sets the value from the pointer's place within the fill or handle area; here
            // the drag delta over the slider's own length is added: width 200, delta.x 50,
            // LeftToRight moves 0.3 to 0.55.
            value = m_Value + DragShare(eventData, horizontal, reversed, 1f);
        }

        internal override string Describe() { return "Slider " + m_Value.ToString("0.###", CultureInfo.InvariantCulture); }
    }

    public class Scrollbar : Selectable, IDragHandler
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] private float m_Value;
        [SerializeField] private float m_Size = 0.2f;
        [SerializeField] private Direction m_Direction;
        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();

        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
        public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
        public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; } }
        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_Value) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsInteractable()) return;
            bool horizontal = m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft;
            bool reversed = m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;
            // With size 0.2 and width 200 the length is 160, so delta.x 40 adds 0.25; Unity
            // instead follows the pointer's place within the handle's area.
            value = m_Value + DragShare(eventData, horizontal, reversed, 1f - m_Size);
        }

        internal override string Describe() { return "Scrollbar " + m_Value.ToString("0.###", CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// Moves its content inside its viewport: a drag or the wheel shifts the content, and the
    /// normalized position (0 at the left and bottom, 1 at the right and top) follows it.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private float m_ScrollSensitivity = 1f;
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public Scrollbar horizontalScrollbar { get { return m_HorizontalScrollbar; } set { m_HorizontalScrollbar = value; } }
        public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { m_VerticalScrollbar = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        private Vector2 Hidden
        {
            get
            {
                Rect view = (m_Viewport != null ? m_Viewport : (RectTransform)transform).rect;
                Rect c = m_Content.rect;
                return new Vector2(Mathf.Max(0f, c.width - view.width), Mathf.Max(0f, c.height - view.height));
            }
        }

        public Vector2 normalizedPosition
        {
            get
            {
                if (m_Content == null) return Vector2.zero;
                Vector2 hidden = Hidden, p = m_Content.anchoredPosition;
                return new Vector2(hidden.x > 0f ? Mathf.Clamp01(-p.x / hidden.x) : 0f, hidden.y > 0f ? Mathf.Clamp01(1f - p.y / hidden.y) : 1f);
            }
            set
            {
                if (m_Content == null) return;
                Vector2 hidden = Hidden;
                m_Content.anchoredPosition = new Vector2(-Mathf.Clamp01(value.x) * hidden.x, (1f - Mathf.Clamp01(value.y)) * hidden.y);
                m_OnValueChanged.Invoke(normalizedPosition);
            }
        }

        private void Move(Vector2 delta)
        {
            if (m_Content == null) return;
            Vector2 hidden = Hidden, p = m_Content.anchoredPosition;
            // Movement is always clamped and stops at once; Unity's ScrollRect defaults to Elastic
            // movement, which lets the content overshoot and spring back, and keeps it moving with
            // inertia after a drag.
            if (m_Horizontal) p.x = Mathf.Clamp(p.x + delta.x, -hidden.x, 0f);
            if (m_Vertical) p.y = Mathf.Clamp(p.y + delta.y, 0f, hidden.y);
            m_Content.anchoredPosition = p;
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { Move(eventData.delta); }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData eventData) { Move(new Vector2(-eventData.scrollDelta.x, -eventData.scrollDelta.y) * m_ScrollSensitivity); }
    }

    /// <summary>
    /// No typed input reaches this stub, so the text changes only through the text property; Unity
    /// edits it from the keyboard, applies characterLimit and validation, and raises onEndEdit.
    /// </summary>
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        [SerializeField] private Text m_TextComponent;
        [SerializeField] private Graphic m_Placeholder;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                if (m_TextComponent != null) m_TextComponent.text = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        internal override string Describe() { return "InputField \"" + m_Text + "\""; }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public string text { get { return m_Text; } set { m_Text = value; } }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private Text m_CaptionText;
        [SerializeField] private Text m_ItemText;
        [SerializeField] private RectTransform m_Template;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
        public Text itemText { get { return m_ItemText; } set { m_ItemText = value; } }
        public RectTransform template { get { return m_Template; } set { m_Template = value; } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public int value
        {
            get { return m_Value; }
            set
            {
                int v = Mathf.Clamp(value, 0, Mathf.Max(0, m_Options.Count - 1));
                if (v == m_Value) return;
                m_Value = v;
                RefreshShownValue();
                m_OnValueChanged.Invoke(v);
            }
        }

        public void RefreshShownValue()
        {
            if (m_CaptionText != null) m_CaptionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text : "";
        }

        /// <summary>A click picks the next option, as choosing from the opened list would.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Unity's Dropdown opens its template list on click and sets the value only when an
            // item is picked; here the value steps on and wraps, so with 3 options 2 becomes 0.
            if (IsInteractable() && m_Options.Count > 0) value = (m_Value + 1) % m_Options.Count;
        }

        internal override string Describe()
        {
            return "Dropdown " + m_Value + (m_Value < m_Options.Count ? " \"" + m_Options[m_Value].text + "\"" : "");
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        /// <summary>
        /// No layout happens: padding, alignment and the subclasses' settings are stored but never
        /// applied, unlike Unity's layout groups, which size and place the children.
        /// </summary>
        [SerializeField] private RectOffset m_Padding = new RectOffset();
        [SerializeField] private TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] private float m_Spacing;
        [SerializeField] private bool m_ChildForceExpandWidth = true;
        [SerializeField] private bool m_ChildForceExpandHeight = true;
        [SerializeField] private bool m_ChildControlWidth = true;
        [SerializeField] private bool m_ChildControlHeight = true;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { m_ChildForceExpandWidth = value; } }
        public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { m_ChildForceExpandHeight = value; } }
        public bool childControlWidth { get { return m_ChildControlWidth; } set { m_ChildControlWidth = value; } }
        public bool childControlHeight { get { return m_ChildControlHeight; } set { m_ChildControlHeight = value; } }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] private Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Spacing = Vector2.zero;
        [SerializeField] private int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private float m_PreferredWidth = -1f;

        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }

        [SerializeField] private ScaleMode m_UiScaleMode;
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

        public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; } }
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }

        /// <summary>With a constant pixel size, the canvas's scale factor.</summary>
        public float scaleFactor
        {
            get { return GetComponent<Canvas>().scaleFactor; }
            // Unity's CanvasScaler keeps its own factor, at least 0.01, and applies it every
            // update, deriving one from referenceResolution under ScaleWithScreenSize; here a set
            // in other modes is dropped.
            set { if (m_UiScaleMode == ScaleMode.ConstantPixelSize) GetComponent<Canvas>().scaleFactor = value; }
        }
    }
}
