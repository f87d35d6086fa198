/*
 * Registers a RestEase client for each of the four service APIs with Autofac. Each client is built
 * by RestHttpClient.GetClient from the ServiceUrl and MediaType of the ClientModule base.
 */
using Autofac;
using DorriNo.Common.Client;

namespace MeasurementService.Client
{
    public class MeasurementServiceModule : ClientModule
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.Register(c => RestHttpClient.GetClient<IMeasurementApi>(c, ServiceUrl, MediaType));
            builder.Register(c => RestHttpClient.GetClient<ILibraryApi>(c, ServiceUrl, MediaType));
            builder.Register(c => RestHttpClient.GetClient<ISpecStoreApi>(c, ServiceUrl, MediaType));
            builder.Register(c => RestHttpClient.GetClient<IImageCaptureApi>(c, ServiceUrl, MediaType));
        }
    }
}
