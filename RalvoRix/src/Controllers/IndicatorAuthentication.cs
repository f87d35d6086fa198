/*
 * Holds the token and tenant id that authenticating an indicator yields.
 */
namespace RalvoRix.Controllers
{
    public class IndicatorAuthentication
    {
        public string Token { get; set; }
        public string TenantId { get; set; }
    }
}
