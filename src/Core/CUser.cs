using System;
using ArtColoringBook.Model;

namespace ArtColoringBook.Core
{
    /// <summary>
    /// The signed-in player, saved as JSON by CController. Only the public fields are saved: the
    /// selected sketch and the library live for the session only.
    /// </summary>
    [Serializable]
    public class CUser
    {
        public string fbId;

        [NonSerialized]
        private int selected;

        [NonSerialized]
        private Library library;

        /// <summary>
        /// Id of the sketch chosen in the menu, which the coloring and share scenes open.
        /// </summary>
        public int GetSelected()
        {
            return selected;
        }

        public void SetSelected(int id)
        {
            selected = id;
        }

        /// <summary>
        /// Null until the menu has loaded the library for this session.
        /// </summary>
        public Library GetLibrary()
        {
            return library;
        }

        public void SetLibrary(Library lib)
        {
            library = lib;
        }
    }
}
