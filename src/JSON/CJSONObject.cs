namespace ArtColoringBook.JSON
{
    /// <summary>
    /// Base of the classes read from JSON with JsonUtility, which CJSONLoader.GetObject accepts.
    /// </summary>
    [System.Serializable]
    public class CJSONObject
    {
    }
}
