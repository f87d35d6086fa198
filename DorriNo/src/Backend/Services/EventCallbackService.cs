/*
 * Relays posted events to in-process subscribers: as a single instance it gives every consumer the
 * same Event, and PostEvent raises it synchronously on the caller's thread.
 */
using System;
using System.Net.Http;
using Autofac.Integration.WebApi;
using DorriNo.Common;
using DorriNo.Common.Autofac;
using EventService.Client;


namespace DorriNo.StandaloneApp.Backend.Services
{
    [SingleInstance]
    class EventCallbackService : IEventCallbackService
    {
        public event EventHandler<EventDto> Event;

        public void PostEvent(EventDto eventDto)
        {
            // With no subscribers nothing happens; an exception thrown by a handler propagates to
            // the caller of PostEvent.
            this.Event?.Invoke(this, eventDto);
        }
    }
}
