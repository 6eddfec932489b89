// Stand-in for Unity's uGUI (UnityEngine.UI) and event system (UnityEngine.EventSystems): the parts
// hold their state and raise their events; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : EventSystems.UIBehaviour
    {
    }
}
