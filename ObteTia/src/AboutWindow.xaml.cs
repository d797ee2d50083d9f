using System.ComponentModel;
using System.Windows;
using ObteTia.Helpers;

namespace ObteTia
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml: the program's name and version
    /// </summary>
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// Fills in the name and version
        /// </summary>
        public AboutWindow()
        {
            InitializeComponent();
            txtProductName.Text = System.Convert.ToString(App.MinoZoResource["MinoZoPrintDriver"]);
            Title = "About " + txtProductName.Text;
            txtVersion.Text = "Version " + CommonHelper.GetVersionNumber();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The signed-in menu keeps one instance and shows it again, so an owned window is only
            // hidden. The signed-out menu's modal window has no owner and closes.
            if (Owner != null)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
