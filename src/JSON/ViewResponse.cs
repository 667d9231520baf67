/*
 * Serializable response that holds a single integer view count.
 */
using ArtColoringBook.JSON;
using UnityEngine;

namespace ArtColoringBook.JSON
{
    [System.Serializable]
    public class ViewResponse : CJSONObject
    {
        public int views;
    }
}
