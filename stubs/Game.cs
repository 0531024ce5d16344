// Stand-in for the game's own classes (the host): a plain stand-in with the members the plugin and its host call.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new();

    public class ItemData
    {
        public SharedData m_shared = new();
        public GameObject m_dropPrefab;

        public class SharedData
        {
            public string m_name;
            public float m_food;
            public float m_foodRegen;
            public float m_foodStamina;
            public float m_foodEitr;
            public float m_foodBurnTime;
        }
    }
}

public class Player : MonoBehaviour
{
    public List<Food> m_foods = new();

    public class Food
    {
        public float m_time;
    }

    // The Harmony patch binds to the parameter by its name, item.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool EatFood(ItemDrop.ItemData item)
    {
        m_foods.Add(new Food { m_time = item.m_shared.m_foodBurnTime });
        return true;
    }
}
