using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;

namespace DorriNo.Common.Db
{
    public static class QueryableExtensions
    {
        /// <summary>
        /// Eager-loads every navigation property of T (a property of an entity class or a collection of one), and
        /// below them the ones that lazy loading would not reach: the non-virtual navigation properties of the
        /// entities loaded, down to a type already on the path.
        /// </summary>
        public static IQueryable<T> IncludeAll<T>(this IQueryable<T> query)
        {
            foreach (var path in NavigationPaths(typeof(T), "", new[] { typeof(T) }, true))
                query = query.Include(path);
            return query;
        }

        private static IEnumerable<string> NavigationPaths(Type type, string prefix, Type[] seen, bool withVirtual)
        {
            foreach (var property in type.GetProperties())
            {
                var getter = property.GetGetMethod();
                var entity = property.PropertyType.IsGenericType && typeof(IEnumerable<>).MakeGenericType(property.PropertyType.GetGenericArguments()[0]).IsAssignableFrom(property.PropertyType)
                    ? property.PropertyType.GetGenericArguments()[0] : property.PropertyType;
                var isVirtual = getter != null && getter.IsVirtual && !getter.IsFinal;
                if (getter == null || getter.IsStatic || (isVirtual && !withVirtual) || !entity.IsClass || entity == typeof(string) || entity.IsArray
                    || entity.IsDefined(typeof(ComplexTypeAttribute), true) || property.IsDefined(typeof(NotMappedAttribute), true) || seen.Contains(entity))
                    continue;
                var path = prefix + property.Name;
                yield return path;
                foreach (var nested in NavigationPaths(entity, path + ".", seen.Concat(new[] { entity }).ToArray(), false))
                    yield return nested;
            }
        }
    }
}
