/*
 * Controller for one item in a list. It stores an index given at construction and reads the view's
 * width and height from the holder's RectTransform sizeDelta in Start, which runs from the base
 * constructor, and again in SetModule. Because _index is assigned after the base constructor
 * returns, Index reads 0 during Start and ReStart.
 */
using UnityEngine;

namespace Summoner.UI
{
    public class UIItemControllerBase : UIControllerBase
    {
        private int _index = 0;
        public Vector2 Position { set; get; }
        private float _width = 0;
        private float _height = 0;
        public UIItemControllerBase(int index, BindingHolder holder) : base(holder)
        {
            this._index = index;
        }

        public override void Start()
        {
            base.Start();
            GetSizeOfHolder();
        }
        public override void SetModule(LogicModuleBase module)
        {
            base.SetModule(module);
            GetSizeOfHolder();
        }
        /// <summary>
        /// The holder must be non-null, since Start calls this from the base constructor.
        /// </summary>
        private void GetSizeOfHolder()
        {
            _width = _holder.GetComponent<RectTransform>().sizeDelta.x;
            _height = _holder.GetComponent<RectTransform>().sizeDelta.y;
        }
        /// <summary>
        /// Through this type, Index reads the item's own field. Through a UIControllerBase
        /// reference, the base Index is returned instead.
        /// </summary>
        public int Index
        {
            get
            {
                return _index;
            }
        }
        public float Width
        {
            get
            {
                return _width;
            }
        }
        public float Height
        {
            get
            {
                return _height;
            }
        }
    }
}
