// Stand-in for the Unity engine (UnityEngine): plain replacement, renders nothing; PlayerPrefs kept in a text file, Resources loaded from a folder, TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] bytes, string name) { data = bytes; this.name = name; }
        public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
    }

    public static class PlayerPrefs
    {
        static string file;
        static Dictionary<string, (char type, string value)> data;
        static string FilePath => file ??= Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.txt");

        /// <summary>Host API: keep the prefs in this file (read from it on next use).</summary>
        public static void SetFilePath(string path) { file = path; data = null; }

        static Dictionary<string, (char, string)> Data { get { if (data == null) Load(); return data; } }

        static void Load()
        {
            data = new Dictionary<string, (char, string)>();
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var parts = line.Split('\t');
                if (parts.Length == 3 && parts[0].Length == 1) data[Unescape(parts[1])] = (parts[0][0], Unescape(parts[2]));
            }
        }

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in Data) sb.Append(kv.Value.Item1).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.Item2)).Append('\n');
            string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, sb.ToString());
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Every Set rewrites the whole file at once; Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        static void Set(string key, char type, string value) { Data[key] = (type, value); Save(); }
        static string Get(string key, char type) => Data.TryGetValue(key, out var v) && v.Item1 == type ? v.Item2 : null;

        public static void SetString(string key, string value) => Set(key, 's', value ?? "");
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly string[] textExt = { ".txt", ".xml", ".json", ".csv", ".bytes" };
        static readonly string[] fontExt = { ".ttf", ".otf", ".fontsettings" };

        internal static void Reset() => cache.Clear();

        // A file path.<ext> decides the kind (text -> TextAsset, font -> a blank Font); with no fitting file, null.
        public static Object Load(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string stem = Path.GetFileName(path);
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault()
                : null;
            string ext = file == null ? "" : Path.GetExtension(file).ToLowerInvariant();
            // Only text and font extensions load here; any other file, such as a texture or
            // prefab, gives null, while Unity's Resources.Load returns those assets too.
            Type kind = textExt.Contains(ext) ? typeof(TextAsset) : fontExt.Contains(ext) ? typeof(Font) : null;
            if (kind == null) return null;
            if (cache.TryGetValue((path, kind), out var hit) && hit) return hit;
            Object made;
            if (kind == typeof(TextAsset)) made = new TextAsset(File.ReadAllBytes(file), stem);
            else made = new Font(stem);
            return cache[(path, kind)] = made;
        }
    }
}
