/*
 * Gets a JSON string from a local file or a URL and parses it into a CJSONObject subtype with
 * Unity's JsonUtility. Loading is a coroutine. An existing file is read on a separate Reader
 * thread, which the coroutine polls every frame. Any other path is downloaded with WWW and, when a
 * save path is given and the download succeeded, the text is written there on a Saver thread. Once
 * text is held, later Loading calls return at once, and GetObject parses the held string again on
 * each call.
 */
using ArtColoringBook.JSON;
using UnityEngine;
using System.Collections;
using System.IO;
using System.Threading;

namespace ArtColoringBook.Utils.Loading
{


    public class CJSONLoader : ILoader
    {
        protected bool ready;
        protected string path;
        protected string sPath;
        protected string jsonString;

        public CJSONLoader(string path, string savePath = null)
        {
            this.path = path;
            this.sPath = savePath;
            this.ready = false;
            this.jsonString = null;
        }

        public string GetString()
        {
            return jsonString;
        }

        /// <summary>
        /// A parse error is caught and logged along with up to the first ten characters of the
        /// text, and the result is then null.
        /// </summary>
        public T GetObject<T>() where T: CJSONObject
        {
            CJSONObject resultObject = null;
            try {
                resultObject = JsonUtility.FromJson<T>(jsonString);
            }
            catch (System.Exception e)
            {
                Debug.Log("Exception: " + e);
                Debug.Log("Exception converting string \\n" + jsonString.Substring(0, jsonString.Length > 10 ? 10 : jsonString.Length) + "\\n to JSON.");
            }

            return (T)resultObject;
        }

        public IEnumerator Loading()
        {
            if (jsonString != null)
            {
                yield break;
            }

            if (!File.Exists(path))
            {
                WWW www = new WWW(path);

                yield return www;

                // A failed download gives empty text, which parses to no object, and is not saved.
                jsonString = string.IsNullOrEmpty(www.error) ? www.text : string.Empty;

                if (this.sPath != null && string.IsNullOrEmpty(www.error))
                {
                    Saver saver = new Saver(sPath, jsonString);
                    Thread saverThread = new Thread(new ThreadStart(saver.Do));
                    saverThread.Start();

                    // Waits for the write to finish before marking ready, so the saved file is
                    // complete by the time IsReady returns true.
                    while (!saver.IsReady())
                    {
                        yield return null;
                    }
                }
            }
            else
            {
                Reader reader = new Reader(path);
                Thread readerThread = new Thread(new ThreadStart(reader.Do));
                readerThread.Start();

                while (!reader.IsReady())
                {
                    yield return null;
                }

                jsonString = reader.GetResult();
            }

            // Also reached after a failed download, so IsReady signals that loading has ended, not
            // that it succeeded.
            ready = true;
        }

        public bool IsReady()
        {
            return ready;
        }
    }
}
