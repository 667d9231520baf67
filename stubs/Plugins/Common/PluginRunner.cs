// Stand-in helper for the vendor SDKs: the hidden object their frame work runs on, and PNG files they write.
using System.Collections;
using System.IO;
using UnityEngine;

namespace Plugins
{
    /// <summary>
    /// A hidden runner on a DontDestroyOnLoad GameObject ("[Plugins]"), made on first use, on which
    /// the stand-ins run coroutines (as the SDKs' own executor objects do in Unity).
    /// </summary>
    internal sealed class PluginRunner : MonoBehaviour
    {
        private static PluginRunner instance;

        /// <summary>Starts the routine on the runner, making the runner first if needed.</summary>
        internal static Coroutine Run(IEnumerator routine)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("[Plugins]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<PluginRunner>();
            }
            return instance.StartCoroutine(routine);
        }
    }

    /// <summary>Writes textures as PNG files under Application.persistentDataPath.</summary>
    internal static class PluginFiles
    {
        /// <summary>
        /// Writes the texture as persistentDataPath/folder/prefixN.png with the first free N (from 1)
        /// and returns the path.
        /// </summary>
        internal static string SavePng(Texture2D texture, string folder, string prefix)
        {
            string dir = Path.Combine(Application.persistentDataPath, folder);
            Directory.CreateDirectory(dir);
            int n = 1;
            string path;
            while (File.Exists(path = Path.Combine(dir, prefix + n + ".png")))
            {
                n++;
            }
            File.WriteAllBytes(path, texture.EncodeToPNG());
            return path;
        }
    }
}
