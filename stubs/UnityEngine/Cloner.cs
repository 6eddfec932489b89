// Stand-in for Unity's Instantiate, which copies like Unity's serializer: a new hierarchy; serialized
// fields (public or [SerializeField], not [NonSerialized]) are copied deeply through [Serializable]
// classes, lists and arrays; references to objects inside the copied hierarchy point at the copies;
// fields that are not serialized keep what the component's constructor gave them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;

        internal static Object Clone(Object original)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            GameObject source = original is Component comp ? comp.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyHierarchy(source, map);
            foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
            root.name = source.name + "(Clone)";
            Engine.Instantiated(root);
            return map[original];
        }

        private static GameObject CopyHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            Transform st = src.m_Transform;
            var go = new GameObject(src.name, st is RectTransform);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            Transform dt = go.m_Transform;
            if (st is RectTransform srt)
            {
                var drt = (RectTransform)dt;
                drt.m_AnchorMin = srt.m_AnchorMin;
                drt.m_AnchorMax = srt.m_AnchorMax;
                drt.m_Pivot = srt.m_Pivot;
                drt.m_SizeDelta = srt.m_SizeDelta;
                drt.m_AnchoredPosition = srt.m_AnchoredPosition;
            }
            dt.m_LocalPosition = st.m_LocalPosition;
            dt.m_LocalRotation = st.m_LocalRotation;
            dt.m_LocalScale = st.m_LocalScale;
            map[src] = go;
            map[st] = dt;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || !Object.IsAlive(c)) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject cc = CopyHierarchy(child.m_GameObject, map);
                cc.m_Transform.m_Parent = dt;
                dt.m_Children.Add(cc.m_Transform);
            }
            return go;
        }

        /// <summary>Whether Unity's serializer would write this field.</summary>
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializableType(f.FieldType);
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Nested containers pass this test, since it recurses into the element type: int[][]
            // or List<List<int>> counts as serialized and is copied; Unity's serializer skips
            // nested lists and jagged arrays, so there the copy keeps its constructor's value.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType && t.IsValueType == false) return false;
            if (t.Assembly == typeof(object).Assembly) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null stays null in the copy, even for a serialized list, array or [Serializable]
            // class field; Unity's serializer has no null for these and gives the copy an empty
            // collection or a default instance.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (depth >= MaxDepth) return null;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (!IsSerializableType(t)) return t.IsValueType ? value : null;
            object result = t.IsValueType ? Activator.CreateInstance(t) : CreateInstance(t);
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        private static object CreateInstance(Type t)
        {
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
