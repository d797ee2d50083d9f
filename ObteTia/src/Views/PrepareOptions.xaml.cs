/*
 * Hosts a browser-based message editor and keeps its text in step with the view model. On load the
 * browser opens the view model's HtmlUri. When the page completes, Body is passed to the page's
 * setMessage function, and GetMessage on the ScriptingHelper, the page's scripting object, writes
 * text back to Body. The browser and recipient handlers cast DataContext to
 * ViewModels.PrepareOptions, so it must be that type before they run.
 */
using ObteTia.ViewModels;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace ObteTia.Views
{
    /// <summary>
    /// Interaction logic for PrepareOptions.xaml
    /// </summary>
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public partial class PrepareOptions : UserControl
    {
        public PrepareOptions()
        {
            InitializeComponent();
            webBrowser.Loaded += new RoutedEventHandler((s, e) =>
            {
                // The returned value is discarded; the property is read only for whatever reading
                // it does once the control is loaded.
                webBrowser.GetType().InvokeMember("ActiveXInstance",
                    BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty,
                    null, webBrowser, new object[] { });
            });

            webBrowser.ObjectForScripting = new ScriptingHelper(this);

            // WebBrowser.Source cannot be bound, so the view opens the view model's editor page.
            webBrowser.Loaded += (s, e) =>
            {
                // If the view model or its HtmlUri is missing at load time, no navigation happens
                // and none is retried.
                var viewModel = DataContext as ViewModels.PrepareOptions;
                if (viewModel != null && viewModel.HtmlUri != null)
                {
                    webBrowser.Navigate(viewModel.HtmlUri);
                }
            };
        }

        /// <summary>
        /// A recipient type chosen by the user re-runs the order rules; the first selection made
        /// by the binding when a row appears does not.
        /// </summary>
        private void RecipientType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo box that raised the event is the parameter for both CanExecute and
            // Execute.
            var command = ((ViewModels.PrepareOptions)DataContext).RecipientTypeCommand;
            if (e.RemovedItems.Count > 0 && command.CanExecute(sender))
            {
                command.Execute(sender);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Window.GetWindow(this)).MinimizeToTray();
        }
        private void WebBrowser_OnLoadCompleted(object sender, NavigationEventArgs e)
        {
            // Runs after every completed navigation, so each load refills the editor from Body.
            webBrowser.InvokeScript("setMessage", new object[] { ((ViewModels.PrepareOptions)DataContext).Body });
        }

        private void NumericOnly(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled rejects the input: "7" passes, "7a" is blocked, and empty text
            // contains no non-digit, so it passes.
            e.Handled = ContainsNonDigit(e.Text);
        }
        private static bool ContainsNonDigit(string str)
        {
            var re = new Regex("[^0-9]");
            return re.IsMatch(str);
        }
    }
    [ComVisible(true)]
    public class ScriptingHelper
    {
        /// <summary>
        /// DataContext is read through the view at call time, so the current view model receives
        /// the text.
        /// </summary>
        private PrepareOptions _prepareOptions;
        public ScriptingHelper(PrepareOptions prepareOptions)
        {
            this._prepareOptions = prepareOptions;
        }

        public void GetMessage(string message)
        {
            ((ViewModels.PrepareOptions)_prepareOptions.DataContext).Body = message;
        }
    }
}
