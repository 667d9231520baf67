// Stand-in for the Unity engine: WWW, an HTTP GET (or file:// read) on a background task.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Thread priorities Unity names for background loading.</summary>
    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4,
    }

    /// <summary>
    /// Downloads url at once on a background task (HTTP GET with HttpClient, or a file:// read).
    /// isDone turns true when it ends; on failure (no answer, a non-2xx status, a missing file)
    /// error holds the reason and bytes is empty. A coroutine may yield it to wait until it is done.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient();

        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private volatile bool m_Done;
        private byte[] m_Bytes;
        private string m_Error;

        public WWW(string url)
        {
            this.url = url;
            Task.Run(() => Download(url, m_Cancel.Token));
        }

        public string url { get; private set; }

        /// <summary>True once the request has ended, with or without success.</summary>
        public bool isDone
        {
            get { return m_Done; }
        }

        /// <summary>Null on success, else the reason (e.g. "404 Not Found"); null while running.</summary>
        public string error
        {
            get { return m_Done ? m_Error : null; }
        }

        /// <summary>The body; empty while running or after a failure.</summary>
        public byte[] bytes
        {
            get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; }
        }

        /// <summary>The body as UTF-8 text; "" while running or after a failure.</summary>
        public string text
        {
            get
            {
                byte[] data = bytes;
                return data.Length == 0 ? string.Empty : Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
            }
        }

        /// <summary>Keeps a yielding coroutine waiting until the request is done.</summary>
        public override bool keepWaiting
        {
            get { return !m_Done; }
        }

        /// <summary>Decodes the body (PNG or JPEG) into tex, which takes the image's size.</summary>
        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (tex == null)
            {
                return;
            }
            if (!m_Done || !tex.LoadImage(bytes))
            {
                Debug.LogWarning("WWW.LoadImageIntoTexture: no image in the answer of " + url);
            }
        }

        /// <summary>Stops the request if it is still running.</summary>
        public void Dispose()
        {
            if (!m_Done)
            {
                m_Cancel.Cancel();
            }
        }

        private async Task Download(string address, CancellationToken cancel)
        {
            try
            {
                Uri uri = new Uri(address);
                if (uri.IsFile)
                {
                    m_Bytes = await File.ReadAllBytesAsync(uri.LocalPath, cancel);
                }
                else
                {
                    using (HttpResponseMessage response = await s_Client.GetAsync(uri, cancel))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync(cancel);
                        if (response.IsSuccessStatusCode)
                        {
                            m_Bytes = body;
                        }
                        else
                        {
                            m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_Error = e is OperationCanceledException ? "Request aborted" : e.Message;
                m_Bytes = null;
            }
            finally
            {
                m_Done = true;
            }
        }
    }
}
