/*
 * Holds a user name together with an old and a new password as strings.
 */
using System.Net.Http;

namespace WebAppGatewayApi.Dto
{
    public class ChangeCredentialsDto
    {
        public string User { get; set; }
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
    }
}
