/*
 * Writes either a byte array or a string to a path on a worker thread, then sets ready so that a
 * polling coroutine knows the file has been written.
 */
using UnityEngine;
using System.IO;

namespace ArtColoringBook.Utils.Loading
{
    public class Saver : TheadAction
    {
        public readonly string path;
        public readonly byte[] bytes;
        public readonly string text;

        public Saver(string path, byte[] bytes)
        {
            this.path = path;
            this.bytes = bytes;
        }

        public Saver(string path, string text)
        {
            this.path = path;
            this.text = text;
        }


        public override void Do()
        {
            // Bytes take precedence over text; if neither is set, nothing is written but ready is
            // still set.
            if (bytes != null)
            {
                File.WriteAllBytes(path, bytes);
            } else if (text != null)
            {
                File.WriteAllText(path, text);
            }
            SetReady();
        }

        protected void Save(string path, byte[] bytes)
        {
            FileStream file = File.Open(path, FileMode.Create);
            BinaryWriter binaryWriter = new BinaryWriter(file);
            binaryWriter.Write(bytes);
            file.Close();
        }
    }
}
