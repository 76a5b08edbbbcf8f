// A plain stand-in for the engine's runtime services (UnityEngine), not the engine.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// deltaTime changes only when the host sets it, starting at 1/60; Unity measures it from each
    /// frame's real duration.
    /// </summary>
    public static class Time
    {
        internal static float s_Time;
        internal static int s_FrameCount;
        internal static float s_DeltaTime = 1f / 60f;

        public static float deltaTime => s_DeltaTime;
        public static float timeSinceLevelLoad => s_Time;
        internal static int frameCount => s_FrameCount;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
    }

    public static class Random
    {
        static readonly System.Random s_Random = new System.Random();

        /// <summary>The upper bound is excluded.</summary>
        public static int Range(int minInclusive, int maxExclusive) { return maxExclusive <= minInclusive ? minInclusive : s_Random.Next(minInclusive, maxExclusive); }
    }

    public enum KeyCode { D = 100, RightAlt = 307, LeftAlt = 308 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_Released = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }

        /// <summary>True during the frame after the host released the key.</summary>
        public static bool GetKeyUp(KeyCode key) { return s_Released.Contains(key); }
    }

    /// <summary>
    /// width is fixed at 1920 whatever the window is; Unity reports the current width of the screen
    /// or window in pixels.
    /// </summary>
    public static class Screen
    {
        /// <summary>The width of the screen the host shows.</summary>
        public static int width => 1920;
    }

    /// <summary>Serializes the fields that are public or [SerializeField], never properties nor [NonSerialized].</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings { ContractResolver = new FieldResolver() };

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint) { return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings); }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) { JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings); }

        sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                foreach (var field in Serialization.SerializedFields(objectType))
                    if (!typeof(Object).IsAssignableFrom(field.FieldType)) members.Add(field);
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                // A list that the JSON holds is replaced, not added to, as with arrays.
                if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(List<>)) property.ObjectCreationHandling = ObjectCreationHandling.Replace;
                return property;
            }
        }
    }
}
