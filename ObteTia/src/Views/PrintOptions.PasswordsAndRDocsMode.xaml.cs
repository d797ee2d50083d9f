/*
 * Keeps two masked password inputs, for the user password and the file-share password, in step
 * with the DataContext, and switches each between masked and plain display. Each input has two
 * fields: the plain password from the last change, and the saved display text that hiding restores
 * before it masks again. The change handlers check the show/hide button visibility to pick plain
 * or masked display. The RDocs handlers set DataContext flags and store the send-or-generate
 * choice in the registry.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using FontAwesome.WPF;
using Xceed.Wpf.Toolkit;
using System.Security.Cryptography;

namespace ObteTia.Views
{
    /// <summary>
    /// Interaction logic for PrintOptions.xaml
    /// </summary>
    public partial class PrintOptions : UserControl
    {
        /// <summary>
        /// This runs only when a DataContext exists. The DataContext is reached through dynamic, so
        /// one that lacks EncryptPassword or Password fails at run time rather than at compile
        /// time.
        /// </summary>
        private void inpUserPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                ((dynamic)DataContext).EncryptPassword = ((WatermarkPasswordBox)sender).Password;
                ((dynamic)DataContext).Password = ((WatermarkPasswordBox)sender).Password;
                txtPassword = ((WatermarkPasswordBox)sender).Password;
                // A visible HidePassword button means plain display is on, so the new password is
                // shown as typed and also saved as the text to restore on hide.
                if (HidePassword.Visibility == Visibility.Visible)
                {
                    inpUserPassword.Text = txtPassword;
                    txtPassword1 = txtPassword;
                }
                else
                {
                    // In masked mode the text becomes one passwordChar per character, so a
                    // three-character password shows three passwordChar characters. The text
                    // before masking is saved first.
                    txtPassword1 = inpUserPassword.Text;
                    inpUserPassword.Text = inpUserPassword.Text;
                    inpUserPassword.Text = new string(passwordChar, inpUserPassword.Text.Length);
                }
                // Rewriting Text moves the caret, so it is put back at the end with an empty
                // selection.
                inpUserPassword.Select(inpUserPassword.Text.Length, 0);
            }
        }
        /// <summary>
        /// The masked text is saved before the plain password replaces it, so hiding can bring back
        /// the same mask; edits made while the password is shown replace the saved text.
        /// </summary>
        private void ShowPassword_Click(object sender, RoutedEventArgs e)
        {
            ShowPassword.Visibility = Visibility.Collapsed;
            HidePassword.Visibility = Visibility.Visible;
            txtPassword1 = inpUserPassword.Text;
            inpUserPassword.Text = txtPassword;
        }
        private void HidePassword_Click(object sender, RoutedEventArgs e)
        {
            ShowPassword.Visibility = Visibility.Visible;
            HidePassword.Visibility = Visibility.Collapsed;
            // If the saved text is empty, the current text stays and sets the mask length.
            if (string.IsNullOrEmpty(txtPassword1))
            {
                inpUserPassword.Text = inpUserPassword.Text;
            }
            else
            {
                inpUserPassword.Text = txtPassword1;
            }
            // The mask length comes from the restored text, so five characters become five
            // passwordChar characters.
            inpUserPassword.Text = new string(passwordChar, inpUserPassword.Text.Length);
            inpUserPassword.Select(inpUserPassword.Text.Length, 0);
        }

        /// <summary>
        /// This does the same as ShowPassword_Click for the file-share input and its fields.
        /// </summary>
        private void ShowPasswordFileShare_Click(object sender, RoutedEventArgs e)
        {
            ShowPasswordFileShare.Visibility = Visibility.Collapsed;
            HidePasswordFileShare.Visibility = Visibility.Visible;
            txtPasswordFileShare1 = inpUserPasswordFileShare.Text;
            inpUserPasswordFileShare.Text = txtPasswordFileShare;
        }
        private void HidePasswordFileShare_Click(object sender, RoutedEventArgs e)
        {
            ShowPasswordFileShare.Visibility = Visibility.Visible;
            HidePasswordFileShare.Visibility = Visibility.Collapsed;
            if (string.IsNullOrEmpty(txtPasswordFileShare1))
            {
                inpUserPasswordFileShare.Text = inpUserPasswordFileShare.Text;
            }
            else
            {
                inpUserPasswordFileShare.Text = txtPasswordFileShare1;
            }
            inpUserPasswordFileShare.Text = new string(passwordChar, inpUserPasswordFileShare.Text.Length);
            inpUserPasswordFileShare.Select(inpUserPasswordFileShare.Text.Length, 0);
        }
        /// <summary>
        /// This mirrors the user-password handler for the file-share input, writing
        /// FileSharePassword and PasswordFileShare.
        /// </summary>
        private void inpUserPasswordFileShare_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                ((dynamic)DataContext).FileSharePassword = ((WatermarkPasswordBox)sender).Password;
                ((dynamic)DataContext).PasswordFileShare = ((WatermarkPasswordBox)sender).Password;
                txtPasswordFileShare = ((WatermarkPasswordBox)sender).Password;
                if (HidePasswordFileShare.Visibility == Visibility.Visible)
                {
                    inpUserPasswordFileShare.Text = txtPasswordFileShare;
                    txtPasswordFileShare1 = txtPasswordFileShare;
                }
                else
                {
                    txtPasswordFileShare1 = inpUserPasswordFileShare.Text;
                    inpUserPasswordFileShare.Text = inpUserPasswordFileShare.Text;
                    inpUserPasswordFileShare.Text = new string(passwordChar, inpUserPasswordFileShare.Text.Length);
                }
                inpUserPasswordFileShare.Select(inpUserPasswordFileShare.Text.Length, 0);
            }
        }
        /// <summary>
        /// The content is compared lower-cased, so "Send RPD" also matches. Other or empty content
        /// changes nothing. Send stores "true" under RDocSendRadioChecked and generate stores
        /// "false".
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            string selectedrbutton = Convert.ToString(((System.Windows.Controls.RadioButton)sender).Content);
            if (!string.IsNullOrEmpty(selectedrbutton))
            {
                if (selectedrbutton.ToLower() == "send rpd")
                {
                    ((dynamic)this.DataContext).RDocSendVisible = Visibility.Visible;
                    ((dynamic)this.DataContext).RDocCreateVisible = Visibility.Collapsed;
                    App.RegistryService.SetRegistryKeyVal("RDocSendRadioChecked", "true");
                }
                else if (selectedrbutton.ToLower() == "generate rpd")
                {
                    ((dynamic)this.DataContext).RDocSendVisible = Visibility.Collapsed;
                    ((dynamic)this.DataContext).RDocCreateVisible = Visibility.Visible;
                    App.RegistryService.SetRegistryKeyVal("RDocSendRadioChecked", "false");
                }
            }
        }
        private void setRdocsValues()
        {
            // Whichever of create and send is enabled now stays the only one enabled, and
            // remembering settings and sending via RDoc are turned off. The registry value matches
            // RadioButton_Checked: "false" for create, "true" for send.
            if (((dynamic)this.DataContext).RDocCreateEnabled)
            {
                ((dynamic)this.DataContext).RememberSettingsRDocs = false;
                ((dynamic)this.DataContext).RDocSendEnabled = false;
                ((dynamic)this.DataContext).RDocCreateEnabled = true;
                ((dynamic)this.DataContext).SendRPDViaRDocEnabled = false;
                App.RegistryService.SetRegistryKeyVal("RDocSendRadioChecked", "false");
            }
            else
            {
                ((dynamic)this.DataContext).RememberSettingsRDocs = false;
                ((dynamic)this.DataContext).RDocSendEnabled = true;
                ((dynamic)this.DataContext).RDocCreateEnabled = false;
                ((dynamic)this.DataContext).SendRPDViaRDocEnabled = false;
                App.RegistryService.SetRegistryKeyVal("RDocSendRadioChecked", "true");
            }
        }
    }
}
