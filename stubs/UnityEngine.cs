// Stand-in for the Unity engine: objects, components and a frame loop that a host steps by hand.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
        }
    }
    public class GameObject : Object
    {
        private static List<Component> components = new List<Component>();
        public Transform transform = new Transform();
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            // Only Awake and FixedUpdate are ever sent. Unity also calls Start before a
            // component's first update and Update every frame, and neither happens here.
            Send(component, "Awake");
            return component;
        }
        // Steps one frame: FixedUpdate on each live component that has one; false when none ran.
        public static bool Step()
        {
            components.RemoveAll(component => component.destroyed || component.gameObject.destroyed);
            return components.ToList().Count(component => Send(component, "FixedUpdate")) > 0;
        }
        private static bool Send(Component component, string message)
        {
            MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(component, null);
            return method != null;
        }
    }
    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }
    public class MonoBehaviour : Component
    {
    }
    public class Transform
    {
        public Vector3 position;
        public Vector3 forward = new Vector3(0f, 0f, 1f);
    }
    public struct Vector3
    {
        public static Vector3 up = new Vector3(0f, 1f, 0f);
        public float x, y, z;
        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public override string ToString() => $"({x}, {y}, {z})";
    }
    public struct Color
    {
        public float r, g, b;
        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }
    }
    public struct Color32
    {
        public byte r, g, b;
        public static implicit operator Color32(Color c) => new Color32 { r = (byte)(c.r * 255), g = (byte)(c.g * 255), b = (byte)(c.b * 255) };
    }
    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
        public static void LogError(object message) => System.Console.WriteLine("Error: " + message);
    }
}

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        public static bool active;
    }
}
