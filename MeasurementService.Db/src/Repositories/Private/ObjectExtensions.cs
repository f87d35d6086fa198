/*
 * Makes a deep copy by sending the object through a JSON string and back with Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace MeasurementService.Db.Repositories.Private
{
  public static class ObjectExtensions
  {
    public static T CloneJson<T>(this T source)
    {
      // Don't serialize a null object, simply return the default for that object
      if (ReferenceEquals(source, null))
      {
        return default(T);
      }

      // Reference loops are skipped rather than throwing, so cyclic links are missing from the
      // copy.
      var jsonSerializerSettingsForSerialize =
        new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };
      var serializedObj = JsonConvert.SerializeObject(source, jsonSerializerSettingsForSerialize);

      // Replace assigns fresh collections instead of appending to ones the constructor already
      // filled, which avoids duplicate entries.
      var jsonSerializerSettingsForDeserialize = new JsonSerializerSettings
      {
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
      };
      return JsonConvert.DeserializeObject<T>(serializedObj, jsonSerializerSettingsForDeserialize);
    }
  }
}
