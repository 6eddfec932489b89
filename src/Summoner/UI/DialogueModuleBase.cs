/*
 * Holds the data for one dialogue. isModel makes DialogueMessage add a backdrop, timeTill starts
 * at 0 and is reset by Hide, and Close hands an optional result to the callback given at
 * construction.
 */
using System;

namespace Summoner.UI
{
    public class DialogueModuleBase : LogicModuleBase
    {
        public bool isModel = false;
        public float timeTill = 0;
        public float lifeTime = 0;
        public Action<object> onCallback = null;

        public DialogueModuleBase(string itemAssetName,  float lifeTime = 0, bool isModel = false,  Action<object> callback = null) : base(itemAssetName)
        {
            this.isModel = isModel;
            this.onCallback = callback;
            this.lifeTime = lifeTime;
            this.timeTill = 0;
        }
        //use this call back register in dialogue complete
        public virtual void Close(object obj = null)
        {
            // With no callback set, Close does nothing.
            if (onCallback != null)
            {
                onCallback(obj);
            }

        }
    }
}
