/*
 * Contract for listing file records, finding one by path, adding one, and asynchronously reading a
 * file's bytes by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RalvoRix.Db.Data;

namespace RalvoRix.Services
{
    public interface IFileService
    {
        Task<byte[]> GetFile(int id);

        IList<File> GetFiles();

        File GetFileByPath(string filePath);

        void AddFile(File file);
    }
}
