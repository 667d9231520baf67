namespace ArtColoringBook.JSON
{
    /// <summary>
    /// The server's ads; the reply is a bare array, which RequestingAds wraps in an "ads" field.
    /// </summary>
    [System.Serializable]
    public class AdsResponse : CJSONObject
    {
        public Ads.Ad[] ads;

        /// <summary>
        /// Holds the ad entry type only.
        /// </summary>
        public class Ads
        {
            /// <summary>
            /// One ad: the image to show and the URL a tap opens.
            /// </summary>
            [System.Serializable]
            public class Ad
            {
                public int id;
                public string file;
                public string url;
            }
        }
    }
}
