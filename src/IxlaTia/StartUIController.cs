/*
 * Panel controller for the start screen that binds only a start-game button through UIElement.
 */
using UnityEngine;
using UnityEngine.UI;
using Summoner.UI;


namespace IxlaTia
{
    public class StartUIController : UIPanelControllerBase
    {
        [UIElement("开始按钮")]
        public Button Btn_StartGame;

        public StartUIController(BindingHolder holder ) : base (holder)
        {
            
        }
    }
}
