/*
 * Lists categories with a count of their library items. Its base class takes a set of database
 * factories and a DatabaseType rather than one tenant factory.
 */
namespace MeasurementService.Db.Repositories.Private
{
    using System.Collections.Generic;
    using System.Linq;
    using DorriNo.Common.Autofac;
    using DorriNo.Common.Db;
    using MeasurementService.Db.Data;
    using MeasurementService.Db.Models;

    [InstancePerDependency]
    internal class CategoryRepository : SelectTenantRepositoryBase<MeasurementDbContext, Category>, ICategoryRepository
    {
        public CategoryRepository(IEnumerable<IDatabaseFactory<MeasurementDbContext>> databaseFactories,
            AccessMode accessMode, DatabaseType databaseType) :
            base(databaseFactories, accessMode, databaseType)
        {
        }

        public IEnumerable<CategoryWithCount> GetCategories()
        {
            // Returns a deferred query. The count is a subquery on DataContext's LibraryItems per
            // category, so a category with no items gets 0.
            return Query().Select(c => new CategoryWithCount
            {
                Id = c.Id,
                Name = c.Name,
                ItemCount = DataContext.LibraryItems.Count(i => i.Categories.Contains(c))
            });
        }
    }
}
