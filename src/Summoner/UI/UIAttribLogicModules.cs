/*
 * Defines attributes that mark classes, fields and methods for lookup by reflection. In the
 * controller code, UIElementAttribute marks controller fields that SetRefRelations fills from the
 * holder, and module fields that SetValues copies into Text labels. The other attributes only
 * store the type or name given to them.
 */
using System;

namespace Summoner.UI
{
    [AttributeUsage(AttributeTargets.Class)]
    public class UILogicModuleAttribute : Attribute
    {
        public Type type = null;
        public UILogicModuleAttribute(Type type)
        {
            this.type = type;
        }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public class UIItemAttribute : Attribute
    {
        public string name = "";
        public UIItemAttribute(string name = "")
        {
            this.name = name;
        }
    }
    [AttributeUsage(AttributeTargets.Field)]
    public class UIElementAttribute : Attribute
    {
        /// <summary>
        /// SetRefRelations and SetValues look fields up by the field's own name, not by this value.
        /// </summary>
        public string name = "";
        public UIElementAttribute(string name = "")
        {
            this.name = name;
        }
    }
    [AttributeUsage(AttributeTargets.Field)]
    public class AssetNameAttribute : Attribute
    {
        public string name = "";
        public AssetNameAttribute(string name = "")
        {
            this.name = name;
        }
    }
    [AttributeUsage(AttributeTargets.Method)]
    public class UIFunctionAttribute : Attribute
    {
        public string name = "";
        public UIFunctionAttribute(string name = "")
        {
            this.name = name;
        }
    }
}
