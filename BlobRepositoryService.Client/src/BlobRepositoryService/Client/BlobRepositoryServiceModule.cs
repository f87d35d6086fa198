/*
 * Registers the client under its interfaces, and resolves IBlobApi through RestHttpClient using
 * ServiceUrl and MediaType.
 */
using Autofac;
using DorriNo.Common.Client;

namespace BlobRepositoryService.Client
{
    public class BlobRepositoryServiceModule : ClientModule
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<BlobRepositoryClient>().AsImplementedInterfaces();
            builder.Register(c => RestHttpClient.GetClient<IBlobApi>(c, ServiceUrl, MediaType));
        }
    }
}
