// Stand-in for Unity's assets: Resources (loaded from the Resources folder beside the build),
// TextAsset, Texture, AudioClip, Material, prefabs read from plain text, PlayerPrefs kept in a file
// in the data folder, and WWW doing a real HTTP GET.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture : Object
    {
        /// <summary>
        /// Every texture reports 128 by 128 here, because LoadFile never reads the .png file; in
        /// Unity, width and height are the image's real size in pixels.
        /// </summary>
        internal int width = 128, height = 128;
    }

    public class Texture2D : Texture { }

    public class AudioClip : Object
    {
        internal float length = 1f;
    }

    public class Material : Object { }

    public static class Resources
    {
        /// <summary>A setting: the Resources folder beside the build unless the host points it elsewhere.</summary>
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] extensions = { ".txt", ".prefab", ".png", ".wav" };

        internal static void Reset() { cache.Clear(); }

        /// <summary>
        /// Unlike Unity, which reads assets packed into the build, this looks on disk for path plus
        /// .txt, .prefab, .png or .wav under Root, in that order, and caches the first one found,
        /// so a later change to that file is not seen until Reset clears the cache.
        /// </summary>
        public static Object Load(string path)
        {
            if (cache.TryGetValue(path, out Object o)) return o;
            foreach (string ext in extensions)
            {
                string file = Path.Combine(Root, path + ext);
                if (File.Exists(file)) return cache[path] = LoadFile(file);
            }
            return null;
        }

        public static Object Load(string path, Type type)
        {
            Object o = Load(path);
            return type.IsInstanceOfType(o) ? o : null;
        }

        /// <summary>Every asset in the folder and below it, sorted by name.</summary>
        public static Object[] LoadAll(string path)
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Where(f => extensions.Contains(Path.GetExtension(f)))
                .Select(f => Load(Path.GetRelativePath(Root, f).Replace('\\', '/').Substring(0, Path.GetRelativePath(Root, f).Length - Path.GetExtension(f).Length)))
                .Where(o => o != null)
                .OrderBy(o => o.name, StringComparer.Ordinal)
                .ToArray();
        }

        /// <summary>
        /// Frees nothing and returns an operation at once; Unity unloads assets that are no longer
        /// referenced, while here loaded assets stay in the cache until Reset.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        static Object LoadFile(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file))
            {
                case ".txt": return new TextAsset { m_name = name, text = File.ReadAllText(file) };
                case ".prefab": return Prefab.Parse(name, File.ReadAllLines(file));
                case ".png": return new Texture2D { m_name = name };
                default:
                    // A clip's length is not read from its .wav file: names ending in _loop get 4
                    // seconds and all others 1 second, whereas Unity's length is the clip's real
                    // duration.
                    return new AudioClip { m_name = name, length = name.EndsWith("_loop") ? 4f : 1f };
            }
        }
    }

    /// <summary>
    /// Reads a prefab from plain text: one line an object, root first,
    /// "path [inactive] [tag=T] [layer=N] : Type, Type{field=value; field=value}"; "." is the root.
    /// </summary>
    internal static class Prefab
    {
        internal static GameObject Parse(string name, string[] lines)
        {
            using (Engine.AssetScope())
            {
                GameObject root = null;
                foreach (string raw in lines)
                {
                    string line = raw.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    int colon = line.IndexOf(':');
                    string[] head = (colon < 0 ? line : line.Substring(0, colon)).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    GameObject go;
                    if (head[0] == ".") go = root = new GameObject(name);
                    else
                    {
                        Transform parent = root.transform;
                        int slash = head[0].LastIndexOf('/');
                        if (slash >= 0) parent = root.transform.Find(head[0].Substring(0, slash));
                        go = new GameObject(head[0].Substring(slash + 1));
                        go.transform.m_parent = parent;
                        parent.m_children.Add(go.transform);
                    }
                    foreach (string flag in head.Skip(1))
                    {
                        if (flag == "inactive") go.m_activeSelf = false;
                        else if (flag.StartsWith("tag=")) go.tag = flag.Substring(4);
                        else if (flag.StartsWith("layer=")) go.layer = int.Parse(flag.Substring(6));
                        else if (flag.StartsWith("pos=")) go.transform.m_localPosition = (Vector3)Value(typeof(Vector3), flag.Substring(4));
                    }
                    if (colon >= 0) AddComponents(go, line.Substring(colon + 1));
                }
                return root;
            }
        }

        static void AddComponents(GameObject go, string spec)
        {
            int i = 0;
            while (i < spec.Length)
            {
                int end = spec.IndexOfAny(new[] { ',', '{' }, i);
                string typeName = (end < 0 ? spec.Substring(i) : spec.Substring(i, end - i)).Trim();
                string fields = null;
                if (end >= 0 && spec[end] == '{')
                {
                    int close = spec.IndexOf('}', end);
                    fields = spec.Substring(end + 1, close - end - 1);
                    end = spec.IndexOf(',', close);
                }
                if (typeName.Length > 0)
                {
                    Type type = FindType(typeName) ?? throw new InvalidOperationException("Unknown component type in prefab: " + typeName);
                    Component c = go.GetComponent(type) ?? go.AddComponent(type);
                    if (fields != null) SetFields(c, fields);
                }
                if (end < 0) break;
                i = end + 1;
            }
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        /// <summary>A component type by its name, with or without its namespace (the stand-ins' and the game's).</summary>
        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type found)) return found;
            Assembly stubs = typeof(Component).Assembly;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a != stubs && !a.GetReferencedAssemblies().Any(r => r.Name == stubs.GetName().Name)) continue;
                foreach (Type t in a.GetTypes())
                    if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t)) return types[name] = t;
            }
            return null;
        }

        static void SetFields(Component c, string fields)
        {
            foreach (string pair in fields.Split(';'))
            {
                int eq = pair.IndexOf('=');
                if (eq < 0) continue;
                string key = pair.Substring(0, eq).Trim(), val = pair.Substring(eq + 1).Trim();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
                FieldInfo f = c.GetType().GetField(key, flags);
                if (f != null) { f.SetValue(c, Value(f.FieldType, val)); continue; }
                PropertyInfo p = c.GetType().GetProperty(key, flags) ?? throw new InvalidOperationException("No field " + key + " on " + c.GetType().Name);
                p.SetValue(c, Value(p.PropertyType, val));
            }
        }

        static object Value(Type t, string s)
        {
            if (t == typeof(string)) return s;
            if (t.IsEnum) return Enum.Parse(t, s);
            if (t == typeof(Vector3) || t == typeof(Vector2) || t == typeof(Color))
            {
                float[] n = s.Substring(s.IndexOf('(') + 1).TrimEnd(')').Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                if (t == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
                if (t == typeof(Vector2)) return new Vector2(n[0], n[1]);
                return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0f);
            }
            return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Kept in PlayerPrefs.txt in the data folder, written on each change, so a save outlives the run.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string folder = Path.Combine(Environment.CurrentDirectory, "data");
        static bool loaded;

        /// <summary>The data folder (the host's --data).</summary>
        public static string Folder
        {
            get { return folder; }
            set { folder = value; loaded = false; }
        }
        static string FilePath { get { return Path.Combine(folder, "PlayerPrefs.txt"); } }

        internal static void Reload() { loaded = false; }

        static void Ensure()
        {
            if (loaded) return;
            loaded = true;
            values.Clear();
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
            }
        }

        static void Write()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllLines(FilePath, values.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
        }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static int GetInt(string key, int defaultValue)
        {
            Ensure();
            return values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        }
        internal static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }
        internal static string GetString(string key, string defaultValue)
        {
            Ensure();
            return values.TryGetValue(key, out string v) ? v : defaultValue;
        }
        internal static void SetString(string key, string value)
        {
            Ensure();
            values[key] = value;
            Write();
        }
        internal static bool HasKey(string key) { Ensure(); return values.ContainsKey(key); }
        public static void DeleteAll()
        {
            Ensure();
            values.Clear();
            Write();
        }
    }

    /// <summary>A real HTTP GET through HttpClient; a coroutine that yields it waits until it is done.</summary>
    public sealed class WWW : AsyncOperation
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<string> task;

        public WWW(string url)
        {
            task = Fetch(url);
        }

        static async Task<string> Fetch(string url)
        {
            using (HttpResponseMessage r = await client.GetAsync(url).ConfigureAwait(false))
            {
                if (!r.IsSuccessStatusCode) throw new HttpRequestException((int)r.StatusCode + " " + r.ReasonPhrase);
                return await r.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }

        /// <summary>The request is awaited here, so a coroutine that yields it resumes the next frame with the answer.</summary>
        internal override bool isDone
        {
            // Unlike Unity, whose isDone returns at once and stays false until the download ends,
            // this blocks the calling thread until the request finishes or fails, then returns
            // true in both cases.
            get
            {
                try { task.Wait(); } catch (AggregateException) { }
                return true;
            }
        }
        public string error
        {
            get
            {
                if (!task.IsCompleted) return null;
                return task.IsFaulted ? task.Exception.GetBaseException().Message : null;
            }
        }
        public string text { get { return task.IsCompleted && !task.IsFaulted ? task.Result : ""; } }
    }
}
