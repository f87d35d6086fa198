/*
 * Plain data object carrying one integer balance, which reads 0 when never set.
 */
namespace TenantService.Dto
{
    public class BalanceDto
    {
        public int Balance { get; set; }

    }
}
