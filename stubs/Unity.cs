// A plain stand-in for the Unity engine, the game's host (not rebuilt): what Plugin.cs and the game stand-in reach.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class GameObject
    {
        // Creates the component and calls its Awake, as the engine does.
        public MonoBehaviour AddComponent(Type componentType)
        {
            var component = (MonoBehaviour)Activator.CreateInstance(componentType);
            componentType.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }
    }

    public record struct Vector3(float x, float y, float z);

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
    }
}
