using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace DorriNo.Common.Json
{
    /// <summary>
    /// A response body holding the value as JSON (application/json, UTF-8).
    /// </summary>
    public class JsonContent : StringContent
    {
        public JsonContent(object value) : base(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json")
        {
        }
    }
}
