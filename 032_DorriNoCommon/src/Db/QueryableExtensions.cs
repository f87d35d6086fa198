using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace DorriNo.Common.Db
{
    public static class QueryableExtensions
    {
        /// <summary>
        /// Eager-loads every navigation property of T: the virtual properties of a class or
        /// collection type.
        /// </summary>
        public static IQueryable<T> IncludeAll<T>(this IQueryable<T> query)
        {
            foreach (var property in typeof(T).GetProperties())
            {
                var getter = property.GetGetMethod();
                if (getter == null || !getter.IsVirtual || getter.IsFinal || property.PropertyType == typeof(string) || property.PropertyType.IsValueType)
                    continue;
                query = query.Include(property.Name);
            }
            return query;
        }
    }
}
