using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorriNo.Common.Autofac;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DorriNo.Common.Json
{
    [SingleInstance]
    public class JsonHelper : IJsonHelper
    {
        public string Serialize(object value, int indentation = 2)
        {
            using (var writer = new StringWriter())
            {
                Serialize(value, indentation, writer);
                // Serialize has already flushed the JSON writer, so the text is complete here.
                return writer.ToString();
            }
        }

        public void Serialize(string path, object value, int indentation = 2)
        {
            // Creates the file, or overwrites it if it exists, as UTF-8.
            using (var writer = File.CreateText(path))
            {
                Serialize(value, indentation, writer);
            }
        }

        /// <summary>
        /// Indentation 0 writes everything on one line.
        /// </summary>
        public void Serialize(object value, int indentation, TextWriter textWriter)
        {
            var jsonWriter = new JsonTextWriter(textWriter)
            {
                Formatting = indentation > 0 ? Formatting.Indented : Formatting.None,
                Indentation = indentation
            };
            JsonSerializer.CreateDefault().Serialize(jsonWriter, value);
            // The writer is flushed and not disposed, so the caller's TextWriter stays open.
            jsonWriter.Flush();
        }

        /// <summary>
        /// Turns parsed JSON (JObject, JArray, JValue) into plain dictionaries, lists and values;
        /// anything else is returned as it is.
        /// </summary>
        public object ToCollections(object data)
        {
            switch (data)
            {
                case JObject o:
                    // JObject property names are unique, so ToDictionary cannot hit a duplicate
                    // key.
                    return o.Properties().ToDictionary(p => p.Name, p => ToCollections(p.Value));
                case JArray a:
                    return a.Select(ToCollections).ToList();
                case JValue v:
                    // Gives the raw CLR value, which may be null.
                    return v.Value;
                default:
                    return data;
            }
        }
    }
}
