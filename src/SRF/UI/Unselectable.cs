using UnityEngine;
using UnityEngine.EventSystems;

namespace SRF.UI
{
    /// <summary>
    /// Attatch to a UI element to allow navigation input without being selectable via mouse clicking
    /// Makes clicking inert, but allows keyboard/controller
    /// </summary>
    [AddComponentMenu("SRF/UI/Unselectable")]
    public sealed class Unselectable : SRMonoBehaviour, ISelectHandler
    {
        bool _suspectedSelected;

        public void OnSelect(BaseEventData eventData)
        {
            // Only a flag is set here. The selection itself is cleared later, in Update.
            _suspectedSelected = true;
        }

        void Update()
        {
            if (!_suspectedSelected)
            {
                return;
            }
            // Selection is cleared only while it is still on this object, so a selection that has
            // already moved elsewhere is kept.
            if (EventSystem.current.currentSelectedGameObject == CachedGameObject)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
            _suspectedSelected = false;
        }
    }
}
