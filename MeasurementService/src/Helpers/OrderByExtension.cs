/*
 * Adds LINQ ordering extensions that take the sort key as a property-name string, which may be a
 * dotted path such as "Customer.Name". Each public method passes the name of its Queryable
 * counterpart to ApplyOrder. ApplyOrder builds the lambda x => x.Customer.Name by reflection and
 * invokes that generic Queryable method, so the sort stays part of the query expression.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace MeasurementService.Helpers
{
    public static class OrderByExtension
    {
        public static IOrderedQueryable<T> OrderBy<T>(this IQueryable<T> source, string property)
        {
            return ApplyOrder(source, property, "OrderBy");
        }

        public static IOrderedQueryable<T> OrderByDescending<T>(this IQueryable<T> source, string property)
        {
            return ApplyOrder(source, property, "OrderByDescending");
        }

        public static IOrderedQueryable<T> ThenBy<T>(this IOrderedQueryable<T> source, string property)
        {
            return ApplyOrder(source, property, "ThenBy");
        }

        public static IOrderedQueryable<T> ThenByDescending<T>(this IOrderedQueryable<T> source, string property)
        {
            return ApplyOrder(source, property, "ThenByDescending");
        }

        private static IOrderedQueryable<T> ApplyOrder<T>(IQueryable<T> source, string property, string methodName)
        {
            string[] props = property.Split('.');
            Type type = typeof(T);
            ParameterExpression arg = Expression.Parameter(type, "x");
            Expression expr = arg;
            // Each segment is looked up on the previous segment's type; GetProperty is
            // case-sensitive and returns null for an unknown name, and Expression.Property then
            // throws.
            foreach (string prop in props)
            {
                // use reflection (not ComponentModel) to mirror LINQ
                PropertyInfo pi = type.GetProperty(prop);
                expr = Expression.Property(expr, pi);
                type = pi.PropertyType;
            }
            // The key type is the last segment's type, so "Customer.Name" gives Func<T, string>.
            Type delegateType = typeof(Func<,>).MakeGenericType(typeof(T), type);
            LambdaExpression lambda = Expression.Lambda(delegateType, expr, arg);

            // The two-parameter filter picks the (source, keySelector) overload and skips the one
            // that also takes an IComparer.
            object result = typeof(Queryable).GetMethods().Single(
                method => method.Name == methodName
                        && method.IsGenericMethodDefinition
                        && method.GetGenericArguments().Length == 2
                        && method.GetParameters().Length == 2)
                .MakeGenericMethod(typeof(T), type)
                .Invoke(null, new object[] { source, lambda });
            return (IOrderedQueryable<T>)result;
        }
    }
}
