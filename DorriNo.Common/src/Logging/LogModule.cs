using System.Linq;
using Autofac;
using Autofac.Core;
using log4net;

namespace DorriNo.Common.Logging
{
    /// <summary>
    /// Found by RegisterAllAttributedTypes (includeModules): every component that asks for an ILog
    /// gets the logger named after its own type; ILog resolved directly gets the "DorriNo" logger.
    /// </summary>
    public class LogModule : global::Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.Register(c => LogManager.GetLogger("DorriNo")).As<ILog>();
        }

        protected override void AttachToComponentRegistration(IComponentRegistry componentRegistry, IComponentRegistration registration)
        {
            registration.Preparing += (sender, e) =>
            {
                e.Parameters = e.Parameters.Union(new[]
                {
                    new ResolvedParameter((p, c) => p.ParameterType == typeof(ILog),
                        (p, c) => LogManager.GetLogger(p.Member.DeclaringType))
                });
            };
        }
    }
}
