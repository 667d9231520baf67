using System.Collections;

namespace ArtColoringBook.Utils.Loading
{
    /// <summary>
    /// Something loaded by a coroutine: run Loading, then IsReady tells it has finished.
    /// </summary>
    public interface ILoader
    {
        IEnumerator Loading();

        bool IsReady();
    }
}
