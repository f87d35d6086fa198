/*
 * Web API action filter that writes an audit-log entry around each action it decorates. Before the
 * action runs, OnActionExecuting works out who made the request from the token verification stored
 * on the OWIN context. It then sends a new entry with a UTC start time to the audit log, waits for
 * the reply, and keeps the returned entry in the request's IAuditContext. After the action,
 * OnActionExecuted takes that same entry back, stamps the end time and sends it as an update.
 */
using System;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

using AuditLogService.Client;
using AuditLogService.Dto;

using DorriNo.Common.Audit;
using DorriNo.Common.Utils;
using DorriNo.Common.Web.Extensions;

using AuthorizationService.Dto;

using DorriNo.Common.Web.Owin;
using DorriNo.Common.Web.Owin.Middleware;

namespace DorriNo.Common.Web.Audit
{
    public class AuditAttribute : ActionFilterAttribute
    {
        private readonly string _operation;

        public AuditAttribute(string operation = null)
        {
            _operation = operation;
        }

        /// <summary>
        /// Maps the verification result to an actor. A verified resource user becomes an Instrument
        /// whose id joins the serial number and Environment.UserName with a semicolon: with the
        /// default empty serial number and an account named svc, that gives ";svc". Any other
        /// verified user is identified by user name, and a cipher token becomes the fixed "System"
        /// actor. No token yields an actor of type None with the unknown id.
        /// </summary>
        public ActorDto GetInitiator(HttpActionContext actionContext)
        {
            var verification = actionContext
                .Request
                .GetOwinContext()
                .GetTokenVerification();

            switch (verification.Result)
            {
                case TokenVerifierMiddleware.TokenVerificationResult.Ok:
                    if (verification.User.Type == UserType.Resource)
                    {
                        return new ActorDto(ActorTypes.Instrument, new ActorIdDto($"{GetSerialNumber(actionContext)};{Environment.UserName}"));
                    }
                    else
                    {
                        return new ActorDto(ActorTypes.User, new ActorIdDto(verification.User.UserName));
                    }
                case TokenVerifierMiddleware.TokenVerificationResult.CipherToken:
                    return new ActorDto(ActorTypes.DorriNo, new ActorIdDto("System"));
            }

            return new ActorDto(ActorTypes.None, new ActorIdDto(ActorIdDto.Unknown.Id));
        }
        
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            var entry = new EntryDto
            {
                Initiator = GetInitiator(actionContext),
                Operation = _operation ?? actionContext.ActionDescriptor.ActionName,
                StartTime = DateTimeFormatter.FormatDateTime(DateTime.UtcNow)
            };

            var r = actionContext.Resolve<IAuditLogApi>()
                .AddEntry(entry);

            // Wait blocks the request thread until the entry is stored, and a failing AddEntry
            // surfaces here as an AggregateException thrown from the filter.
            r.Wait();

            // OnActionExecuted updates whatever entry is stored here, so both filter methods must
            // resolve the same IAuditContext instance within one request.
            actionContext.Resolve<IAuditContext>().Entry = r.Result.Entry;
        }
        
        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            var entry = actionExecutedContext.ActionContext.Resolve<IAuditContext>().Entry;
            var api = actionExecutedContext.ActionContext.Resolve<IAuditLogApi>();

            entry.EndTime = DateTimeFormatter.FormatDateTime(DateTime.UtcNow);
            
            api.UpdateEntry(entry);
        }

        /// <returns>
        /// Returns the empty string if the indicator serial number cannot be obtained.
        /// </returns>
        protected virtual string GetSerialNumber(HttpActionContext actionContext)
        {
            return string.Empty;
        }
    }
}
