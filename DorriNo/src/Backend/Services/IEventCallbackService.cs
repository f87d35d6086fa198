/*
 * Declares an event carrying EventDto payloads alongside a method that accepts an EventDto to
 * post.
 */
using System;
using EventService.Client;

namespace DorriNo.StandaloneApp.Backend.Services
{
    public interface IEventCallbackService
    {
        event EventHandler<EventDto> Event;

        void PostEvent(EventDto eventDto);
    }
}
