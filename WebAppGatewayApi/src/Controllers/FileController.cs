/*
 * Lists files and adds a file under api/file by handing each request straight to the injected file
 * client. The add is marked for auditing, and results come back unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Audit;
using RalvoRix.Client;
using RalvoRix.Dto;

namespace WebAppGatewayApi.Controllers
{
	[RoutePrefix("api/file")]
	public class FileController : DorriNoApiController
	{
		private readonly IFileApi fileApi;

		public FileController(IFileApi fileApi)
		{
			this.fileApi = fileApi;
		}

		[HttpGet]
		[Route("")]
		public async Task<IList<FileDto>> GetFiles()
		{
			return await fileApi.GetFiles();
		}

		[HttpPost]
		[Route("")]
		[Audit]
		public async Task AddFile(FileDto file)
		{
			await fileApi.AddFile(file);
		}
	}
}
