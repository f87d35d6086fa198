// Stand-in for Owin and Microsoft.Owin: the application builder, its pipeline and Map.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Owin;

namespace Owin
{
    /// <summary>
    /// Has only Properties and Use, unlike the Owin interface, which also declares Build and New.
    /// </summary>
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }

        /// <summary>
        /// middleware is an OwinMiddleware type (built with the next stage, then args) or a
        /// Func&lt;OwinMiddleware, OwinMiddleware&gt;.
        /// </summary>
        IAppBuilder Use(object middleware, params object[] args);
    }

    public static class MapExtensions
    {
        /// <summary>
        /// Requests whose path starts with the segment pathMatch run the branch, with pathMatch
        /// moved from Path to PathBase. The branch gets a copy of the properties, so what a branch
        /// registers does not reach its siblings.
        /// </summary>
        public static IAppBuilder Map(this IAppBuilder app, string pathMatch, Action<IAppBuilder> configuration)
        {
            var branch = new AppBuilder(new Dictionary<string, object>(app.Properties));
            configuration(branch);
            var entry = branch.Build();
            // A trailing slash on pathMatch is trimmed here, where Microsoft.Owin's Map throws
            // ArgumentException for it. This stub also takes a string instead of a PathString.
            return app.Use(new Func<OwinMiddleware, OwinMiddleware>(next => new MapMiddleware(next, pathMatch.TrimEnd('/'), entry)));
        }
    }

    internal class AppBuilder : IAppBuilder
    {
        private readonly List<Func<OwinMiddleware, OwinMiddleware>> stages = new List<Func<OwinMiddleware, OwinMiddleware>>();

        public AppBuilder(IDictionary<string, object> properties)
        {
            Properties = properties;
        }

        public IDictionary<string, object> Properties { get; }

        public IAppBuilder Use(object middleware, params object[] args)
        {
            var type = middleware as Type;
            // Only a Type or this exact delegate type is accepted, and any other object fails the
            // cast. Katana's builder also converts other delegate signatures.
            stages.Add(type == null
                ? (Func<OwinMiddleware, OwinMiddleware>)middleware
                : next => (OwinMiddleware)Activator.CreateInstance(type, new object[] { next }.Concat(args).ToArray()));
            return this;
        }

        public OwinMiddleware Build()
        {
            OwinMiddleware next = new NotFoundMiddleware();
            for (var i = stages.Count - 1; i >= 0; i--)
            {
                next = stages[i](next);
            }
            return next;
        }

        private class NotFoundMiddleware : OwinMiddleware
        {
            public NotFoundMiddleware() : base(null) { }

            public override Task Invoke(IOwinContext context)
            {
                context.Response.StatusCode = 404;
                return Task.CompletedTask;
            }
        }
    }

    internal class MapMiddleware : OwinMiddleware
    {
        private readonly string pathMatch;
        private readonly OwinMiddleware branch;

        public MapMiddleware(OwinMiddleware next, string pathMatch, OwinMiddleware branch) : base(next)
        {
            this.pathMatch = pathMatch;
            this.branch = branch;
        }

        public override async Task Invoke(IOwinContext context)
        {
            var request = context.Request;
            var path = request.Path.Value;
            if (!path.StartsWith(pathMatch, StringComparison.OrdinalIgnoreCase) || (path.Length > pathMatch.Length && path[pathMatch.Length] != '/'))
            {
                await Next.Invoke(context);
                return;
            }

            var pathBase = request.PathBase;
            request.PathBase = new PathString(pathBase.Value + path.Substring(0, pathMatch.Length));
            request.Path = new PathString(path.Substring(pathMatch.Length));
            try
            {
                await branch.Invoke(context);
            }
            finally
            {
                request.PathBase = pathBase;
                request.Path = new PathString(path);
            }
        }
    }
}
