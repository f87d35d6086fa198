namespace DorriNo.Common.Db
{
    /// <summary>
    /// Which database a factory serves. SqlServer and MeasurementDatabase are the names some
    /// callers use for the tenant database; ReadWrite marks a fixed (non-tenant) database.
    /// </summary>
    public enum DatabaseType
    {
        TenantDatabase,
        SpecStore,
        ReadWrite,
        SqlServer = TenantDatabase,
        MeasurementDatabase = TenantDatabase
    }
}
