/*
 * Base component for the pack assets here; it holds only a label.
 */
using UnityEngine;

namespace ArtColoringBook.Assets {
    public class PackAsset : MonoBehaviour {
        public string label;
    }
}
