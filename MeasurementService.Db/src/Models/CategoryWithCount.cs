/*
 * Holds an identifier, a name and an item count as one plain record.
 */
namespace MeasurementService.Db.Models
{
  public class CategoryWithCount
  {
    public string Id { get; set; }

    public string Name { get; set; }

    public int ItemCount { get; set; }
  }
}
