/*
 * Drives one cell of a grid puzzle board. It shows the cell's ItemChessModule data as piece, block
 * and selection-frame images, and turns button clicks into selecting or moving a RedFire piece.
 * SetModule hides the piece and frame, and SetValues redraws from the module, fetching a sprite
 * synchronously only when its SpriteDictionary name differs from the name cached in the module. A
 * click changes only module data of this cell and its linked neighbours and calls the module's
 * delegates, so the images change only when SetValues runs again.
 */
using UnityEngine;
using UnityEngine.UI;
using Summoner;
using Summoner.UI;

namespace IxlaTia
{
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

        public override void SetModule(LogicModuleBase module)
        {
            base.SetModule(module);
            piece.gameObject.SetActive(false);
            frame.gameObject.SetActive(false);
        }

        public override void SetValues()
        {
            base.SetValues();
            ItemChessModule chess = (ItemChessModule)_module;
            // An empty cell resets the cached piece name to None's empty string, so any later
            // piece differs from the cache and gets its sprite fetched.
            if (chess.entity == Entity.None)
            {
                chess.pieceAsset = SpriteDictionary.GetEntity(chess.entity);
                if (piece.gameObject.activeSelf)
                {
                    piece.gameObject.SetActive(false);
                }
            }
            else
            {
                // Fetching only on a name change keeps repeated SetValues calls from reloading; a
                // cell still holding RedFire keeps its "Fire" sprite.
                if (SpriteDictionary.GetEntity(chess.entity) != chess.pieceAsset)
                {
                    if (!piece.gameObject.activeSelf)
                    {
                        piece.gameObject.SetActive(true);
                    }
                    chess.pieceAsset = SpriteDictionary.GetEntity(chess.entity);
                    piece.sprite = AssetManager.FetchSpriteSync("Sprites",chess.pieceAsset);
                }
            }

            // set block
            if (SpriteDictionary.GetBlock(chess.block) != chess.blockAsset)
            {
                // Same caching as the piece: the block sprite reloads only when the block maps to
                // a new name.
                chess.blockAsset = SpriteDictionary.GetBlock(chess.block);
                block.sprite = AssetManager.FetchSpriteSync("Sprites",chess.blockAsset);
            }

            // set click
            if (!chess.isClick)
            {
                // The frame follows isClick, and SetActive is called only when its state must
                // change.
                if (frame.gameObject.activeSelf)
                {
                    frame.gameObject.SetActive(false);
                }
            }
            if (chess.isClick)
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
            // Clicks do nothing once GetOverState returns true; that delegate, and CheckClick,
            // ShowAnswerNum and AddStep on the branches that call them, must be assigned or the
            // call throws.
            if (!((ItemChessModule)_module).GetOverState())
            {
                ItemChessModule chess = (ItemChessModule)_module;
                
                // Clicking a RedFire cell selects it; CheckClick runs before the flag is set, and
                // its result is ignored.
                if (chess.entity == Entity.RedFire)
                {
                    chess.CheckClick();
                    chess.isClick = true;
                }
                else if (chess.top != null && chess.top.isClick && chess.top.entity == Entity.RedFire)
                {
                    // A click next to a selected RedFire neighbour, tried top, down, left, then
                    // right, moves it here: fire on Yellow above becomes Yellow with RedFire here,
                    // leaving White and None above and no selection.
                    chess.top.isClick = false;
                    chess.block = chess.top.block;
                    chess.entity = chess.top.entity;
                    chess.top.entity = Entity.None;
                    chess.top.block = Block.White;
                    // These delegates run after the move, so they see the updated cells.
                    chess.ShowAnswerNum();
                    chess.AddStep();
                }
                else if (chess.down != null && chess.down.isClick && chess.down.entity == Entity.RedFire)
                {
                    chess.down.isClick = false;
                    chess.block = chess.down.block;
                    chess.entity = chess.down.entity;
                    chess.down.entity = Entity.None;
                    chess.down.block = Block.White;
                    chess.ShowAnswerNum();
                    chess.AddStep();
                }
                else if (chess.left != null &&  chess.left.isClick && chess.left.entity == Entity.RedFire)
                {
                    chess.left.isClick = false;
                    chess.block = chess.left.block;
                    chess.entity = chess.left.entity;
                    chess.left.entity = Entity.None;
                    chess.left.block = Block.White;
                    chess.ShowAnswerNum();
                    chess.AddStep();
                }
                else if (chess.right != null && chess.right.isClick && chess.right.entity == Entity.RedFire)
                {
                    chess.right.isClick = false;
                    chess.block = chess.right.block;
                    chess.entity = chess.right.entity;
                    chess.right.entity = Entity.None;
                    chess.right.block = Block.White;
                    chess.ShowAnswerNum();
                    chess.AddStep();
                }
            }
           
           
        }
        

    }
}
