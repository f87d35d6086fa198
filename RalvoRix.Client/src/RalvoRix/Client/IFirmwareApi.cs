/*
 * Declares a RestEase client for firmware versions: listing, finding required versions, fetching
 * metadata or the file, adding and deleting.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using RestEase;
using RalvoRix.Dto;

namespace RalvoRix.Client
{
	public interface IFirmwareApi
	{
		[Get("/api/firmware/")]
		Task<IList<FirmwareDto>> GetFirmwares([Query] string minVersion = null);

		/// <summary>
		/// The target version goes in the path and the current version in the query.
		/// </summary>
		[Get("/api/firmware/{targetVersion}/required")]
		Task<IList<FirmwareDto>> GetRequired([Path] string targetVersion, [Query] string currentVersion);

		[Get("/api/firmware/{version}/")]
		Task<FirmwareDto> GetFirmware([Path] string version);

		/// <summary>
		/// Uses the same route as the string overload, with the integer formatted into that path
		/// segment.
		/// </summary>
		[Get("/api/firmware/{version}/")]
		Task<FirmwareDto> GetFirmware([Path] int version);

		/// <summary>
		/// Returns the raw response, so the file body is not deserialized.
		/// </summary>
		[Get("/api/firmware/{version}/file")]
		Task<HttpResponseMessage> GetFirmwareFile([Path] string version);

		[Post("/api/firmware")]
		Task AddFirmware([Body] FirmwareWithFileDto firmware);

		[Delete("/api/firmware/{version}")]
		Task DeleteFirmware([Path] string version);
	}
}
