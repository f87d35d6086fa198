/*
 * Encryption contract for input given either as a stream or as a file path.
 */
using System.IO;

namespace DorriNo.Encryption
{
    public interface IEncrypter
    {
        Stream Encrypt(Stream stream);
        Stream EncryptFile(string name);
    }
}
