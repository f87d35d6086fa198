/*
 * Code-behind for the system report dialog window; it only loads its XAML layout.
 */
using System.Windows;
using DorriNo.StandaloneApp.Frontend.SystemReport;

namespace DorriNo.StandaloneApp.Frontend.SystemReport
{
    public partial class SystemReportWindow : Window
    {
        public SystemReportWindow()
        {
            InitializeComponent();
        }
    }
}
