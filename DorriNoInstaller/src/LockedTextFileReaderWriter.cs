using System;
using System.IO;

namespace DorriNoInstaller
{
    /// <summary>
    /// Stream reader for reading of config files in "exclusive" mode, so that the installer can obtain a lock on the file in order to
    /// update it and prevent it from being changed after the new value has been read.
    /// </summary>
    public sealed class LockedTextFileReaderWriter : IDisposable
    {
        private bool disposed;
        private readonly FileStream fileStream;
        private string contents;

        public LockedTextFileReaderWriter(string fileName)
        {
            // FileShare.None holds the file exclusively while this object lives, so a second
            // instance fails here with IOException. OpenOrCreate gives empty contents on a first
            // run.
            fileStream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            // The reader is not disposed, because disposing it would close fileStream.
            StreamReader streamReader = new StreamReader(fileStream);
            contents = streamReader.ReadToEnd();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    fileStream.Dispose();
                }
                disposed = true;
            }
        }

        public string Contents
        {
            get
            {
                return contents;
            }

            set
            {
                lock (fileStream)
                {
                    //Clean file.
                    fileStream.SetLength(0);
                    // Disposing the writer also closes fileStream and releases the lock, so
                    // Contents can be assigned once per instance. SetLength(0) has already moved
                    // the position back to the start.
                    using (var writer = new StreamWriter(fileStream))
                    {
                        writer.Write(value);
                    }
                    contents = value;
                }
            }
        }

        ~LockedTextFileReaderWriter()
        {
            Dispose(false);
        }
    }
}
