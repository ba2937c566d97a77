// Stand-in for the cloud key-value table: each item is a JSON document kept as a file in a folder
// on this machine (one folder per table under Root). Calls answer as tasks, as the cloud client
// does, and fail with an exception for an empty key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace CloudStore
{
    public class CloudTable
    {
        /// <summary>Folder holding the tables; the host sets it.</summary>
        public static string Root = Path.Combine(UnityEngine.Application.persistentDataPath, "Cloud");

        private readonly string m_folder;

        public CloudTable(string tableName)
        {
            m_folder = Path.Combine(Root, tableName);
        }

        private string PathOf(string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("The item key is empty.");
            return Path.Combine(m_folder, Uri.EscapeDataString(key) + ".json");
        }

        public Task PutItemAsync(string key, string json)
        {
            return Task.Run(() =>
            {
                string path = PathOf(key);
                Directory.CreateDirectory(m_folder);
                File.WriteAllText(path, json);
            });
        }

        /// <summary>The item's JSON, or null when there is none.</summary>
        public Task<string> GetItemAsync(string key)
        {
            return Task.Run(() => File.Exists(PathOf(key)) ? File.ReadAllText(PathOf(key)) : null);
        }

        /// <summary>The first item whose top-level string attribute has the value, or null.</summary>
        public Task<string> FindItemAsync(string attribute, string value)
        {
            return Task.Run(() => Matching(attribute, value).FirstOrDefault());
        }

        /// <summary>Every item whose top-level string attribute has the value.</summary>
        public Task<string[]> QueryItemsAsync(string attribute, string value)
        {
            return Task.Run(() => Matching(attribute, value).ToArray());
        }

        private IEnumerable<string> Matching(string attribute, string value)
        {
            if (!Directory.Exists(m_folder))
                return Enumerable.Empty<string>();
            return Directory.GetFiles(m_folder, "*.json").Select(File.ReadAllText).Where(json =>
            {
                try
                {
                    using (JsonDocument doc = JsonDocument.Parse(json))
                        return doc.RootElement.TryGetProperty(attribute, out JsonElement e) && e.ValueKind == JsonValueKind.String && e.GetString() == value;
                }
                catch (JsonException)
                {
                    return false;
                }
            });
        }
    }
}
