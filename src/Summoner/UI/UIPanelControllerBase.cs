/*
 * Base for panels pushed onto the UIRouter stack. Show and Hide toggle the view's GameObject and
 * call the callback only when a view exists, and Rollback reattaches the controller to a view.
 * Rollback parents the view under Anchor at its origin when Anchor is set, rebuilds references
 * with SetRefRelations, and reapplies the stored module if one was set before.
 */
using System;
using UnityEngine;

namespace Summoner.UI
{
    public abstract class UIPanelControllerBase : UIControllerBase {

        public UIPanelControllerBase(BindingHolder holder) :base(holder) { }

        public override void Start()
        {
            base.Start();
        }

        //外部无法直接调用一个holder rollback的代码段
        //所以使用Rollback函数返回要用来作为UIController初始化所需的内容
        public virtual void Rollback(BindingHolder holder)
        {
            _holder = holder;
            if (_holder != null)
            {
                if (Anchor != null)
                {
                    _holder.transform.SetParent(Anchor);
                    _holder.transform.localPosition = Vector3.zero;
                }

                SetRefRelations();
            }

            //首次运行Rollback时SetModule为空
            if (_module != null)
            {
                SetModule(_module);
            }
        }

        public override void Update()
        {
            base.Update();
        }

        public virtual void Show(Action callback = null)
        {
            if (_holder != null)
            {
                _holder.gameObject.SetActive(true);
                // The callback runs at once after activation, within the same call.
                if (callback != null)
                {
                    callback();
                }
            }
                
        }

        public virtual void Hide(Action callback = null)
        {
            if (_holder != null)
            {
                _holder.gameObject.SetActive(false);

                if (callback != null)
                {
                    callback();
                }
            }
        }
    }
}
