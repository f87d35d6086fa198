/*
 * Declares a RestEase client that authenticates an indicator by id, with the password sent as a
 * query parameter.
 */
using System.Threading.Tasks;
using RestEase;
using RalvoRix.Dto;

namespace RalvoRix.Client
{
	public interface IIndicatorAuthenticationApi
	{
		[Get("/api/authentication/authenticate/{indicatorId}")]
		Task<IndicatorAuthenticationDto> Authenticate([Path] string indicatorId, [Query("password")] string password);
	}
}
