/*
 * Boosts chosen food items in the game through BepInEx, Jotunn and Harmony. Awake binds the
 * settings, parses the food name list and subscribes OnPrefabsReady to Jotunn's prefab
 * registration. OnPrefabsReady then multiplies and rounds up each listed item's health, regen,
 * stamina and eitr values once. The nested Harmony patch scales an item's burn time only while
 * Player.EatFood runs and restores it afterwards. The patch reads FoodNames and the settings
 * through the static Instance, so it relies on Awake having run first.
 */
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
using Jotunn.Managers;
using Jotunn.Utils;

namespace FoodBuffConfigMod;
[BepInDependency(Jotunn.Main.ModGuid)]
[BepInPlugin("garnevo.FoodBuffConfig", "FoodBuffConfig", "1.1.1")]
public class FoodBuffConfigPlugin : BaseUnityPlugin
{
    public static BepInEx.Logging.ManualLogSource Log;

    /// <summary>
    /// Filled only in Awake from FoodNamesRaw, so edits to that setting take effect after a
    /// restart; the EatFood patch also matches against this list.
    /// </summary>
    private List<string> FoodNames = new();
    private ConfigEntry<string> FoodNamesRaw;
    private ConfigEntry<float> HealthBonusMultiplier;
    private ConfigEntry<float> StaminaBonusMultiplier;
    private ConfigEntry<float> EitrBonusMultiplier;
    private ConfigEntry<float> DurationMultiplier;
    private ConfigEntry<float> HealthRounding;
    private ConfigEntry<float> StaminaRounding;
    private ConfigEntry<float> EitrRounding;
    private ConfigEntry<float> TimeRounding;

    /// <summary>
    /// Set in Awake; the static patch class has no other route to the plugin's settings.
    /// </summary>
    private static FoodBuffConfigPlugin _instance;
    public static FoodBuffConfigPlugin Instance => _instance;

    private void Awake()
    {
        _instance = this;
        Log = Logger;

        BindConfig();

        // For "FeastMeadows, ,FeastSwamps" the split keeps " ", Trim empties it and Where drops
        // it, leaving two names.
        FoodNames = FoodNamesRaw.Value
            .Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)
            .Select(s => s.Trim())
            .Where(s => s.Length > 0)
            .ToList();

        Log.LogInfo($"[BuffConfig] Loaded {FoodNames.Count} food names: {string.Join(", ", FoodNames)}");

        // Stats are changed here rather than in Awake because the item prefabs must be registered
        // before GetPrefab can find them.
        PrefabManager.OnPrefabsRegistered += OnPrefabsReady;
        var harmony = new Harmony("garnevo.FoodBuffConfig");
        harmony.PatchAll();
        Log.LogInfo("[FoodBuffConfig] Harmony patches applied");
    }

    private void BindConfig()
    {
        const string section = "FoodBuffConfig";

        var adminAttr = new ConfigurationManagerAttributes { IsAdminOnly = true };
        
        FoodNamesRaw = Config.Bind(section, "Food Names",
            "FeastMeadows, FeastBlackforest, FeastSwamps, FeastOceans, FeastMountains, FeastPlains, FeastMistlands, FeastAshlands",
            new ConfigDescription("Comma-separated internal item names to boost when eaten."));

        HealthBonusMultiplier = Config.Bind(section, "Health Bonus Multiplier", 1.2f,
            new ConfigDescription("Multiplier for max health and regen bonus from food.", null, adminAttr));

        StaminaBonusMultiplier = Config.Bind(section, "Stamina Bonus Multiplier", 1.1f,
            new ConfigDescription("Multiplier for stamina bonus from food.", null, adminAttr));

        EitrBonusMultiplier = Config.Bind(section, "Eitr Bonus Multiplier", 1.5f,
            new ConfigDescription("Multiplier for Eitr bonus from food.", null, adminAttr));

        DurationMultiplier = Config.Bind(section, "Duration Multiplier", 4f,
            new ConfigDescription("Multiplier for duration of food effects when eaten.", null, adminAttr));

        // These entries hold rounding units; a zero unit turns that rounding off.
        HealthRounding = Config.Bind(section, "Health Rounding", 5f,
            new ConfigDescription("Rounding unit for health bonus from food.", null, adminAttr));

        StaminaRounding = Config.Bind(section, "Stamina Rounding", 1f,
            new ConfigDescription("Rounding unit for stamina bonus from food.", null, adminAttr));

        EitrRounding = Config.Bind(section, "Eitr Rounding", 1f,
            new ConfigDescription("Rounding unit for Eitr bonus from food.", null, adminAttr));
        
        TimeRounding = Config.Bind(section, "Time Rounding", 60f,
            new ConfigDescription("Rounding unit in seconds for duration of food effect.", null, adminAttr));
    }

    private void OnPrefabsReady()
    {
        // Unsubscribing first stops a second event from multiplying the same values again, which
        // would compound the boost.
        PrefabManager.OnPrefabsRegistered -= OnPrefabsReady;

        foreach (var name in FoodNames)
        {
            // If the exact name is not found, a lowercased copy is tried before the item is
            // skipped.
            var prefab = PrefabManager.Instance.GetPrefab(name)
                         ?? PrefabManager.Instance.GetPrefab(name.ToLowerInvariant());
            if (prefab == null)
            {
                Log.LogWarning($"[FoodBuffConfig] Could not find prefab for '{name}'");
                continue;
            }

            var itemDrop = prefab.GetComponent<ItemDrop>();
            if (itemDrop == null)
            {
                Log.LogWarning($"[FoodBuffConfig] Prefab '{name}' missing ItemDrop");
                continue;
            }

            var sharedData = itemDrop.m_itemData.m_shared;

            sharedData.m_food *= HealthBonusMultiplier.Value;
            // Regen uses the health multiplier and is not rounded below.
            sharedData.m_foodRegen *= HealthBonusMultiplier.Value;
            sharedData.m_foodStamina *= StaminaBonusMultiplier.Value;
            sharedData.m_foodEitr *= EitrBonusMultiplier.Value;

            // Each value is first rounded up to a whole number, then up to a multiple of its unit.
            // Health 40 × 1.2 = 48, and 48 / 5 = 9.6 rounds up to 10, giving 50. A unit of 0
            // leaves 48.
            float roundedHealth = Mathf.Ceil(sharedData.m_food);
            float unitHealth = HealthRounding.Value;
            sharedData.m_food = unitHealth != 0 ? Mathf.Ceil(roundedHealth / unitHealth) * unitHealth : roundedHealth;

            float roundedStamina = Mathf.Ceil(sharedData.m_foodStamina);
            float unitStamina = StaminaRounding.Value;
            sharedData.m_foodStamina = unitStamina != 0 ? Mathf.Ceil(roundedStamina / unitStamina) * unitStamina : roundedStamina;

            float roundedEitr = Mathf.Ceil(sharedData.m_foodEitr);
            float unitEitr = EitrRounding.Value;
            sharedData.m_foodEitr = unitEitr != 0 ? Mathf.Ceil(roundedEitr / unitEitr) * unitEitr : roundedEitr;

            Log.LogInfo($"[FoodBuffConfig] Scaled stats for '{name}': health×{HealthBonusMultiplier.Value:F2}, regen×{HealthBonusMultiplier.Value:F2}, stam×{StaminaBonusMultiplier.Value:F2}, eitr×{EitrBonusMultiplier.Value:F2}");
        }
    }

    [HarmonyPatch(typeof(Player), nameof(Player.EatFood))]
    public static class Patch_Player_EatFood
    {
        /// <summary>
        /// Keyed by prefab name, this holds the first burn time seen for each food, so every eat
        /// scales from that value and not from an already scaled one.
        /// </summary>
        private static readonly Dictionary<string, float> _originalBurnTimes = new();

        static void Prefix(ItemDrop.ItemData item)
        {
            if (item?.m_shared == null) return;

            string name = item.m_dropPrefab?.name;

            if (name == null || !Instance.FoodNames.Contains(name)) return;

            // Only the first eat of each food records its value; later eats reuse the stored one.
            if (!_originalBurnTimes.TryGetValue(name, out float original))
            {
                original = item.m_shared.m_foodBurnTime;
                _originalBurnTimes[name] = original;
            }

            // With 1250 s × 4 = 5000 s and a 60 s step, 5000 / 60 = 83.3 rounds up to 84, giving
            // 5040 s. A step of 0 keeps 5000 s.
            float unscaled = original * Instance.DurationMultiplier.Value;
            float step = Instance.TimeRounding.Value;
            float scaled = step != 0 ? Mathf.Ceil(unscaled / step) * step : unscaled;
            // Written before EatFood runs so that the food effect it creates uses the scaled
            // duration.
            item.m_shared.m_foodBurnTime = scaled;

            FoodBuffConfigPlugin.Log.LogInfo(
                $"Scaled duration for '{item.m_shared.m_name}': *={Instance.DurationMultiplier.Value:F1} → {scaled:F1}s");
        }

        static void Postfix(ItemDrop.ItemData item)
        {
            if (item?.m_shared == null) return;

            string name = item.m_dropPrefab?.name;

            if (name != null && _originalBurnTimes.TryGetValue(name, out float orig))
            {
                // Puts back the stored burn time so the item data holds its unscaled duration
                // between eats. Items never scaled by Prefix have no entry and are left alone.
                item.m_shared.m_foodBurnTime = orig;
            }
        }
    }
}
