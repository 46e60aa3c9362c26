// Stand-in for the Unity engine: only the members that ServerRates and its example call.
// It is not Unity; the host (example/, tests/) drives Update and sets Time.time itself.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Mathf
    {
        public static bool Approximately(float a, float b) { return Math.Abs(a - b) <= 1e-6f * Math.Max(1f, Math.Max(Math.Abs(a), Math.Abs(b))); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static float Abs(float a) { return Math.Abs(a); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }
    }

    // A seeded xorshift generator: the same seed gives the same values.
    public static class Random
    {
        public struct State { internal uint Bits; }

        public static State state = new State { Bits = 2463534242u };

        public static void InitState(int seed) { state.Bits = (uint)seed * 2654435761u ^ 0x9E3779B9u; if (state.Bits == 0) state.Bits = 1; }

        public static float value
        {
            get
            {
                uint x = state.Bits;
                x ^= x << 13; x ^= x >> 17; x ^= x << 5;
                state.Bits = x;
                return (x >> 8) / 16777216f;
            }
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static float Distance(Vector3 a, Vector3 b) { return (float)Math.Sqrt((a - b).sqrMagnitude); }
    }

    public static class Time
    {
        // Seconds since the start; the host moves it.
        public static float time;
    }

    public class MonoBehaviour
    {
        public GameObject gameObject;
        public string name { get { return gameObject.name; } }
    }

    public sealed class GameObject
    {
        public string name;
        private readonly List<MonoBehaviour> _components = new List<MonoBehaviour>();

        public GameObject(string name) { this.name = name; }

        // Adds the component and calls its Awake, as Unity does.
        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T component = new T { gameObject = this };
            _components.Add(component);
            Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (MonoBehaviour c in _components) if (c is T found) return found;
            return null;
        }

        // Calls the named method on every component that has one.
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour c in _components.ToArray()) Call(c, methodName);
        }

        private static void Call(MonoBehaviour component, string methodName)
        {
            MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (method != null) method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
