using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using DorriNo.Common.Csv;

namespace DorriNo.Common.Db
{
    /// <summary>
    /// A list of scalar values stored in one column (SerializedValue, an EF complex type property)
    /// as a CSV line with the collection's separator.
    /// </summary>
    [ComplexType]
    public abstract class PersistableScalarCollection<T> : ICollection<T>
    {
        private readonly List<T> items;

        protected PersistableScalarCollection(IEnumerable<T> items)
        {
            // A null source gives an empty list. Items are copied, so later changes to the source
            // are not seen.
            this.items = items?.ToList() ?? new List<T>();
        }

        protected virtual string ValueSeparator => ",";

        /// <summary>
        /// Override to accept extra separators when parsing. Writing always uses ValueSeparator.
        /// </summary>
        protected virtual string[] ValueSeparators => new[] { ValueSeparator };

        public string SerializedValue
        {
            // An empty collection persists as null, not as an empty string. The setter treats both
            // null and empty as no items.
            get => items.Count == 0 ? null : CsvHelper.Generate(items.Select(ConvertSingleValueToPersistable), ValueSeparator);
            set
            {
                // Assigning replaces the contents rather than appending.
                items.Clear();
                if (!string.IsNullOrEmpty(value))
                    items.AddRange(CsvHelper.Parse(value, ValueSeparators).Select(ConvertSingleValueToRuntime));
            }
        }

        protected abstract T ConvertSingleValueToRuntime(string rawValue);

        protected abstract string ConvertSingleValueToPersistable(T value);

        public int Count => items.Count;

        public bool IsReadOnly => false;

        public void Add(T item) => items.Add(item);

        public void Clear() => items.Clear();

        public bool Contains(T item) => items.Contains(item);

        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);

        public bool Remove(T item) => items.Remove(item);

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
