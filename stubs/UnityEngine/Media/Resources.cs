// Stand-in for the Unity engine: Resources, reading image files under Runtime.ResourcesPath.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets from the folder Runtime.ResourcesPath: a path without extension names a .png,
    /// .jpg or .jpeg file there, loaded as a Texture2D (or a Sprite over the whole texture). A
    /// loaded asset is kept, so loading the same path again gives the same object, as in Unity.
    /// </summary>
    public static class Resources
    {
        private static readonly string[] s_Extensions = { ".png", ".jpg", ".jpeg" };
        private static readonly Dictionary<string, Texture2D> s_Textures = new Dictionary<string, Texture2D>();
        private static readonly Dictionary<string, Sprite> s_Sprites = new Dictionary<string, Sprite>();

        /// <summary>The asset at path as T (Texture2D, Texture, Sprite or Object); null when missing.</summary>
        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>The asset at path as the given type; null when missing or of another kind.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = FindFile(path);
            if (file == null)
            {
                return null;
            }
            if (systemTypeInstance == typeof(Sprite))
            {
                Sprite sprite;
                if (!s_Sprites.TryGetValue(file, out sprite) || sprite == null)
                {
                    Texture2D texture = LoadTexture(file);
                    if (texture == null)
                    {
                        return null;
                    }
                    sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    s_Sprites[file] = sprite;
                }
                return sprite;
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(Texture2D)))
            {
                return LoadTexture(file);
            }
            return null;
        }

        /// <summary>Unity frees unreferenced assets; nothing to free here: the operation is done at once.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return AsyncOperation.Done();
        }

        private static string FindFile(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string root = Runtime.ResourcesPath;
            foreach (string extension in s_Extensions)
            {
                string file = Path.GetFullPath(Path.Combine(root, path + extension));
                if (File.Exists(file))
                {
                    return file;
                }
            }
            return null;
        }

        private static Texture2D LoadTexture(string file)
        {
            Texture2D texture;
            if (s_Textures.TryGetValue(file, out texture) && texture != null)
            {
                return texture;
            }
            texture = new Texture2D(2, 2);
            if (!texture.LoadImage(File.ReadAllBytes(file)))
            {
                Debug.LogWarning("Resources.Load: not an image: " + file);
                return null;
            }
            texture.name = Path.GetFileNameWithoutExtension(file);
            s_Textures[file] = texture;
            return texture;
        }
    }
}
