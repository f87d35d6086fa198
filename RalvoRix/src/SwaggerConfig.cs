using DorriNo.Common.Web.Swagger;
using System;
using System.IO;
using System.Web.Http;

namespace RalvoRix
{
	public class SwaggerConfig
	{
		public static void Register(HttpConfiguration config)
		{
			SwaggerUtil.EnableSwagger(config, "RalvoRix API", "Internal DorriNo micro-service.", GetXmlCommentsPath("RalvoRix.xml"), GetXmlCommentsPath("RalvoRix.Dto.xml"));
		}

		private static string GetXmlCommentsPath(string name)
		{
			// Self-hosted: the XML documentation files sit beside the program, in the application base
			// directory.
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
		}
	}
}
