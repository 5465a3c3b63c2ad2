// Stand-in for the engine's object cloning behind UnityEngine.Object.Instantiate (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // Copies a GameObject hierarchy: every component's instance fields (walking base classes up to the engine's
    // own Component/Behaviour/MonoBehaviour), arrays and List<T> into new collections, references to objects and
    // components inside the copied hierarchy remapped to the copies, [Serializable] plain classes and structs deep-copied,
    // other references shared. Fields marked [NonSerialized] and fields of delegate type keep the copy's constructor value.
    internal static class Cloner
    {
        const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> s_PlainValue = new Dictionary<Type, bool>();
        static readonly object Skip = new object();

        internal static Object Clone(Object original, Transform parent, bool worldSpace, bool setPosRot, Vector3 pos, Quaternion rot)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcGo = original as GameObject;
            if (srcGo == null && original is Component)
            {
                srcGo = ((Component)original).gameObject;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (srcGo == null)
            {
                Object copy = original.CloneShallow();
                map[original] = copy;
                CopyFields(original, copy, map, typeof(Object));
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Engine.BeginBuild();
            GameObject root;
            try
            {
                List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
                root = CloneHierarchy(srcGo, null, map, pairs);
                foreach (KeyValuePair<Component, Component> p in pairs)
                {
                    CopyFields(p.Key, p.Value, map, BaseLimit(p.Key));
                }
                root.name = srcGo.name + "(Clone)";
                Transform rt = root.transform;
                Transform st = srcGo.transform;
                if (parent == null)
                {
                    rt.m_LocalPosition = setPosRot ? pos : st.position;
                    rt.m_LocalRotation = setPosRot ? rot : st.rotation;
                    rt.m_LocalScale = st.m_LocalScale;
                }
                else if (setPosRot)
                {
                    rt.SetParent(parent, false);
                    rt.position = pos;
                    rt.rotation = rot;
                }
                else if (worldSpace)
                {
                    rt.m_LocalPosition = st.position;
                    rt.m_LocalRotation = st.rotation;
                    rt.m_LocalScale = st.lossyScale;
                    rt.SetParent(parent, true);
                }
                else
                {
                    rt.SetParent(parent, false);
                }
            }
            finally
            {
                Engine.EndBuild();
            }
            if (original is GameObject)
            {
                return root;
            }
            object mapped;
            return map.TryGetValue(original, out mapped) ? (Object)mapped : null;
        }

        static Type BaseLimit(Component c)
        {
            if (c is MonoBehaviour)
            {
                return typeof(MonoBehaviour);
            }
            if (c is Behaviour)
            {
                return typeof(Behaviour);
            }
            return typeof(Component);
        }

        static GameObject CloneHierarchy(GameObject src, GameObject parentCopy, Dictionary<object, object> map,
            List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = new GameObject(src.name, src.transform is RectTransform);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.hideFlags = src.hideFlags;
            dst.isStatic = src.isStatic;
            map[src] = dst;

            Transform s = src.m_Transform;
            Transform d = dst.m_Transform;
            map[s] = d;
            d.m_LocalPosition = s.m_LocalPosition;
            d.m_LocalRotation = s.m_LocalRotation;
            d.m_LocalScale = s.m_LocalScale;
            RectTransform srt = s as RectTransform;
            RectTransform drt = d as RectTransform;
            if (srt != null && drt != null)
            {
                drt.sizeDelta = srt.sizeDelta;
                drt.anchorMin = srt.anchorMin;
                drt.anchorMax = srt.anchorMax;
                drt.pivot = srt.pivot;
                drt.offsetMin = srt.offsetMin;
                drt.offsetMax = srt.offsetMax;
            }
            if (parentCopy != null)
            {
                d.m_Parent = parentCopy.m_Transform;
                parentCopy.m_Transform.m_Children.Add(d);
                Engine.OnRootChanged(d);
                dst.m_Scene = parentCopy.m_Scene;
            }

            foreach (Component c in src.m_Components.ToArray())
            {
                if (c.m_Destroyed || c is Transform)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_Enabled = c.m_Enabled;
                map[c] = copy;
                Engine.AttachComponent(dst, copy);
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in s.m_Children.ToArray())
            {
                if (!child.m_Destroyed)
                {
                    CloneHierarchy(child.m_GameObject, dst, map, pairs);
                }
            }
            return dst;
        }

        static FieldInfo[] FieldsOf(Type type, Type limit)
        {
            FieldInfo[] fields;
            if (s_Fields.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != limit && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(FieldFlags))
                {
#pragma warning disable SYSLIB0050 // [NonSerialized] is what Unity reads too
                    bool notSerialized = (f.Attributes & FieldAttributes.NotSerialized) != 0;
#pragma warning restore SYSLIB0050
                    if (notSerialized || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    // Every other instance field is copied here, private and readonly ones
                    // included. Unity copies only the fields it serializes (public or
                    // [SerializeField], not readonly), so other private fields keep their
                    // constructor value in a Unity clone.
                    list.Add(f);
                }
            }
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, Type limit)
        {
            foreach (FieldInfo f in FieldsOf(src.GetType(), limit))
            {
                object value = CopyValue(f.GetValue(src), map);
                if (!ReferenceEquals(value, Skip))
                {
                    f.SetValue(dst, value);
                }
            }
        }

        static bool IsSystemType(Type t)
        {
            return t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal));
        }

        static bool IsPlainValue(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
            {
                return true;
            }
            if (!t.IsValueType)
            {
                return false;
            }
            bool plain;
            if (s_PlainValue.TryGetValue(t, out plain))
            {
                return plain;
            }
            s_PlainValue[t] = true;
            plain = true;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!IsPlainValue(f.FieldType))
                {
                    plain = false;
                    break;
                }
            }
            s_PlainValue[t] = plain;
            return plain;
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            // A null field of a [Serializable] class type stays null here, while Unity's
            // serializer gives the copy a new instance of that class.
            if (v == null)
            {
                return null;
            }
            Type t = v.GetType();
            if (IsPlainValue(t))
            {
                return v;
            }
            Object uo = v as Object;
            if (!ReferenceEquals(uo, null))
            {
                object mappedObj;
                return map.TryGetValue(uo, out mappedObj) ? mappedObj : v;
            }
            if (v is Delegate)
            {
                // A listener bound to an object of the copied hierarchy calls its copy, as a serialized call would.
                Delegate d = (Delegate)v;
                object mappedTarget;
                if (d.Target is Object && d.GetInvocationList().Length == 1 && map.TryGetValue(d.Target, out mappedTarget))
                {
                    return Delegate.CreateDelegate(t, mappedTarget, d.Method);
                }
                return v;
            }
            if (t.IsValueType)
            {
                if (IsSystemType(t))
                {
                    return v;
                }
                object boxed = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, boxed, map, typeof(ValueType));
                return boxed;
            }
            object existing;
            if (map.TryGetValue(v, out existing))
            {
                return existing;
            }
            // Arrays and lists nested inside arrays or lists are copied element by element here;
            // Unity does not serialize such nested collections.
            if (t.IsArray)
            {
                Array a = (Array)v;
                // Multidimensional arrays are cloned shallowly here; Unity does not serialize
                // them, so its copy keeps the constructor value.
                if (a.Rank != 1)
                {
                    Array multi = (Array)a.Clone();
                    map[v] = multi;
                    return multi;
                }
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = copy;
                for (int i = 0; i < a.Length; i++)
                {
                    object e = CopyValue(a.GetValue(i), map);
                    copy.SetValue(ReferenceEquals(e, Skip) ? null : e, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)v;
                IList copy = (IList)Activator.CreateInstance(t, src.Count);
                map[v] = copy;
                foreach (object item in src)
                {
                    object e = CopyValue(item, map);
                    copy.Add(ReferenceEquals(e, Skip) ? null : e);
                }
                return copy;
            }
            if (IsSystemType(t))
            {
                IDictionary dict = v as IDictionary;
                // Dictionaries that have a parameterless constructor are copied entry by entry
                // here; Unity does not serialize dictionaries, so its copy keeps the constructor
                // value.
                if (dict != null && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    IDictionary copy = (IDictionary)Activator.CreateInstance(t);
                    map[v] = copy;
                    foreach (DictionaryEntry entry in dict)
                    {
                        object key = CopyValue(entry.Key, map);
                        object val = CopyValue(entry.Value, map);
                        copy[ReferenceEquals(key, Skip) ? entry.Key : key] = ReferenceEquals(val, Skip) ? null : val;
                    }
                    return copy;
                }
                // Other collections are not serialized by Unity: the copy keeps its constructor value.
                if (v is IEnumerable)
                {
                    return Skip;
                }
                return v;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                // Registering the copy in map keeps shared references shared in the clone. Unity
                // serializes such classes inline, so two fields pointing at one object get two
                // separate copies there.
                map[v] = copy;
                CopyFields(v, copy, map, typeof(object));
                return copy;
            }
            // Other class instances are shared by reference here; Unity does not serialize fields
            // of classes without [Serializable], so its copy keeps the constructor value.
            return v;
        }
    }
}
