/*
 * Converts each SubstanceDataType in a persistable collection to and from its enum name, so Custom
 * is stored as "Custom" and read back as Custom.
 */
using System;
using System.Collections.Generic;
using DorriNo.Common.Db;

namespace MeasurementService.Db.Data
{
    public class PersistableSubstanceDataTypeCollection : PersistableScalarCollection<SubstanceDataType>
    {
        public PersistableSubstanceDataTypeCollection() : base(null)
        { }

        public PersistableSubstanceDataTypeCollection(IEnumerable<SubstanceDataType> items = null) : base(items)
        { }

        protected override SubstanceDataType ConvertSingleValueToRuntime(string rawValue)
        {
            SubstanceDataType result;
            // Enum.TryParse here is case-sensitive and also accepts numeric text such as "1"; any
            // other value throws ArgumentException instead of falling back to a default.
            if (!Enum.TryParse(rawValue, out result))
            {
                throw new ArgumentException("SubstanceDataType is not valid.");
            }

            return result;
        }

        protected override string ConvertSingleValueToPersistable(SubstanceDataType value)
        {
            return value.ToString();
        }
    }
}
