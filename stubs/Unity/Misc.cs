// Stand-in for the Unity engine's small services (UnityEngine): time, logging, application,
// cursor, quality settings, inspector attributes, coroutines and JsonUtility (by Unity's
// serialization rules, through Newtonsoft.Json).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine;

public static class Time
{
    public static float deltaTime { get; internal set; }
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static float timeScale { get; set; } = 1f;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message ?? "Null");
    /// <summary>
    /// Errors print like any other line here, with none of the error level or stack trace that
    /// Unity's console records.
    /// </summary>
    public static void LogError(object message) => Console.WriteLine(message ?? "Null");
}

public static class Application
{
    /// <summary>Stand-in only: set by Quit; the host ends its loop on it.</summary>
    public static bool quitRequested;

    public static void Quit() => quitRequested = true;
    /// <summary>
    /// Unity opens the address in the system's browser; this stub only prints it.
    /// </summary>
    public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
}

public enum CursorLockMode
{
    None,
    Locked
}

public static class Cursor
{
    /// <summary>
    /// Setting these fields changes nothing on screen, whereas Unity shows, hides or locks the
    /// system pointer.
    /// </summary>
    public static bool visible = true;
    public static CursorLockMode lockState;
}

public static class QualitySettings
{
    internal static int level;

    public static void SetQualityLevel(int index) => level = index;
    public static int GetQualityLevel() => level;
}

#region Attributes
public class SerializeField : Attribute { }
public class HideInInspector : Attribute { }
/// <summary>
/// The tooltip and header texts are thrown away here, unlike Unity, which keeps each in a readonly
/// field for the inspector.
/// </summary>
public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
public class HeaderAttribute : Attribute { public HeaderAttribute(string text) { } }

public class SpaceAttribute : Attribute { }

public class AddComponentMenu : Attribute { public AddComponentMenu(string itemName) { } }
#endregion

#region Coroutines and loading
public sealed class Coroutine { }

public class AsyncOperation
{
    internal int scene, frames;
    public float progress { get; internal set; }
    public bool isDone { get; internal set; }
}
#endregion

/// <summary>Unity's rules: public and [SerializeField] fields (base classes too), no properties, no Object references.</summary>
public static class JsonUtility
{
    static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        ContractResolver = new UnityFields(),
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        NullValueHandling = NullValueHandling.Ignore,
        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
    };

    public static string ToJson(object obj) => ToJson(obj, false);
    public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);

    public static T FromJson<T>(string json) => string.IsNullOrWhiteSpace(json) || json.Trim() == "null" ? default : JsonConvert.DeserializeObject<T>(json, settings);

    static bool HoldsObject(Type t) => typeof(Object).IsAssignableFrom(t) || Host.Element(t) is Type element && HoldsObject(element);

    sealed class UnityFields : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            List<JsonProperty> list = new();
            foreach (FieldInfo f in Host.Fields(type))
            {
                if (HoldsObject(f.FieldType) || list.Any(p => p.PropertyName == f.Name))
                    continue;
                JsonProperty property = CreateProperty(f, memberSerialization);
                property.Readable = property.Writable = true;
                property.Ignored = false;
                property.ValueProvider = new Filled(property.ValueProvider, f.FieldType);
                list.Add(property);
            }
            return list;
        }
    }

    /// <summary>Writes a null field as Unity would: "", an empty list, a default instance.</summary>
    sealed class Filled : IValueProvider
    {
        readonly IValueProvider inner;
        readonly Type type;

        public Filled(IValueProvider inner, Type type)
        {
            this.inner = inner;
            this.type = type;
        }

        public object GetValue(object target) => inner.GetValue(target) ?? Host.NewValue(type, 0);
        public void SetValue(object target, object value) => inner.SetValue(target, value);
    }
}
