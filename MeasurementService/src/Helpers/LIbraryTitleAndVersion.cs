/*
 * Formats a title, appending ".<version>" when a version is set; for example, "Lib" with 3 gives
 * "Lib.3".
 */
namespace MeasurementService.Helpers
{
    internal class LibraryTitleAndVersion
    {
        public string Title { get; set; }
        public int? Version { get; set; }

        public override string ToString()
        {
            if (Version.HasValue)
                return $"{Title}.{Version}";
            return Title;
        }
    }
}
