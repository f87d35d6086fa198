/*
 * Pairs a token string with a tenant id string.
 */
namespace RalvoRix.Dto
{
    public class IndicatorAuthenticationDto
    {
        public string Token { get; set; }
        public string TenantId { get; set; }
    }
}
