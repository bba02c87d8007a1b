// Stands in for the Unity engine: the copy that Object.Instantiate makes (hierarchy, components, field remapping).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject hierarchy and its components. Each component field is copied (private and
    /// inherited ones too) except [NonSerialized] ones and those of types Unity cannot serialize
    /// (delegates, dictionaries, plain non-[Serializable] classes), which keep the new component's
    /// own initial value. References to objects inside the copied hierarchy point into the copy;
    /// others (assets, outside objects) stay. Arrays, List&lt;T&gt; and [Serializable] class instances are
    /// copied, not shared.
    /// </summary>
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            if (srcGo == null && original is Component) srcGo = ((Component)original).gameObject;
            if (srcGo == null) return CloneAsset(original);

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyTree(srcGo, null, map, pairs);
            copy.name = srcGo.name + "(Clone)";
            copy.transform.localPosition = place ? position : srcGo.transform.position;
            copy.transform.localRotation = place ? rotation : srcGo.transform.rotation;
            copy.transform.localScale = srcGo.transform.localScale;
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                CopyComponentFields(p.Key, p.Value, map);
                Engine.ComponentAdded(p.Value);
            }
            SetActiveFlags(srcGo, copy, map);
            if (srcGo.activeSelf) copy.SetActive(true);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = new GameObject(src.name);
            dst.activeFlag = false;
            map[src] = dst;
            map[src.transform] = dst.transform;
            if (parent != null) dst.transform.SetParent(parent, false);
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component d = (Component)Activator.CreateInstance(c.GetType(), true);
                d.go = dst;
                dst.components.Add(d);
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (Transform child in src.transform.ChildList())
                CopyTree(child.gameObject, dst.transform, map, pairs);
            return dst;
        }

        static void SetActiveFlags(GameObject src, GameObject dst, Dictionary<object, object> map)
        {
            foreach (Transform child in src.transform.ChildList())
            {
                GameObject d = (GameObject)map[child.gameObject];
                d.activeFlag = child.gameObject.activeSelf;
                SetActiveFlags(child.gameObject, d, map);
            }
        }

        static void CopyComponentFields(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Behaviour) ((Behaviour)dst).enabled = ((Behaviour)src).enabled;
            if (src is Animation) { ((Animation)dst).CopyStatesFrom((Animation)src); }
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                CopyDeclaredFields(t, src, dst, map);
        }

        static void CopyDeclaredFields(Type t, object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in t.GetFields(Fields))
            {
                if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || !Copyable(f.FieldType)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            // A null field stays null in the copy, whereas Unity's serializer fills a null field
            // of a [Serializable] class type with a new instance.
            if (v == null) return null;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            // Reusing an earlier copy keeps shared references and cycles among plain objects.
            // Unity's serializer, without [SerializeReference], writes each reference inline, so
            // two fields that shared one [Serializable] instance end up with separate copies.
            if (map.TryGetValue(v, out mapped)) return mapped;
            if (t.IsArray)
            {
                Array src = (Array)v;
                Array arr = Array.CreateInstance(t.GetElementType(), src.Length);
                map[v] = arr;
                for (int i = 0; i < src.Length; i++) arr.SetValue(CopyValue(src.GetValue(i), map), i);
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                map[v] = list;
                foreach (object item in (IList)v) list.Add(CopyValue(item, map));
                return list;
            }
            if (IsUserSerializable(t))
            {
                object clone = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                map[v] = clone;
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    CopyDeclaredFields(bt, v, clone, map);
                return clone;
            }
            return v;
        }

        /// <summary>Types Unity serializes: primitives, enums, strings, structs, engine objects,
        /// [Serializable] classes of the game, and arrays / List&lt;T&gt; of those.</summary>
        static bool Copyable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            // Jagged arrays pass these checks and get copied, as do lists of lists or of arrays in
            // the next check, while Unity's serializer skips such nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
            // Every struct counts as copyable here, while Unity serializes a struct of the game
            // only when it is marked [Serializable].
            if (t.IsValueType) return true;
            return IsUserSerializable(t);
        }

        static bool IsUserSerializable(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                && (t.Namespace == null || !t.Namespace.StartsWith("System", StringComparison.Ordinal));
        }

        /// <summary>A ScriptableObject or art asset: a new instance with the same field values.</summary>
        static Object CloneAsset(Object original)
        {
            Type t = original.GetType();
            Object copy = (Object)Activator.CreateInstance(t, true);
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceComparer.Instance);
            map[original] = copy;
            for (Type bt = t; bt != null && bt != typeof(Object); bt = bt.BaseType)
                CopyDeclaredFields(bt, original, copy, map);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        sealed class ReferenceComparer : IEqualityComparer<object>
        {
            internal static readonly ReferenceComparer Instance = new ReferenceComparer();
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }
    }
}
