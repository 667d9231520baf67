/*
 * Serializable list of integer ids, read from or written as JSON.
 */
using ArtColoringBook.JSON;
using UnityEngine;

namespace ArtColoringBook.JSON
{
    [System.Serializable]
    public class Unlocked : CJSONObject
    {
        public int[] ids;
    }
}
