/*
 * Serializable palette record: a main color, a list of colors and an array of sample entries.
 */
using ArtColoringBook.JSON;
using UnityEngine;

namespace ArtColoringBook.JSON
{
    [System.Serializable]
    public class CustomPalette : CJSONObject
    {
        public string mainColor;
        public string[] colors;
        public CustomSample[] samples;
    }
}
