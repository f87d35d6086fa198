/*
 * Summarizes a category as its id, its name and a count of its items.
 */
namespace MeasurementService.Dto
{
    public class CategoryDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int ItemCount { get; set; }
    }
}
