/*
 * Registers with Autofac a factory that builds a REST client for IWindowsLogApi from the module's
 * ServiceUrl and MediaType.
 */
using Autofac;
using DorriNo.Common.Client;
using WindowsLogService.Dto;

namespace WindowsLogService.Modules
{
    public class WindowsLogServiceModule : ClientModule
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.Register(c => RestHttpClient.GetClient<IWindowsLogApi>(c, ServiceUrl, MediaType));
        }
    }
}
