// The host's part: loads the plugin as the mod loader does, registers food prefabs as the game does,
// then has a player eat each food.
using System;
using FoodBuffConfigMod;
using Jotunn.Managers;
using UnityEngine;

new GameObject("BepInEx_Manager").AddComponent<FoodBuffConfigPlugin>();

var foods = new[]
{
    Food("FeastMeadows", 35, 3, 30, 0, 3000),
    Food("FeastMistlands", 65, 5, 56, 26, 2950),
    Food("Bread", 23, 2, 70, 0, 1500),
};
PrefabManager.Instance.RegisterPrefabs();

var player = new Player();
foreach (var item in foods)
{
    player.EatFood(item);
    var s = item.m_shared;
    Console.WriteLine($"{s.m_name}: health {s.m_food:0.##}, regen {s.m_foodRegen:0.##}, stamina {s.m_foodStamina:0.##}, " +
                      $"eitr {s.m_foodEitr:0.##}, meal time {player.m_foods[^1].m_time:0.##} s");
}

static ItemDrop.ItemData Food(string name, float health, float regen, float stamina, float eitr, float burnTime)
{
    var prefab = new GameObject(name);
    var item = prefab.AddComponent<ItemDrop>().m_itemData;
    item.m_dropPrefab = prefab;
    item.m_shared = new()
    {
        m_name = name, m_food = health, m_foodRegen = regen, m_foodStamina = stamina, m_foodEitr = eitr, m_foodBurnTime = burnTime,
    };
    PrefabManager.Instance.AddPrefab(prefab);
    return item;
}
