/*
 * Fills the controls from App.RegistryService and writes them back on Save. The storage group
 * appears only when the registry holds a token. Its values load into a StorageViewModel on a
 * worker thread. The password box is not bound, so it is filled and read by hand. Save writes the
 * server URLs, notifications, log settings, browser and storage, in that order. The first
 * exception stops the rest, is logged and shown as a warning, and leaves the window open.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI.Helpers;
using ObteTia.ViewModels;

namespace ObteTia
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml: reads the user's settings when it opens and
    /// writes them on Save
    /// </summary>
    public partial class SettingsWindow : Window
    {
        private readonly StorageViewModel storageViewModel = new StorageViewModel();
        /// <summary>
        /// Set once in the constructor, so Save writes storage settings only if a token existed
        /// when the window opened.
        /// </summary>
        private readonly bool isSignedIn;

        /// <summary>
        /// Shows the saved settings; the storage settings only while a user is signed in
        /// </summary>
        public SettingsWindow()
        {
            InitializeComponent();
            var registry = App.RegistryService;
            rbProduction.IsChecked = registry.SelectedServer != ServerType.Staging;
            rbStaging.IsChecked = registry.SelectedServer == ServerType.Staging;
            chkRSignNotification.IsChecked = registry.GetNotificationEnabledSetting("RSignNotificationEnabled");
            chkRMailNotification.IsChecked = registry.GetNotificationEnabledSetting("RMailNotificationEnabled");
            chkRDocsNotification.IsChecked = registry.GetNotificationEnabledSetting("RDocsNotificationEnabled");
            txtLogPath.Text = registry.LogPath;
            cmbLogLevel.ItemsSource = Enum.GetValues(typeof(LogLevels));
            cmbLogLevel.SelectedItem = registry.LoggerLevel;
            // Refreshes InstalledBrowsers before its keys fill the list; a null dictionary leaves
            // the list empty.
            registry.GetBrowserList();
            cmbBrowser.ItemsSource = registry.InstalledBrowsers?.Keys.ToList();
            cmbBrowser.SelectedItem = registry.Browser;

            // Signed in means only that the registry holds a non-empty token; the token is not
            // checked with the service.
            isSignedIn = !string.IsNullOrEmpty(registry.GetEncryptedToken());
            grpStorage.Visibility = isSignedIn ? Visibility.Visible : Visibility.Collapsed;
            grpStorage.DataContext = storageViewModel;
            if (isSignedIn)
            {
                // The service call runs off the UI thread; the bound values follow when it answers.
                Task.Factory.StartNew(() =>
                {
                    storageViewModel.LoadStorageSettings();
                    // The password box is set through the Dispatcher because the task runs off the
                    // UI thread and its Password is not bound.
                    Dispatcher.Invoke(() => pwdSharedStorage.Password = storageViewModel.SharedStoragePassword);
                });
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var registry = App.RegistryService;
                var server = rbStaging.IsChecked == true ? ServerType.Staging : ServerType.Production;
                // Each service's URL follows the choice: Staging gives the stage URL, any other
                // choice the production one.
                registry.SaveCurrentUserServerSetting(server, server == ServerType.Staging ? APIConstants.APIUrls.RSign_App_Stage : APIConstants.APIUrls.RSign_App_Prod);
                registry.SaveCurrentUserRMailServerSetting(server, server == ServerType.Staging ? APIConstants.APIUrls.RMail_App_Stage : APIConstants.APIUrls.RMail_App_Prod);
                (Owner as MainWindow)?.SetServerType();

                registry.SaveCurrentUserNotificationEnabledSetting(chkRSignNotification.IsChecked == true, "RSignNotificationEnabled");
                registry.SaveCurrentUserNotificationEnabledSetting(chkRMailNotification.IsChecked == true, "RMailNotificationEnabled");
                registry.SaveCurrentUserNotificationEnabledSetting(chkRDocsNotification.IsChecked == true, "RDocsNotificationEnabled");

                // The combo holds LogLevels values, so the selected item casts through LogLevels?
                // to int?, and no selection gives null.
                registry.SaveCurrentUserLogSettings(txtLogPath.Text, (int?)(LogLevels?)cmbLogLevel.SelectedItem, null);

                if (cmbBrowser.SelectedItem != null)
                {
                    registry.SaveCurrentUserBrowserOption(cmbBrowser.SelectedItem.ToString());
                }

                if (isSignedIn)
                {
                    // Copied by hand because the password box is not bound, and it must be in the
                    // view model before the save reads it.
                    storageViewModel.SharedStoragePassword = pwdSharedStorage.Password;
                    storageViewModel.SaveStorageSettings();
                }
                Close();
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "SettingsWindow.xaml.cs", "Save_Click");
                MessageBox.Show(this, ex.Message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
