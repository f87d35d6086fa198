/*
 * Holds a tenant balance as an integer and a custom logo path string.
 */
namespace WebAppGatewayApi.Dto
{
    public class WebTenantDto
    {
        public int Balance { get; set; }

        public string CustomLogoPath { get; set; }
    }
}
