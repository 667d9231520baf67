using System;
using System.Diagnostics;
using System.IO;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ArtColoringBook.Tests
{
    /// <summary>Steps through the scenes the player builds shared by the test classes.</summary>
    internal static class Play
    {
        /// <summary>Runs frames until the condition holds (at most 15 s of real time); returns what was printed.</summary>
        public static string Until(Func<bool> done, string what)
        {
            Stopwatch clock = Stopwatch.StartNew();
            string text = Commands.Capture(() =>
            {
                while (!done() && clock.ElapsedMilliseconds < 15000)
                {
                    Game.Frames(1);
                }
            });
            Assert.True(done(), what + "; printed:\n" + text);
            return text;
        }

        public static T Get<T>(string name) where T : Component
        {
            return Runtime.Find(name)?.GetComponent<T>();
        }

        /// <summary>Runs frames until CSceneManager prints "From X to Scene: " (the load done), then a few more.</summary>
        public static string Wait(string text, string scene)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!text.Contains(" to " + scene + ": ") && clock.ElapsedMilliseconds < 15000)
            {
                text += Commands.Capture(() => Game.Frames(1));
            }
            Assert.True(text.Contains(" to " + scene + ": "), scene + "; printed:\n" + text);
            return text + Commands.Run("wait 0.1");
        }

        public static string Go(string command, string scene)
        {
            return Wait(Commands.Run(command), scene);
        }

        /// <summary>Boots the player on the data folder and signs in as a guest.</summary>
        public static string Menu(Backend backend, string dir)
        {
            Game.Boot(dir, backend.Base);
            return Commands.Capture(() => Game.Start("Login")) + Go("click GuestButton", "Menu");
        }

        /// <summary>Taps after a pause (within 0.25 s of a rack's last press it is a double click).</summary>
        public static string Press(string name)
        {
            return Commands.Run("wait 0.3") + Commands.Run("tapon " + name);
        }

        /// <summary>Waits for the first page's previews (leaving the tab earlier stops their loading for good).</summary>
        public static void Page()
        {
            Until(() => Get<RawImage>("Preview_3")?.texture != null, "the first page");
        }

        public static string Colour(int id)
        {
            Page();
            return Wait(Press("Preview_" + id), "Coloring");
        }

        public static Texture2D Png(string path)
        {
            Texture2D texture = new Texture2D(2, 2);
            Assert.True(texture.LoadImage(File.ReadAllBytes(path)), path);
            return texture;
        }
    }
}
