/*
 * Numbers the kinds of web events: Added, Updated, Removed and device online status.
 */
namespace WebAppGatewayApi.Dto
{
    public enum EventType
    {
        Added = 0,
        Updated = 1,
        Removed = 2,
        DeviceOnlineStatus = 3,
    }
}
