/*
 * Deletes the file at path when Do runs, then calls SetReady.
 */
using System.IO;
namespace ArtColoringBook.Utils.Loading
{
    public class Remover : TheadAction
    {
        #region VARIABLES
        public readonly string path;
        #endregion
        #region METHODS
        public Remover(string path) { this.path = path; }
        public override void Do()
        {
            // SetReady is reached only if File.Delete does not throw.
            File.Delete(path);
            SetReady();
        }
        #endregion
    }
}
