/*
 * Parses the options, boots the game with a data directory and a server address, loads the start
 * scene, and then feeds input lines to Commands one at a time. Start-up output is captured through
 * Commands.Capture like any command's output, and each input line is echoed after "> " before its
 * output. The loop ends at the end of input or once quit has set Commands.QuitRequested.
 */
using System;
using System.IO;

namespace Player
{
    /// <summary>
    /// Player [--data DIR] [--scene NAME] [--server URL] [--script FILE]: boots the game, loads the
    /// start scene and runs the commands read one per line (stdin, or the script), echoing each
    /// after a "> " marker followed by what it printed.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null;
            string scene = "Login";
            string server = null;
            string script = null;
            for (int i = 0; i < args.Length; i++)
            {
                // Every option takes the next argument as its value, whatever it looks like, and
                // the index skips past it; a trailing option with nothing after it exits with code
                // 2, as does any unknown word.
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--data":
                        data = value;
                        break;
                    case "--scene":
                        scene = value;
                        break;
                    case "--server":
                        server = value;
                        break;
                    case "--script":
                        script = value;
                        break;
                    default:
                        Console.Error.WriteLine("usage: Player [--data DIR] [--scene NAME] [--server URL] [--script FILE]");
                        return 2;
                }
                if (value == null)
                {
                    Console.Error.WriteLine("missing value after " + args[i]);
                    return 2;
                }
                i++;
            }
            // Without --server, the port comes from the environment variable, and 8765 is used
            // when that is unset or empty.
            if (server == null)
            {
                string port = Environment.GetEnvironmentVariable("COLORING_SERVER_PORT");
                server = "http://127.0.0.1:" + (string.IsNullOrEmpty(port) ? "8765" : port);
            }

            Game.Boot(data, server);
            Console.WriteLine("player: scene " + scene + ", data " + UnityEngine.Runtime.DataPath + ", server " + Game.ServerBase);
            Console.Write(Commands.Capture(() => Game.Start(scene)));

            using (TextReader input = script != null ? File.OpenText(script) : Console.In)
            {
                string line;
                while (!Commands.QuitRequested && (line = input.ReadLine()) != null)
                {
                    Console.WriteLine("> " + line);
                    Console.Write(Commands.Run(line));
                    // Flushing after each command lets a process reading the output see each reply
                    // as soon as it is ready.
                    Console.Out.Flush();
                }
            }
            return 0;
        }
    }
}
