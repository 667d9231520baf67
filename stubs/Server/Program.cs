// Stand-in for the game's backend: categories, sketch pages, view counts, ads and files on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

namespace ColoringServer
{
    /// <summary>
    /// Serves the data folder's catalog in the JSON the game's ServerBehavoir and Courier read.
    /// Usage: Server [PORT] [--data DIR]; the port may also come from COLORING_SERVER_PORT.
    /// </summary>
    public static class Program
    {
        private const int DefaultPort = 8765;
        private const int PageSize = 9;

        private static readonly Regex ImagesPath = new Regex("^/api/resources/images/(small|medium)/$");
        private static readonly Regex ViewPath = new Regex("^/api/resources/image/view/([0-9]+)/$");

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            IncludeFields = true,
            // Keeps '&' in the next/previous links as it is.
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        private static readonly object Gate = new object();
        private static Catalog catalog;
        private static string dataDir;

        public static int Main(string[] args)
        {
            int port = DefaultPort;
            string env = Environment.GetEnvironmentVariable("COLORING_SERVER_PORT");
            if (!string.IsNullOrEmpty(env))
            {
                port = int.Parse(env, CultureInfo.InvariantCulture);
            }
            dataDir = Path.Combine(AppContext.BaseDirectory, "data");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataDir = args[++i];
                }
                else
                {
                    port = int.Parse(args[i], CultureInfo.InvariantCulture);
                }
            }
            dataDir = Path.GetFullPath(dataDir);

            catalog = Catalog.Load(dataDir);

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            try
            {
                listener.Start();
            }
            catch (HttpListenerException e)
            {
                Console.Error.WriteLine("Cannot listen on port " + port + ": " + e.Message);
                return 1;
            }
            Console.WriteLine("Backend stand-in on http://127.0.0.1:" + port + "/ serving " + dataDir);

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            int status;
            try
            {
                status = Answer(request, context.Response);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                status = Send(context.Response, 500, "application/json", Json(new { detail = "Server error." }));
            }
            Console.WriteLine(request.HttpMethod + " " + request.RawUrl + " -> " + status);
        }

        /// <summary>
        /// Routes one request, writes the reply and returns its status code.
        /// </summary>
        private static int Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath;
            // Links in the replies point at the host and port the request came to.
            string root = request.Url.Scheme + "://" + request.Url.Authority;
            Match match;

            if (request.HttpMethod != "GET")
            {
                return NotFound(response);
            }
            if (path == "/api/resources/categories/")
            {
                return SendJson(response, new { results = catalog.categories });
            }
            if (ImagesPath.IsMatch(path))
            {
                return Images(request, response, root);
            }
            if ((match = ViewPath.Match(path)).Success)
            {
                int id = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
                SketchEntry sketch = catalog.sketches.FirstOrDefault(s => s.id == id);
                if (sketch == null)
                {
                    return NotFound(response);
                }
                int count;
                lock (Gate)
                {
                    count = ++sketch.views;
                }
                return SendJson(response, new { views = count });
            }
            if (path == "/api/ads/")
            {
                return SendJson(response, catalog.ads.Select(a => new { a.id, file = FileUrl(root, a.file), a.url }));
            }
            if (path.StartsWith("/files/", StringComparison.Ordinal))
            {
                return SendFile(response, Uri.UnescapeDataString(path.Substring("/files/".Length)));
            }
            return NotFound(response);
        }

        /// <summary>
        /// One page of sketches: of a category (category_id) or all, newest first or, with
        /// ordering=-views, most viewed first; page counts from 1.
        /// </summary>
        private static int Images(HttpListenerRequest request, HttpListenerResponse response, string root)
        {
            IEnumerable<SketchEntry> sketches = catalog.sketches;
            string categoryId = request.QueryString["category_id"];
            if (categoryId != null)
            {
                if (!int.TryParse(categoryId, NumberStyles.Integer, CultureInfo.InvariantCulture, out int category))
                {
                    return NotFound(response);
                }
                sketches = sketches.Where(s => s.category_id == category);
            }

            int page = 1;
            string pageText = request.QueryString["page"];
            if (pageText != null && !int.TryParse(pageText, NumberStyles.Integer, CultureInfo.InvariantCulture, out page))
            {
                return NotFound(response);
            }

            List<SketchEntry> ordered;
            lock (Gate)
            {
                bool byViews = request.QueryString["ordering"] == "-views";
                ordered = sketches.OrderByDescending(s => byViews ? s.views : 0).ThenByDescending(s => s.created_at).ThenByDescending(s => s.id).ToList();
            }

            int pages = Math.Max(1, (ordered.Count + PageSize - 1) / PageSize);
            if (page < 1 || page > pages)
            {
                return NotFound(response);
            }

            string link = root + request.Url.AbsolutePath;
            var results = ordered.Skip((page - 1) * PageSize).Take(PageSize).Select(s => new
            {
                s.id,
                s.premium,
                textureUrl = FileUrl(root, s.texture),
                previewUrl = FileUrl(root, s.preview),
                mapUrl = FileUrl(root, s.map)
            });
            return SendJson(response, new
            {
                next = page < pages ? PageUrl(link, request, page + 1) : null,
                previous = page > 1 ? PageUrl(link, request, page - 1) : null,
                results
            });
        }

        /// <summary>
        /// The request's own query with the page number replaced.
        /// </summary>
        private static string PageUrl(string link, HttpListenerRequest request, int page)
        {
            List<string> query = new List<string>();
            foreach (string key in request.QueryString.AllKeys)
            {
                if (key != null && key != "page")
                {
                    query.Add(Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(request.QueryString[key]));
                }
            }
            query.Add("page=" + page);
            return link + "?" + string.Join("&", query);
        }

        private static string FileUrl(string root, string relative)
        {
            return root + "/files/" + string.Join("/", relative.Split('/').Select(Uri.EscapeDataString));
        }

        private static int SendFile(HttpListenerResponse response, string relative)
        {
            string full = Path.GetFullPath(Path.Combine(dataDir, relative));
            if (!full.StartsWith(dataDir + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(full))
            {
                return NotFound(response);
            }
            string type = Path.GetExtension(full) == ".png" ? "image/png"
                : Path.GetExtension(full) == ".json" ? "application/json" : "application/octet-stream";
            return Send(response, 200, type, File.ReadAllBytes(full));
        }

        private static int NotFound(HttpListenerResponse response)
        {
            return Send(response, 404, "application/json", Json(new { detail = "Not found." }));
        }

        private static int SendJson(HttpListenerResponse response, object value)
        {
            return Send(response, 200, "application/json", Json(value));
        }

        private static byte[] Json(object value)
        {
            return Encoding.UTF8.GetBytes(JsonSerializer.Serialize(value, JsonOptions));
        }

        private static int Send(HttpListenerResponse response, int status, string type, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = type;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
            return status;
        }
    }
}
