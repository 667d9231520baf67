/*
 * Serializable grid of integers stored as a flat array, together with its width and height.
 */
using ArtColoringBook.JSON;
using UnityEngine;

namespace ArtColoringBook.JSON
{
    [System.Serializable]
    public class Map : CJSONObject
    {
        public int[] map;
        public int width;
        public int height;
    }
}
