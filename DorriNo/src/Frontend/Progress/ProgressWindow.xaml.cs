/*
 * A plain WPF window that can refuse to close: while PreventClosing is true, every close attempt,
 * including from the title bar, is cancelled.
 */
using System.ComponentModel;
using System.Windows;

namespace DorriNo.StandaloneApp.Frontend.Progress
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml
    /// </summary>
    public partial class ProgressWindow : Window
    {
        public ProgressWindow()
        {
            InitializeComponent();
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (PreventClosing)
            {
                e.Cancel = true;
            }
        }

        public bool PreventClosing { get; set; }
    }
}
