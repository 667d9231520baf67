using ArtColoringBook.Model;

namespace ArtColoringBook.JSON
{
    /// <summary>
    /// The server's list of categories, without their sketches.
    /// </summary>
    [System.Serializable]
    public class CategoriesResponse : CJSONObject
    {
        public Category[] results;
    }
}
