/*
 * Pairs an archive entry name with the bytes to store under it, so callers can add generated
 * content next to files on disk.
 */
using System.Text;

namespace DorriNo.Zipping {
    public class NamedBuffer {
        public NamedBuffer(string name, byte[] buffer) {
            Name = name;
            Buffer = buffer;
        }

        /// <summary>
        /// Text content is stored as its UTF-8 bytes.
        /// </summary>
        public NamedBuffer(string name, string buffer) : this(name, Encoding.UTF8.GetBytes(buffer)) { }


        public byte[] Buffer { get; }

        public string Name { get; }
    }
}
