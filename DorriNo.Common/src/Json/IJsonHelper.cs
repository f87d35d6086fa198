/*
 * Contract for JSON serialization to a string, a file path or a TextWriter, plus a ToCollections
 * conversion.
 */
using System.IO;

namespace DorriNo.Common.Json
{
    public interface IJsonHelper
    {
        string Serialize(object value, int indentation = 2);
        void Serialize(string path, object value, int indentation = 2);
        void Serialize(object value, int indentation, TextWriter textWriter);
        object ToCollections(object data);
    }
}
