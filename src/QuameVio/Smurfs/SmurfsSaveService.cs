using System.IO;
using System.Text.Json;
using UnityEngine;

namespace QuameVio.Smurfs
{
    /// <summary>
    /// Holds the player's data and keeps it as a JSON file on this device. cloudSyncSuccessful
    /// tells whether the data has been matched with the cloud copy since the game started.
    /// </summary>
    public class SmurfsSaveService : MonoBehaviour
    {
        public static SmurfsSaveService Instance;
        public static bool cloudSyncSuccessful;

        public SmurfsPlayerData playerData;
        public string filePath;

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        /// <summary>Becomes the service and reads the player from the file, or starts a new player.</summary>
        public void Init(string path)
        {
            Instance = this;
            filePath = path;
            playerData = File.Exists(path) ? FromJson(File.ReadAllText(path)) : new SmurfsPlayerData();
        }

        /// <summary>Writes the file; a forced save also puts the player in the cloud, which logs a failure.</summary>
        public void Save(bool forceCloudSave)
        {
            File.WriteAllText(filePath, ToJson(playerData));
            if (forceCloudSave && SmurfsDynamoDB.Instance != null)
            {
                SmurfsDynamoDB.Instance.SavePlayer(saved => { }, playerData);
            }
        }

        public static string ToJson(SmurfsPlayerData data)
        {
            return JsonSerializer.Serialize(data, JsonOptions);
        }

        public static SmurfsPlayerData FromJson(string json)
        {
            return JsonSerializer.Deserialize<SmurfsPlayerData>(json, JsonOptions);
        }
    }
}
