/*
 * Registers the audit log REST client with Autofac so other components can receive it by
 * injection.
 */
using Autofac;
using DorriNo.Common.Client;

namespace AuditLogService.Client
{
    public class AuditLogServiceModule : ClientModule
    {
        protected override void Load(ContainerBuilder builder)
        {
            // The factory lambda runs when the API is resolved, so ServiceUrl and MediaType are
            // read then, not during Load.
            builder.Register(c => RestHttpClient.GetClient<IAuditLogApi>(c, ServiceUrl, MediaType));
        }
    }
}
