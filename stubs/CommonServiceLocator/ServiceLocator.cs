// Stand-in for CommonServiceLocator 1.3's ServiceLocator (namespace Microsoft.Practices.ServiceLocation), over the served 2.x locator interface that MvvmLight's SimpleIoc implements.
using System;

namespace Microsoft.Practices.ServiceLocation
{
    public static class ServiceLocator
    {
        private static Func<CommonServiceLocator.IServiceLocator> currentProvider;

        public static CommonServiceLocator.IServiceLocator Current => currentProvider();

        public static void SetLocatorProvider(Func<CommonServiceLocator.IServiceLocator> newProvider)
        {
            currentProvider = newProvider;
        }
    }
}
