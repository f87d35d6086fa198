namespace DorriNo.Common.Web.Errors
{
    /// <summary>
    /// How much detail a diagnostic output carries, as the indentation IJsonHelper.Serialize takes
    /// (MeasurementService's measurement controller logs its DTOs at High).
    /// </summary>
    public static class DebugLevel
    {
        public const int High = 2;
    }
}
