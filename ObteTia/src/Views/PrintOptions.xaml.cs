/*
 * Code-behind for a print options panel: the constructor sets each password field's show/hide
 * toggles to their starting state, and Cancel sends the hosting window to the tray.
 */
using ObteTia.Helpers;
using ObteTia.PInvokeRestAPI;
using System.Windows;
using System.Windows.Controls;
using static ObteTia.Helpers.Constants;

namespace ObteTia.Views
{
    /// <summary>
    /// Interaction logic for PrintOptions.xaml
    /// </summary>
    public partial class PrintOptions : UserControl
    {
        public char passwordChar;
        public string txtPassword;
        public string txtPassword1;
        public string txtPasswordFileShare;
        public string txtPasswordFileShare1;
        public PrintOptions()
        {
            InitializeComponent();
            // Stores the mask character the user password box starts with.
            passwordChar = inpUserPassword.PasswordChar;
            // Only the show toggle of each password pair starts visible.
            ShowPassword.Visibility = Visibility.Visible;
            HidePassword.Visibility = Visibility.Collapsed;
            ShowPasswordFileShare.Visibility = Visibility.Visible;
            HidePasswordFileShare.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Cancel minimizes the hosting MainWindow to the tray.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            (Window.GetWindow(this) as MainWindow).MinimizeToTray();
        }
    }
}
