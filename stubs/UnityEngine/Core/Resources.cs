// Stand-in for Unity's UnityEngine.Resources: text assets from the project's Resources/ folder, blank art, registered objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".xml", ".json", ".csv", ".bytes", ".html", ".htm", ".yaml" };
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static string root;

        // The Resources folder; by default the first "Resources" folder found walking up from the current directory.
        public static string Root
        {
            get
            {
                if (root == null)
                {
                    for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null && root == null; dir = dir.Parent)
                    {
                        var candidate = Path.Combine(dir.FullName, "Resources");
                        if (Directory.Exists(candidate))
                        {
                            root = candidate;
                        }
                    }
                    root = root ?? Path.Combine(Directory.GetCurrentDirectory(), "Resources");
                }
                return root;
            }
            set { root = value; }
        }

        // Test hook: Load(path) answers obj (a prefab, a sprite ...) from now on.
        public static void Register(string path, Object obj)
        {
            registered[path] = obj;
            if (obj is GameObject go)
            {
                go.keepOnLoad = true;
            }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance;
            Object found;
            if (registered.TryGetValue(path, out found) && found)
            {
                if (found is GameObject go && typeof(Component).IsAssignableFrom(type))
                {
                    return go.GetComponent(type);
                }
                if (type.IsInstanceOfType(found))
                {
                    return found;
                }
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                return LoadText(path);
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // Unless they have been registered, prefabs and components always come back null,
                // even where Unity would find an asset at the path.
                return null;
            }
            // Unity returns null when no asset exists at the path. This stub instead returns a
            // blank object of the asked type, made once and cached per path and type.
            return Placeholder(path, type);
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        // Text assets in the folder and below (or the one file), then registered objects under the path.
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var dir = Path.Combine(Root, path);
            var files = Directory.Exists(dir)
                ? Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories).Where(f => textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                    .OrderBy(f => f, StringComparer.Ordinal).Select(f => Path.ChangeExtension(Path.GetRelativePath(Root, f), null).Replace('\\', '/'))
                : new[] { path };
            var prefix = path.Length == 0 ? "" : path.TrimEnd('/') + "/";
            return files.Select(f => (Object)LoadText(f))
                .Concat(registered.Where(r => r.Key == path || r.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).Select(r => r.Value))
                .Where(o => o && systemTypeInstance.IsInstanceOfType(o)).ToArray();
        }

        /// <summary>
        /// Any path gives a blank object here, so this never returns null as Unity does for an
        /// unknown built-in resource.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object { return (T)Placeholder(path, typeof(T)); }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // The operation is finished before it is returned, and nothing is unloaded.
            var operation = new AsyncOperation();
            operation.Finish();
            return operation;
        }

        static TextAsset LoadText(string path)
        {
            Object cached;
            if (cache.TryGetValue(path + "|text", out cached))
            {
                return (TextAsset)cached;
            }
            var folder = Path.GetDirectoryName(Path.Combine(Root, path));
            var fileName = Path.GetFileName(path);
            if (!Directory.Exists(folder))
            {
                return null;
            }
            var file = Directory.EnumerateFiles(folder)
                .Where(f => textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), fileName, StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => Path.GetFileNameWithoutExtension(f) == fileName ? 0 : 1)
                .FirstOrDefault();
            if (file == null)
            {
                return null;
            }
            var asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            cache[path + "|text"] = asset;
            return asset;
        }

        // A blank object of the asked type (sprite, texture, sound ...), the same one for the same path.
        static Object Placeholder(string path, Type type)
        {
            if (type.IsAbstract && type.IsAssignableFrom(typeof(Texture2D)))
            {
                type = typeof(Texture2D);
            }
            var key = path + "|" + type.FullName;
            Object cached;
            if (!cache.TryGetValue(key, out cached))
            {
                cached = (Object)Object.CreateFresh(type);
                cached.name = Path.GetFileName(path);
                cache[key] = cached;
            }
            return cached;
        }

        internal static void Reset()
        {
            registered.Clear();
            cache.Clear();
        }
    }
}
