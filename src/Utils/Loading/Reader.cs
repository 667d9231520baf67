/*
 * Reads a text file in Do, keeps its concatenated lines for GetResult, then calls SetReady.
 */
using System.IO;
namespace ArtColoringBook.Utils.Loading
{
    public class Reader : TheadAction
    {
        #region VARIABLES
        public readonly string path;
        protected string result;
        #endregion
        #region METHODS
        public Reader(string path) { this.path = path; }
        public override void Do()
        {
            result = string.Empty;
            StreamReader r = new StreamReader(path);
            while (!r.EndOfStream) result += r.ReadLine();
            r.Close();
            SetReady();
        }
        /// <summary>
        /// Returns null until Do has run.
        /// </summary>
        public string GetResult() { return result; }
        #endregion
    }
}
