/*
 * Reads an optional constant out of an Autofac parameter list, falling back to a caller-supplied
 * default. TypedAs limits the search to TypedParameter entries declared with exactly type T, and
 * ConstantValue returns the first matching value. For example, a list holding
 * TypedParameter(typeof(bool), true) makes TypedAs(false) return true, and an empty list returns
 * false.
 */
using Autofac;
using Autofac.Core;
using Autofac.Core.Activators.Delegate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DorriNo.Common.Client
{
    /// <summary>
    /// Autofac extension methods
    /// </summary>
    internal static class AutofacExtension
    {
        public static T TypedAs<T>(this IEnumerable<Parameter> parameters, T defaultValue)
        {
            if (parameters == null) throw new System.ArgumentNullException("parameters");
            return ConstantValue<TypedParameter, T>(parameters, c => c.Type == typeof(T), defaultValue);
        }

        private static TValue ConstantValue<TParameter, TValue>(IEnumerable<Parameter> parameters, Func<TParameter, bool> predicate, TValue defaultValue)
    where TParameter : ConstantParameter
        {
            if (parameters == null) throw new System.ArgumentNullException("parameters");
            if (predicate == null) throw new System.ArgumentNullException("predicate");
            if (!parameters.OfType<TParameter>().Where(predicate).Select(p => p.Value).Cast<TValue>().Any())
                return defaultValue;
            return parameters.OfType<TParameter>().Where(predicate).Select(p => p.Value).Cast<TValue>().First();
        }
    }
}
