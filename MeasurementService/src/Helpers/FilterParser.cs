using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace MeasurementService.Helpers
{
    public class FilterParser
    {
        /// <summary>
        /// Optional mapping from the property name in the JSON to a column name; when null, names
        /// are kept as they appear in the JSON.
        /// </summary>
        private readonly Func<string, string> columnMapper;

        public FilterParser(Func<string, string> columnMapper)
        {
            this.columnMapper = columnMapper;
        }

        public IList<Filter> ParseFilter(string filter)
        {
            // The text is deserialized without a target type, so the recursive overload walks the
            // resulting JSON tokens through dynamic access.
            dynamic dynJson = JsonConvert.DeserializeObject(filter);
            return ParseFilter(dynJson);
        }

        /// <summary>
        /// Walks the sibling tokens of one array and returns one Filter for each condition or
        /// nested group, in order.
        /// </summary>
        private IList<Filter> ParseFilter(dynamic dynJson)
        {
            var filters = new List<Filter>();

            dynamic firstFilter = dynJson.First;
            var or = false;

            while (firstFilter != null)
            {
                Filter filterToAdd;

                // A token with children is treated as a nested group and parsed recursively; a
                // group with exactly one result is unwrapped, so [["a","=",1]] gives the same
                // filter as ["a","=",1].
                if (firstFilter.HasValues)
                {
                    IList<Filter> filters2 = ParseFilter(firstFilter);

                    if (filters2.Count == 1)
                    {
                        filterToAdd = filters2.First();
                    }
                    else
                    {
                        filterToAdd = new Filter();
                        filterToAdd.SubFilters = filters2;
                    }
                }
                else
                {
                    // A leaf condition uses three consecutive tokens (property, operator, value),
                    // so the cursor ends on the value token.
                    filterToAdd = new Filter();
                    filterToAdd.PropertyName = (string)firstFilter.Value;
                    if (columnMapper != null)
                    {
                        filterToAdd.PropertyName = columnMapper(filterToAdd.PropertyName);
                    }

                    firstFilter = firstFilter.Next;
                    filterToAdd.Operation = ParseOperation(firstFilter.Value);

                    firstFilter = firstFilter.Next;
                    filterToAdd.Value = firstFilter.Value;
                }

                // Holds the connector that came before this filter, so the first filter always
                // gets false.
                filterToAdd.Or = or;
                filters.Add(filterToAdd);

                firstFilter = firstFilter.Next;

                if (firstFilter != null)
                {
                    // Any connector other than "or" counts as and; for example,
                    // ["a","=",1,"or","b","=",2] gives a with Or false and b with Or true.
                    or = firstFilter.Value == "or";
                    firstFilter = firstFilter.Next;
                }
            }
            return filters;
        }

        /// <summary>
        /// An unrecognized operator string falls back to Equals instead of failing.
        /// </summary>
        private Op ParseOperation(string value)
        {
            switch (value)
            {
                case "=":
                    return Op.Equals;
                case "<>":
                    return Op.NotEquals;
                case ">":
                    return Op.GreaterThan;
                case ">=":
                    return Op.GreaterThanOrEqual;
                case "<":
                    return Op.LessThan;
                case "<=":
                    return Op.LessThanOrEqual;
                case "startswith":
                    return Op.StartsWith;
                case "endswith":
                    return Op.EndsWith;
                case "contains":
                    return Op.Contains;
                case "notcontains":
                    return Op.NotContains;
                case "&":
                    return Op.BitwiseContains;
                default:
                    return Op.Equals;
            }
        }
    }
}
