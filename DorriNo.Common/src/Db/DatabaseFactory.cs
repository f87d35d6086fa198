using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace DorriNo.Common.Db
{
    /// <summary>
    /// A factory over fixed read-only and read-write connection strings. Contexts are built through
    /// their (string connectionString, bool logDbQueries) constructor.
    /// </summary>
    public class DatabaseFactory<T> : IDatabaseFactory<T>, IDisposable where T : DbContext
    {
        /// <summary>
        /// One context per access mode. Each is created on first request and reused for the
        /// factory's lifetime. The factory owns the contexts and disposes them.
        /// </summary>
        private readonly Dictionary<AccessMode, T> contexts = new Dictionary<AccessMode, T>();

        public DatabaseFactory(string readOnlyConnectionString, string readWriteConnectionString, bool logDbQueries, DatabaseType type)
        {
            ReadOnlyConnectionString = readOnlyConnectionString;
            ReadWriteConnectionString = readWriteConnectionString;
            LogDbQueries = logDbQueries;
            DatabaseType = type;
        }

        /// <summary>
        /// For subclasses that supply connection strings by overriding the properties.
        /// </summary>
        protected DatabaseFactory(bool logDbQueries, DatabaseType type)
        {
            LogDbQueries = logDbQueries;
            DatabaseType = type;
        }

        public DatabaseType DatabaseType { get; }

        protected bool LogDbQueries { get; }

        protected virtual string ReadOnlyConnectionString { get; }

        protected virtual string ReadWriteConnectionString { get; }

        public T Get(AccessMode accessMode)
        {
            if (!contexts.TryGetValue(accessMode, out var context))
            {
                // Every mode other than ReadOnly uses the read-write connection string.
                var connectionString = accessMode == AccessMode.ReadOnly ? ReadOnlyConnectionString : ReadWriteConnectionString;
                // T needs a public (string, bool) constructor. Otherwise Activator throws
                // MissingMethodException on first use.
                context = (T)Activator.CreateInstance(typeof(T), connectionString, LogDbQueries);
                contexts[accessMode] = context;
            }
            return context;
        }

        public void Dispose()
        {
            foreach (var context in contexts.Values)
                context.Dispose();
            contexts.Clear();
        }
    }
}
