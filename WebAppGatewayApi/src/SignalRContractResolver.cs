using System;
using Microsoft.AspNet.SignalR;
using Newtonsoft.Json.Serialization;

namespace WebAppGatewayApi
{
    /// <summary>
    /// Writes the gateway's types to browsers in camelCase, like its Web API answers; SignalR's
    /// own types keep their default names.
    /// </summary>
    public class SignalRContractResolver : IContractResolver
    {
        private readonly IContractResolver camelCaseResolver = new CamelCasePropertyNamesContractResolver();
        private readonly IContractResolver defaultResolver = new DefaultContractResolver();

        public JsonContract ResolveContract(Type type)
        {
            return type.Assembly == typeof(GlobalHost).Assembly ? defaultResolver.ResolveContract(type) : camelCaseResolver.ResolveContract(type);
        }
    }
}
