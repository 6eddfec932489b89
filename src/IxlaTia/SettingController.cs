/*
 * Binds the settings dialogue. SettingController holds close, main and exit buttons; its exit
 * function quits the application, and its close function closes the module it holds, cast to
 * SettingModule. SettingModule only passes its constructor arguments to DialogueModuleBase.
 */
using UnityEngine.UI;

using UnityEngine;

using Summoner.UI;

namespace IxlaTia
{
    [UILogicModule(typeof(SettingModule))]
    public class SettingController : UIControllerBase
    {
        [UIElement("关闭按钮")]
        public Button Btn_CloseSetting = null;

        [UIElement("主界面")]
        public Button Btn_Main = null;

        [UIElement("退出")]
        public Button Btn_Exit = null;
        public SettingController(BindingHolder holder) : base(holder) { }

        [UIFunction("退出游戏")]
        public void ExitGame()
        {
            // Application.Quit ends a built player and has no effect when running inside the Unity
            // editor.
            Application.Quit();
        }

        [UIFunction("关闭窗口")]
        public void SettingCloseWindows()
        {
            ((SettingModule)_module).Close(true);
        }
    }

    public class SettingModule : DialogueModuleBase
    {
        public SettingModule(string itemAssetName, float lifeTime = 0f, bool isModel = false, System.Action<object> callback = null)
            : base(itemAssetName, lifeTime, isModel, callback)
        {

        }
    }
}
