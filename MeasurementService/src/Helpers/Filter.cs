/*
 * A single condition, or a group when SubFilters is set; Or sets how it joins the filters before
 * it.
 */
using System.Collections.Generic;

namespace MeasurementService.Helpers
{
    public class Filter
    {
        public string PropertyName { get; set; }
        public Op Operation { get; set; }
        public object Value { get; set; }
        public bool Or;
        public IList<Filter> SubFilters;
    }
}
