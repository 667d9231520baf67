/*
 * Holds one set of shelves and their labels under a name, and shows or hides them together by
 * toggling their game objects.
 */
using UnityEngine;

namespace ArtColoringBook.Utils
{
    public class Rack : MonoBehaviour {

        public string rackName;

        public Shelf[] shelfs;

        public Label[] labels;

        /// <summary>
        /// Stores the given arrays as they are; Show and Hide iterate them, so both must be
        /// non-null before either is called.
        /// </summary>
        public void Init(string newName, Shelf[] newShelves, Label[] newLabels)
        {
            rackName = newName;
            shelfs = newShelves;
            labels = newLabels;
        }

        public void Show()
        {
            foreach (Shelf shelf in shelfs)
                shelf.gameObject.SetActive(true);
            foreach (Label label in labels)
                label.gameObject.SetActive(true);
        }

        public void Hide()
        {
            foreach (Shelf shelf in shelfs)
                shelf.gameObject.SetActive(false);
            foreach (Label label in labels)
                label.gameObject.SetActive(false);
        }

    }

}
