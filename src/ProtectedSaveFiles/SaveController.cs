using System.IO;
using System.Text.Json;
using UnityEngine;

namespace ProtectedSaveFiles.Basic
{
    /// <summary>
    /// Keeps the save data in memory and in one JSON file under Application.persistentDataPath.
    /// </summary>
    public static class SaveController
    {
        private static SaveData data;
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static SaveData Data
        {
            get
            {
                if (data == null)
                    Load();
                return data;
            }
        }

        private static string FilePath => Path.Combine(Application.persistentDataPath, "save.json");

        /// <summary>
        /// Replaces Data with the file's contents, so unsaved changes are dropped; no file gives fresh data.
        /// </summary>
        public static void Load()
        {
            data = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<SaveData>(File.ReadAllText(FilePath), options)
                : new SaveData();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, options));
        }

        public static void ResetSaves()
        {
            if (File.Exists(FilePath))
                File.Delete(FilePath);
            data = new SaveData();
        }
    }
}
