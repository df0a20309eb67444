// Stand-in for Pathfinding.Serialization.JsonFx (the JsonFx copy shipped with A* Pathfinding): JSON reading and writing of public fields and read/write properties, done by Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Pathfinding.Serialization.JsonFx
{
    /// <summary>The field or property is left out of JSON writing and reading.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class JsonIgnoreAttribute : Attribute
    {
    }

    public class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            return (T)JsonConvert.DeserializeObject(value, typeof(T), JsonFxSettings.Settings);
        }
    }

    public class JsonWriter
    {
        /// <summary>Enums are written by name; members marked JsonIgnore and properties without a public setter are left out.</summary>
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, JsonFxSettings.Settings);
        }
    }

    internal static class JsonFxSettings
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            Converters = new List<JsonConverter> { new StringEnumConverter() },
            Formatting = Formatting.None
        };

        private class Resolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                if (member.IsDefined(typeof(JsonIgnoreAttribute), true))
                {
                    property.Ignored = true;
                }
                PropertyInfo info = member as PropertyInfo;
                if (info != null && (!info.CanRead || info.GetSetMethod() == null))
                {
                    property.Ignored = true;
                }
                return property;
            }
        }
    }
}
