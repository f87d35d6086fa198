/*
 * Response carrying the token obtained by a successful authentication.
 */
namespace ThreatSpectGateway.Dto
{
    public class AuthenticationV1Dto
    {
        public string Token { get; set; }
    }
}
