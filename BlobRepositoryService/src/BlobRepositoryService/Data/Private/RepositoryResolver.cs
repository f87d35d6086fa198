using System.Net.Http;
using ConfigurationService.Client;
using DorriNo.Common.Autofac;
using DorriNo.Common.Token;
using DorriNo.Common.Web;
using TenantService.Client;

namespace BlobRepositoryService.Data.Private {
  /// <summary>
  /// The repositories the client (BlobRepositoryService.Client Repository) names: DefaultTenant, the caller's tenant database (403 without one); SpecStore, the
  /// database of the spec store tenant (MeasurementService/SpecStoreTenant, as MeasurementService.Db reads it);
  /// Default, the system's own store (firmware and files of the IndicatorService), at the connection string of
  /// BlobRepositoryService/DefaultConnectionString. Other names have no repository.
  /// </summary>
  [InstancePerRequest]
  internal class RepositoryResolver : IRepositoryResolver {
    private readonly IUserContext userContext;
    private readonly AppPropertiesBase appProperties;
    private readonly ITenantApi tenantApi;

    public RepositoryResolver(IUserContext userContext, AppPropertiesBase appProperties, ITenantApi tenantApi) {
      this.userContext = userContext;
      this.appProperties = appProperties;
      this.tenantApi = tenantApi;
    }

    public IBlobRepository Resolve(string repository, HttpRequestMessage request) {
      switch(repository) {
        case "DefaultTenant":
          if(userContext.Tenant == null)
            throw request.ForbiddenException("You need to be logged in to perform this operation.");
          return new BlobRepository(userContext.Tenant.SqlConnectionRead, userContext.Tenant.SqlConnectionWrite);
        case "SpecStore":
          var tenant = tenantApi.GetTenant(appProperties.GetProperty(AppProperties.SpecStoreTenant).StringValue()).Result;
          return new BlobRepository(tenant.SqlConnectionRead, tenant.SqlConnectionWrite);
        case "Default":
          var connectionString = appProperties.GetProperty(AppProperties.DefaultConnectionString).StringValue();
          return new BlobRepository(connectionString, connectionString);
        default:
          return null;
      }
    }
  }
}
