// Stand-in for UnityEngine's Resources and TextAsset (Unity engine): text/bytes from the Resources folder next to the running assembly; other assets are blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public byte[] bytes
        {
            get { return (byte[])m_Bytes.Clone(); }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> s_Loaded = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = (path, systemTypeInstance);
            lock (s_Loaded)
            {
                if (s_Loaded.TryGetValue(key, out Object cached) && cached)
                {
                    return cached;
                }
            }
            string name = Path.GetFileName(path);
            Object result;
            // With type Object only a file's bytes come back, as a TextAsset, where Unity returns
            // the asset as the type it was imported as.
            if (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object))
            {
                string file = FindFile(path);
                result = file == null ? null : new TextAsset(File.ReadAllBytes(file));
            }
            else if (systemTypeInstance == typeof(GameObject))
            {
                // Any GameObject path gives a new blank object named after the last path part,
                // even when no such file exists; Unity returns null for a prefab that is not in
                // Resources.
                result = new GameObject(name, false, false);
            }
            else
            {
                result = EngineScene.MakeAsset(systemTypeInstance, name);
            }
            if (!(result is null))
            {
                result.name = name;
                lock (s_Loaded)
                {
                    s_Loaded[key] = result;
                }
            }
            return result;
        }

        internal static void Unload()
        {
            lock (s_Loaded)
            {
                s_Loaded.Clear();
            }
        }

        private static string FindFile(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            string name = Path.GetFileName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            List<string> matches = new List<string>();
            foreach (string file in Directory.GetFiles(dir))
            {
                if (Path.GetFileNameWithoutExtension(file) == name && Path.GetExtension(file) != ".meta")
                {
                    matches.Add(file);
                }
            }
            matches.Sort(StringComparer.Ordinal);
            return matches.Count > 0 ? matches[0] : null;
        }
    }
}
