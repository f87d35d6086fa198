/*
 * A single-precision X,Y pair; lists of these form the point series in the other DTOs.
 */
namespace MeasurementService.Dto
{
    public class PointDto
    {
        public float X { get; set; }
        public float Y { get; set; }
    }
}
