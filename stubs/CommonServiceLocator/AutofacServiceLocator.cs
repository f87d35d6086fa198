// Stand-in for Autofac.Extras.CommonServiceLocator's AutofacServiceLocator: resolves from an Autofac container.
using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;

namespace Autofac.Extras.CommonServiceLocator
{
    public class AutofacServiceLocator : ServiceLocatorImplBase
    {
        private readonly IComponentContext container;

        public AutofacServiceLocator(IComponentContext container)
        {
            this.container = container ?? throw new ArgumentNullException(nameof(container));
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return key == null ? container.Resolve(serviceType) : container.ResolveNamed(key, serviceType);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            var enumerableType = typeof(IEnumerable<>).MakeGenericType(serviceType);
            return ((IEnumerable<object>)container.Resolve(enumerableType)).ToArray();
        }
    }
}
