/*
 * Holds sprite-and-color UI styles and a ScriptableObject sheet that looks them up by key. Style
 * copies itself field by field. StyleSheet keeps keys and styles in two parallel lists matched by
 * index, and on a miss it defers to its Parent chain.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SRF.UI
{
    [Serializable]
    public class Style
    {
        public Sprite Image;
        public Color ActiveColor = Color.white;

        public Color DisabledColor = Color.white;

        public Color HoverColor = Color.white;

        public Color NormalColor = Color.white;

        public Style Copy()
        {
            // Returns a new instance, so later changes to the copy leave the original's fields
            // untouched, though both still reference the same Sprite.
            Style s = new Style();
            s.CopyFrom(this);

            return s;
        }

        public void CopyFrom(Style style)
        {
            Image = style.Image;
            NormalColor = style.NormalColor;
            HoverColor = style.HoverColor;
            ActiveColor = style.ActiveColor;
            DisabledColor = style.DisabledColor;
        }
    }

    [Serializable]
    public class StyleSheet : ScriptableObject
    {
        [SerializeField] public StyleSheet Parent;
        [SerializeField] private System.Collections.Generic.List<string> _keys = new System.Collections.Generic.List<string>();
        [SerializeField] private System.Collections.Generic.List<Style> _styles = new System.Collections.Generic.List<Style>();

        public Style GetStyle(string key, bool searchParent = true)
        {
            int index = _keys.IndexOf(key);
            if (index < 0)
            {
                // The recursive call uses the default, so searchParent=false only stops this sheet
                // from consulting its parent; a parent that is consulted always searches its own
                // parent.
                return (searchParent && Parent != null) ? Parent.GetStyle(key) : null;
            }
            else
            {
                return _styles[index];
            }
        }
    }
}
