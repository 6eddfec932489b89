/*
 * Per-HUD data read by FollowHudController.Update, with Offset added in canvas units.
 */
using UnityEngine;
namespace Summoner.UI
{
    public class FollowHudModuleBase : LogicModuleBase
    {
        //相对跟随点的显示位置
        public Vector2 Offset;
        //跟随点
        public Vector3 Position;
        public FollowHudModuleBase(string itemAssetName = "") : base(itemAssetName)
        {
        }
    }
}
