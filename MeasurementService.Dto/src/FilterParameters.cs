/*
 * Holds paging fields, which FilterParameters extends with ordering and filter text. Length
 * defaults to int.MaxValue and FromIndex to 0, so unset paging starts at the first item with the
 * largest possible length.
 */
namespace MeasurementService.Dto
{
    public class PaginationParameters
    {
        public int Length { get; set; } = int.MaxValue;
        public int FromIndex { get; set; }
    }

    public class FilterParameters : PaginationParameters
    {
        public string OrderBy { get; set; }
        public bool OrderByDesc { get; set; }
        public string Filter { get; set; }
    }
}
