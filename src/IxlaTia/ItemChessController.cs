using UnityEngine;
using UnityEngine.UI;
using Summoner;
using Summoner.UI;

namespace IxlaTia
{
    /// <summary>
    /// View for one board cell: ground, piece and selection frame images plus a click button, each
    /// bound by its UIElement label.
    /// </summary>
    public class ItemChessController : UIControllerBase
    {
        [UIElement("棋格")]
        public Image block;
        [UIElement("棋子")]
        public Image piece;
        [UIElement("边框")]
        public Image frame;
        [UIElement("点击事件")]
        public Button Btn_Click;

        public ItemChessController(BindingHolder holder) : base(holder)
        {
        }

        /// <summary>
        /// A newly bound cell starts with piece and frame hidden, and SetValues shows them when the
        /// module says so.
        /// </summary>
        public override void SetModule(LogicModuleBase module)
        {
            base.SetModule(module);
            piece.gameObject.SetActive(false);
            frame.gameObject.SetActive(false);
        }

        /// <summary>
        /// Sprite names are cached in the module, so FetchSpriteSync runs only when a cell's name
        /// changes, not on every refresh.
        /// </summary>
        public override void SetValues()
        {
            base.SetValues();
            ItemChessModule _m = (ItemChessModule)_module;
            if (_m.entity == Entity.None)
            {
                // Caching the None name resets the cache, so a piece placed here later differs
                // from it and gets its sprite loaded.
                _m.pieceAsset = SpriteDictionary.GetEntity(_m.entity);
                if (piece.gameObject.activeSelf)
                {
                    piece.gameObject.SetActive(false);
                }
            }
            else
            {
                // The piece is made visible only on a name change, so this relies on the None
                // branch having reset the cache.
                if (SpriteDictionary.GetEntity(_m.entity) != _m.pieceAsset)
                {
                    if (!piece.gameObject.activeSelf)
                    {
                        piece.gameObject.SetActive(true);
                    }
                    _m.pieceAsset = SpriteDictionary.GetEntity(_m.entity);
                    piece.sprite = AssetManager.FetchSpriteSync("Sprites",_m.pieceAsset);
                }
            }

            // set block
            if (SpriteDictionary.GetBlock(_m.block) != _m.blockAsset)
            {
                _m.blockAsset = SpriteDictionary.GetBlock(_m.block);
                block.sprite = AssetManager.FetchSpriteSync("Sprites",_m.blockAsset);
            }

            // set click
            if (!_m.isClick)
            {
                if (frame.gameObject.activeSelf)
                {
                    frame.gameObject.SetActive(false);
                }
            }
            // Frame visibility follows isClick, and the activeSelf checks skip SetActive calls
            // that would change nothing.
            if (_m.isClick)
            {
                if (!frame.gameObject.activeSelf)
                {
                    frame.gameObject.SetActive(true);
                }
            }
        }

        [UIFunction("点击事件")]
        public void ClickButton()
        {
            // Taps are ignored once GetOverState returns true. It is called without a null check,
            // so it must be assigned before the first tap.
            if (!((ItemChessModule)_module).GetOverState())
            {
                ItemChessModule _m = (ItemChessModule)_module;
                
                // Tapping a fire cell selects it. CheckClick runs first, and its return value is
                // not used.
                if (_m.entity == Entity.RedFire)
                {
                    _m.CheckClick();
                    _m.isClick = true;
                }
                else if (_m.top != null && _m.top.isClick && _m.top.entity == Entity.RedFire)
                {
                    // Neighbours are tried top, down, left, right, and only the first match moves,
                    // so one tap makes at most one move. This cell takes the neighbour's block and
                    // piece, and the neighbour is left empty, on White and unselected.
                    _m.top.isClick = false;
                    _m.block = _m.top.block;
                    _m.entity = _m.top.entity;
                    _m.top.entity = Entity.None;
                    _m.top.block = Block.White;
                    // Both cells are updated before ShowAnswerNum and AddStep run, so both
                    // callbacks see the board after the move.
                    _m.ShowAnswerNum();
                    _m.AddStep();
                }
                else if (_m.down != null && _m.down.isClick && _m.down.entity == Entity.RedFire)
                {
                    _m.down.isClick = false;
                    _m.block = _m.down.block;
                    _m.entity = _m.down.entity;
                    _m.down.entity = Entity.None;
                    _m.down.block = Block.White;
                    _m.ShowAnswerNum();
                    _m.AddStep();
                }
                else if (_m.left != null &&  _m.left.isClick && _m.left.entity == Entity.RedFire)
                {
                    _m.left.isClick = false;
                    _m.block = _m.left.block;
                    _m.entity = _m.left.entity;
                    _m.left.entity = Entity.None;
                    _m.left.block = Block.White;
                    _m.ShowAnswerNum();
                    _m.AddStep();
                }
                else if (_m.right != null && _m.right.isClick && _m.right.entity == Entity.RedFire)
                {
                    _m.right.isClick = false;
                    _m.block = _m.right.block;
                    _m.entity = _m.right.entity;
                    _m.right.entity = Entity.None;
                    _m.right.block = Block.White;
                    _m.ShowAnswerNum();
                    _m.AddStep();
                }
            }
           
           
        }
        

    }
}
