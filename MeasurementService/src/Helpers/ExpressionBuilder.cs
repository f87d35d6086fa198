/*
 * Turns a list of Filter objects into a predicate lambda over T. The public entry creates one
 * parameter "t". The list walker folds each filter, or recursively its SubFilters, into one
 * expression. The leaf builder resolves a dotted property path, converts the value and applies the
 * operation. It writes the converted value back into Filter.Value, so the call changes the
 * caller's filters.
 */
namespace MeasurementService.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Reflection;

    public static class ExpressionBuilder
    {
        /// <summary>
        /// Found by name and parameter type: Mono's string has more Contains overloads than .NET Framework's.
        /// </summary>
        private static readonly MethodInfo ContainsMethod = typeof(string).GetMethod("Contains", new[] { typeof(string) });

        private static readonly MethodInfo StartsWithMethod =
            typeof(string).GetMethod("StartsWith", new[] { typeof(string) });

        private static readonly MethodInfo EndsWithMethod = typeof(string).GetMethod("EndsWith", new[] { typeof(string) });

        public static Expression<Func<T, bool>> GetExpression<T>(IList<Filter> filters)
        {
            // An empty list yields null instead of a lambda that is always true.
            if (filters.Count == 0)
                return null;

            var param = Expression.Parameter(typeof(T), "t");

            return Expression.Lambda<Func<T, bool>>(GetExpression<T>(filters, param), param);
        }

        private static Expression GetExpression<T>(IList<Filter> filters, ParameterExpression param)
        {
            Expression result = null;
            foreach(var filter in filters)
            {
                Expression exp;
                if (filter.SubFilters != null)
                {
                    exp = GetExpression<T>(filter.SubFilters, param);
                }
                else
                {
                    exp = GetExpression<T>(param, filter);
                }

                if (result == null)
                {
                    result = exp;
                }
                else
                {
                    // Filters are joined strictly left to right, with no precedence: each filter's
                    // Or flag decides how it joins everything before it, so A, B(Or), C(And)
                    // becomes (A || B) && C. The Or flag of the first filter is never read.
                    result = filter.Or ? Expression.OrElse(result, exp) : Expression.AndAlso(result, exp);
                }
            }

            return result;
        }

        private static Expression GetExpression<T>(ParameterExpression param, Filter filter)
        {
            // A dotted name walks nested properties; for example, "Owner.Name" becomes
            // t.Owner.Name, and type ends as the last property's type. An unknown name makes
            // GetProperty return null, and Expression.Property then throws.
            var props = filter.PropertyName.Split('.');
            Type type = typeof(T);
            Expression exprParam = param;
            foreach (string prop in props)
            {
                PropertyInfo pi = type.GetProperty(prop);
                exprParam = Expression.Property(exprParam, pi);
                type = pi.PropertyType;
            }

            // Converts the value to the property's type so that the constant below matches it;
            // Expression.Equal and the other comparisons throw for operands of different types,
            // such as a long against an int property.
            if (type == typeof(string))
            {
                filter.Value = Convert.ToString(filter.Value);
            }
            else if ((type == typeof(int) || type == typeof(int?)) && !(filter.Value is int))
            {
                filter.Value = Convert.ChangeType(filter.Value, TypeCode.Int32);
            }
            else if (type.IsEnum)
            {
                // Enum.ToObject accepts the underlying number; for example, 2 becomes the member
                // whose value is 2.
                filter.Value = Enum.ToObject(type, filter.Value);
            }
            else if (type == typeof(DateTimeOffset))
            {
                //comment: https://stackoverflow.com/questions/30803465/sql-expression-with-datetimeoffset
                filter.Value = new DateTimeOffset((DateTime) filter.Value);
            }

            //expression value
            var value = Expression.Constant(filter.Value);

            Expression body = null;

            var nullableUnderlying = false;
            // Handle nullable types
            Expression propValue = exprParam;
            // For a Nullable<X> property, the comparison reads .Value so that both operands are X;
            // the null guard added below keeps .Value from being read when the property is null.
            if (Nullable.GetUnderlyingType(type) != null)
            {
                var pi = type.GetProperty("Value");
                propValue = Expression.Property(propValue, pi);
                nullableUnderlying = true;
            }

            switch (filter.Operation)
            {
                case Op.Equals:
                    body = Expression.Equal(propValue, value);
                    break;
                case Op.NotEquals:
                    body = Expression.NotEqual(propValue, value);
                    break;
                case Op.GreaterThan:
                    body = Expression.GreaterThan(propValue, value);
                    break;
                case Op.GreaterThanOrEqual:
                    body = Expression.GreaterThanOrEqual(propValue, value);
                    break;
                case Op.LessThan:
                    body = Expression.LessThan(propValue, value);
                    break;
                case Op.LessThanOrEqual:
                    body = Expression.LessThanOrEqual(propValue, value);
                    break;
                case Op.BitwiseContains:
	                // True when the bitwise AND is non-zero, that is, when the two share any bit:
	                // 6 & 2 = 2 passes, and 4 & 2 = 0 fails.
	                body = Expression.NotEqual(
		                Expression.And(propValue, value),
		                Expression.Constant(0, propValue.Type));
	                break;
                case Op.Contains:
                    // A string method call needs a non-null target, so the null guard is switched
                    // on for this operation even for a plain string property.
                    nullableUnderlying = true;
                    body = Expression.Call( propValue, ContainsMethod, value);
                    break;
                case Op.NotContains:
                    nullableUnderlying = true;
                    body = Expression.Not(Expression.Call(propValue, ContainsMethod, value));
                    break;
                case Op.StartsWith:
                    nullableUnderlying = true;
                    body = Expression.Call(propValue, StartsWithMethod, value);
                    break;
                case Op.EndsWith:
                    nullableUnderlying = true;
                    body = Expression.Call(propValue, EndsWithMethod, value);
                    break;
            }

            if (nullableUnderlying)
            {
                // AndAlso short-circuits, so a null property makes the whole condition false
                // without evaluating the body; this includes NotContains.
                return Expression.AndAlso(
                    Expression.NotEqual(exprParam, Expression.Constant(null, type)),
                    body);
            }

            return body;
        }
    }
}
