/*
 * Declares a RestEase client for files. Get returns the raw HTTP response, so the caller reads the
 * file content itself.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using RestEase;
using RalvoRix.Dto;

namespace RalvoRix.Client
{
	public interface IFileApi
	{
		[Get("/api/files/{fileId}")]
		Task<HttpResponseMessage> Get([Path] int fileId);

		[Get("/api/files/")]
		Task<IList<FileDto>> GetFiles();

		[Post("/api/files")]
		Task AddFile([Body] FileDto file);
	}
}
