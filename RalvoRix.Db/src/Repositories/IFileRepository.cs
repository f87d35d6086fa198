using DorriNo.Common.Db;
using RalvoRix.Db.Data;

namespace RalvoRix.Db.Repositories
{
    /// <summary>
    /// Uses the master context, unlike the other repositories here, which use
    /// NorviViaDbContext.
    /// </summary>
    public interface IFileRepository : IRepository<NorviViaMasterDbContext, File>
    {
        File GetByPath(string filePath);
    }
}
