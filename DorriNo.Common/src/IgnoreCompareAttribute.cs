using System;

namespace DorriNo.Common
{
    /// <summary>
    /// Marks a property that object comparisons (CompareNETObjects AttributesToIgnore) leave out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class IgnoreCompareAttribute : Attribute
    {
    }
}
