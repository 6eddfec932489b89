/*
 * Serializable record pairing an AnimationCurve with its id, name and custom flag.
 */
using System;
using UnityEngine;

namespace Summoner
{
    [Serializable]
    public class CurveData
    {
        public string Guid;
        public string Name;
        public bool IsCustom;
        public AnimationCurve Curve;
    }
}
