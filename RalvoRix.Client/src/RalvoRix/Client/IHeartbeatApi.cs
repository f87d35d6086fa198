/*
 * Declares a RestEase client that posts a heartbeat and receives a response DTO. It also reads a
 * stored heartbeat, either by indicator id or by IP address.
 */
using System.Threading.Tasks;
using RestEase;
using RalvoRix.Dto;
using System.Net.Http;

namespace RalvoRix.Client
{
	public interface IHeartbeatApi
	{
		[Post("/api/heartbeat/")]
		Task<DynamicHeartbeatResponseDto> Heartbeat([Body] HeartbeatDto heartbeatDto);

		[Get("/api/heartbeat/{indicatorId}")]
		Task<HeartbeatDto> GetHeartBeat([Path] string indicatorId);

		[Get("/api/heartbeat/byIp/{ipAddress}")]
		Task<HeartbeatDto> GetHeartBeatByIp([Path] string ipAddress);
	}
}
