// Stand-in for the Jotunn library: a small replacement with the members the plugin and its host call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jotunn
{
    public static class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";
    }
}

namespace Jotunn.Managers
{
    public class PrefabManager
    {
        public static PrefabManager Instance { get; } = new();

        public static event Action OnPrefabsRegistered;

        private readonly Dictionary<string, GameObject> _prefabs = new();

        public GameObject GetPrefab(string name) => _prefabs.TryGetValue(name, out var prefab) ? prefab : null;

        public void AddPrefab(GameObject prefab) => _prefabs[prefab.name] = prefab;

        // Raised once the game's prefabs are loaded.
        public void RegisterPrefabs() => OnPrefabsRegistered?.Invoke();
    }
}

namespace Jotunn.Utils
{
    // The admin-only sync belongs to the game's server: the flag is only held.
    public class ConfigurationManagerAttributes
    {
        public bool IsAdminOnly { get; set; }
    }
}
