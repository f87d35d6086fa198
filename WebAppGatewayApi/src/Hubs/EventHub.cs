/*
 * A typed SignalR hub for IEventHubClient that defines no server methods of its own.
 */
using EventService.Client;
using Microsoft.AspNet.SignalR;
using MeasurementService.Dto;

namespace WebAppGatewayApi.Hubs
{
    public class EventHub : Hub<IEventHubClient>
    {
        public EventHub()
        {
        }
    }
}
