using System.IO;
using System.Threading;
using Player.Scenes;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Unity's part at start-up: the scene registry, the first scene, and the frames the player
    /// runs. Time is simulated; each frame also lets a little real time pass so the background
    /// downloads (WWW) can finish while frames wait on them.
    /// </summary>
    public static class Game
    {
        /// <summary>Real time slept after each frame, in milliseconds.</summary>
        public static int SleepPerFrameMs = 2;

        /// <summary>The backend stand-in's base URL, e.g. http://127.0.0.1:8765.</summary>
        public static string ServerBase { get; private set; }

        /// <summary>
        /// Resets the engine, sets persistentDataPath (when given) and registers every scene's
        /// builder.
        /// </summary>
        public static void Boot(string dataDir, string serverBase)
        {
            Runtime.Reset();
            Commands.QuitRequested = false;
            if (!string.IsNullOrEmpty(dataDir))
            {
                Runtime.DataPath = Path.GetFullPath(dataDir);
            }
            ServerBase = serverBase.TrimEnd('/');
            Runtime.RegisterScene("Login", () => LoginScene.Build(ServerBase));
            Runtime.RegisterScene("Menu", MenuScene.Build);
            Runtime.RegisterScene("AdmobTest", AdmobTestScene.Build);
            Runtime.RegisterScene("Coloring", ColoringScene.Build);
            Runtime.RegisterScene("Share", ShareScene.Build);
        }

        /// <summary>Loads the first scene and runs the frames that settle it.</summary>
        public static void Start(string scene)
        {
            Runtime.LoadScene(scene);
            Frames(Commands.SettleFrames);
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Runtime.Frame();
                if (SleepPerFrameMs > 0)
                {
                    Thread.Sleep(SleepPerFrameMs);
                }
            }
        }

        /// <summary>The canvas scale of the 1080x1920 layout on this screen.</summary>
        public static float ScaleFactor()
        {
            return Mathf.Min(Screen.width / 1080f, Screen.height / 1920f);
        }
    }
}
