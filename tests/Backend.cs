using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ArtColoringBook.Tests
{
    /// <summary>
    /// The backend stand-in, started once per test class in this process on a free loopback port
    /// with the repository's data folder; its thread lives until the test run ends.
    /// </summary>
    public sealed class Backend
    {
        public string Base { get; }

        public Backend()
        {
            int port = FreePort();
            Base = "http://127.0.0.1:" + port;
            string[] args = { port.ToString(), "--data", DataFolder() };
            Thread thread = new Thread(() => ColoringServer.Program.Main(args)) { IsBackground = true, Name = "backend" };

            // A connection that comes while HttpListener.Start is still running crashes the process
            // (its accept runs on a half-made listener), so the probing waits for the server's
            // line saying it listens.
            TextWriter console = Console.Out;
            Watcher watcher = new Watcher();
            Console.SetOut(watcher);
            try
            {
                thread.Start();
                while (!watcher.Ready.Wait(20) && thread.IsAlive)
                {
                }
            }
            finally
            {
                Console.SetOut(console);
            }
            using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) })
            {
                for (int i = 0; i < 100 && watcher.Ready.IsSet; i++)
                {
                    try
                    {
                        client.GetStringAsync(Base + "/api/ads/").Wait();
                        return;
                    }
                    catch (AggregateException)
                    {
                        Thread.Sleep(50);
                    }
                }
            }
            throw new InvalidOperationException("the backend stand-in did not answer on " + Base);
        }

        /// <summary>Takes the console's text while the server starts; Ready once it says it listens.</summary>
        private sealed class Watcher : TextWriter
        {
            private readonly StringBuilder text = new StringBuilder();

            public ManualResetEventSlim Ready { get; } = new ManualResetEventSlim();

            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }

            public override void Write(char value)
            {
                lock (text)
                {
                    text.Append(value);
                    if (value == '\n' && text.ToString().Contains("Backend stand-in on"))
                    {
                        Ready.Set();
                    }
                }
            }
        }

        /// <summary>A loopback port nothing listens on (also the "stopped server").</summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static string DataFolder()
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string data = Path.Combine(dir.FullName, "stubs", "Server", "data");
                if (File.Exists(Path.Combine(data, "catalog.json")))
                {
                    return data;
                }
            }
            throw new DirectoryNotFoundException("stubs/Server/data not found above " + AppContext.BaseDirectory);
        }
    }
}
