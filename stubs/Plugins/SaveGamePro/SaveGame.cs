// Stand-in for Bayat's SaveGamePro: each key is a JSON file <key>.json in the save folder (Application.persistentDataPath).
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace BayatGames.SaveGamePro
{
    public static class SaveGame
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };

        static string PathOf(string identifier)
        {
            return Path.Combine(Application.persistentDataPath, identifier + ".json");
        }

        public static void Save<T>(string identifier, T value)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(PathOf(identifier), JsonConvert.SerializeObject(value, settings));
        }

        /// <summary>The saved value, or default(T) when the key was never saved.</summary>
        public static T Load<T>(string identifier)
        {
            string path = PathOf(identifier);
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path), settings) : default(T);
        }
    }
}
