/*
 * Reduced tenant view with only id, name and level, leaving out connection strings and credits.
 */
namespace TenantService.Dto
{
    public class TenantInfoDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public TenantLevel Level { get; set; }
    }
}
