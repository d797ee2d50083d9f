/*
 * Code-behind for a notifications control with RSign, RMail and RDocs tabs. Hyperlink clicks open
 * a browser: RSign links build an envelope-details URL from the clicked notification and the
 * user's registry data, and RDocs links open a fixed app URL for the selected server. Tab changes
 * set three mutually exclusive flags on the dynamic DataContext. Every handler catches its
 * exceptions and logs them instead of letting them propagate.
 */
using Microsoft.Win32;
using ObteTia.Helpers;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI.Helpers;
using ObteTia.PInvokeRestAPI.Models.RMail;
using ObteTia.PInvokeRestAPI.Models.RSign;
using System;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Security.Policy;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ObteTia.Views
{
    /// <summary>
    /// Interaction logic for ViewNotifications.xaml
    /// </summary>
    public partial class ViewNotifications : UserControl
    {
        public ViewNotifications()
        {
            InitializeComponent();
        }

        private void NavigateToRSign_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The sender must be a Hyperlink whose DataContext is an RAppNotificationEvents.
                // Any other type throws an InvalidCastException, which the catch below logs.
                string displayCode = ((RAppNotificationEvents)((Hyperlink)sender).DataContext).EDisplayCode;
                var envelopeid = Convert.ToString(((RAppNotificationEvents)((Hyperlink)sender).DataContext).EnvelopeId);
                var webconsoleUrl = App.RegistryService.ServerUrl;
                var environmentType = APICommonHelper.GetEnvironmentValue();

                string RSignDesktopClientId = Convert.ToString(App.MinoZoResource["RSignProdClientId"]);
                // The comparison is exact and case-sensitive. Any value other than "Staging" keeps
                // the production client id.
                if (environmentType == "Staging")
                {
                    RSignDesktopClientId = Convert.ToString(App.MinoZoResource["RSignStagingClientId"]);
                }

                string url = CommonHelper.PrepareEncryptedURL("RSignOpenEnvelopeDetails", HttpUtility.UrlEncode(App.RegistryService.UserEmail), App.RegistryService.GetEncryptedToken(), displayCode, envelopeid, "RSign", RSignDesktopClientId);
                // If the helper returns null or empty, a plain query-string URL with the same
                // parameters is built on the server URL instead.
                if (string.IsNullOrEmpty(url))
                {
                    url = string.Format("{0}Account/RSignOpenEnvelopeDetails?ru={1}&rpk={2}&KeyCode={3}&KeyId={4}&X-appName={5}&X-clientId={6}", webconsoleUrl, HttpUtility.UrlEncode(App.RegistryService.UserEmail), App.RegistryService.GetEncryptedToken(), displayCode, envelopeid, "RSign", RSignDesktopClientId);
                }
                App.Logger.Log(LogLevels.TRACE, "RSign RSignOpenEnvelopeDetails url is generated", "ViewNotifications.xaml.cs", "NavigateToRSign_Click");
                if (!string.IsNullOrWhiteSpace(url))
                {
                    if (url.ToLower().StartsWith("http://") || url.ToLower().StartsWith("https://"))
                    {
                        CommonHelper.LaunchBrowser(url);
                        return;
                    }
                }

                // Reached for a blank URL or one without an http or https scheme.
                MessageBox.Show("Invalid URL", "Error");
                App.Logger.Log(LogLevels.ERROR, "Invalid URL", "ViewNotifications.xaml.cs", "NavigateToRSign_Click");
            }
            catch (Exception ex)
            {
                // Failures are only logged here, so the user sees no message.
                App.Logger.Log(LogLevels.ERROR, ex.ToString(), "ViewNotifications.xaml.cs", "NavigateToRSign_Click");
            }
        }
        
        private void NavigateToRDocs(object sender, RoutedEventArgs e)
        {
            try
            {
                // The server is chosen from RegistryService.SelectedServer, not from the
                // environment string used for RSign links.
                CommonHelper.LaunchBrowser(App.RegistryService.SelectedServer == ServerType.Staging ? APIConstants.APIUrls.RDocs_App_Stage : APIConstants.APIUrls.RDocs_App_Prod);
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex.ToString(), "ViewNotifications.xaml.cs", "NavigateToRDocs");
            }
        }

        /// <summary>
        /// To get which Notification tab is currently activated
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NotificationTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectionChanged bubbles up from selectors nested inside the tabs, such as list
                // boxes, and this check ignores those events.
                if (e.Source is TabControl) // ensure that the event comes from tabcontrol
                {
                    // If SelectedItem is null or not a TabItem, reading Name throws, and the catch
                    // logs it.
                    TabItem selectedTab = (e.Source as TabControl).SelectedItem as TabItem;
                    // Exactly one flag ends up true. A tab with any other name leaves all three
                    // flags as they were.
                    if (selectedTab.Name == "rsignNotificationTabItem")
                    {
                        ((dynamic)DataContext).IsRSignTab = true;
                        ((dynamic)DataContext).IsRMailTab = false;
                        ((dynamic)DataContext).IsRDocsTab = false;
                    }
                    else if(selectedTab.Name == "rmailNotificationTabItem")
                    {
                        ((dynamic)DataContext).IsRSignTab = false;
                        ((dynamic)DataContext).IsRMailTab = true;
                        ((dynamic)DataContext).IsRDocsTab = false;
                    }
                    else if(selectedTab.Name == "rdocsNotificationTabItem")
                    {
                        ((dynamic)DataContext).IsRSignTab = false;
                        ((dynamic)DataContext).IsRMailTab = false;
                        ((dynamic)DataContext).IsRDocsTab = true;
                    }
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "ViewNotifications.xaml.cs", "NotificationTabControl_SelectionChanged");
            }
        }
    }
}
