/*
 * The client callback contract: a single method that receives one EventDto.
 */
using WebAppGatewayApi.Dto;

namespace WebAppGatewayApi.Hubs
{
    public interface IEventHubClient
    {
        void Event( EventDto data);
    }
}
