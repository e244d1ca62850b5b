// Stand-in for UnityEngine's ScriptableObject, Sprite and Resources (Unity engine).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        // A new instance with the serializer's defaults.
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedFields.FillDefaults(instance);
            return instance;
        }
    }

    // A blank placeholder: nothing is drawn.
    public sealed class Sprite : Object
    {
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // A ScriptableObject comes from <app folder>/Resources/<path>.json (null when missing); a Sprite is a blank
        // placeholder named after the path's last part. As in Unity, loading the same asset again gives the same object.
        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).FullName + ":" + path;
            Object cached;
            if (loaded.TryGetValue(key, out cached) && cached)
            {
                return (T)cached;
            }
            string assetName = Path.GetFileName(path);
            Object asset;
            if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                if (typeof(T).IsAbstract || !File.Exists(file))
                {
                    return null;
                }
                asset = ScriptableObject.CreateInstance(typeof(T));
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
            }
            else if (typeof(T).IsAssignableFrom(typeof(Sprite)))
            {
                asset = new Sprite();
            }
            else
            {
                return null;
            }
            asset.name = assetName;
            loaded[key] = asset;
            return (T)asset;
        }

        internal static void Reset()
        {
            loaded.Clear();
        }
    }
}
