/*
 * Web API endpoint for POST api/events/callback. It takes an EventDto from the request body, logs
 * its fields at debug level and passes it unchanged to the injected IEventCallbackService. The
 * null-conditional logging tolerates a missing body, and a null DTO is still forwarded.
 */
using DorriNo.StandaloneApp.Backend.Services;
using EventService.Client;
using log4net;
using Microsoft.Owin;
using System.Web.Http;

namespace DorriNo.StandaloneApp.Backend.Controllers
{
    [RoutePrefix("api/events")]
    public class EventCallbackController : ApiController
    {
        private readonly ILog log;
        private readonly IEventCallbackService eventCallbackService;

        public EventCallbackController(ILog log, IEventCallbackService eventCallbackService)
        {
            this.log = log;
            this.eventCallbackService = eventCallbackService;
        }

        [HttpPost, Route("callback")]
        public void Callback([FromBody] EventDto eventDto)
        {
            log.Debug($"Event Received. Service: {eventDto?.ServiceName} Type: {eventDto?.EventType} Item Type: {eventDto?.ItemType} Item Data: {eventDto?.ItemData}");

            eventCallbackService.PostEvent(eventDto);
        }
    }
}
