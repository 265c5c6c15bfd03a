// Stand-in for the Unity engine (UnityEngine): Instantiate's copying of objects and hierarchies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies objects as Instantiate does: the whole hierarchy, each component's serialized fields (public or
    /// [SerializeField]/[SerializeReference], incl. private ones of base classes; all non-readonly fields of the
    /// stand-ins' own types), collections and [Serializable] values copied into new ones, references into the
    /// original hierarchy remapped to the clone. Delegates and readonly fields keep what the clone's constructor made.
    /// </summary>
    internal static class Cloner
    {
        private const BindingFlags InstanceFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly stubAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, bool> plainStructs = new Dictionary<Type, bool>();

        public static Object Instantiate(Object original, Transform parent, bool worldSpace, bool hasPose, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject go)
            {
                return CloneTree(go, parent, worldSpace, hasPose, position, rotation)[go];
            }
            if (original is Component c)
            {
                return CloneTree(c.gameObjectRef, parent, worldSpace, hasPose, position, rotation)[c];
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = ScriptableObject.CreateRaw(so.GetType());
                CopyFields(so, copy, typeof(ScriptableObject), map, 0);
                copy.name = so.name + "(Clone)";
                ScriptableObject.SendCreated(copy);
                return copy;
            }
            Object shallow = original.ShallowCopy();
            for (Type t = shallow.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(InstanceFlags))
                {
                    object v = f.GetValue(shallow);
                    if (v is Array || v is IList || v is IDictionary)
                    {
                        f.SetValue(shallow, Copy(v, map, 0));
                    }
                }
            }
            shallow.name = original.name + "(Clone)";
            return shallow;
        }

        private static Dictionary<Object, Object> CloneTree(GameObject original, Transform parent, bool worldSpace, bool hasPose, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = Shell(original, map);
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    Component to = (Component)pair.Value;
                    if (from is Behaviour b)
                    {
                        ((Behaviour)to).enabledValue = b.enabledValue;
                    }
                    CopyFields(from, to, typeof(Component), map, 0);
                }
            }
            clone.name = original.name + "(Clone)";
            Transform t = clone.transformRef;
            if (hasPose)
            {
                if (parent != null)
                {
                    t.SetParent(parent, false);
                }
                t.position = position;
                t.rotation = rotation;
            }
            else
            {
                if (parent == null || worldSpace)
                {
                    t.position = original.transformRef.position;
                    t.rotation = original.transformRef.rotation;
                }
                if (parent != null)
                {
                    t.SetParent(parent, worldSpace);
                }
            }
            if (parent == null || !parent.gameObjectRef.isAsset)
            {
                MakeLive(clone);
                clone.sceneHandle = parent != null ? parent.gameObjectRef.scene.handle : Engine.ActiveSceneHandle;
                if (clone.activeInHierarchy)
                {
                    Engine.PropagateActive(clone, true);
                }
            }
            return map;
        }

        private static GameObject Shell(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(original.objName, true, original.transformRef is RectTransform);
            map[original] = clone;
            clone.activeSelfValue = original.activeSelfValue;
            clone.tag = original.tag;
            clone.layer = original.layer;
            clone.hideFlags = original.hideFlags;
            Transform from = original.transformRef;
            Transform to = clone.transformRef;
            map[from] = to;
            to.localPos = from.localPos;
            to.localRot = from.localRot;
            to.localScl = from.localScl;
            if (from is RectTransform rf && to is RectTransform rt)
            {
                rt.CopyLayout(rf);
            }
            foreach (Component c in original.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component nc = Component.Create(c.GetType(), clone);
                clone.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in original.transformRef.children)
            {
                GameObject cc = Shell(child.gameObjectRef, map);
                cc.transformRef.parentRef = to;
                to.children.Add(cc.transformRef);
            }
            return clone;
        }

        private static void MakeLive(GameObject go)
        {
            go.isAsset = false;
            Engine.RegisterGameObject(go);
            foreach (Component c in go.components)
            {
                Engine.RegisterComponent(c);
            }
            foreach (Transform child in go.transformRef.children)
            {
                MakeLive(child.gameObjectRef);
            }
        }

        private static void CopyFields(object from, object to, Type stopAt, Dictionary<Object, Object> map, int depth)
        {
            (from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            for (Type t = from.GetType(); t != null && t != stopAt && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                if (t.Namespace == "System.Collections.Generic")
                {
                    break;
                }
                bool all = t.Assembly == stubAssembly;
                foreach (FieldInfo f in t.GetFields(InstanceFlags))
                {
                    if (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    if (all || IsSerialized(f))
                    {
                        f.SetValue(to, Copy(f.GetValue(from), map, depth));
                    }
                }
            }
            (to as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsNotSerialized)
            {
                return false;
            }
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false) || f.IsDefined(typeof(SerializeReference), false);
        }

        private static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null)
            {
                return null;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || v is Delegate || depth > 10)
            {
                return v;
            }
            if (v is Array a)
            {
                if (a.Rank != 1)
                {
                    // Unity does not serialize multidimensional arrays, so its clone keeps
                    // whatever the field initializer made; here the clone gets a shallow copy of
                    // the original array.
                    return a.Clone();
                }
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                }
                return n;
            }
            bool creatable = t.GetConstructor(Type.EmptyTypes) != null;
            // Any IList with a parameterless constructor is copied, where Unity's serializer
            // handles only arrays and List<T>; in Unity other list types stay as the clone's
            // initializer made them.
            if (v is IList list && creatable)
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    n.Add(Copy(item, map, depth + 1));
                }
                CopyFields(v, n, typeof(object), map, depth + 1);
                return n;
            }
            // Unity does not serialize dictionaries, so in Unity the clone's dictionary is
            // whatever its initializer made; here the entries are copied, with keys and values
            // remapped.
            if (v is IDictionary dict && creatable)
            {
                IDictionary n = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry entry in dict)
                {
                    n[Copy(entry.Key, map, depth + 1)] = Copy(entry.Value, map, depth + 1);
                }
                CopyFields(v, n, typeof(object), map, depth + 1);
                return n;
            }
            // Structs are copied field by field whether or not they are [Serializable]; Unity
            // leaves a custom struct without that attribute as the clone's initializer made it.
            if (t.IsValueType)
            {
                if (IsPlainStruct(t))
                {
                    return v;
                }
                object boxed = v;
                foreach (FieldInfo f in t.GetFields(InstanceFlags))
                {
                    f.SetValue(boxed, Copy(f.GetValue(boxed), map, depth + 1));
                }
                return boxed;
            }
            // A fresh copy is made for each reference met, with no map for plain objects, so two
            // fields sharing one object end up with two; Unity keeps such sharing for
            // [SerializeReference] fields within one object.
            if (t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == stubAssembly)
            {
                object n = CreateRaw(t);
                CopyFields(v, n, typeof(object), map, depth + 1);
                return n;
            }
            // Other classes keep the original's reference, so clone and original share the object;
            // Unity does not serialize classes without [Serializable], leaving the clone's field
            // as its initializer made it.
            return v;
        }

        /// <summary>Gives null serialized fields of a game object the values Unity's serializer would: empty strings, arrays and lists, new [Serializable] objects (and the same inside those already made), curves, gradients and UnityEvents.</summary>
        internal static void FillSerializedDefaults(object obj, int depth = 0)
        {
            for (Type t = obj.GetType(); t != null && t.Assembly != stubAssembly && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(InstanceFlags))
                {
                    if (f.IsInitOnly || f.IsStatic || !IsSerialized(f) || f.IsDefined(typeof(SerializeReference), false))
                    {
                        continue;
                    }
                    object current = f.GetValue(obj);
                    if (current != null)
                    {
                        Type ct = current.GetType();
                        if (depth < 7 && ct.IsClass && !ct.IsArray && !(current is Object) && ct.Assembly != stubAssembly && ct.IsDefined(typeof(SerializableAttribute), false))
                        {
                            FillSerializedDefaults(current, depth + 1);
                        }
                        continue;
                    }
                    object value = DefaultFor(f.FieldType, depth);
                    if (value != null)
                    {
                        f.SetValue(obj, value);
                    }
                }
            }
        }

        private static object DefaultFor(Type ft, int depth)
        {
            if (ft == typeof(string))
            {
                return "";
            }
            if (ft.IsArray)
            {
                return ft.GetArrayRank() == 1 ? Array.CreateInstance(ft.GetElementType(), 0) : null;
            }
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(ft);
            }
            if (ft.IsValueType || ft.IsAbstract || ft.IsInterface || typeof(Object).IsAssignableFrom(ft) || typeof(Delegate).IsAssignableFrom(ft) || depth >= 7)
            {
                return null;
            }
            if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(ft) && !ft.ContainsGenericParameters)
            {
                return Activator.CreateInstance(ft, true);
            }
            if (ft == typeof(AnimationCurve) || ft == typeof(Gradient))
            {
                return Activator.CreateInstance(ft);
            }
            if (ft.Assembly == stubAssembly || (ft.Namespace != null && ft.Namespace.StartsWith("System")) || !ft.IsDefined(typeof(SerializableAttribute), false))
            {
                return null;
            }
            object n = CreateRaw(ft);
            FillSerializedDefaults(n, depth + 1);
            return n;
        }

        private static bool IsPlainStruct(Type t)
        {
            if (!plainStructs.TryGetValue(t, out bool plain))
            {
                plain = true;
                foreach (FieldInfo f in t.GetFields(InstanceFlags))
                {
                    Type ft = f.FieldType;
                    if (!(ft.IsPrimitive || ft.IsEnum || (ft.IsValueType && ft != t && IsPlainStruct(ft))))
                    {
                        plain = false;
                        break;
                    }
                }
                plainStructs[t] = plain;
            }
            return plain;
        }

        internal static object CreateRaw(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
