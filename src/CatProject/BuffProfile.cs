/*
 * Runtime state of one buff, copied from a BuffDef. The definition's integer fields are cast to
 * the project's enums, and BuffFeature then changes the counters, the timer and IsActive as it
 * applies the buff.
 */
using Summoner;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace CatProject
{
    public class BuffProfile : BaseProfile
    {
        public bool IsActive { get; set; }

        public string Description { get; set; }

        public PropertyEnum ActionProperty { get; set; }

        public PropertyEnum MaxProperty { get; set; }

        public PropertyEnum MinProperty { get; set; }

        public PropertyBlock.ValueAction ValueAction { get; set; }

        public float Amount { get; set; }

        public bool RemovedIfDisactive { get; set; }

        public RuleType RuleType { get; set; }

        /// <summary>
        /// Counts down as BuffFeature applies the buff. SourceCount keeps the starting value, and
        /// the two being equal marks the first application.
        /// </summary>
        public int ActiveCount { get; set; }

        public int SourceCount { get; private set; }

        public int Duration { get; set; }

        public float TimeTill { get; set; }

        public List<PropertyCube> HoldCubeList { get; set; }

        /// <summary>
        /// Not a plain getter: each read builds a new cube from Sort, ActionProperty, Amount and
        /// ValueAction and adds it to HoldCubeList. Reading it just to inspect therefore records an
        /// application.
        /// </summary>
        public PropertyCube Cube
        {
            get
            {
                PropertyCube cube = new PropertyCube(Sort);
                cube.RegisterProperty((int)ActionProperty, Amount, ValueAction);
                HoldCubeList.Add(cube);
                return cube;
            }
        }

        public BuffProfile(BuffDef buffDef, int sort = -1) 
            : base(sort, -1)
        {
            IsActive = true;
            Description = buffDef.Description;
            ActionProperty = (PropertyEnum)buffDef.ActionProperty;
            MaxProperty = (PropertyEnum)buffDef.MaxProperty;
            MinProperty = (PropertyEnum)buffDef.MinProperty;
            ValueAction = (PropertyBlock.ValueAction)buffDef.ActionType;
            Amount = buffDef.Amount;
            RemovedIfDisactive = buffDef.RemovedIfDisactive;
            RuleType = (RuleType)buffDef.RuleType;
            Duration = buffDef.Duration;
            ActiveCount = buffDef.ActiveCount;
            SourceCount = buffDef.ActiveCount;
            HoldCubeList = new List<PropertyCube>();
        }
    }
}
