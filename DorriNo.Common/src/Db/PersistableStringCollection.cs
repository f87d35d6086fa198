using System.Collections.Generic;

namespace DorriNo.Common.Db
{
    public class PersistableStringCollection : PersistableScalarCollection<string>
    {
        /// <summary>
        /// Parameterless constructor for EF to materialise the complex type. It starts empty.
        /// </summary>
        public PersistableStringCollection() : base(null)
        {
        }

        public PersistableStringCollection(IEnumerable<string> items) : base(items)
        {
        }

        protected override string ConvertSingleValueToRuntime(string rawValue) => rawValue;

        protected override string ConvertSingleValueToPersistable(string value) => value;
    }
}
