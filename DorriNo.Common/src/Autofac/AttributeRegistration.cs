/*
 * Scans the given assemblies for classes marked with one of three lifetime attributes and
 * registers each class with Autofac under the matching lifetime, both as its own type and as every
 * interface it implements. Each attribute gets its own scan, and Autofac modules found in the same
 * assemblies are registered last when includeModules is true.
 */
using System;
using System.Reflection;
using Autofac;
using Autofac.Builder;

namespace DorriNo.Common.Autofac
{
    /// <summary>
    /// Because Inherited is false, only a class that carries the attribute itself is matched, not
    /// its subclasses.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class InstancePerRequestAttribute : Attribute
    {
    }
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class SingleInstanceAttribute : Attribute
    {
    }
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class InstancePerDependencyAttribute : Attribute
    {
    }

    public static class AutofacRegistrationExtension
    {
        /// <summary>
        /// RegisterAssemblyTypes(assemblies).<see cref="InstancePerRequestAttribute"/> (has to be a parallel scope)
        ///-RegisterAssemblyTypes(assemblies).<see cref="SingleInstanceAttribute"/>.SingleInstance()
        ///-RegisterAssemblyTypes(assemblies).<see cref="InstancePerDependencyAttribute"/>.InstancePerDependency();
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="assemblies"></param>
        public static void RegisterAllAttributedTypes(this ContainerBuilder builder, System.Reflection.Assembly[] assemblies, bool includeModules = true)
        {
            IRegistrationBuilder<object, global::Autofac.Features.Scanning.ScanningActivatorData, DynamicRegistrationStyle>
                registration;
            registration = builder.RegisterAssemblyTypes(assemblies)
                .Where(t => t.IsDefined(typeof(InstancePerRequestAttribute)));
            // A request-scoped component resolves only inside a lifetime scope tagged for a
            // request, so resolving it from the root container fails.
            registration.AsSelf().AsImplementedInterfaces().InstancePerRequest();


            // A class with more than one of these attributes is registered once per attribute;
            // Autofac serves the last registration by default, so InstancePerDependency wins.
            registration = builder.RegisterAssemblyTypes(assemblies)
                .Where(t => t.IsDefined(typeof(SingleInstanceAttribute)));
            registration.AsSelf().AsImplementedInterfaces().SingleInstance();


            registration = builder.RegisterAssemblyTypes(assemblies)
                .Where(t => t.IsDefined(typeof(InstancePerDependencyAttribute)));
            registration.AsSelf().AsImplementedInterfaces().InstancePerDependency();


            // Adds every Autofac module type found in the assemblies.
            if(includeModules)
                builder.RegisterAssemblyModules(assemblies);
        }
    }
}
