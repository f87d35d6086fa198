/*
 * Registers a client for the database backup HTTP API with Autofac.
 */
using Autofac;
using DorriNo.Common.Client;

namespace DatabaseBackupService.Client
{
  public class DatabaseBackupServiceModule : ClientModule
  {
    protected override void Load(ContainerBuilder builder)
    {
      // The client is built from the module's ServiceUrl and MediaType.
      builder.Register(c => RestHttpClient.GetClient<IDatabaseBackupApi>(c, ServiceUrl, MediaType)).As<IDatabaseBackupApi>();
    }
  }
}
