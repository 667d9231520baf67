/*
 * Component that holds only references set in the Inspector: palette label models, and the
 * template objects used for packs, samples, racks, menus, pages, ads and the tutorial.
 */
using ArtColoringBook.Coloring.Palettes;
using UnityEngine;

namespace ArtColoringBook.Assets {
    public class Stock : MonoBehaviour {
        public PaletteLabelModel[] palettes;
        public GameObject pack;
        public GameObject sample;
        public GameObject pastelSample;

        public GameObject rackPrefab;
        public GameObject paletteButton;
        public GameObject paletteLabel;
        public GameObject previewElement;
        public GameObject menuElement;
        public GameObject category;
        public GameObject label;
        public GameObject scrollPage;

        /// <summary>
        /// The ad templates are kept apart from the menu and page elements above.
        /// </summary>
        public GameObject adElement;
        public GameObject topAdElement;

        public GameObject tutorial;
        public GameObject customAd;
        public GameObject nativeAd;
    }
}
