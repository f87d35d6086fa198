/*
 * Pairs a token string with a new password and nothing else.
 */
using System.Net.Http;

namespace WebAppGatewayApi.Dto
{
    public class ChangeCredentialsWithTokenDto
    {
        public string Token { get; set; }
        public string NewPassword { get; set; }
    }
}
