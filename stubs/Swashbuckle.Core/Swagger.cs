// Stand-in for Swashbuckle.Core: serves a Swagger 2.0 API description built from Web API's ApiExplorer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Description;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Swashbuckle.Swagger.Annotations;

namespace Swashbuckle.Application
{
    public static class HttpConfigurationExtensions
    {
        public static void EnableSwagger(this HttpConfiguration httpConfig, Action<SwaggerDocsConfig> configure)
        {
            EnableSwagger(httpConfig, "swagger/docs/{apiVersion}", configure);
        }

        /// <summary>routeTemplate holds {apiVersion}; the description is served there as JSON.</summary>
        public static void EnableSwagger(this HttpConfiguration httpConfig, string routeTemplate, Action<SwaggerDocsConfig> configure)
        {
            var docs = new SwaggerDocsConfig();
            configure(docs);
            httpConfig.Routes.MapHttpRoute("swagger_docs" + routeTemplate, routeTemplate, null, null, new SwaggerDocsHandler(httpConfig, docs));
        }
    }

    public class SwaggerDocsConfig
    {
        internal JObject Info { get; private set; } = new JObject { ["version"] = "v1", ["title"] = "API" };
        internal List<string> XmlCommentsPaths { get; } = new List<string>();

        public InfoBuilder SingleApiVersion(string version, string title)
        {
            Info = new JObject { ["version"] = version, ["title"] = title };
            return new InfoBuilder(Info);
        }

        /// <summary>Summaries and parameter texts of the actions come from this XML documentation file.</summary>
        public void IncludeXmlComments(string filePath)
        {
            XmlCommentsPaths.Add(filePath);
        }
    }

    public class InfoBuilder
    {
        private readonly JObject info;

        internal InfoBuilder(JObject info)
        {
            this.info = info;
        }

        public InfoBuilder Description(string description)
        {
            info["description"] = description;
            return this;
        }
    }

    internal class SwaggerDocsHandler : HttpMessageHandler
    {
        private readonly HttpConfiguration config;
        private readonly SwaggerDocsConfig docs;

        public SwaggerDocsHandler(HttpConfiguration config, SwaggerDocsConfig docs)
        {
            this.config = config;
            this.docs = docs;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if ((string)request.GetRouteData().Values["apiVersion"] != (string)docs.Info["version"])
            {
                return Task.FromResult(request.CreateResponse(HttpStatusCode.NotFound));
            }

            var comments = docs.XmlCommentsPaths.SelectMany(p => XDocument.Load(p).Descendants("member"))
                .GroupBy(m => (string)m.Attribute("name")).ToDictionary(g => g.Key, g => g.First());
            var paths = new JObject();
            foreach (var api in config.Services.GetApiExplorer().ApiDescriptions)
            {
                var path = "/" + api.RelativePath.Split('?')[0];
                var item = (JObject)(paths[path] ?? (paths[path] = new JObject()));
                item[api.HttpMethod.Method.ToLowerInvariant()] = Operation(api, path, comments);
            }
            var document = new JObject
            {
                ["swagger"] = "2.0",
                ["info"] = docs.Info,
                ["host"] = request.RequestUri.Authority,
                ["basePath"] = request.GetRequestContext().VirtualPathRoot,
                ["schemes"] = new JArray(request.RequestUri.Scheme),
                ["paths"] = paths
            };
            return Task.FromResult(new HttpResponseMessage { Content = new StringContent(document.ToString(), Encoding.UTF8, "application/json") });
        }

        private static JObject Operation(ApiDescription api, string path, Dictionary<string, XElement> comments)
        {
            var controller = api.ActionDescriptor.ControllerDescriptor.ControllerName;
            var method = (api.ActionDescriptor as ReflectedHttpActionDescriptor)?.MethodInfo;
            XElement member = null;
            if (method != null)
            {
                var parameterTypes = method.GetParameters().Select(p => DocName(p.ParameterType)).ToArray();
                comments.TryGetValue("M:" + DocName(method.DeclaringType) + "." + method.Name + (parameterTypes.Length == 0 ? "" : "(" + string.Join(",", parameterTypes) + ")"), out member);
            }

            var operation = new JObject { ["tags"] = new JArray(controller), ["operationId"] = controller + "_" + api.ActionDescriptor.ActionName };
            if (member?.Element("summary") != null)
            {
                operation["summary"] = member.Element("summary").Value.Trim();
            }

            var parameters = new JArray();
            foreach (var p in api.ParameterDescriptions)
            {
                var where = p.Source == ApiParameterSource.FromBody ? "body" : path.Contains("{" + p.Name + "}") ? "path" : "query";
                var parameter = new JObject { ["name"] = p.Name, ["in"] = where, ["required"] = where == "path" || p.ParameterDescriptor?.IsOptional == false };
                var text = member?.Elements("param").FirstOrDefault(e => (string)e.Attribute("name") == p.Name)?.Value.Trim();
                if (text != null)
                {
                    parameter["description"] = text;
                }
                var schema = Schema(p.ParameterDescriptor?.ParameterType ?? typeof(string));
                if (where == "body")
                {
                    parameter["schema"] = schema;
                }
                else
                {
                    parameter.Merge(schema);
                }
                parameters.Add(parameter);
            }
            operation["parameters"] = parameters;

            var type = api.ResponseDescription.ResponseType ?? api.ResponseDescription.DeclaredType;
            var ok = new JObject { ["description"] = "OK" };
            if (type != null && type != typeof(void) && type != typeof(HttpResponseMessage) && !typeof(IHttpActionResult).IsAssignableFrom(type))
            {
                ok["schema"] = Schema(type);
            }
            var responses = new JObject { ["200"] = ok };
            foreach (var response in method?.GetCustomAttributes<SwaggerResponseAttribute>() ?? Enumerable.Empty<SwaggerResponseAttribute>())
            {
                responses[((int)response.StatusCode).ToString()] = new JObject { ["description"] = response.Description ?? response.StatusCode.ToString() };
            }
            operation["responses"] = responses;
            return operation;
        }

        private static JObject Schema(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            var name = type == typeof(bool) ? "boolean"
                : type == typeof(float) || type == typeof(double) || type == typeof(decimal) ? "number"
                : type.IsPrimitive && type != typeof(char) ? "integer"
                : type == typeof(string) || type == typeof(char) || type.IsEnum || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(Guid) || type == typeof(TimeSpan) ? "string"
                : null;
            if (name != null)
            {
                return new JObject { ["type"] = name };
            }
            var element = type.IsArray ? type.GetElementType()
                : new[] { type }.Concat(type.GetInterfaces()).FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];
            // A JToken is an IEnumerable<JToken>: a type enumerating itself is an object, not an array of it.
            return element == null || element == type ? new JObject { ["type"] = "object" } : new JObject { ["type"] = "array", ["items"] = Schema(element) };
        }

        /// <summary>A type as the C# compiler names it in XML documentation member ids.</summary>
        private static string DocName(Type type)
        {
            return type.IsGenericType
                ? type.GetGenericTypeDefinition().FullName.Split('`')[0].Replace('+', '.') + "{" + string.Join(",", type.GetGenericArguments().Select(DocName)) + "}"
                : type.FullName.Replace('+', '.');
        }
    }
}
