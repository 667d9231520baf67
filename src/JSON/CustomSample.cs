/*
 * Serializable sample record whose public fields map to JSON keys: a type number, a color, an icon
 * path, a gradient, a black flag and a texture path.
 */
using ArtColoringBook.JSON;
using UnityEngine;

namespace ArtColoringBook.JSON
{
    [System.Serializable]
    public class CustomSample : CJSONObject
    {
        public int type;
        public string color;
        public string iconPath;

        public string gradient;
        public bool isBlack;

        public string texturePath;
    }
}
