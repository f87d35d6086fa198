/*
 * Declares a service interface with no members, so implementers provide nothing.
 */
namespace MeasurementService.Services
{
    public interface IResultFileExportService
    {
    }
}
