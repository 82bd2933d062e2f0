// Stand-in for the engine's Instantiate: a deep copy of an object hierarchy whose references inside the copy point into the copy.
// E2: UnityEventBase implements ICloneRemap (below), so that listeners on objects inside the copy are re-bound to their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>Implemented by values that copy themselves on Instantiate; map(x) gives the copy of an engine object inside
    /// the copied hierarchy (or x itself when it is outside, or not an engine object).</summary>
    internal interface ICloneRemap
    {
        object CloneWith(Func<object, object> map);
    }

    /// <summary>Instantiate's deep copy.</summary>
    internal static class Cloner
    {
        const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        static readonly MethodInfo MemberwiseCloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObjectField;
            if (source is null)
            {
                // An object outside the scene is copied shallowly here: its reference fields, such
                // as lists, stay shared with the original and its unserialized fields are copied
                // too, whereas Unity copies only serialized data and duplicates it.
                var copy = (Object)MemberwiseCloneMethod.Invoke(original, null);
                copy.NewInstanceId();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = null;
            Engine.BuildDeferred(() =>
            {
                root = CopyTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component c && !(c is Transform))
                    {
                        CopyFields(c, (Component)pair.Value, map);
                    }
                }
                root.name = source.name + "(Clone)";
                if (parent != null)
                {
                    root.transformComponent.SetParent(parent, worldPositionStays && position == null);
                }
                if (position.HasValue)
                {
                    root.transformComponent.position = position.Value;
                    root.transformComponent.rotation = rotation.Value;
                }
            });
            return original is GameObject ? root : map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            Transform st = src.transformComponent;
            var dst = new GameObject(src.name, st is RectTransform)
            {
                activeSelfField = src.activeSelfField,
                tag = src.tag,
                layer = src.layer
            };
            Transform dt = dst.transformComponent;
            map[src] = dst;
            map[st] = dt;
            dt.localRotationField = st.localRotationField;
            dt.localScaleField = st.localScaleField;
            dt.localPositionField = st.localPositionField;
            if (st is RectTransform sr && dt is RectTransform dr)
            {
                dr.anchorMinField = sr.anchorMinField;
                dr.anchorMaxField = sr.anchorMaxField;
                dr.anchoredPositionField = sr.anchoredPositionField;
                dr.sizeDeltaField = sr.sizeDeltaField;
                dr.pivotField = sr.pivotField;
            }
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObjectField = dst;
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).enabledField = b.enabledField;
                }
                dst.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.children)
            {
                GameObject cc = CopyTree(child.gameObjectField, map);
                cc.transformComponent.parentField = dt;
                dt.children.Add(cc.transformComponent);
            }
            return dst;
        }

        /// <summary>Engine components: every field. Game scripts: public and [SerializeField] fields of serializable types.</summary>
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == EngineAssembly;
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    if (f.IsLiteral || f.IsInitOnly && !engine)
                    {
                        continue;
                    }
                    if (!engine && (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false) || !IsSerializable(f.FieldType)))
                    {
                        continue;
                    }
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
                }
            }
        }

        /// <summary>Whether a field of this type is kept by the engine's serialization (what Instantiate copies for scripts).</summary>
        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsEventType(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                // Nested arrays and lists such as int[][] or List<int[]> pass this check and are
                // copied, though Unity's serializer skips them.
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract)
            {
                return false;
            }
            return t.Assembly == EngineAssembly && t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
        }

        static bool IsEventType(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                if (t.Namespace == "UnityEngine.Events")
                {
                    return true;
                }
            }
            return false;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return value;
                case ICloneRemap r:
                    return r.CloneWith(x => x is Object xo && map.TryGetValue(xo, out Object m) ? m : x);
                case Delegate d:
                    return Remap(d, map);
            }
            Type t = value.GetType();
            if (t.IsValueType || depth > 10)
            {
                return value;
            }
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                object copy = Activator.CreateInstance(t);
                if (value is IDictionary dict)
                {
                    foreach (DictionaryEntry e in dict)
                    {
                        ((IDictionary)copy).Add(CopyValue(e.Key, map, depth + 1), CopyValue(e.Value, map, depth + 1));
                    }
                }
                else
                {
                    foreach (object item in (IList)value)
                    {
                        ((IList)copy).Add(CopyValue(item, map, depth + 1));
                    }
                }
                return copy;
            }
            if (t.Assembly == EngineAssembly || t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
            {
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                {
                    foreach (FieldInfo f in bt.GetFields(InstanceFields))
                    {
                        // Every field of a nested serializable object is copied here, private
                        // unserialized ones included, while Unity copies only its serialized
                        // fields.
                        f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                    }
                }
                return copy;
            }
            return value;
        }

        /// <summary>Re-binds each listener whose target is an object inside the copied hierarchy to that object's copy.</summary>
        static Delegate Remap(Delegate d, Dictionary<Object, Object> map)
        {
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                Delegate p = part;
                if (part.Target is Object o && map.TryGetValue(o, out Object m))
                {
                    p = Delegate.CreateDelegate(part.GetType(), m, part.Method);
                }
                result = Delegate.Combine(result, p);
            }
            return result;
        }
    }
}
