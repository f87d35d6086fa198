/*
 * Declares the blob repository service's configuration properties by realm, key and a third value.
 * On Preload it loads the base realms first and then the BlobRepositoryService realm.
 */
using ConfigurationService.Client;

namespace BlobRepositoryService {
  public class AppProperties : AppPropertiesBase {
    public static readonly PropertyDescriptor ServiceBaseUrl = new PropertyDescriptor("BlobRepositoryService", "BaseUrl", "https://*:8086");
    /// <summary>The database of the repository named Default.</summary>
    public static readonly PropertyDescriptor DefaultConnectionString = new PropertyDescriptor("BlobRepositoryService", "DefaultConnectionString", "");
    // The same property as MeasurementService.AppProperties.SpecStoreTenant.
    public static readonly PropertyDescriptor SpecStoreTenant = new PropertyDescriptor("MeasurementService", "SpecStoreTenant", "jalmetix.com");

    /// <summary>
    /// Program sets this before the host starts, and Startup and the container registrations read
    /// it.
    /// </summary>
    public static AppPropertiesBase Instance { get; set; }

    public override void Preload(bool invalidateCache = false) {
      base.Preload(invalidateCache);
      LoadRealm("BlobRepositoryService", true);
    }
  }
}
