/*
 * Stores and loads sketch data under Application.persistentDataPath, falling back to download URLs
 * when a local file is missing. Each Loading coroutine puts its result in a temp field that the
 * matching Retrieve method hands over once and clears. A caller must therefore retrieve after the
 * coroutine finishes and before another load overwrites the field. The loading flag acts as a busy
 * marker: some loaders wait for it to clear, while others set it without waiting. Writes go
 * through Saver actions run on a worker thread while the coroutine polls for completion.
 */
using UnityEngine;
using System.Collections;
using ArtColoringBook.Model;
using ArtColoringBook.Core;
using System.IO;
using ArtColoringBook.Utils.Loading;
using ArtColoringBook.Coloring;
using ArtColoringBook.JSON;

namespace ArtColoringBook.Utils
{

    /**
     * COURIER
     * Class for communications with server side.
     */
    public class Courier : MonoBehaviour
    {

        public delegate void ConnectionFailed();
        /// <summary>
        /// Static, so one handler serves all instances; it is raised when a download or map load
        /// yields nothing.
        /// </summary>
        public static ConnectionFailed OnConnectionFailed;

        /// <summary>
        /// This busy marker is changed only by Restart and the loaders themselves.
        /// </summary>
        bool loading = false;

        public string GetRootPath()
        {
            return Application.persistentDataPath;
        }

        public string GetImagePath(int id)
        {
            // Example: id 12 maps to 12.png in the data folder; the preview, progress, fill, zip
            // and map files use the same id with other names.
            return GetRootPath() + '/' + id + ".png";
        }

        public string GetPreviewPath(int id)
        {
            return GetRootPath() + '/' + id + "_preview.png";
        }

        public string GetProgressPath(int id)
        {
            return GetRootPath() + '/' + id + "_progress.png";
        }

        public string GetShareImagePath()
        {
            // Named after the seconds since startup, so successive share images get distinct
            // names.
            return GetRootPath() + '/' + Time.realtimeSinceStartup + ".png";
        }

        public string GetFillPath(int id)
        {
            return GetRootPath() + '/' + id + ".txt";
        }

        public string GetCategoriesPath()
        {
            return GetRootPath() + '/' + "library.txt";
        }

        public string GetTarZipPath(int id)
        {
            return GetRootPath() + '/' + "zip_" + id + ".zip";
        }

        public string GetMapPath(int id)
        {
            return GetRootPath() + '/' + "map_" + id + ".json";
        }

        /// <summary>
        /// Stops every coroutine here and clears the busy flag, so waiting loaders don't block
        /// forever.
        /// </summary>
        public void Restart()
        {
            StopAllCoroutines();
            loading = false;
        }

        Library tempLibrary;
        /// <summary>
        /// Returns the last loaded library once; a second call returns null.
        /// </summary>
        public Library RetrieveLibrary()
        {
            Library library = tempLibrary;
            tempLibrary = null;
            return library;
        }

        /// <summary>
        /// Leaves tempLibrary untouched when no backup file exists.
        /// </summary>
        public IEnumerator LoadingLibraryBackup()
        {
            while (loading)
            {
                yield return new WaitForEndOfFrame();
            }
            loading = true;
            string path = GetCategoriesPath();

            if (File.Exists(path))
            {
                CJSONLoader loader = new CJSONLoader(path, null);
                yield return loader.Loading();

                tempLibrary = loader.GetObject<Library>();
            }
            loading = false;

        }

        Texture2D tempTexture;
        public Texture2D RetrieveTexture()
        {
            Texture2D texture = tempTexture;
            tempTexture = null;

            return texture;
        }

        /// <summary>
        /// This does not wait on the busy flag; it sets the flag for the whole load, including any
        /// save of a downloaded image.
        /// </summary>
        public IEnumerator LoadingTexture(Sketch sketch)
        {
            loading = true;
            bool toSave = false;
            string path = sketch.texturePath;
            if (!File.Exists(path))
            {
                toSave = true;
                path = sketch.textureUrl;
            }
            else
            {
                path = "file:///" + path;
            }
            Debug.Log("loading image: " + path);
            var loader = new CTextureLoader(path);
            yield return loader.Loading();

            tempTexture = loader.GetTexture();

            // Only a downloaded image is saved; a failed download raises OnConnectionFailed and
            // leaves tempTexture null.
            if(toSave)
            {
                if(tempTexture == null)
                {
                    if(OnConnectionFailed != null) {
                        OnConnectionFailed();
                    }
                }
                else { 
                    // The texture stays in tempTexture while saving, and the busy flag stays set
                    // until the write completes.
                    yield return Saving(tempTexture, sketch);
                }
            }
            loading = false;
        }

        /// <summary>
        /// Loads from the ad's file field, with no local cache and no failure event.
        /// </summary>
        public IEnumerator LoadingAd(JSON.AdsResponse.Ads.Ad ad)
        {
            while (loading)
            {
                yield return new WaitForEndOfFrame();
            }
            loading = true;

            string path = ad.file;
            Debug.Log("loading image: " + path);
            var loader = new CTextureLoader(path);
            yield return loader.Loading();

            tempTexture = loader.GetTexture();

            loading = false;
        }

        /// <summary>
        /// A sketch counts as started once a progress image exists on disk.
        /// </summary>
        public bool IsStarted(Sketch sketch)
        {
            return File.Exists(sketch.progressPath);
        }

        /// <summary>
        /// Deletes the fill, preview and progress files, keeping the base image and map files.
        /// </summary>
        public void ResetSketch(Sketch sketch)
        {
            if(File.Exists(sketch.fillingPath))
            {
                File.Delete(sketch.fillingPath);
            }
            if (File.Exists(sketch.previewPath))
            {
                File.Delete(sketch.previewPath);
            }
            if (File.Exists(sketch.progressPath))
            {
                File.Delete(sketch.progressPath);
            }
        }

        public IEnumerator LoadingPreview(Sketch sketch)
        {
            loading = true;

            bool isDownload = false;
            string path = sketch.previewPath;
            if (!File.Exists(path))
            {
                path = sketch.previewUrl;
                isDownload = true;
            }
            else
            {
                path = "file:///" + path;
            }
            var loader = new CTextureLoader(path);
            float time = Time.realtimeSinceStartup;
            yield return loader.Loading();

            Debug.Log("Courier Load Time " + (Time.realtimeSinceStartup - time));
            tempTexture = loader.GetTexture();

            // A null result counts as a connection failure only when the preview was downloaded.
            if (isDownload && tempTexture == null && OnConnectionFailed != null)
            {
                OnConnectionFailed();
            }

            loading = false;
        }

        public IEnumerator LoadingProgress(Sketch sketch)
        {
            loading = true;

            string path = sketch.progressPath;
            // With no progress file this returns early and clears the busy flag.
            if (!File.Exists(path))
            {
                tempTexture = null;
                loading = false;
                yield break;
            }
            else
            {
                path = "file:///" + path;
            }
            var loader = new CTextureLoader(path);
            yield return loader.Loading();

            tempTexture = loader.GetTexture();

            loading = false;
        }

        MapBuilder tempMapBuilder;
        public MapBuilder RetrieveMapBuilder()
        {
            MapBuilder mapBuilder = tempMapBuilder;
            tempMapBuilder = null;

            return mapBuilder;
        }

        /// <summary>
        /// Waits for the busy flag, unlike the texture loaders.
        /// </summary>
        public IEnumerator LoadingData(Sketch sketch)
        {
            while (loading)
            {
                yield return new WaitForEndOfFrame();
            }
            loading = true;

            string mapPath = sketch.mapPath;
            string mapSavePath = null;
            // If the local map is missing, the map loads from the URL and the loader gets a save
            // path; sketch.mapPath points at that path before the load completes.
            if (!File.Exists(mapPath))
            {
                mapPath = sketch.mapUrl;
                mapSavePath = GetMapPath(sketch.id);
                sketch.mapPath = mapSavePath;
            }
            var loader = new CJSONLoader(mapPath, mapSavePath);

            Debug.Log("Loading map: " + mapPath);
            float time = Time.realtimeSinceStartup;
            yield return loader.Loading();
            Debug.Log("LoadingData: : " + Mathf.RoundToInt((Time.realtimeSinceStartup - time) * 100) / 100f);

            time = Time.realtimeSinceStartup;
            // The builder is created first and discarded again if parsing produced no map.
            tempMapBuilder = new MapBuilder();
            ArtColoringBook.JSON.Map map = loader.GetObject<ArtColoringBook.JSON.Map>();
            // A map that is missing or fails to parse returns early, clearing the busy flag.
            if(map != null) {
                tempMapBuilder.Load(map);
            } else {
                if(OnConnectionFailed != null) {
                    OnConnectionFailed();
                }
                tempMapBuilder = null;
                loading = false;
                yield break;
            }
            loading = false;
        }

        /// <summary>
        /// Runs action.Do on a new thread and yields once per frame until IsReady is true.
        /// </summary>
        protected IEnumerator DoingThreadAction(TheadAction action)
        {
            System.Threading.Thread thread = new System.Threading.Thread(action.Do);
            thread.Start();

            while(!action.IsReady())
            {
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Points sketch.texturePath at the id-based file before the write finishes; the progress
        /// and preview variants below do the same for their paths.
        /// </summary>
        public IEnumerator Saving(Texture2D texture, Sketch sketch)
        {
            string path = GetImagePath(sketch.id);
            sketch.texturePath = path;

            yield return StartCoroutine( Saving(texture, path) );
        }
        public IEnumerator SavingProgress(Texture2D texture, Sketch sketch)
        {
            string path = GetProgressPath(sketch.id);
            sketch.progressPath = path;

            yield return StartCoroutine( Saving(texture, path) );
        }
        public IEnumerator SavingPreview(Texture2D texture, Sketch sketch)
        {
            string path = GetPreviewPath(sketch.id);
            sketch.previewPath = path;

            yield return StartCoroutine( Saving(texture, path) );
        }

        /// <summary>
        /// PNG encoding happens on the calling coroutine; only the file write runs on the worker
        /// thread.
        /// </summary>
        public IEnumerator Saving(Texture2D texture, string path)
        {
            byte[] bytes = texture.EncodeToPNG();
            
            Saver saver = new Saver(path, bytes);
            yield return StartCoroutine(DoingThreadAction(saver));
        }

        public IEnumerator Saving(Library library)
        {
            string path = GetCategoriesPath();
            Debug.Log("Saving Library: " + path);

            // The library is serialized with JsonUtility into library.txt, the file
            // LoadingLibraryBackup reads.
            string line = JsonUtility.ToJson(library);
            Saver saver = new Saver(path, line);
            yield return StartCoroutine(DoingThreadAction(saver));
        }

        /// <summary>
        /// Looks up the sketch through the global controller's library; fillingPath is set only
        /// after a non-empty filling is written.
        /// </summary>
        public IEnumerator Saving(MapBuilder map, int id)
        {
            Sketch sketch = CController.Instance.User.GetLibrary().GetSketch(id);
            string path = GetFillPath(id);
            Filling filling = CFillUtils.ExtractFilling(map);

            string line = JsonUtility.ToJson(filling);

            Debug.Log("Extracted " + filling.fills.Length + ": " + line);
            // An empty filling writes nothing and leaves any earlier fill file in place.
            if(filling.fills.Length > 0) {
                
                Debug.Log("Saving map: " + path + ", " + line);
                Saver saver = new Saver(path, line);
                yield return StartCoroutine(DoingThreadAction(saver));
                Debug.Log("Saving map done");
                sketch.fillingPath = path;
            }
            else
            {
                Debug.Log("Nothing to save.");
            }
        }

    }
}
