// Stand-in for the Unity engine (UnityEngine): Resources, reading plain JSON assets from the repo's Resources/ folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>A Resources.LoadAsync request (complete at once).</summary>
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>
    /// Loads assets from Resources/&lt;path&gt;.json: {"type":"FullTypeName","fields":{...}} for a ScriptableObject (or other
    /// asset object), or {"prefab":true,"name":...,"components":[{"type":...,"fields":{...}}],"children":[...]} for a prefab.
    /// Field values: numbers, strings, bools, enums by name, arrays/lists, nested objects, vectors as [x,y,z] or {"x":..},
    /// {"resource":"path"} for another resource, {"ref":"Child/Path","component":"Type"} for a part of the same prefab
    /// (in a field of type object, true or false for a bool).
    /// </summary>
    public static class Resources
    {
        private const BindingFlags InstanceFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        private static readonly JsonDocumentOptions jsonOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
        private static string root;

        internal static string Root
        {
            get => root ?? (root = Discover());
            set => root = value;
        }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance) => Fit(LoadAsset(Normalize(path)), systemTypeInstance);

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object o in LoadAll(path, typeof(T)))
            {
                result.Add((T)o);
            }
            return result.ToArray();
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> result = new List<Object>();
            string folder = Normalize(path);
            string dir = Path.Combine(Root, folder);
            List<string> files = new List<string>();
            if (Directory.Exists(dir))
            {
                files.AddRange(Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
            }
            else if (File.Exists(dir + ".json"))
            {
                files.Add(dir + ".json");
            }
            foreach (string file in files)
            {
                string rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
                Object o = Fit(LoadAsset(rel.Substring(0, rel.Length - 5)), systemTypeInstance);
                if (o != null)
                {
                    result.Add(o);
                }
            }
            return result.ToArray();
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The asset is loaded synchronously and the request is already complete when returned,
            // whereas Unity loads in the background and finishes the request on a later frame.
            ResourceRequest request = new ResourceRequest { asset = Load(path, type) };
            request.Complete();
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded here and the load cache keeps its assets, whereas Unity frees
            // assets that are no longer referenced; the returned operation is already complete.
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        internal static void Clear()
        {
            cache.Clear();
            root = null;
        }

        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type found))
            {
                return found;
            }
            foreach (Assembly asm in Assemblies())
            {
                found = asm.GetType(name);
                if (found != null)
                {
                    break;
                }
            }
            if (found == null)
            {
                foreach (Assembly asm in Assemblies())
                {
                    Type[] all;
                    try
                    {
                        all = asm.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        all = e.Types;
                    }
                    foreach (Type t in all)
                    {
                        if (t != null && (t.Name == name || t.FullName == name))
                        {
                            found = t;
                            break;
                        }
                    }
                    if (found != null)
                    {
                        break;
                    }
                }
            }
            if (found != null)
            {
                types[name] = found;
            }
            return found;
        }

        /// <summary>The loaded assemblies, those of the stand-ins' own load context first, so a program loaded in a context of its own finds its own types.</summary>
        private static IEnumerable<Assembly> Assemblies()
        {
            AssemblyLoadContext own = AssemblyLoadContext.GetLoadContext(typeof(Resources).Assembly);
            return AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => AssemblyLoadContext.GetLoadContext(a) == own ? 0 : 1);
        }

        private static string Normalize(string path)
        {
            path = path.Replace('\\', '/').Trim('/');
            return path.EndsWith(".json", StringComparison.OrdinalIgnoreCase) ? path.Substring(0, path.Length - 5) : path;
        }

        private static Object Fit(Object asset, Type type)
        {
            if (Object.IsNull(asset))
            {
                return null;
            }
            if (type.IsInstanceOfType(asset))
            {
                return asset;
            }
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
            {
                return go.GetComponent(type);
            }
            return null;
        }

        private static Object LoadAsset(string path)
        {
            if (cache.TryGetValue(path, out Object cached) && !Object.IsNull(cached))
            {
                return cached;
            }
            string file = Path.Combine(Root, path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), jsonOptions))
            {
                JsonElement e = doc.RootElement;
                string assetName = Path.GetFileName(path);
                if (e.TryGetProperty("prefab", out JsonElement isPrefab) && isPrefab.ValueKind == JsonValueKind.True)
                {
                    return BuildPrefab(path, e, assetName);
                }
                if (!e.TryGetProperty("type", out JsonElement typeName))
                {
                    Debug.LogWarning("Resources: " + path + ".json has neither \"prefab\" nor \"type\".");
                    return null;
                }
                Type type = FindType(typeName.GetString());
                if (type == null || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
                {
                    Debug.LogWarning("Resources: unknown asset type " + typeName.GetString() + " in " + path + ".json.");
                    return null;
                }
                Object asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateRaw(type) : (Object)Activator.CreateInstance(type, true);
                if (asset == null)
                {
                    return null;
                }
                asset.name = assetName;
                cache[path] = asset;
                if (e.TryGetProperty("fields", out JsonElement fields))
                {
                    SetFields(asset, fields, null);
                }
                (asset as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                if (asset is ScriptableObject so)
                {
                    ScriptableObject.SendCreated(so);
                }
                return asset;
            }
        }

        private static GameObject BuildPrefab(string path, JsonElement e, string assetName)
        {
            bool previous = Engine.BuildingAsset;
            Engine.BuildingAsset = true;
            try
            {
                List<KeyValuePair<object, JsonElement>> pending = new List<KeyValuePair<object, JsonElement>>();
                GameObject go = BuildNode(e, null, pending);
                if (!e.TryGetProperty("name", out _))
                {
                    go.name = assetName;
                }
                cache[path] = go;
                foreach (KeyValuePair<object, JsonElement> p in pending)
                {
                    SetFields(p.Key, p.Value, go);
                    (p.Key as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                }
                return go;
            }
            finally
            {
                Engine.BuildingAsset = previous;
            }
        }

        private static GameObject BuildNode(JsonElement e, Transform parent, List<KeyValuePair<object, JsonElement>> pending)
        {
            bool rect = false;
            if (e.TryGetProperty("components", out JsonElement comps))
            {
                foreach (JsonElement c in comps.EnumerateArray())
                {
                    string tn = c.GetProperty("type").GetString();
                    rect |= tn == "RectTransform" || tn == "UnityEngine.RectTransform";
                }
            }
            string name = e.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject";
            GameObject go = new GameObject(name, true, rect);
            if (parent != null)
            {
                go.transformRef.parentRef = parent;
                parent.children.Add(go.transformRef);
            }
            if (e.TryGetProperty("active", out JsonElement active))
            {
                go.activeSelfValue = active.GetBoolean();
            }
            if (e.TryGetProperty("tag", out JsonElement tag))
            {
                go.tag = tag.GetString();
            }
            if (e.TryGetProperty("layer", out JsonElement layer))
            {
                go.layer = layer.ValueKind == JsonValueKind.Number ? layer.GetInt32() : LayerMask.NameToLayer(layer.GetString());
            }
            if (e.TryGetProperty("position", out JsonElement pos))
            {
                go.transformRef.localPos = (Vector3)Convert(pos, typeof(Vector3), null);
            }
            if (e.TryGetProperty("rotation", out JsonElement rot))
            {
                go.transformRef.localRot = (Quaternion)Convert(rot, typeof(Quaternion), null);
            }
            if (e.TryGetProperty("scale", out JsonElement scale))
            {
                go.transformRef.localScl = (Vector3)Convert(scale, typeof(Vector3), null);
            }
            if (e.TryGetProperty("components", out comps))
            {
                List<Component> claimed = new List<Component>();
                foreach (JsonElement c in comps.EnumerateArray())
                {
                    string typeName = c.GetProperty("type").GetString();
                    Type type = FindType(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogWarning("Resources: unknown component type " + typeName + ".");
                        continue;
                    }
                    Component comp = typeof(Transform).IsAssignableFrom(type)
                        ? go.transformRef
                        : go.components.Find(x => x.GetType() == type && !claimed.Contains(x)) ?? go.AddComponent(type);
                    if (comp == null)
                    {
                        continue;
                    }
                    claimed.Add(comp);
                    if (c.TryGetProperty("enabled", out JsonElement enabled) && comp is Behaviour b)
                    {
                        b.enabledValue = enabled.GetBoolean();
                    }
                    if (c.TryGetProperty("fields", out JsonElement fields))
                    {
                        pending.Add(new KeyValuePair<object, JsonElement>(comp, fields));
                    }
                }
            }
            if (e.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement child in children.EnumerateArray())
                {
                    BuildNode(child, go.transformRef, pending);
                }
            }
            return go;
        }

        private static object SetFields(object target, JsonElement fields, GameObject prefabRoot)
        {
            Type type = target.GetType();
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                if (p.Name == "$type")
                {
                    continue;
                }
                FieldInfo f = FindField(type, p.Name);
                if (f != null)
                {
                    f.SetValue(target, Convert(p.Value, f.FieldType, prefabRoot));
                    continue;
                }
                PropertyInfo prop = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (prop != null && prop.CanWrite)
                {
                    prop.SetValue(target, Convert(p.Value, prop.PropertyType, prefabRoot));
                    continue;
                }
                Debug.LogWarning("Resources: " + type.Name + " has no field " + p.Name + ".");
            }
            return target;
        }

        private static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, InstanceFlags);
                if (f != null)
                {
                    return f;
                }
            }
            return null;
        }

        private static object Convert(JsonElement v, Type t, GameObject prefabRoot)
        {
            if (v.ValueKind == JsonValueKind.Null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            if (t == typeof(string))
            {
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            }
            if (t == typeof(bool))
            {
                return v.GetBoolean();
            }
            if (t.IsEnum)
            {
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            }
            if (t == typeof(LayerMask))
            {
                if (v.ValueKind == JsonValueKind.Number)
                {
                    return (LayerMask)v.GetInt32();
                }
                List<string> names = new List<string>();
                foreach (JsonElement item in v.EnumerateArray())
                {
                    names.Add(item.GetString());
                }
                return (LayerMask)LayerMask.GetMask(names.ToArray());
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return Reference(v, t, prefabRoot);
            }
            if (t == typeof(object))
            {
                return v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False ? v.GetBoolean() : Reference(v, typeof(Object), prefabRoot);
            }
            if (t.IsArray)
            {
                Type elementType = t.GetElementType();
                List<object> items = new List<object>();
                foreach (JsonElement item in v.EnumerateArray())
                {
                    items.Add(Convert(item, elementType, prefabRoot));
                }
                Array array = Array.CreateInstance(elementType, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement item in v.EnumerateArray())
                {
                    list.Add(Convert(item, t.GetGenericArguments()[0], prefabRoot));
                }
                return list;
            }
            if (t == typeof(Quaternion) && v.ValueKind == JsonValueKind.Array && v.GetArrayLength() == 3)
            {
                Vector3 euler = (Vector3)Convert(v, typeof(Vector3), prefabRoot);
                return Quaternion.Euler(euler);
            }
            if (v.ValueKind == JsonValueKind.Array && t.IsValueType)
            {
                object boxed = Activator.CreateInstance(t);
                FieldInfo[] fields = t.GetFields(InstanceFlags);
                int i = 0;
                foreach (JsonElement item in v.EnumerateArray())
                {
                    fields[i].SetValue(boxed, Convert(item, fields[i].FieldType, prefabRoot));
                    i++;
                }
                return boxed;
            }
            if (v.ValueKind == JsonValueKind.Object)
            {
                Type actual = v.TryGetProperty("$type", out JsonElement tn) ? FindType(tn.GetString()) ?? t : t;
                object instance = SetFields(actual.IsValueType ? Activator.CreateInstance(actual) : Cloner.CreateRaw(actual), v, prefabRoot);
                (instance as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                return instance;
            }
            Debug.LogWarning("Resources: cannot read " + v.GetRawText() + " as " + t.Name + ".");
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }

        private static Object Reference(JsonElement v, Type t, GameObject prefabRoot)
        {
            if (v.ValueKind == JsonValueKind.String)
            {
                return Fit(LoadAsset(Normalize(v.GetString())), t);
            }
            if (v.TryGetProperty("resource", out JsonElement res))
            {
                return Fit(LoadAsset(Normalize(res.GetString())), t);
            }
            if (v.TryGetProperty("ref", out JsonElement r) && prefabRoot != null)
            {
                string p = r.GetString();
                Transform target = string.IsNullOrEmpty(p) ? prefabRoot.transformRef : prefabRoot.transformRef.Find(p);
                if (target == null)
                {
                    return null;
                }
                if (v.TryGetProperty("component", out JsonElement c))
                {
                    Type ct = FindType(c.GetString());
                    return ct != null ? target.gameObjectRef.GetComponent(ct) : null;
                }
                return Fit(target.gameObjectRef, t);
            }
            return null;
        }

        private static string Discover()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string candidate = Path.Combine(dir.FullName, "Resources");
                    if (File.Exists(Path.Combine(dir.FullName, "Game.csproj")) && Directory.Exists(candidate))
                    {
                        return candidate;
                    }
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
        }
    }
}
