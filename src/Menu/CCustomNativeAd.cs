/*
 * Groups a native ad's raw image, text and button; no logic.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ArtColoringBook.Menu
 {
    public class CCustomNativeAd : MonoBehaviour
    {
        public RawImage image;
        public Text text;
        public Button btn;

    }
}
