/*
 * Registers MainViewModel in MVVM Light's SimpleIoc and exposes it through the global service
 * locator.
 */
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.ServiceLocation;

namespace DorriNo.StandaloneApp.ViewModel
{
	public class ViewModelLocator
	{
		public ViewModelLocator()
		{
			// This replaces any provider set earlier, such as App's Autofac locator.
			ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

			SimpleIoc.Default.Register<MainViewModel>();
		}

	    public MainViewModel Main => ServiceLocator.Current.GetInstance<MainViewModel>();

		public static void Cleanup()
		{
		}
	}
}
