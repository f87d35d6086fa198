/*
 * Tests the audit log entry repository through a container wired like the audit log service's data
 * registrations. They also check how the tenant database factory splits reads from writes, and
 * that the configuration repository overwrites a value instead of inserting a second row. Each
 * test writes in one request scope and reads in a fresh one, so the values asserted come back from
 * the database rather than from tracked objects.
 */
using System.Linq;
using System.Reflection;
using Autofac;
using AuditLogService.Db.Data;
using AuditLogService.Db.Repositories;
using ConfigurationService.Repository;
using ConfigurationService.Repository.Data;
using DorriNo.Common.Autofac;
using DorriNo.Common.Db;
using DorriNo.Common.Token;
using Npgsql;
using TenantService.Dto;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// Sharing the "Database" collection gives these tests the recreated schema and keeps them from
    /// running in parallel with the other classes in that collection.
    /// </summary>
    [Collection("Database")]
    public class AuditLogRepositoryTests
    {
        /// <summary>
        /// The container as the audit log service builds its data part (attributed types, the tenant factory, the units of work),
        /// with the request's tenant pointing at the test database.
        /// </summary>
        private static ILifetimeScope Request(string readConnection = null)
        {
            var builder = new ContainerBuilder();
            builder.RegisterAllAttributedTypes(new[] { Assembly.Load("DorriNo.Common"), Assembly.Load("AuditLogService.Db") });
            // InstancePerRequest binds these registrations to a scope tagged "AutofacWebRequest",
            // so the scope below must carry that tag or resolving them fails.
            builder.RegisterType<TenantDatabaseFactory<AuditLogDbContext>>().WithParameter("logDbQueries", false).AsSelf().AsImplementedInterfaces().InstancePerRequest();
            builder.RegisterGeneric(typeof(UnitOfWork<>)).AsImplementedInterfaces().InstancePerRequest();
            builder.RegisterGeneric(typeof(TenantUnitOfWork<>)).AsSelf().InstancePerRequest();
            var scope = builder.Build().BeginLifetimeScope("AutofacWebRequest");
            // The tenant is set on the scope's user context before the test resolves any
            // repository. Both connections default to the test database, and a caller can replace
            // only the read one.
            scope.Resolve<IUserContext>().Tenant = new TenantDto { Id = "local", SqlConnectionRead = readConnection ?? TestDatabase.ConnectionString, SqlConnectionWrite = TestDatabase.ConnectionString };
            return scope;
        }

        private static Entry NewEntry(string operation)
        {
            // The scope list starts empty so that AddEntity can append to it after Add.
            var entry = new Entry { Operation = operation, Initiator = new Actor(Actor.Types.User, new ActorId("admin")), Scope = new System.Collections.Generic.List<EntryEntity>() };
            return entry;
        }

        [Fact]
        public void EntriesAreSavedWithTheirScopeByTheUnitOfWorkAndReadBack()
        {
            EntryId id;
            using (var request = Request())
            {
                // Autofac builds the Func from the registrations and passes the access mode on to
                // the repository's constructor.
                var entries = request.Resolve<System.Func<AccessMode, IEntryRepository>>()(AccessMode.ReadWrite);
                var entry = entries.Add(NewEntry("AddMeasurement"), "admin");
                // The id is already nonzero before SaveChanges runs, which the test requires of
                // Add.
                Assert.NotEqual(0, entry.IdInt);
                entry.AddEntity(Entity.Types.Measurement, "m1", 1, "Active");
                entry.AddEntity(Entity.Types.Measurement, "m2", 1, "Active");
                // This one save also stores the two scope entities added after Add.
                request.Resolve<TenantUnitOfWork<AuditLogDbContext>>().SaveChanges();
                id = entry.Id;
            }
            using (var request = Request())
            {
                var entries = request.Resolve<System.Func<AccessMode, IEntryRepository>>()(AccessMode.ReadOnly);
                Assert.True(entries.Exists(id));
                // Adding 1000 gives an id the test expects no row to have.
                Assert.False(entries.Exists(new EntryId(id.Value + 1000)));
                var read = entries.Get(id);
                Assert.Equal(new[] { "m1", "m2" }, read.Scope.OrderBy(s => s.Order).Select(s => s.EntityIdString));
                Assert.Equal("admin", read.InitiatorId);
                Assert.Contains(entries.GetEntries().Where(e => e.Operation == "AddMeasurement"), e => e.Scope.Count == 2);
            }
        }

        [Fact]
        public void TheTenantFactoryReadsThroughTheReadConnectionAndWritesThroughTheWriteConnection()
        {
            // The application name "reader" marks the read connection string, so the assertions
            // can tell the two connections apart.
            var read = new NpgsqlConnectionStringBuilder(TestDatabase.ConnectionString) { ApplicationName = "reader" }.ConnectionString;
            using (var request = Request(read))
            {
                var factory = request.Resolve<IDatabaseFactory<AuditLogDbContext>>();
                Assert.Equal(DatabaseType.TenantDatabase, factory.DatabaseType);
                Assert.Contains("reader", factory.Get(AccessMode.Read).Database.Connection.ConnectionString);
                Assert.DoesNotContain("reader", factory.Get(AccessMode.Write).Database.Connection.ConnectionString);
                // ReadWrite and Write must give back the very same context instance, not just an
                // equal connection.
                Assert.Same(factory.Get(AccessMode.ReadWrite), factory.Get(AccessMode.Write));
            }
        }

        [Fact]
        public void ConfigurationRepositoryInsertsOnceThenOverwritesTheValue()
        {
            using (var context = new ConfigurationDbContext())
            {
                var repository = new ConfigurationRepository(context);
                repository.AddConfiguration(new Properties { Realm = "Services", Name = "Url", Value = "http://a" });
                // A second add with the same realm and name is expected to replace the value,
                // leaving a count of one.
                repository.AddConfiguration(new Properties { Realm = "Services", Name = "Url", Value = "http://b" });
            }
            using (var context = new ConfigurationDbContext())
            {
                Assert.Equal("http://b", new ConfigurationRepository(context).GetConfiguration("Services", "Url").Value);
                Assert.Equal(1, context.Properties.Count(p => p.Realm == "Services" && p.Name == "Url"));
                Assert.Null(new ConfigurationRepository(context).GetConfiguration("Services", "Other"));
            }
        }
    }
}
