/*
 * Tells Indicator-originated settings (0) apart from User-originated ones (1) for UpdateSettings.
 */
namespace RalvoRix.Services
{
    public enum SettingsSource
    {
        Indicator = 0,
        User = 1,
    }
}
