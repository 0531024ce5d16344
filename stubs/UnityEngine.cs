// Stand-in for the Unity engine: a plain stand-in with the members the plugin and its host call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class MonoBehaviour : Object
    {
    }

    public class GameObject : Object
    {
        private readonly List<MonoBehaviour> _components = new();

        public GameObject(string name) => this.name = name;

        public T GetComponent<T>() where T : MonoBehaviour => _components.OfType<T>().FirstOrDefault();

        // Like the engine, calls the new component's Awake.
        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T();
            _components.Add(component);
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(component, null);
            return component;
        }
    }

    public static class Mathf
    {
        public static float Ceil(float f) => (float)Math.Ceiling(f);
    }
}
