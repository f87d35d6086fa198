/*
 * Encrypts data by running a bundled gpg executable and returning its ASCII-armored output as an
 * in-memory stream. Encrypt spools a stream into a temporary file and passes the path to
 * EncryptFile. EncryptFile builds the gpg command line from paths that the constructor resolves
 * beside the executing assembly.
 */
using DorriNo.Common.Autofac;
using DorriNo.Common.Utils;
using System;
using System.IO;
using System.IO.Abstractions;
using System.Reflection;
using System.Text;

namespace DorriNo.Encryption
{
    public static class EncrypterFactory
    {
        public static IEncrypter Create(IFileSystem fileSystem)
        {
            return new GPGEncrypter(fileSystem);
        }
    }

    [InstancePerDependency]
    internal class GPGEncrypter : IEncrypter
    {
        private readonly string _gpgDirPath;
        private readonly string _gnupgPath;
        private readonly string _gpgExePath;
        private readonly IFileSystem _fileSystem;

        public GPGEncrypter(IFileSystem fileSystem)
        {
            // The gnupg folder is passed as gpg's --homedir, so keys come from this bundled
            // folder.
            _gpgDirPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "External", "gpg");
            _gnupgPath = Path.Combine(_gpgDirPath, "gnupg");
            _gpgExePath = Path.Combine(_gpgDirPath, "gpg.exe");

            _fileSystem = fileSystem;
        }

        public Stream Encrypt(Stream stream)
        {
            // The temporary copy is deleted in the finally block even if encryption throws.
            string tempPath = Path.GetTempFileName();

            using (FileStream fileStream = new FileStream(tempPath, FileMode.Create))
                stream.CopyTo(fileStream);

            try
            {
                return EncryptFile(tempPath);
            }
            finally
            {
                _fileSystem.File.Delete(tempPath);
            }
        }

        public Stream EncryptFile(string name)
        {
            string data = null;
            // Encrypts to a fixed recipient with ASCII armor (-a), writes to standard output (-o
            // -) and skips trust checks.
            string res = Cmd.Execute("\"\"" + _gpgExePath + "\" -o - -e -a -r Jalmetix --trust-mode always --homedir \"" + _gnupgPath + "\" \"" + name + "\"\"\"", _gpgDirPath, ref data);

            // Empty or whitespace output counts as failure, and the exception carries the text
            // returned in data.
            if (string.IsNullOrWhiteSpace(res))
                throw new Exception("Could not encrypt file: " + data);

            return new MemoryStream(Encoding.ASCII.GetBytes(res));
        }
    }
}
