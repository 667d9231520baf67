// Stand-in for the Unity engine: what Object.Instantiate does (clone a GameObject tree, copy the serialized fields, remap references).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

// Unity's rules are those of the [Serializable]/[NonSerialized] markers, read here on purpose.
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
    /// <summary>
    /// Clones as Unity does: new component instances (their field initialisers run), then the public
    /// and [SerializeField] fields copied; references into the copied tree point at the copies.
    /// </summary>
    internal static class Cloner
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject;
            if (source == null && original is Component comp) source = comp.gameObject;
            if (source == null) return original.CloneObject();

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<(Component from, Component to)> pairs = new List<(Component, Component)>();
            GameObject clone = CloneTree(source, map, pairs);
            clone.name = source.name + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);

            // The clone starts as a root of the scene, then goes under the parent.
            clone.m_Kind = GameObject.Kind.Scene;
            if (parent == null)
            {
                Runtime.s_Roots.Add(clone);
            }
            else if (worldPositionStays)
            {
                Runtime.s_Roots.Add(clone);
                clone.m_ActiveSelf = false;
                clone.transform.SetParent(parent, true);
                clone.m_ActiveSelf = source.m_ActiveSelf;
            }
            else
            {
                clone.transform.m_Parent = parent;
                parent.m_Children.Add(clone.transform);
            }
            Runtime.Wake(clone);
            return original is GameObject ? clone : (Object)map[original];
        }

        /// <summary>New objects and components for the tree, not registered anywhere yet.</summary>
        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            GameObject go = new GameObject(source.name, false);
            go.m_Tag = source.m_Tag;
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;
            foreach (Component c in source.m_Components)
            {
                if (c.m_Destroyed) continue;
                Component copy;
                if (c is Transform)
                {
                    copy = go.transform;
                }
                else
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.m_GameObject = go;
                    go.m_Components.Add(copy);
                    if (copy is MonoBehaviour mb) Runtime.s_Behaviours.Add(mb);
                }
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map, pairs);
                childCopy.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(childCopy.transform);
            }
            return go;
        }

        /// <summary>The fields Unity serializes, declared on the type and its bases (up to Component).</summary>
        private static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out FieldInfo[] cached)) return cached;
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Flags))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                        if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        list.Add(f);
                    }
                }
                FieldInfo[] fields = list.ToArray();
                s_Fields[type] = fields;
                return fields;
            }
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                if (TryCopy(f.FieldType, f.GetValue(from), map, out object value)) f.SetValue(to, value);
            }
        }

        /// <summary>The copy of a serialized value; false when Unity would not serialize its type (the clone keeps its own).</summary>
        private static bool TryCopy(Type declared, object value, Dictionary<object, object> map, out object copy)
        {
            copy = null;
            if (typeof(Object).IsAssignableFrom(declared))
            {
                copy = value != null && map.TryGetValue(value, out object mapped) ? mapped : value;
                return true;
            }
            if (declared.IsPrimitive || declared.IsEnum || declared == typeof(string) || declared == typeof(decimal))
            {
                copy = value;
                return true;
            }
            if (declared.IsValueType)
            {
                // Object references inside a copied struct keep pointing at the source tree here,
                // while Unity remaps them to the copies as it does for top-level fields.
                copy = value;
                return (declared.Attributes & TypeAttributes.Serializable) != 0;
            }
            if (value == null)
            {
                return IsSerializableReference(declared);
            }
            if (declared.IsArray)
            {
                if (declared.GetArrayRank() != 1) return false;
                Type element = declared.GetElementType();
                Array source = (Array)value;
                if (element.IsValueType)
                {
                    if (!element.IsPrimitive && !element.IsEnum && (element.Attributes & TypeAttributes.Serializable) == 0) return false;
                    // Clone keeps the references inside an array of structs pointing at the source
                    // tree, where Unity would remap them to the copies.
                    copy = source.Clone();
                    return true;
                }
                Array target = Array.CreateInstance(element, source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    // An element that is itself an array or a List is still copied here, while
                    // Unity does not serialize nested containers such as jagged arrays or lists of
                    // lists, so its clone would keep its own value.
                    if (!TryCopy(element, source.GetValue(i), map, out object item)) return false;
                    target.SetValue(item, i);
                }
                copy = target;
                return true;
            }
            if (declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = declared.GetGenericArguments()[0];
                IList source = (IList)value;
                IList target = (IList)Activator.CreateInstance(declared);
                foreach (object o in source)
                {
                    if (!TryCopy(element, o, map, out object item)) return false;
                    target.Add(item);
                }
                copy = target;
                return true;
            }
            if (!IsSerializableReference(declared)) return false;
            // A shared instance is copied once and stays shared here, while Unity, without
            // [SerializeReference], writes each reference inline, so two fields holding one object
            // end up with two separate copies.
            if (map.TryGetValue(value, out object done))
            {
                copy = done;
                return true;
            }
            // The runtime type is instantiated, so a derived object stays derived, while Unity
            // serializes a plain [Serializable] field as its declared type and drops the derived
            // part.
            Type type = value.GetType();
            object instance;
            try
            {
                instance = Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                instance = RuntimeHelpers.GetUninitializedObject(type);
            }
            map[value] = instance;
            CopyFields(value, instance, map);
            copy = instance;
            return true;
        }

        /// <summary>A plain [Serializable] class (not abstract, not an interface, not a delegate).</summary>
        private static bool IsSerializableReference(Type t)
        {
            if (typeof(Object).IsAssignableFrom(t) || t == typeof(string)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return true;
            return t.IsClass && !t.IsAbstract && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t)
                && (t.Namespace == null || !t.Namespace.StartsWith("System", StringComparison.Ordinal));
        }
    }
}
