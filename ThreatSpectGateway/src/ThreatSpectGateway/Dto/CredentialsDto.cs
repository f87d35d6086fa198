/*
 * User name and password sent by a client to authenticate.
 */
namespace ThreatSpectGateway.Dto
{
    public class CredentialsDto
    {
        public string User { get; set; }

        public string Password { get; set; }
    }
}
