/*
 * Holds an atlas's sprites as a serialized list and serves them by name through a lookup built
 * lazily on first use.
 */
using System;
using System.Collections.Generic; 
using UnityEngine;

namespace Summoner
{
[Serializable]
public class AtlasObject : ScriptableObject
{
    [SerializeField]
    public List<Sprite> tileSprites = new List<Sprite>();
    [NonSerialized]
    Dictionary<string, Sprite> _name2sprite = new Dictionary<string, Sprite>();

    [SerializeField]
    UnityEngine.Object _spriteObject = null;

    public Sprite GetSprite(string name) {
        if (Name2Sprite.ContainsKey(name))
            return Name2Sprite[name];
        return null;
    }
    public Dictionary<string, Sprite> Name2Sprite
    {
        get {
            // The map is rebuilt while it is empty; with duplicate sprite names the later one
            // wins, and list changes after the first build are not reflected.
            if (_name2sprite.Count == 0)
            {
                tileSprites.ForEach(o =>
                {
                    _name2sprite[o.name] = o;
                });
            }
            return _name2sprite;
        }
        
    }
    public UnityEngine.Object SpriteObject
    {
        get
        {
            return _spriteObject;
        }
        set
        {
            _spriteObject = value;
        }
    }
}
}
