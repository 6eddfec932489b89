/*
 * A serializable holder for one UI sprite's name, rectangle, pivot, pixels-per-unit and border
 * values.
 */
using System;
using UnityEngine;
namespace Summoner
{
    /// <summary>
    /// UI Sprite 信息
    /// </summary>
    [Serializable]
    public class SpriteInfo 
    {
        public string name { get; set; }
        public Rect rect { get; set; }
        public Vector2 pivot { get; set; }
        public float pixelsPerUnit { get; set; }
        public Vector4 border { get; set; }
    }
}
