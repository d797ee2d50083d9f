/*
 * Code-behind for a message-composing view that hosts an HTML editor page in a WebBrowser and
 * hides the Cc and Bcc rows until asked for. The message body moves both ways between the view
 * model and the page. After each page load it is pushed into the page through the script function
 * setMessage. The page can write it back by calling GetMessage on the ScriptingRMailHelper set as
 * the browser's ObjectForScripting. The click handlers show or hide the Cc and Bcc rows and resize
 * the To, Cc and Bcc fields to match.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows;

namespace ObteTia.Views
{
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public partial class SendToRMail
    {
        public SendToRMail()
        {
            InitializeComponent();
            webBrowser.Loaded += (s, e) =>
            {
                // Reads the browser's non-public ActiveXInstance property by reflection once the
                // control has loaded; the returned value is not kept.
                webBrowser.GetType().InvokeMember("ActiveXInstance",
                    System.Reflection.BindingFlags.GetProperty |
                    System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.NonPublic,
                    null, webBrowser, new object[] { });
            };
            // Page script sees this helper as window.external; the helper holds this view so it
            // can reach the current DataContext when called.
            webBrowser.ObjectForScripting = new ScriptingRMailHelper(this);

            // WebBrowser.Source cannot be bound, so the view opens the view model's editor page.
            webBrowser.Loaded += (s, e) =>
            {
                var viewModel = DataContext as ViewModels.SendToRMail;
                // Navigation is skipped when the DataContext is not this view model or it has no
                // editor URI.
                if (viewModel != null && viewModel.HtmlUri != null)
                {
                    webBrowser.Navigate(viewModel.HtmlUri);
                }
            };
            // Both rows start collapsed, so only the To row shows until a Cc or Bcc link is
            // clicked.
            Cc.Visibility = Visibility.Collapsed;
            BorderCc.Visibility = Visibility.Collapsed;
            Bcc.Visibility = Visibility.Collapsed;
            BorderBCc.Visibility = Visibility.Collapsed;
        }

        #region This is to minimize the main window to the tray.
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // The direct cast assumes the view sits inside a MainWindow; any other host window
            // makes it throw.
            var window = (MainWindow)Window.GetWindow(this);
            window.MinimizeToTray();
        }
        #endregion

        #region Sending options enabling functions
        /// <summary>
        /// With only Cc open, Cc and Bcc get width 500 and the ShowBcc link stays visible; once Bcc
        /// is open too, both links hide and both fields widen to 540. Bcc mirrors this.
        /// </summary>
        private void EnableccFunc_click(object sender, RoutedEventArgs e)
        {
            Cc.Visibility = Visibility.Visible;
            BorderCc.Visibility = Visibility.Visible;
            CcBccLinks.Visibility = Visibility.Collapsed;
            To.Width = 630;
            if(BorderBCc.Visibility == Visibility.Visible)
            {
                ShowBcc.Visibility = Visibility.Collapsed;
                Showcc.Visibility = Visibility.Collapsed;
                txtCc.Width = 540;
                txtBcc.Width = 540;
            }
            else
            {
                ShowBcc.Visibility = Visibility.Visible;
                txtCc.Width = 500;
                txtBcc.Width = 500;
            }
        }
        private void EnableBccFunc_click(object sender, RoutedEventArgs e)
        {
            Bcc.Visibility = Visibility.Visible;
            BorderBCc.Visibility = Visibility.Visible;
            CcBccLinks.Visibility = Visibility.Collapsed;
            To.Width = 630;
            if(BorderCc.Visibility == Visibility.Visible)
            {
                ShowBcc.Visibility = Visibility.Collapsed;
                Showcc.Visibility = Visibility.Collapsed;
                txtBcc.Width = 540;
                txtCc.Width = 540;
            }
            else
            {
                Showcc.Visibility = Visibility.Visible;
                txtBcc.Width = 500;
                txtCc.Width = 500;
            }
        }
        /// <summary>
        /// Hiding Cc clears its text, so a hidden row keeps no addresses. If Bcc is also hidden,
        /// the links return and To shrinks back to 540. Otherwise the ShowCc link reappears beside
        /// Bcc. DisableBCCFunc mirrors this.
        /// </summary>
        private void DisableCCFunc_click(object sender, RoutedEventArgs e)
        {
            Cc.Visibility = Visibility.Collapsed;
            BorderCc.Visibility = Visibility.Collapsed;
            txtCc.Text = string.Empty;
            if (BorderBCc.Visibility == Visibility.Collapsed)
            {
                CcBccLinks.Visibility = Visibility.Visible;
                To.Width = 540;
                txtBcc.Width = 540;
            }
            else
            {
                Showcc.Visibility = Visibility.Visible;
                txtBcc.Width = 500;
            }
        }
        private void DisableBCCFunc_click(object sender, RoutedEventArgs e)
        {
            Bcc.Visibility = Visibility.Collapsed;
            BorderBCc.Visibility = Visibility.Collapsed;
            txtBcc.Text = string.Empty;
            if (BorderCc.Visibility == Visibility.Collapsed)
            {
                CcBccLinks.Visibility = Visibility.Visible;
                To.Width = 540;
                txtCc.Width = 540;
            }
            else
            {
                ShowBcc.Visibility = Visibility.Visible;
                txtCc.Width = 500;
            }
        }
        #endregion

        /// <summary>
        /// This method is used to pass the message body to the WebBrowser once the page has loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void webBrowser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Runs on every completed load, so a re-navigated page is refilled with the current
            // Body; the cast throws if the DataContext is another type.
            webBrowser.InvokeScript("setMessage", ((ViewModels.SendToRMail)DataContext).Body);
        }
    }

    /// <summary>
    /// ComVisible is what lets the browser expose this class's public methods to page script.
    /// </summary>
    [ComVisible(true)]
    public class ScriptingRMailHelper
    {
        private SendToRMail _sendToRMail;
        public ScriptingRMailHelper(SendToRMail sendToRMail)
        {
            _sendToRMail = sendToRMail;
        }

        /// <summary>
        /// Called from page script; overwrites Body with whatever string the page passes.
        /// </summary>
        public void GetMessage(string message)
        {
            ((ViewModels.SendToRMail)_sendToRMail.DataContext).Body = message;
        }
    }
}
