/*
 * Stores MeasurementResultMatch rows and adds no members of its own, so all querying comes from
 * RepositoryBase, which is built from a tenant database factory and an access mode.
 */
namespace MeasurementService.Db.Repositories
{
    using DorriNo.Common.Autofac;
    using DorriNo.Common.Db;
    using MeasurementService.Db.Data;

    [InstancePerDependency]
    internal class MeasurementResultMatchRepository : RepositoryBase<MeasurementDbContext, MeasurementResultMatch>,
        IMeasurementResultMatchRepository
    {
        public MeasurementResultMatchRepository(TenantDatabaseFactory<MeasurementDbContext> databaseFactory,
            AccessMode accessMode) : base(databaseFactory, accessMode) {}
    }
}
