/*
 * Empty MVVM Light view model that ViewModelLocator registers and exposes as Main.
 */
namespace DorriNo.StandaloneApp.ViewModel
{
    using GalaSoft.MvvmLight;

    public class MainViewModel : ViewModelBase
    {
        public MainViewModel()
        {
        }
    }
}
