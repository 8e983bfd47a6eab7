// Unity engine stand-in: assets and prefabs. An asset is a JSON file embedded in the game assembly; it fills
// the serialized fields of an object as Unity fills them from an .asset. A prefab is instantiated by giving
// each serialized component field a new child object with that component. Missing art is a blank sprite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new SerializedFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static void FromJsonOverwrite(string json, object target) => JsonConvert.PopulateObject(json, target, Settings);

        /// <summary>Public fields and [SerializeField] ones, as Unity serializes them.</summary>
        private class SerializedFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type) =>
                Prefab.SerializedFields(type).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => (T)Load(typeof(T), path);

        public static Object Load(Type type, string path)
        {
            if (type == typeof(Sprite)) return new Sprite { name = path };
            var json = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && a.GetManifestResourceNames().Contains(path + ".json"))
                .Select(a => new StreamReader(a.GetManifestResourceStream(path + ".json")).ReadToEnd())
                .FirstOrDefault();
            if (json == null) return null;
            var asset = ScriptableObject.CreateInstance(type);
            asset.name = path;
            JsonUtility.FromJsonOverwrite(json, asset);
            return asset;
        }
    }

    public static class Prefab
    {
        /// <summary>Instantiates a prefab of T: serialized component fields get new children (arrays of
        /// arrayLength), serialized asset fields get the asset named after their type.</summary>
        public static T Instantiate<T>(int arrayLength = 0) where T : Component => (T)Instantiate(typeof(T), typeof(T).Name, arrayLength);

        private static Component Instantiate(Type type, string name, int arrayLength)
        {
            var component = new GameObject(name).AddComponent(type);
            foreach (var field in SerializedFields(type))
            {
                var fieldType = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
                if (typeof(ScriptableObject).IsAssignableFrom(fieldType))
                    field.SetValue(component, Resources.Load(fieldType, fieldType.Name));
                if (!typeof(Component).IsAssignableFrom(fieldType)) continue;
                Component Child(string childName)
                {
                    var child = Instantiate(fieldType, childName, arrayLength);
                    child.transform.SetParent(component.transform);
                    return child;
                }
                if (!field.FieldType.IsArray)
                {
                    field.SetValue(component, Child(field.Name));
                    continue;
                }
                var array = Array.CreateInstance(fieldType, arrayLength);
                for (var i = 0; i < arrayLength; i++) array.SetValue(Child($"{field.Name}[{i}]"), i);
                field.SetValue(component, array);
            }
            return component;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != null && type != typeof(object); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.IsPublic && !field.IsInitOnly || field.IsDefined(typeof(SerializeField)))
                        yield return field;
        }
    }

    /// <summary>Missing art: a blank sprite that carries the asked name.</summary>
    public class Sprite : Object { }
}
