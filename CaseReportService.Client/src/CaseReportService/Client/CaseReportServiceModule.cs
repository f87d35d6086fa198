/*
 * Registers ICaseReportApi with Autofac so each resolve builds a client through
 * RestHttpClient.GetClient, using the ServiceUrl and MediaType inherited from ClientModule.
 */
using Autofac;
using DorriNo.Common.Client;

namespace CaseReportService.Client
{
    public class CaseReportServiceModule : ClientModule
    {
        protected override void Load(ContainerBuilder builder)
        {            
            builder.Register<ICaseReportApi>(c => RestHttpClient.GetClient<ICaseReportApi>(c, ServiceUrl, MediaType));            
        }
    }
}
