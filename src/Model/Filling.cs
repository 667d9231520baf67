using System;

namespace ArtColoringBook.Model
{
    /// <summary>
    /// The filled zones of a sketch as saved to its fill file: zone id, fill type and the fill's
    /// text description.
    /// </summary>
    [Serializable]
    public class Filling
    {
        public Fill[] fills;

        [Serializable]
        public class Fill
        {
            public int id;
            public int type;
            public string color;
        }
    }
}
