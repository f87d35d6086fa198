/*
 * Turns an OWIN response into an error: it sets the status code, then writes a JSON object whose
 * only property, Message, carries the text.
 */
using System.Net;

using Microsoft.Owin;

using Newtonsoft.Json.Linq;

namespace DorriNo.Common.Web.Extensions
{
    public static class OwinContextExtensions
    {
        public static void SetError(this IOwinContext owinContext, HttpStatusCode statusCode, string message)
        {
            owinContext.Response.StatusCode = (int)statusCode;

            var e = new JObject();
            e["Message"] = message;

            owinContext.Response.Write(e.ToString());
        }
    }
}
