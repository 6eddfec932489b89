/*
 * Binds the ranking dialogue. RankingController holds a close button and a viewport, and its close
 * function closes the module it holds, cast to RankingModule. RankingModule adds nothing and
 * passes its constructor arguments straight to DialogueModuleBase.
 */
using UnityEngine;
using UnityEngine.UI;

using Summoner.UI;

namespace IxlaTia
{
    [UILogicModule(typeof(RankingModule))]
    public class RankingController : UIControllerBase
    {
        [UIElement("关闭按钮")]
        public Button Btn_CloseRanking = null;

        [UIElement("排名窗口")]
        public RectTransform ViewPort = null;

        public RankingController(BindingHolder holder) : base(holder) { }

        [UIFunction("关闭窗口")]
        public void RankingCloseWindows()
        {
            ((RankingModule)_module).Close(true);
        }
    }

    public class RankingModule : DialogueModuleBase
    {
        public RankingModule(string itemAssetName, float lifeTime = 0f, bool isModel = false, System.Action<object> callback = null)
            : base(itemAssetName, lifeTime, isModel, callback)
        {

        }
    }
}
