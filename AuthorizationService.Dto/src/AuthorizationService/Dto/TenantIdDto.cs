/*
 * Carries a single tenant id as an object instead of a bare string.
 */
namespace AuthorizationService.Dto
{
    public class TenantIdDto
    {
        public string TenantId { get; set; }
    }
}
