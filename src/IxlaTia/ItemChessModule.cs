/*
 * Holds one board cell's state for ItemChessController: piece and block values, cached sprite
 * names, a selection flag, links to four neighbours that may be null, and game delegates the
 * controller calls.
 */
using Summoner.UI;
using System;

namespace IxlaTia
{
    public class ItemChessModule : LogicModuleBase
    {
        public Entity entity;
        public Block block;
        public string blockAsset;
        public string pieceAsset;
        public bool isClick;
        public ItemChessModule top;
        public ItemChessModule down;
        public ItemChessModule left;
        public ItemChessModule right;
        public GameUIController gameCtrl;
        public Func<bool> CheckClick = null;
        public Action ShowAnswerNum = null;
        public Func<bool> GetOverState = null;
        public Action AddStep = null;

        public ItemChessModule() : base("")
        {
        }
    }
}
