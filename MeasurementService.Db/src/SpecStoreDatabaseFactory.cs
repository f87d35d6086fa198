using System;
using System.Data.Entity;
using ConfigurationService.Client;
using DorriNo.Common.Db;
using TenantService.Client;
using TenantService.Dto;

namespace MeasurementService.Db
{
    /// <summary>
    /// The spec store: the database (with the Measurement model) of the tenant named by the
    /// property MeasurementService/SpecStoreTenant. Its read and write connection strings come
    /// from the tenant service, asked once, when a context is first needed.
    /// </summary>
    public class SpecStoreDatabaseFactory<T> : DatabaseFactory<T> where T : DbContext
    {
        // The same properties as MeasurementService.AppProperties.LogDbQueries and SpecStoreTenant.
        private static readonly PropertyDescriptor LogDbQueriesProperty = new PropertyDescriptor("MeasurementService", "LogDbQueries", "False");
        private static readonly PropertyDescriptor SpecStoreTenantProperty = new PropertyDescriptor("MeasurementService", "SpecStoreTenant", "jalmetix.com");

        private readonly Lazy<TenantDto> tenant;

        public SpecStoreDatabaseFactory(AppPropertiesBase appProperties, ITenantApi tenantApi)
            : base(appProperties.GetProperty(LogDbQueriesProperty).BoolValue(), DatabaseType.SpecStore)
        {
            var tenantName = appProperties.GetProperty(SpecStoreTenantProperty).StringValue();
            tenant = new Lazy<TenantDto>(() => tenantApi.GetTenant(tenantName).Result);
        }

        protected override string ReadOnlyConnectionString => tenant.Value.SqlConnectionRead;

        protected override string ReadWriteConnectionString => tenant.Value.SqlConnectionWrite;
    }
}
