/*
 * Holds the user's pending notifications for RSign, RMail and RDocs and the commands that act on
 * them. Each Load method asks its service for new events and stores any it gets through
 * CommonHelper. It then reads back the stored list without the dismissed id, sets the count and
 * enabled flag, and replaces the bound collection on the dispatcher. RMail loads depend on
 * rmailSettings, fetched on first need and kept afterwards. The commands only raise events
 * carrying an item's id. Errors in the loads and saves are logged and swallowed, leaving earlier
 * values in place.
 */
using BradeLix.PInvokeRestAPI.Helpers;
using BradeLix.PInvokeRestAPI.Models.RDocs;
using BradeLix.PInvokeRestAPI.Models.RMail;
using ObteTia.Helpers;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI.Models.RSign;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Windows;

namespace ObteTia.ViewModels
{
    /// <summary>
    /// The action items page: the user's pending notifications from RSign, RMail and RDocs, kept in
    /// the per-user files of CommonHelper, with their counts and dismissal.
    /// </summary>
    public class ViewNotifications : BaseViewModel
    {
        /// <summary>
        /// GoBackEvent and BackHomeEvent pass 0, 0; DismissRSignNotificationEvent passes the item's
        /// numeric id and 0.
        /// </summary>
        public delegate void NotificationDelegate(int value, int value1);
        /// <summary>
        /// Arguments: the RMail or RDocs item's id, and the flag 1 that keeps MainWindow from
        /// reading the id as an RSign number.
        /// </summary>
        public delegate void DismissDelegate(string value, int value1);
        public event NotificationDelegate BackHomeEvent;
        public event NotificationDelegate GoBackEvent;
        public event NotificationDelegate DismissRSignNotificationEvent;
        public event DismissDelegate DismissRMailNotificationEvent;
        public event DismissDelegate DismissRDocsNotificationEvent;

        /// <summary>
        /// Null until GetUserRMailNotificationSettings gets a reply with content; while it is null,
        /// each RMail load retries the fetch. Its selected event codes and Enabled flag shape the
        /// RMail request and IsRMailNotificationEnabled.
        /// </summary>
        private ResultContentModel rmailSettings;

        /// <summary>
        /// Raise the events MainWindow subscribes to; a dismiss carries the item's id.
        /// </summary>
        public RelayCommand DismissRSignCommand { get; }
        public DelegateCommand<string> DismissRMailCommand { get; }
        public DelegateCommand<string> DismissRDocsCommand { get; }
        public DelegateCommand<string> GoBackCommand { get; }
        public DelegateCommand<string> BackHomeCommand { get; }

        /// <summary>
        /// Plain auto-properties with no change notification; each load sets them on its calling
        /// thread before the collection is replaced.
        /// </summary>
        public int RSignNotificationCount { get; set; }
        public int RMailNotificationCount { get; set; }
        public int RDocsNotificationCount { get; set; }
        public bool IsRSignNotificationEnabled { get; set; }
        public bool IsRMailNotificationEnabled { get; set; }
        public bool IsRDocsNotificationEnabled { get; set; }

        /// <summary>
        /// The active tab, set by the view.
        /// </summary>
        public bool IsRSignTab { get; set; }
        public bool IsRMailTab { get; set; }
        public bool IsRDocsTab { get; set; }

        private ObservableCollection<RAppNotificationEvents> _rsignNotifications;
        public ObservableCollection<RAppNotificationEvents> RSignNotifications
        {
            get { return _rsignNotifications; }
            set
            {
                _rsignNotifications = value;
                OnPropertyChanged("RSignNotifications");
            }
        }

        private ObservableCollection<EventInfo> _rmailNotifications;
        public ObservableCollection<EventInfo> RMailNotifications
        {
            get { return _rmailNotifications; }
            set
            {
                _rmailNotifications = value;
                OnPropertyChanged("RMailNotifications");
            }
        }

        private ObservableCollection<RDocsEventInfo> _rdocsNotifications;
        public ObservableCollection<RDocsEventInfo> RDocsNotifications
        {
            get { return _rdocsNotifications; }
            set
            {
                _rdocsNotifications = value;
                OnPropertyChanged("RDocsNotifications");
            }
        }

        public ViewNotifications()
        {
            // Convert.ToInt32 turns the command parameter into the RSign id: a null parameter
            // gives 0, and text that is not a whole number throws FormatException.
            DismissRSignCommand = new RelayCommand(id => DismissRSignNotificationEvent?.Invoke(Convert.ToInt32(id), 0), null);
            DismissRMailCommand = new DelegateCommand<string>(id => DismissRMailNotificationEvent?.Invoke(id, 1));
            DismissRDocsCommand = new DelegateCommand<string>(id => DismissRDocsNotificationEvent?.Invoke(id, 1));
            GoBackCommand = new DelegateCommand<string>(s => GoBackEvent?.Invoke(0, 0));
            BackHomeCommand = new DelegateCommand<string>(s => BackHomeEvent?.Invoke(0, 0));
        }

        /// <summary>
        /// Adds the RSign events new to this installation to the user's file and shows the live ones;
        /// a non-zero id is the item being dismissed.
        /// </summary>
        public void LoadRSignNotificationEvents(int dismissedId)
        {
            try
            {
                // The service is asked with the installation key SeedGuid and the stored encrypted
                // token.
                var events = App.RSignAPIHelper.GetRSignNotificationEvents(App.RegistryService.SeedGuid, App.RegistryService.GetEncryptedToken());
                // A null reply skips the write, but the stored list is still read and shown. An
                // exception here skips the whole update, and the previous list stays.
                if (events != null)
                {
                    CommonHelper.WriteRSignJsonData(events);
                }
                var items = CommonHelper.ReadRSignJsonData(dismissedId);
                // The count is that of the list read back, after the dismissed item is left out.
                RSignNotificationCount = items.Count;
                IsRSignNotificationEnabled = App.RegistryService.GetNotificationEnabledSetting("RSignNotificationEnabled");
                // Dispatcher.Invoke replaces the collection on the UI thread and waits until that
                // is done, so these loads can be called from a background thread.
                Application.Current.Dispatcher.Invoke(() => RSignNotifications = new ObservableCollection<RAppNotificationEvents>(items));
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "ViewNotifications.cs", "LoadRSignNotificationEvents");
            }
        }

        /// <summary>
        /// As LoadRSignNotificationEvents, for the RMail event codes the user has selected.
        /// </summary>
        public void LoadRMailNotificationEvents(string dismissedId)
        {
            try
            {
                // Fetched on first use only; once set, it is refreshed only by calling
                // GetUserRMailNotificationSettings directly.
                if (rmailSettings == null)
                {
                    GetUserRMailNotificationSettings();
                }
                // Only selected codes are sent: for example, three events with two marked Selected
                // give a two-code list. If the settings could not be read, Events is null.
                var request = new APIRequestUserPushNotificationEvents { EmailAddress = App.RegistryService.GetUserEmail(), InstallationKey = App.RegistryService.SeedGuid, Events = rmailSettings?.Events?.Where(e => e.Selected).Select(e => e.Code).ToList() };
                var reply = App.RSignAPIHelper.GetRMailNotificationEvents(request, App.RegistryService.GetEncryptedToken());
                if (reply?.ResultContent?.EventInfo != null)
                {
                    CommonHelper.WriteRMailJsonData(reply.ResultContent.EventInfo);
                }
                var items = CommonHelper.ReadRMailJsonData(dismissedId);
                RMailNotificationCount = items.Count;
                // rmailSettings?.Enabled != false is true when the settings are missing (null !=
                // false) or say Enabled is true, and false only when they say Enabled is false.
                // The registry flag must also be on.
                IsRMailNotificationEnabled = App.RegistryService.GetNotificationEnabledSetting("RMailNotificationEnabled") && rmailSettings?.Enabled != false;
                Application.Current.Dispatcher.Invoke(() => RMailNotifications = new ObservableCollection<EventInfo>(items));
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "ViewNotifications.cs", "LoadRMailNotificationEvents");
            }
        }

        /// <summary>
        /// As LoadRSignNotificationEvents, for RDocs.
        /// </summary>
        public void LoadRDocsNotificationEvents(string dismissedId)
        {
            try
            {
                string email = App.RegistryService.GetUserEmail();
                // RDocs is asked with an empty code list. Unlike the other two services, it uses a
                // token built from the e-mail by TokenHelper rather than the stored encrypted one.
                var request = new APIRequestRDocsUserPushNotificationEvents { EmailAddress = email, InstallationKey = App.RegistryService.SeedGuid, Events = new List<string>() };
                var reply = App.RSignAPIHelper.GetRDocsNotificationEvents(request, TokenHelper.GenerateToken(email));
                if (reply?.ResultContent?.EventInfo != null)
                {
                    CommonHelper.WriteRDocsJsonData(reply.ResultContent.EventInfo);
                }
                var items = CommonHelper.ReadRDocsJsonData(dismissedId);
                RDocsNotificationCount = items.Count;
                IsRDocsNotificationEnabled = App.RegistryService.GetNotificationEnabledSetting("RDocsNotificationEnabled");
                Application.Current.Dispatcher.Invoke(() => RDocsNotifications = new ObservableCollection<RDocsEventInfo>(items));
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "ViewNotifications.cs", "LoadRDocsNotificationEvents");
            }
        }

        /// <summary>
        /// Saves each service's default notification settings for the newly signed-in user and
        /// switches on in the registry the sources whose save succeeded.
        /// </summary>
        public void UpdateUserDefaultNotificationSettings()
        {
            try
            {
                string email = App.RegistryService.GetUserEmail();
                string token = App.RegistryService.GetEncryptedToken();
                // The RSign save result is used directly as the flag. RMail and RDocs count as
                // enabled only on an OK status, and a null reply gives false. All three share one
                // try, so an exception in an earlier save skips the later ones and their flags
                // stay as they were.
                App.RegistryService.SaveCurrentUserNotificationEnabledSetting(App.RSignAPIHelper.SaveRSignDefaultNotificationSettings(email, token), "RSignNotificationEnabled");
                App.RegistryService.SaveCurrentUserNotificationEnabledSetting(App.RSignAPIHelper.SaveRMailDefaultUserSettings(email, token)?.StatusCode == HttpStatusCode.OK, "RMailNotificationEnabled");
                App.RegistryService.SaveCurrentUserNotificationEnabledSetting(App.RSignAPIHelper.SaveRDocsDefaultUserSettings(email, TokenHelper.GenerateToken(email))?.StatusCode == HttpStatusCode.OK, "RDocsNotificationEnabled");
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "ViewNotifications.cs", "UpdateUserDefaultNotificationSettings");
            }
        }

        /// <summary>
        /// Reads the user's RMail notification settings, whose selected codes the RMail events are
        /// asked for.
        /// </summary>
        public void GetUserRMailNotificationSettings()
        {
            try
            {
                // A null reply, or one without ResultContent, sets rmailSettings to null, so the
                // next RMail load fetches again; an exception leaves the previous value.
                rmailSettings = App.RSignAPIHelper.GetRMailUserSettings(App.RegistryService.GetUserEmail(), App.RegistryService.GetEncryptedToken())?.ResultContent;
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "ViewNotifications.cs", "GetUserRMailNotificationSettings");
            }
        }
    }
}
