/*
 * Pairs an object id with its current value and its cost to use; nothing checks these values.
 */
namespace TenantService.Dto
{
    public class CostDto
    { 
        public string ObjectId { get; set; }
        public int CurrentValue { get; set; }
        public int CostToUse { get; set; }

    }
}
