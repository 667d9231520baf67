using ArtColoringBook.Model;

namespace ArtColoringBook.JSON
{
    /// <summary>
    /// One page of a category's sketches, with the URLs of the next and previous pages (null or
    /// empty at the ends).
    /// </summary>
    [System.Serializable]
    public class CategoriesIdResponse : CJSONObject
    {
        public string next;
        public string previous;
        public Sketch[] results;
    }
}
