/*
 * Holds a single boolean, Exist, and nothing else.
 */
namespace WebAppGatewayApi.Dto
{
    public class UserCheckDto
    {
        public bool Exist { get; set; }
    }
}
