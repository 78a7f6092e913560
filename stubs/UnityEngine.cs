// Stand-in for the Unity engine's types that the asset system uses; the engine itself is a host not rebuilt here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEditor;

namespace UnityEngine
{
    /// <summary>
    /// In this stub Object has no members and keeps reference equality, unlike Unity, where Object
    /// overloads == so that a destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
    }

    public class Sprite : Object
    {
    }

    public class ScriptableObject : Object
    {
        // As Unity's serializer does, fills each null field it would serialize with a new instance.
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T instance = Activator.CreateInstance<T>();
            for (Type type = typeof(T); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type fieldType = field.FieldType;
                    bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsNotSerialized;
                    if (serialized && fieldType.IsClass && !typeof(Object).IsAssignableFrom(fieldType)
                        && fieldType.GetConstructor(Type.EmptyTypes) != null && field.GetValue(instance) == null)
                    {
                        field.SetValue(instance, Activator.CreateInstance(fieldType));
                    }
                }
            }
            return instance;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);

        /// <summary>
        /// The context argument is ignored in this stub; Unity uses it to select that object in the
        /// editor when the message is clicked.
        /// </summary>
        public static void LogError(object message, Object context) => Console.Error.WriteLine(message);
    }

    // Finds the assets of the AssetDatabase table that lie under a "/Resources/" folder, by the path after
    // that folder without its extension.
    public static class Resources
    {
        private static readonly HashSet<Object> Loaded = new HashSet<Object>();

        public static Object Load(string path) => Load<Object>(path);

        public static T Load<T>(string path) where T : Object
        {
            T[] found = Find<T>(path, true);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>
        /// Here a path must be followed by a slash, so an empty path matches nothing, unlike Unity,
        /// where LoadAll with an empty path loads everything under Resources.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object => Find<T>(path, false);

        private static T[] Find<T>(string path, bool exact) where T : Object
        {
            const string folder = "/Resources/";
            List<T> found = new List<T>();
            foreach (KeyValuePair<string, Object> entry in AssetDatabase.Assets)
            {
                int at = entry.Key.IndexOf(folder, StringComparison.Ordinal);
                if (at < 0 || !(entry.Value is T asset)) continue;
                string name = Path.ChangeExtension(entry.Key.Substring(at + folder.Length), null);
                if (exact ? name != path : !name.StartsWith(path + "/", StringComparison.Ordinal)) continue;
                // Unity calls OnAfterDeserialize once, when it first loads an asset.
                if (Loaded.Add(asset)) (asset as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                found.Add(asset);
            }
            return found.ToArray();
        }
    }
}

namespace UnityEngine.Rendering
{
    public class SerializedDictionary<K, V> : Dictionary<K, V>
    {
    }
}
