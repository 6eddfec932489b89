/*
 * Builds a sample interface on Awake through the UGUI factory methods: a screen-space canvas and
 * one of each widget type, a few with initial values set. Most widgets share x = Screen.width / 2
 * - 50, so on a 1280-pixel-wide screen they line up at 590, and they stack downward by rising y
 * offsets. The dropdown, the vertical scroll view and the radial bar sit at x = 0 instead.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Summoner
{
    public class uGUITest : MonoBehaviour
    {
        Canvas _canvas = null;
        Button _button = null;
        Slider _slider = null;
        Scrollbar _scrollbar_h = null;
        Scrollbar _scrollbar_v = null;
        Toggle _toggle = null;
        Slider _processbar = null;
        ScrollRect _scrollrect = null;
        Dropdown _dropdown = null;
        ScrollRect _verticalScrollView = null;
        Image _fanCooldown = null;

        void Awake()
        {
            _canvas = UGUI.Canvas(0, RenderMode.ScreenSpaceCamera, CanvasScaler.ScaleMode.ScaleWithScreenSize);
            _button = UGUI.Button(new Rect(Screen.width / 2 - 50, 0, 100, 40), "Enter", null);
            _slider = UGUI.Slider(new Rect(Screen.width / 2 - 50, 40, 200, 40), null);
            _scrollbar_h = UGUI.Scrollbar(new Rect(Screen.width / 2 - 50, 80, 200, 40), Scrollbar.Direction.LeftToRight, null);
            _scrollbar_v = UGUI.Scrollbar(new Rect(Screen.width / 2 - 50, 120, 40, 200), Scrollbar.Direction.TopToBottom, null);
            _toggle = UGUI.Toggle(new Rect(Screen.width / 2 - 50, 320, 250, 40), "Toggle", null, default(ToggleGroup));

            _processbar = UGUI.Processbar(new Rect(Screen.width / 2 - 50, 360, 200, 40), null);
            _processbar.value = 0.5f;

            _scrollrect = UGUI.ScrollView(new Rect(Screen.width / 2 - 50, 400, 250, 200), 30, null);

            _dropdown = UGUI.DropDown(new Rect(0, 0,200, 40), null, new System.Collections.Generic.List<Dropdown.OptionData>
            {
                new Dropdown.OptionData("Test A"),
                new Dropdown.OptionData("Test B"),
                new Dropdown.OptionData("Test C")
            });
            // Dropdown values are zero-based, so 1 selects the second option, Test B.
            _dropdown.value = 1;

            _verticalScrollView = UGUI.VerticalScrollView(new Rect(0, 200, 200, 200), 17, null);
            // Thirty 40-high buttons, Item_1 to Item_30, go under the scroll view's content rather
            // than the canvas.
            for (int i = 0; i < 30; i++)
            {
                var button = UGUI.Button(new Rect(0, 0, 200, 40), "Item_" + (i + 1), null);
                button.transform.SetParent(_verticalScrollView.content.transform);
            }

            // The Origin360 value is cast to int for the helper; fillAmount 0.23 fills just under
            // a quarter of the circle.
            _fanCooldown = UGUI.Radial360Bar(new Rect(0, 450, 200, 200), null, (int)Image.Origin360.Bottom, true);
            _fanCooldown.fillAmount = 0.23f;
        }
    }
}
