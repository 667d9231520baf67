using System;

namespace ArtColoringBook.Menu
{
    /// <summary>
    /// Which subscription offers the subscription popup shows.
    /// </summary>
    [Flags]
    public enum Visible
    {
        FreeWeek = 1,
        Week = 2,
        Month = 4,
        Year = 8
    }
}
