/*
 * Receives event notifications posted to api/events/callback and logs them. Each event is
 * converted to the web app's own event DTO and handed to the web event service, either for one
 * tenant or through its AllEvent path.
 */
using AutoMapper;
using EventService.Client;
using log4net;
using System.Web.Http;
using WebAppGatewayApi.Dto;
using WebAppGatewayApi.Services;

namespace WebAppGatewayApi.Controllers
{
    [RoutePrefix("api/events")]
    public class EventCallbackController : ApiController
    {
        private readonly ILog log;
        private readonly IWebEventService webEventService;

        public EventCallbackController(ILog log, IWebEventService webEventService)
        {
            this.log = log;
            this.webEventService = webEventService;
        }

        [HttpPost]
        [Route("callback")]
        public void Callback([FromBody] EventService.Client.EventDto eventDto)
        {
            log.Debug($"Event Received. Service: {eventDto?.ServiceName} Type: {eventDto?.EventType} Item Type: {eventDto?.ItemType} Item Data: {eventDto?.ItemData}");

            var webAppTenantEventDto = Mapper.Map<WebAppGatewayApi.Dto.EventDto>(eventDto);

            // A tenant name routes the event to that tenant only; events without one go to
            // AllEvent.
            if (eventDto.TenantName != null)
            {
                webEventService.TenantEvent(webAppTenantEventDto, eventDto.TenantName);
            }
            else
            {
                webEventService.AllEvent(webAppTenantEventDto);
            }
        }
    }
}
