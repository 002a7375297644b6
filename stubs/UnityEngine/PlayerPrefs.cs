// Stand-in for UnityEngine's PlayerPrefs (Unity engine): values kept for real in PlayerPrefs.json under Application.persistentDataPath, written on each change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error)
        {
        }
    }

    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static readonly object s_Lock = new object();
        private static Dictionary<string, object> s_Values;
        private static string s_LoadedFor;

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Get(key) is int value ? value : defaultValue;
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Get(key) is float value ? value : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key) is string value ? value : defaultValue;
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                return Values().ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                if (Values().Remove(key))
                {
                    Write();
                }
            }
        }

        public static void DeleteAll()
        {
            lock (s_Lock)
            {
                Values().Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (s_Lock)
            {
                Values();
                Write();
            }
        }

        internal static void Unload()
        {
            lock (s_Lock)
            {
                s_Values = null;
                s_LoadedFor = null;
            }
        }

        private static object Get(string key)
        {
            lock (s_Lock)
            {
                Values().TryGetValue(key, out object value);
                return value;
            }
        }

        private static void Set(string key, object value)
        {
            lock (s_Lock)
            {
                Values()[key] = value;
                // Every Set call rewrites the whole file at once in this stub, while Unity keeps
                // changes in memory and writes them to disk on Save or when the application quits.
                Write();
            }
        }

        private static Dictionary<string, object> Values()
        {
            // The store is loaded again from disk whenever the GAME_DATA_DIR environment variable
            // changes; Unity reads no such variable and has no matching reload.
            string setting = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "";
            if (s_Values != null && s_LoadedFor == setting)
            {
                return s_Values;
            }
            s_LoadedFor = setting;
            s_Values = new Dictionary<string, object>();
            string path = FilePath();
            if (File.Exists(path))
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    foreach (JsonProperty entry in doc.RootElement.EnumerateObject())
                    {
                        foreach (JsonProperty typed in entry.Value.EnumerateObject())
                        {
                            switch (typed.Name)
                            {
                                case "i": s_Values[entry.Name] = typed.Value.GetInt32(); break;
                                case "f": s_Values[entry.Name] = typed.Value.GetSingle(); break;
                                case "s": s_Values[entry.Name] = typed.Value.GetString(); break;
                            }
                        }
                    }
                }
            }
            return s_Values;
        }

        private static string FilePath()
        {
            return Path.Combine(Application.persistentDataPath, FileName);
        }

        private static void Write()
        {
            string path = FilePath();
            string temp = path + ".tmp";
            using (FileStream stream = File.Create(temp))
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                writer.WriteStartObject();
                foreach (KeyValuePair<string, object> pair in s_Values)
                {
                    writer.WriteStartObject(pair.Key);
                    switch (pair.Value)
                    {
                        case int i: writer.WriteNumber("i", i); break;
                        case float f: writer.WriteNumber("f", f); break;
                        default: writer.WriteString("s", (string)pair.Value); break;
                    }
                    writer.WriteEndObject();
                }
                writer.WriteEndObject();
            }
            File.Move(temp, path, true);
        }
    }
}
