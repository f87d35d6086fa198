/*
 * Names comparison operators, from equality and ordering to substring, prefix, suffix and bitwise
 * tests.
 */
using System.Linq.Expressions;

namespace MeasurementService.Helpers
{
    public enum Op
    {
        Equals,
        NotEquals,
        GreaterThan,
        LessThan,
        GreaterThanOrEqual,
        LessThanOrEqual,
        Contains,
        NotContains,
        StartsWith,
        EndsWith,
        BitwiseContains
    }
}
