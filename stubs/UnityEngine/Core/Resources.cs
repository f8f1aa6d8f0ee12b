// Stand-in for UnityEngine (Unity engine core): Resources, reading Assets/Resources; missing art comes back as a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets from Assets/Resources by path without extension (case-insensitive). Text files
    /// are TextAssets, JSON files ScriptableObjects; anything else asked for (prefab, sprite, clip,
    /// material, font...) is a blank placeholder of the asked type. A missing text asset is null.
    /// </summary>
    public sealed class Resources
    {
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = path.ToLowerInvariant() + "|" + systemTypeInstance.FullName;
            Object asset;
            if (s_Cache.TryGetValue(key, out asset) && asset)
            {
                return asset;
            }
            string file = FindFile(Path.Combine(EngineHost.AssetsPath, "Resources"), path);
            asset = MakeAsset(Path.GetFileName(path), file != null ? File.ReadAllBytes(file) : null, systemTypeInstance);
            if (asset != null)
            {
                s_Cache[key] = asset;
            }
            return asset;
        }

        /// <summary>Drops the asset from the loaded set; the next Load reads it again.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (string key in s_Cache.Where(pair => ReferenceEquals(pair.Value, assetToUnload)).Select(pair => pair.Key).ToArray())
            {
                s_Cache.Remove(key);
            }
        }

        /// <summary>Forgets every loaded asset (EngineHost.Reset); they count as destroyed.</summary>
        internal static void Clear()
        {
            foreach (Object asset in s_Cache.Values)
            {
                Engine.DestroyNow(asset is Component c ? c.m_GameObject : asset);
            }
            s_Cache.Clear();
        }

        /// <summary>The file at the path (without extension), matching folder and file names ignoring case.</summary>
        internal static string FindFile(string root, string path)
        {
            string dir = root;
            string[] parts = path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!Directory.Exists(dir))
                {
                    return null;
                }
                dir = Directory.GetDirectories(dir).OrderBy(d => d, StringComparer.Ordinal)
                    .FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
                if (dir == null)
                {
                    return null;
                }
            }
            if (!Directory.Exists(dir) || parts.Length == 0)
            {
                return null;
            }
            string name = parts[parts.Length - 1];
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .Where(f => !Path.GetFileName(f).StartsWith("."))
                .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The asset of the asked type from a file's bytes (null: no file). Data types (TextAsset,
        /// AssetBundleManifest) need the file; a ScriptableObject is read from JSON or blank; other
        /// types are blank placeholders (a GameObject is a placeholder prefab).
        /// </summary>
        internal static Object MakeAsset(string name, byte[] data, Type type)
        {
            if (type == typeof(TextAsset) || (type == typeof(Object) && data != null))
            {
                return data != null ? new TextAsset(name, data) : null;
            }
            if (type == typeof(AssetBundleManifest))
            {
                return data != null ? AssetBundleManifest.Parse(Engine.DecodeText(data)) : null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) && data != null && !type.IsAbstract)
            {
                ScriptableObject instance = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(Engine.DecodeText(data), instance);
                instance.name = name;
                return instance;
            }
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var prefab = new GameObject(name, true, true);
                prefab.m_IsAsset = true;
                Action<GameObject> build;
                if (EngineHost.s_Prefabs.TryGetValue(name, out build))
                {
                    build(prefab);
                }
                return type == typeof(Object) || type == typeof(GameObject) ? prefab : (Object)prefab.GetComponent(type);
            }
            return type.IsAbstract ? null : MakeBlank(type, name);
        }

        /// <summary>A blank engine asset of the type (sprite, clip, material, ScriptableObject...).</summary>
        internal static Object MakeBlank(Type type, string name)
        {
            Object blank = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Engine.New(type);
            blank.name = name;
            return blank;
        }
    }
}
