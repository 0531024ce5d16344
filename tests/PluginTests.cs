/*
 * Drives the plugin through the stubs: each test writes a config file, loads the plugin, registers
 * food prefabs, then checks the shared item data or the burn time a Player records while eating.
 * The expected numbers multiply health, stamina, eitr and time, then round each up to a multiple
 * of its rounding unit.
 */
using System.IO;
using FoodBuffConfigMod;
using Jotunn.Managers;
using UnityEngine;
using Xunit;

// The plugin, PrefabManager and the patch keep static state: one class, so the tests run in turn,
// each with its own item names.
public class PluginTests
{
    // Writes the config file, loads the plugin as the loader does, then registers the prefabs as the game does.
    private static void Start(string config, params GameObject[] prefabs)
    {
        Directory.CreateDirectory("BepInEx/config");
        // The file name has to equal the plugin's GUID, because BaseUnityPlugin opens
        // BepInEx/config/<GUID>.cfg, and the section must match the one the plugin binds under.
        File.WriteAllText("BepInEx/config/garnevo.FoodBuffConfig.cfg", "[FoodBuffConfig]\n" + config);
        // AddComponent constructs the plugin, so the config file is read here and must already
        // exist.
        new GameObject("BepInEx_Manager").AddComponent<FoodBuffConfigPlugin>();
        foreach (var prefab in prefabs) PrefabManager.Instance.AddPrefab(prefab);
        // Stats are expected to be scaled when OnPrefabsRegistered fires, so prefabs are added
        // first.
        PrefabManager.Instance.RegisterPrefabs();
    }

    private static GameObject Food(string name, float health, float regen = 0, float stamina = 0, float eitr = 0,
        float burnTime = 0)
    {
        var prefab = new GameObject(name);
        var item = prefab.AddComponent<ItemDrop>().m_itemData;
        item.m_dropPrefab = prefab;
        item.m_shared = new()
        {
            m_name = name, m_food = health, m_foodRegen = regen, m_foodStamina = stamina, m_foodEitr = eitr,
            m_foodBurnTime = burnTime,
        };
        return prefab;
    }

    private static ItemDrop.ItemData.SharedData Shared(GameObject prefab) =>
        prefab.GetComponent<ItemDrop>().m_itemData.m_shared;

    [Fact]
    public void Load_ReadsAllNineSettingsAndSplitsTrimmedNames()
    {
        var a = Food("LoadA", 10, 1, 10, 2, 1000);
        var b = Food("LoadB", 5);
        // Spaces and empty items between commas are expected to be ignored. LoadA's health 10
        // times 2 is 20, rounded up to 21. Stamina 10 times 3 is 30, rounded up to 32. Burn time
        // 1000 times 2 is 2000, rounded up to 2100.
        Start("Food Names =  LoadA ,, ,LoadB,\nHealth Bonus Multiplier = 2\nStamina Bonus Multiplier = 3\n" +
              "Eitr Bonus Multiplier = 4\nDuration Multiplier = 2\nHealth Rounding = 7\nStamina Rounding = 4\n" +
              "Eitr Rounding = 10\nTime Rounding = 300\n", a, b);

        var meal = new Player();
        meal.EatFood(a.GetComponent<ItemDrop>().m_itemData);

        var s = Shared(a);
        Assert.Equal((21f, 2f, 32f, 10f), (s.m_food, s.m_foodRegen, s.m_foodStamina, s.m_foodEitr));
        Assert.Equal(2100f, meal.m_foods[0].m_time);
        Assert.Equal(14f, Shared(b).m_food);
    }

    [Fact]
    public void ScaleStats_RoundsUpToUnitsOnce()
    {
        var feast = Food("StatsFeast", 35, 3, 20, 10);
        Start("Food Names = StatsFeast\n", feast);

        var s = Shared(feast);
        Assert.Equal((45f, 22f, 15f), (s.m_food, s.m_foodStamina, s.m_foodEitr));
        Assert.Equal(3.6, s.m_foodRegen, 5);

        // A second registration must not scale again.
        PrefabManager.Instance.RegisterPrefabs();
        Assert.Equal(45f, s.m_food);
    }

    [Fact]
    public void ScaleStats_FallsBackToLowerCaseAndSkipsMissingPrefabs()
    {
        var lower = Food("lowerfeast", 10);
        // A prefab without ItemDrop and a name with no prefab are skipped without stopping later
        // foods.
        var noDrop = new GameObject("NoDropFeast");
        var plain = Food("PlainFeast", 20);
        Start("Food Names = MissingFeast, NoDropFeast, LowerFeast, PlainFeast\n", lower, noDrop, plain);

        Assert.Equal(15f, Shared(lower).m_food);
        Assert.Equal(25f, Shared(plain).m_food);
    }

    [Fact]
    public void EatFood_ScalesDurationWhileEatingAndRestoresIt()
    {
        var feast = Food("MealFeast", 0, burnTime: 2950);
        Start("Food Names = MealFeast\n", feast);
        var item = feast.GetComponent<ItemDrop>().m_itemData;

        var player = new Player();
        player.EatFood(item);
        // Both meals get the same time, so scaling does not compound, and the shared burn time is
        // restored afterwards.
        player.EatFood(item);

        Assert.Equal(new[] { 11820f, 11820f }, player.m_foods.ConvertAll(f => f.m_time));
        Assert.Equal(2950f, item.m_shared.m_foodBurnTime);
    }

    [Fact]
    public void EatFood_LeavesUnlistedAndCaseDifferentFoodsAlone()
    {
        var other = Food("OtherFood", 0, burnTime: 1000);
        var cased = Food("casefeast", 0, burnTime: 1000);
        // The prefab differs from the listed name only in case, and at eating time the match is
        // expected to be exact.
        Start("Food Names = CaseFeast\n", other, cased);

        var player = new Player();
        player.EatFood(other.GetComponent<ItemDrop>().m_itemData);
        player.EatFood(cased.GetComponent<ItemDrop>().m_itemData);

        Assert.Equal(new[] { 1000f, 1000f }, player.m_foods.ConvertAll(f => f.m_time));
    }
}
