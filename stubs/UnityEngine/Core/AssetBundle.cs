// Stand-in for UnityEngine (Unity engine core): asset bundles as zip containers, their manifest, WWW and Caching, and the host's bundle builder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;

namespace UnityEngine
{
    /// <summary>
    /// A loaded bundle: the files of one Assets/AssetBundles folder. Assets are found by file name
    /// without extension (ignoring case) or by full path; text files give TextAssets, other asked
    /// types a blank placeholder; a TextAsset that is not there is null. A bundle whose files are
    /// written (not an empty art folder) holds all its assets: a name not in it is null.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        internal static readonly Dictionary<string, AssetBundle> s_Loaded = new Dictionary<string, AssetBundle>(StringComparer.OrdinalIgnoreCase);

        private Dictionary<string, byte[]> m_Entries;
        private readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();
        internal bool m_FromCache;

        /// <summary>Opens a container; null (with an error logged) if it is not one or a bundle of that name is loaded.</summary>
        internal static AssetBundle FromBytes(string name, byte[] data)
        {
            if (s_Loaded.ContainsKey(name))
            {
                Debug.LogError("The AssetBundle '" + name + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var entries = new Dictionary<string, byte[]>();
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        using (var stream = entry.Open())
                        using (var copy = new MemoryStream())
                        {
                            stream.CopyTo(copy);
                            entries[entry.FullName] = copy.ToArray();
                        }
                    }
                }
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle '" + name + "'.");
                return null;
            }
            var bundle = new AssetBundle { name = name, m_Entries = entries };
            s_Loaded[name] = bundle;
            return bundle;
        }

        private string FindEntry(string assetName)
        {
            string path = assetName.Replace('\\', '/');
            foreach (string entry in m_Entries.Keys.OrderBy(e => e, StringComparer.Ordinal))
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(entry), path, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileName(entry), path, StringComparison.OrdinalIgnoreCase)
                    || path.EndsWith("/" + entry, StringComparison.OrdinalIgnoreCase))
                {
                    return entry;
                }
            }
            return null;
        }

        public bool Contains(string name)
        {
            return FindEntry(name) != null;
        }

        /// <summary>Paths of the scenes (.unity files) in the bundle; SceneManager loads them by file name.</summary>
        public string[] GetAllScenePaths()
        {
            return m_Entries.Keys.Where(e => e.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)).OrderBy(e => e, StringComparer.Ordinal)
                .Select(e => "Assets/AssetBundles/" + name + "/" + e).ToArray();
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        /// <summary>The asset of the name and type; the same object for repeated loads.</summary>
        public Object LoadAsset(string name, Type type)
        {
            string entry = FindEntry(name);
            if (entry == null && m_Entries.Count > 0)
            {
                return null;
            }
            string key = (entry ?? name).ToLowerInvariant() + "|" + type.FullName;
            Object asset;
            if (!m_Assets.TryGetValue(key, out asset) || !asset)
            {
                asset = Resources.MakeAsset(entry != null ? Path.GetFileNameWithoutExtension(entry) : Path.GetFileNameWithoutExtension(name), entry != null ? m_Entries[entry] : null, type);
                m_Assets[key] = asset;
            }
            return asset;
        }

        /// <summary>Closes the bundle; with unloadAllLoadedObjects the assets loaded from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in m_Assets.Values)
                {
                    if (asset)
                    {
                        Engine.DestroyNow(asset is Component c ? c.m_GameObject : asset);
                    }
                }
            }
            m_Assets.Clear();
            s_Loaded.Remove(name);
            m_Destroyed = true;
        }
    }

    /// <summary>The main bundle's manifest: every bundle with its dependencies and hash.</summary>
    public class AssetBundleManifest : Object
    {
        [Serializable]
        internal class Entry
        {
            public string name;
            public string hash;
            public List<string> dependencies = new List<string>();
        }

        [Serializable]
        internal class Data
        {
            public List<Entry> bundles = new List<Entry>();
        }

        private Data m_Data = new Data();

        internal static AssetBundleManifest Parse(string json)
        {
            return new AssetBundleManifest { name = "AssetBundleManifest", m_Data = JsonUtility.FromJson<Data>(json) };
        }

        public string[] GetAllAssetBundles()
        {
            return m_Data.bundles.Select(b => b.name).ToArray();
        }

        /// <summary>Bundles with a variant (a ".variant" ending).</summary>
        public string[] GetAllAssetBundlesWithVariant()
        {
            return m_Data.bundles.Select(b => b.name).Where(n => n.Contains(".")).ToArray();
        }

        /// <summary>Every bundle the bundle needs, directly or through others.</summary>
        public string[] GetAllDependencies(string assetBundleName)
        {
            var found = new List<string>();
            var pending = new Stack<string>();
            pending.Push(assetBundleName);
            while (pending.Count > 0)
            {
                string current = pending.Pop();
                Entry entry = m_Data.bundles.FirstOrDefault(b => b.name == current);
                foreach (string dependency in entry?.dependencies ?? new List<string>())
                {
                    if (dependency != assetBundleName && !found.Contains(dependency))
                    {
                        found.Add(dependency);
                        pending.Push(dependency);
                    }
                }
            }
            return found.ToArray();
        }
    }

    /// <summary>
    /// A download. Reads file:// URLs and plain paths from disk, finishing after a couple of frames;
    /// other URLs fail as an unreachable host. LoadFromCacheOrDownload keeps a copy per version
    /// under the persistent data folder and reads that copy while its version is asked for.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private const int FramesToLoad = 2;
        private readonly string m_Url;
        private readonly int m_StartFrame;
        private byte[] m_Bytes;
        private string m_Error;
        private bool m_FromCache;
        private AssetBundle m_Bundle;
        private bool m_BundleMade;

        public WWW(string url)
        {
            m_Url = url;
            m_StartFrame = EngineHost.Frame;
            m_Bytes = Read(url, out m_Error);
        }

        private WWW(string url, int version)
        {
            m_Url = url;
            m_StartFrame = EngineHost.Frame;
            string cacheFile = Path.Combine(Caching.CachePath, CacheName(url), version.ToString());
            if (File.Exists(cacheFile))
            {
                m_Bytes = File.ReadAllBytes(cacheFile);
                m_FromCache = true;
                return;
            }
            m_Bytes = Read(url, out m_Error);
            if (m_Error == null)
            {
                string dir = Path.GetDirectoryName(cacheFile);
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
                Directory.CreateDirectory(dir);
                File.WriteAllBytes(cacheFile, m_Bytes);
                m_FromCache = true;
            }
        }

        /// <summary>Loads a bundle from the cache when this version is cached, else downloads and caches it.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url, version);
        }

        private static string CacheName(string url)
        {
            string file = Path.GetFileName(url.Split('?')[0]);
            byte[] hash = MD5.HashData(System.Text.Encoding.UTF8.GetBytes(url));
            return file + "_" + Convert.ToHexString(hash, 0, 4).ToLowerInvariant();
        }

        private static byte[] Read(string url, out string error)
        {
            error = null;
            string path = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = Uri.UnescapeDataString(url.Substring(7));
            }
            else if (url.Contains("://"))
            {
                error = "Cannot resolve destination host";
                return null;
            }
            if (!File.Exists(path))
            {
                error = "Couldn't open file " + path;
                return null;
            }
            return File.ReadAllBytes(path);
        }

        public bool isDone { get { return EngineHost.Frame - m_StartFrame >= FramesToLoad; } }

        public float progress { get { return isDone ? 1f : (float)(EngineHost.Frame - m_StartFrame) / FramesToLoad; } }

        /// <summary>Null while loading or on success.</summary>
        public string error { get { return isDone ? m_Error : null; } }

        public string text { get { return isDone ? Engine.DecodeText(m_Bytes) : string.Empty; } }

        /// <summary>The downloaded bundle (the same one on every read); null if the data is not a bundle.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (!m_BundleMade && isDone && m_Bytes != null)
                {
                    m_BundleMade = true;
                    m_Bundle = AssetBundle.FromBytes(Path.GetFileName(m_Url.Split('?')[0]), m_Bytes);
                    if (m_Bundle != null)
                    {
                        m_Bundle.m_FromCache = m_FromCache;
                    }
                }
                return m_Bundle;
            }
        }

        public override bool keepWaiting { get { return !isDone; } }

        public void Dispose()
        {
            m_Bytes = null;
        }
    }

    /// <summary>The bundle cache kept by WWW.LoadFromCacheOrDownload under the persistent data folder.</summary>
    public sealed class Caching
    {
        internal static string CachePath { get { return Path.Combine(Application.persistentDataPath, "UnityCache"); } }

        /// <summary>Deletes every cached bundle; false while a bundle loaded from the cache is still open.</summary>
        public static bool CleanCache()
        {
            if (AssetBundle.s_Loaded.Values.Any(bundle => bundle.m_FromCache))
            {
                return false;
            }
            if (Directory.Exists(CachePath))
            {
                Directory.Delete(CachePath, true);
            }
            return true;
        }
    }

    public static partial class EngineHost
    {
        /// <summary>
        /// Builds the bundles: each folder under assetBundlesSourceDir becomes a zip container named
        /// after it in outputPlatformDir (files starting with '.' left out; "_dependencies.txt" lists
        /// the folder's dependencies, one a line), plus the main bundle named platformName holding
        /// the "AssetBundleManifest" asset. Returns each content bundle's name and byte size.
        /// </summary>
        public static List<(string bundleName, long byteSize)> BuildAssetBundles(string assetBundlesSourceDir, string outputPlatformDir, string platformName)
        {
            Directory.CreateDirectory(outputPlatformDir);
            var result = new List<(string bundleName, long byteSize)>();
            var manifest = new AssetBundleManifest.Data();
            foreach (string dir in Directory.GetDirectories(assetBundlesSourceDir).OrderBy(d => d, StringComparer.Ordinal))
            {
                string bundleName = Path.GetFileName(dir);
                if (bundleName.StartsWith("."))
                {
                    continue;
                }
                var files = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
                foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    string relative = Path.GetRelativePath(dir, file).Replace('\\', '/');
                    if (relative != "_dependencies.txt" && !relative.Split('/').Any(part => part.StartsWith(".")))
                    {
                        files[relative] = File.ReadAllBytes(file);
                    }
                }
                byte[] container = WriteContainer(files);
                File.WriteAllBytes(Path.Combine(outputPlatformDir, bundleName), container);
                string dependencies = Path.Combine(dir, "_dependencies.txt");
                manifest.bundles.Add(new AssetBundleManifest.Entry
                {
                    name = bundleName,
                    hash = Convert.ToHexString(MD5.HashData(container)).ToLowerInvariant(),
                    dependencies = File.Exists(dependencies)
                        ? File.ReadAllLines(dependencies).Select(l => l.Trim()).Where(l => l.Length > 0).ToList()
                        : new List<string>(),
                });
                result.Add((bundleName, container.LongLength));
            }
            var main = new SortedDictionary<string, byte[]>(StringComparer.Ordinal)
            {
                ["AssetBundleManifest"] = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(manifest, true)),
            };
            File.WriteAllBytes(Path.Combine(outputPlatformDir, platformName), WriteContainer(main));
            return result;
        }

        /// <summary>A zip of the files, with fixed timestamps so equal content gives equal bytes.</summary>
        private static byte[] WriteContainer(SortedDictionary<string, byte[]> files)
        {
            using (var memory = new MemoryStream())
            {
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                {
                    foreach (KeyValuePair<string, byte[]> file in files)
                    {
                        ZipArchiveEntry entry = zip.CreateEntry(file.Key, CompressionLevel.Optimal);
                        entry.LastWriteTime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
                        using (Stream stream = entry.Open())
                        {
                            stream.Write(file.Value, 0, file.Value.Length);
                        }
                    }
                }
                return memory.ToArray();
            }
        }
    }
}
