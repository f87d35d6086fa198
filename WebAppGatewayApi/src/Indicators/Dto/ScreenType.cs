/*
 * Each screen type is its own bit, so Narcotics | Regulated gives 5.
 */
namespace WebAppGatewayApi.Indicators.Dto
{
    public enum ScreenType
    {
        Narcotics = 1 << 0, // 1
        Explosives = 1 << 1, // 2
        Regulated = 1 << 2, // 4
    }
}
