/*
 * Packs files and optional in-memory named buffers into HTTP stream content, optionally encrypted
 * and under a given file name.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using DorriNo.Zipping;

namespace MeasurementService.Services
{
    public interface IArchivingService
    {
        Task<StreamContent> CreateStreamContent(string mediaType, IEnumerable<string> filePaths, 
            IEnumerable<NamedBuffer> namedBuffers = null, bool encrypt = false, string fileName = null);
    }
}
