using System.Windows;

namespace ObteTia
{
    /// <summary>
    /// Tells that the created document was saved to the Downloads folder, with OK.
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        public CustomMessageBox()
        {
            InitializeComponent();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
