/*
 * Stores a serializable list of CurveData entries; Reset rebuilds it with one entry per EaseType
 * name except punch, each with a new eight-digit id and EaseFunction's curve for that type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Summoner
{
    [Serializable]
    public class CurveLib : ScriptableObject
    {
        public List<CurveData> CurveList = new List<CurveData>();

        /// <summary>
        /// 重置曲線圖
        /// </summary>
        public void Reset()
        {
            // Clearing first also drops entries marked IsCustom.
            CurveList.Clear();

            var easeFunction = new EaseFunction();

            foreach (string n in Enum.GetNames(typeof(EaseType)))
            {
                // 剔除抖動
                if (n == "punch")
                    continue;
                CurveList.Add(new CurveData
                {
                    Guid = UniqueIdGenerator.GetDigitsID(8),
                    Name = n,
                    IsCustom = false,
                    Curve = easeFunction.GetCurve((EaseType)Enum.Parse(typeof(EaseType), n))
                });
            }
        }
    }
}
