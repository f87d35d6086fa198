/*
 * A plain pair of user name and password strings.
 */
namespace WebAppGatewayApi.Dto
{
    public class CredentialsDto
    {
        public string User { get; set; }
        public string Password { get; set; }
    }
}
