// Stands in for the Unity engine: PlayerPrefs, kept in a JSON file whose path the host or a test sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Ints and strings by key. With FilePath set they are loaded from that file and every change is written back
    /// at once (a JSON object: numbers for ints, strings for strings); with FilePath null they live in memory.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static string _filePath;

        /// <summary>
        /// Not Unity API: the file the prefs live in (null: memory only). Setting it loads the file.
        /// </summary>
        public static string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                values.Clear();
                if (!string.IsNullOrEmpty(value) && File.Exists(value))
                {
                    Load(value);
                }
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            object value;
            return values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            values[key] = value ?? string.Empty;
            Save();
        }

        /// <summary>
        /// Writes the prefs to FilePath (when set).
        /// </summary>
        public static void Save()
        {
            if (string.IsNullOrEmpty(_filePath))
            {
                return;
            }
            string directory = Path.GetDirectoryName(Path.GetFullPath(_filePath));
            Directory.CreateDirectory(directory);
            File.WriteAllText(_filePath, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
        }

        private static void Load(string path)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    foreach (JsonProperty property in document.RootElement.EnumerateObject())
                    {
                        int number;
                        if (property.Value.ValueKind == JsonValueKind.Number && property.Value.TryGetInt32(out number))
                        {
                            values[property.Name] = number;
                        }
                        else if (property.Value.ValueKind == JsonValueKind.String)
                        {
                            values[property.Name] = property.Value.GetString();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("PlayerPrefs: can't read " + path + ": " + e.Message);
            }
        }
    }
}
