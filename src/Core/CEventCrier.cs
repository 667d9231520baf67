using System;

namespace ArtColoringBook.Core
{
    /// <summary>
    /// Game-wide event bus: anyone may cry an event, and every listener of OnCry hears it with the
    /// sender and an optional argument.
    /// </summary>
    public static class CEventCrier
    {
        public static event Action<object, CCryEvents, object> OnCry;

        public static void Cry(object sender, CCryEvents e, object arg = null)
        {
            if (OnCry != null)
            {
                OnCry(sender, e, arg);
            }
        }
    }
}
