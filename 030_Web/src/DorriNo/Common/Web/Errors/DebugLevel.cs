namespace DorriNo.Common.Web.Errors
{
    /// <summary>
    /// How much detail a diagnostic output carries (017's measurement controller logged its DTOs
    /// at High).
    /// </summary>
    public enum DebugLevel
    {
        High
    }
}
