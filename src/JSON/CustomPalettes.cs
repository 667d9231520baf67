/*
 * Serializable wrapper that holds an array of palettes for JSON parsing.
 */
using ArtColoringBook.JSON;
using UnityEngine;

namespace ArtColoringBook.JSON
{
    [System.Serializable]
    public class CustomPalettes : CJSONObject
    {
        public CustomPalette[] palettes;
    }
}
