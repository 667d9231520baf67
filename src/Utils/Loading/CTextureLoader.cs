using UnityEngine;
using System.Collections;
using System.IO;

namespace ArtColoringBook.Utils.Loading
{

    public class CTextureLoader : ILoader
    {
        protected bool ready;
        protected string path;
        protected Texture2D texture;

        public CTextureLoader(string path)
        {
            this.path = path;
            this.ready = false;
            this.texture = null;
        }

        public Texture2D GetTexture()
        {
            return texture;
        }

        public IEnumerator Loading()
        {
            if (texture != null)
            {
                yield break;
            }
            // LoadImage and LoadImageIntoTexture resize this placeholder to the image's real size.
            texture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        
            if (path.Contains("file:///"))
            {
                string resPath = path.Replace("file:///", string.Empty);
                bool isNotWWWImage = false;
                try
                {
                    byte[] texBytes = File.ReadAllBytes(resPath);
                    texture.LoadImage(texBytes);
                }
                catch (System.Exception )
                {
                    // A failed read gives no texture and still ends as ready.
                    Debug.Log("ACBA: FAILED");
                    isNotWWWImage = true;
                    texture = null;
                }
            }
            else
            {
                float time = Time.realtimeSinceStartup;
                WWW www = null;
                int tries = 0;
                // A failed request is tried again a second later, three tries in all; then there is
                // no texture, which the courier reports as a lost connection.
                do
                {
                    if (www != null)
                    {
                        www.Dispose();
                        yield return new WaitForSeconds(1f);
                    }
                    www = new WWW(path);
                    yield return www;
                } while (!string.IsNullOrEmpty(www.error) && ++tries < 3);
                if (string.IsNullOrEmpty(www.error)) www.LoadImageIntoTexture(texture);
                else texture = null;
                Debug.Log("CTexture Loader Load Time " + (Time.realtimeSinceStartup - time));
                www.Dispose();
                // The request is disposed only after its image has been copied into the texture.
                Resources.UnloadUnusedAssets();
            }

            ready = true;
        }

        public bool IsReady()
        {
            return ready;
        }
    }
}
