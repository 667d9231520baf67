using System;

namespace ArtColoringBook.Model
{
    /// <summary>
    /// One line-art picture: the server's URLs and the local paths of its cached files, saved
    /// with the library backup.
    /// </summary>
    [Serializable]
    public class Sketch
    {
        public int id;
        public bool premium;
        public string textureUrl;
        public string previewUrl;
        public string mapUrl;

        public string texturePath;
        public string previewPath;
        public string progressPath;
        public string fillingPath;
        public string mapPath;

        /// <summary>
        /// Only logged; the line art's URL.
        /// </summary>
        public string imageUrl
        {
            get { return textureUrl; }
        }
    }
}
