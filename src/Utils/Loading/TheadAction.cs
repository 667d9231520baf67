/*
 * Base class for work run on another thread: Do performs the work, and a volatile flag lets other
 * threads poll for completion.
 */
namespace ArtColoringBook.Utils.Loading
{
    public abstract class TheadAction
    {
        private volatile bool _ready;

        public abstract void Do();

        public bool IsReady()
        {
            return _ready;
        }

        protected void SetReady()
        {
            _ready = true;
        }

        public void Reset()
        {
            _ready = false;
        }
    }
}
