/*
 * Binds the step-score dialogue. Step2RankController holds only a close button, and its close
 * function closes the module it holds, cast to Step2RankModule. Step2RankModule passes its
 * constructor arguments unchanged to DialogueModuleBase.
 */
using UnityEngine.UI;

using Summoner.UI;

namespace IxlaTia
{
    [UILogicModule(typeof(Step2RankModule))]
    public class Step2RankController : UIControllerBase
    {
        [UIElement("关闭按钮")]
        public Button Btn_CloseStep2Rank = null;

        public Step2RankController(BindingHolder holder) : base(holder) { }

        [UIFunction("关闭窗口")]
        public void Step2RankCloseWindow()
        {
            ((Step2RankModule)_module).Close(true);
        }

    }

    public class Step2RankModule : DialogueModuleBase
    {
        public Step2RankModule(string itemAssetName, float lifeTime = 0f, bool isModel = false, System.Action<object> callback = null)
            : base(itemAssetName, lifeTime, isModel, callback)
        {

        }
    }
}
