/*
 * Adds a show/hide toggle to a login form's password field. Each change copies the password to the
 * data context and into txtPassword. The Show and Hide buttons swap the box's Text between that
 * real value and a mask, while txtPassword1 keeps the text to restore on hiding. Which button is
 * visible is the only record of the mode, so each handler flips both together.
 */
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;

namespace ObteTia.Views
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : UserControl
    {
        public char passwordChar;
        public string txtPassword;
        public string txtPassword1;
        public Login()
        {
            InitializeComponent();
            // Cached before any toggling, because hiding rebuilds the displayed text from this
            // character.
            passwordChar = inpUserPassword.PasswordChar;
            ShowPassword.Visibility = Visibility.Visible;
            HidePassword.Visibility = Visibility.Collapsed;
        }

        private void inpUserPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The context is bound at run time, so any object with a settable Password property
            // receives the value; with no context, nothing is recorded.
            if (DataContext != null)
            {
                (DataContext as dynamic).Password = ((WatermarkPasswordBox)sender).Password;
                txtPassword = ((WatermarkPasswordBox)sender).Password;

                // A visible Hide button means the password is shown in clear, so the display
                // follows each new password.
                if (HidePassword.Visibility == Visibility.Visible)
                {
                    inpUserPassword.Text = txtPassword;
                    txtPassword1 = txtPassword;
                }
                else
                {
                    txtPassword1 = inpUserPassword.Text;
                    inpUserPassword.Text = inpUserPassword.Text;
                }
                // Puts the caret after the last character, so typing continues at the end.
                inpUserPassword.Select(inpUserPassword.Text.Length, 0);
            }
        }

        private void ShowPassword_Click(object sender, RoutedEventArgs e)
        {
            ShowPassword.Visibility = Visibility.Collapsed;
            HidePassword.Visibility = Visibility.Visible;
            // Saves the current text before the real password is shown, so hiding can restore it;
            // edits made while it is shown replace the saved text.
            txtPassword1 = inpUserPassword.Text;
            inpUserPassword.Text = txtPassword;
        }

        private void HidePassword_Click(object sender, RoutedEventArgs e)
        {
            ShowPassword.Visibility = Visibility.Visible;
            HidePassword.Visibility = Visibility.Collapsed;
            if (string.IsNullOrEmpty(txtPassword1))
            {
                inpUserPassword.Text = inpUserPassword.Text;
            }
            else
            {
                inpUserPassword.Text = txtPassword1;
            }
            // With a password of "abc", the text becomes three copies of the cached character, so
            // only the length stays visible.
            inpUserPassword.Text = new string(passwordChar, inpUserPassword.Text.Length);
            inpUserPassword.Select(inpUserPassword.Text.Length, 0);
        }
    }
}
