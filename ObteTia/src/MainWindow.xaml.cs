/*
 * Runs the tray-resident main window of a desktop app. Its content area swaps between page objects
 * (login, documents, template, prepare, confirmation, mail, docs, notifications) by assigning
 * ContainerHolder. Files arrive from another process over a named pipe on a background task. They
 * are queued in App.FileQueue under a lock and drained by ShowPrintOption into the documents page.
 * Whether the login page or the documents page is shown depends on a token check that calls the
 * user-info API and switches the tray icon between the signed-in and signed-out context menus.
 * Child pages raise events that this class handles: each handler subscribes with a remove-then-add
 * pair, sets the next page and its CurrentWindow name, then brings the window to the front.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using WinFormsClasses = System.Windows.Forms;
using System.IO;
using System.Net;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.IO.Pipes;
using ObteTia.WindowHelper;
using ObteTia.Models;
using ObteTia.Models.Enum;
using ObteTia.ViewModels;
using System.Web;
using ObteTia.Helpers;
using Newtonsoft.Json;
using Constants = ObteTia.Helpers.Constants;
using ObteTia.PInvokeRestAPI.Models.RCS;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;

namespace ObteTia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the signed in flag
        /// </summary>
        public bool IsSignedIn { get { return App.User != null; } }
        /// <summary>
        /// Gets user added signed in flag
        /// </summary>
        public bool IsSignedInSuccess { get { return _isSignedInSuccess; } set { _isSignedInSuccess = value; } }
        /// <summary>
        /// Raised through OnPropertyChanged. The window is its own DataContext, so XAML bindings
        /// listen to this event for every computed property below.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Names are passed as plain strings and must match a property name exactly, or the binding
        /// will not refresh. Raised on the calling thread.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Built once by RefreshSignedInTrayMenu. It is assigned to App.TrayIcon.ContextMenuStrip
        /// whenever a token validates or sign-in succeeds, and its Opening handler fills in the
        /// user, server and count texts.
        /// </summary>
        private WinFormsClasses.ContextMenuStrip menuSignedIn;
        /// <summary>
        /// Represents the tray context menu when not signed in
        /// </summary>
        public WinFormsClasses.ContextMenuStrip menuSignedOut;
        /// <summary>
        /// Delays the tray menu after a left click by the system double-click time, so that a
        /// double click can cancel it. It is a System.Timers.Timer, so Elapsed runs on a
        /// thread-pool thread, not the UI thread.
        /// </summary>
        private System.Timers.Timer showContextMenuTimer;
        /// <summary>
        /// Set by the double-click handler. Cleared by the single-click handler and after each
        /// timer Elapsed, so it only affects the click pending at that moment.
        /// </summary>
        private bool hasDoubleClicked;

        /// <summary>
        /// True once sign-in has reached the documents page, and false again on Disconnect. SignIn
        /// does nothing while it is true.
        /// </summary>
        private bool _isSignedInSuccess;
        /// <summary>
        /// Page instances are created once in MainWindow_Initialized and reused for the life of the
        /// window. ContainerHolder holds a reference to whichever one is shown, and methods such as
        /// OpenInFront compare against these references.
        /// </summary>
        private Login LoginWindow;
        private PrintOptions PrintOptions;
        /// <summary>
        /// A new SettingsWindow is created on every Settings click and stored here. Earlier
        /// instances stay open unless CloseSettingsWindow finds them by title.
        /// </summary>
        private SettingsWindow settingsWindow;
        /// <summary>
        /// Used only by the signed-in menu's About item, which creates it on first use and shows it
        /// again afterwards. The signed-out About item uses its own local modal instance instead.
        /// </summary>
        private AboutWindow aboutWindow;
        private PrepareOptions PrepareOptions;
        private TemplateRuleOptions TemplateRuleOptions;
        private ConfirmationWindow ConfirmationWindow;
        private SendToRMail SendToRMail;
        private RDocs RDocs;
        private ViewNotifications ViewNotifications;
        /// <summary>
        /// The Win32 WM_CLOSE message number (0x0010). MinimizeToTray sends it to leftover message
        /// boxes owned by this process.
        /// </summary>
        private const int WM_CLOSE = 16;
        private object _containerHolder;
        private string _serverTypeVal;
        private string _version;
        private bool _isLoginScreen;
        private Visibility _isSettingsIconDisplay;
        /// <summary>
        /// Sum of the per-source counts from the latest CalculateNotificationCount run.
        /// </summary>
        private int _notificationCount;
        private string _notifyCount;
        private Visibility _notificationsAreExists;
        private Visibility _notificationsAreNotExists;
        private bool _isEnabledNotification;
        /// <summary>
        /// Holds one of the page names set in this file: "Document", "PrepareOptions",
        /// "TemplateRuleOptions", "SendToRMail", "RDocs", "ConfirmationWindow" or "MyActionItems".
        /// wnd_GoBackEvent and GoToViewNotification_Click compare against these literals, so a
        /// rename must change both places.
        /// </summary>
        private string _currentWindow;
        /// <summary>
        /// With a null class name, user32 matches any top-level window by exact title and returns
        /// IntPtr.Zero when none matches.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        /// <summary>
        /// SendMessage is synchronous: it returns only after the target window has processed the
        /// message.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// Returns the owning thread id, or zero on failure, and writes the owning process id to
        /// the out parameter. The caller checks both.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        /// <summary>
        /// Gets or sets the page shown in the main window
        /// </summary>
        public object ContainerHolder
        {
            get { return _containerHolder; }
            // Every assignment raises ContainerHolder, even when the same page is set again, so
            // the bound content control re-evaluates its content.
            set
            {
                _containerHolder = value;
                OnPropertyChanged("ContainerHolder");
            }
        }

        /// <summary>
        /// Gets or sets the server type shown in the footer
        /// </summary>
        public string ServerTypeVal
        {
            // Written only by SetServerType: "- Staging" for the staging server, otherwise an
            // empty string.
            get { return _serverTypeVal; }
            set
            {
                _serverTypeVal = value;
                OnPropertyChanged("ServerTypeVal");
            }
        }

        /// <summary>
        /// Gets or sets the version shown in the footer
        /// </summary>
        public string VersionNo
        {
            // Set once during construction by GetAssemblyVersion.
            get { return _version; }
            set
            {
                _version = value;
                OnPropertyChanged("VersionNo");
            }
        }

        /// <summary>
        /// Gets or sets whether the login page is shown
        /// </summary>
        public bool IsLoginScreen
        {
            get { return _isLoginScreen; }
            set
            {
                // The setter raises the four dependent computed properties, because their getters
                // read _isLoginScreen. It does not raise IsLoginScreen itself.
                _isLoginScreen = value;
                OnPropertyChanged("NotificationsAreExists");
                OnPropertyChanged("NotificationsAreNotExists");
                OnPropertyChanged("NotifyCount");
                OnPropertyChanged("IsSettingsIconDisplay");
            }
        }

        /// <summary>
        /// Gets the visibility of the settings icon
        /// </summary>
        public Visibility IsSettingsIconDisplay
        {
            get
            {
                // Computed from the login flag alone: the settings icon is hidden on the login
                // page and visible on every other page.
                if (_isLoginScreen)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
            set
            {
                _isSettingsIconDisplay = value;
                OnPropertyChanged("IsSettingsIconDisplay");
            }
        }

        /// <summary>
        /// Gets or sets the count of notifications
        /// </summary>
        public int NotificationCount
        {
            get { return _notificationCount; }
            set
            {
                // Raises the computed badge properties rather than NotificationCount, since those
                // are what the XAML displays.
                _notificationCount = value;
                OnPropertyChanged("NotificationsAreExists");
                OnPropertyChanged("NotificationsAreNotExists");
                OnPropertyChanged("NotifyCount");
            }
        }

        /// <summary>
        /// Gets the notification count text
        /// </summary>
        public string NotifyCount
        {
            get
            {
                // The badge is capped at two characters: a count of 12 shows "9+", 9 shows "9" and
                // 0 shows "0".
                if (_notificationCount > 9)
                    return "9+";
                return _notificationCount.ToString();
            }
            set { _notifyCount = value; }
        }

        /// <summary>
        /// Gets the visibility when there are notifications
        /// </summary>
        public Visibility NotificationsAreExists
        {
            get
            {
                // Decision order: the login page hides the badge first, then the badge appears
                // only if there is a count and some source is enabled. Example: count 3 with
                // EnabledNotification false gives Collapsed.
                if (IsLoginScreen)
                    return Visibility.Collapsed;
                if (NotificationCount > 0 && EnabledNotification)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
            set { _notificationsAreExists = value; }
        }

        /// <summary>
        /// Gets the visibility when there are no notifications
        /// </summary>
        public Visibility NotificationsAreNotExists
        {
            get
            {
                // Complements NotificationsAreExists: Visible only off the login page, with a
                // count of 0 and notifications enabled. At most one of the two is Visible, and
                // both are Collapsed when notifications are disabled.
                if (IsLoginScreen)
                    return Visibility.Collapsed;
                if (NotificationCount > 0)
                    return Visibility.Collapsed;
                if (EnabledNotification)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
            set { _notificationsAreNotExists = value; }
        }

        /// <summary>
        /// Gets or sets whether any notification is enabled
        /// </summary>
        public bool EnabledNotification
        {
            get { return _isEnabledNotification; }
            set
            {
                // Re-raises the badge properties, because both visibility getters depend on this
                // flag.
                _isEnabledNotification = value;
                OnPropertyChanged("NotificationsAreExists");
                OnPropertyChanged("NotificationsAreNotExists");
                OnPropertyChanged("NotifyCount");
            }
        }

        /// <summary>
        /// Gets or sets the name of the current page
        /// </summary>
        public string CurrentWindow
        {
            get { return _currentWindow; }
            set
            {
                // Raised so bindings on the current page name update; wnd_GoBackEvent reads this
                // value to pick the return page.
                _currentWindow = value;
                OnPropertyChanged("CurrentWindow");
            }
        }

        #region MainWindow Actions

        /// <summary>
        /// The main window initializer and the view models are created here
        /// </summary>
        public MainWindow()
        {
            try
            {
                // DataContext is set before InitializeComponent, so bindings created while the
                // XAML loads already resolve against this instance.
                DataContext = this;
                InitializeComponent();
                // Fills VersionNo for the footer.
                GetAssemblyVersion();
                // Starts the first pipe listener. OpenPrintOptionsEventWait starts a fresh task
                // for the next client each time it finishes, so the constructor starts it only
                // once.
                Task.Factory.StartNew(() => OpenPrintOptionsEventWait());

                //Initializing Showcontextmenu timer
                showContextMenuTimer = new System.Timers.Timer(500)
                {
                    Enabled = false
                };

                // Elapsed opens the tray menu unless a double click arrived in the meantime.
                showContextMenuTimer.Elapsed += ShowContextMenuTimer_Elapsed;
                // Replaces the 500 ms given in the initializer with the user's double-click time,
                // so the wait matches the period in which Windows would report a double click.
                showContextMenuTimer.Interval = WinFormsClasses.SystemInformation.DoubleClickTime;
                // Sets the footer server label from the registry setting.
                SetServerType();
            }
            catch (Exception ex)
            {
                // Any failure is logged and the constructor returns normally, so the window may be
                // only partly set up.
                App.Logger.Log(LogLevels.ERROR, ex, "MainWindow.xaml.cs", "MainWindow");
            }
        }

        /// <summary>
        /// This event is to minimize the application to tray
        /// </summary>
        private void btnCloseApp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The close button hides the window to the tray. Only the Quit menu items end the
                // application.
                MinimizeToTray();
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "MainWindow.xaml.cs", "btnCloseApp_Click");
            }
        }

        /// <summary>
        /// this event is to enable dragging the main window
        /// </summary>
        private void App_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException when the left button is not down. That
                // is caught and logged here.
                DragMove();
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "MainWindow.xaml.cs", "App_MouseLeftButtonDown");
            }
        }

        /// <summary>
        /// this event handles the form load 
        /// </summary>
        private void App_Loaded(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// True only until the first MinimizeToTray action runs. That first hide keeps WindowState
        /// Normal, and later hides set Minimized.
        /// </summary>
        private bool _AppLaunch = true;

        /// <summary>
        /// this is the main initialization for the entire application
        /// </summary>
        private void MainWindow_Initialized(object sender, EventArgs e)
        {

            //Initializing TrayIcon
            App.TrayIcon = new System.Windows.Forms.NotifyIcon();
            // The icon is loaded from the file path stored under "TrayIconName" in the resource
            // table.
            App.TrayIcon.Icon = new System.Drawing.Icon(Convert.ToString(App.MinoZoResource["TrayIconName"]));
            // MouseUp starts the menu timer, MouseClick stops it and opens the window, and
            // MouseDoubleClick only sets the flag that suppresses the pending menu.
            App.TrayIcon.MouseUp += TrayIcon_MouseUp;
            App.TrayIcon.MouseClick += TrayIcon_MouseSingleClick;
            App.TrayIcon.MouseDoubleClick += TrayIcon_MouseDoubleClick;

            // Both menus must exist before the token check below, because
            // CheckTokenValidityAndUpdateUI assigns one of them to the tray icon.
            RefreshSignedOutTrayMenu();
            RefreshSignedInTrayMenu();

            // A blank token makes the check skip the network call and choose the signed-out menu.
            var userToken = App.RegistryService.GetEncryptedToken();

            // Blocks this UI handler until the user-info request and its continuation finish.
            var result = CheckTokenValidityAndUpdateUI(userToken);

            // The license flag is saved here when it is missing; no dialog is shown in this
            // method.
            if(!App.RegistryService.HasAgreedLicense())
            {
                App.RegistryService.SaveAgreedLicenseAgreement();
            }
            // A balloon click opens the login page only while App.User is null.
            App.TrayIcon.BalloonTipClicked += (s, eventArgs) =>
            {
                if (!IsSignedIn)
                {
                    SignIn();
                }
            };

            // Starts the success flag from whether a user object already exists.
            IsSignedInSuccess = App.User != null;

            // MinimizeToTray queues its hide with BeginInvoke, so the window is actually hidden
            // after this handler has returned.
            App.TrayIcon.Visible = true;
            MinimizeToTray();

            //Print Options
            PrintOptions = new PrintOptions();
            // The pages are created here, after the token check. ShowLogIn and ShowPrintOption
            // below read these fields, so they must be assigned first.
            PrintOptions.PrintSuccess = PrintSuccess;

            //Login Window
            LoginWindow = new Login();
            // The login page calls this delegate with the user-info response after a sign-in
            // attempt.
            LoginWindow.SignInSuccess = SignInSuccess;

            //Prepare Options
            PrepareOptions = new PrepareOptions();
            PrepareOptions.PrintSuccess = PrintSuccess;

            //TemplateRule
            TemplateRuleOptions = new TemplateRuleOptions();

            //Confimration window
            ConfirmationWindow = new ConfirmationWindow();

            //SendToRMail
            SendToRMail = new SendToRMail();

            //RDocs
            RDocs = new RDocs();

            //ViewNotifications
            ViewNotifications = new ViewNotifications();

            // Logs how many files the pipe listener had queued by the time initialization reached
            // this point.
            App.Logger.Log(LogLevels.TRACE, String.Format("FileQueue {0}", App.FileQueue.Count), "MainWindow.xaml.cs", "MainWindow_Initialized");

            // The earlier token check picks the first page: the login page when it failed,
            // otherwise the documents page.
            if (!result)
            {
                ShowLogIn();
            }
            else
            {
                IsLoginScreen = false;
                ShowPrintOption();
            }
        }

        /// <summary>
        /// This method is to Minimize the app into the tray
        /// </summary>
        public void MinimizeToTray()
        {
            //Dispatcher here as the operations are to be performed on the main thread always

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Keeps the first hide at Normal so the first OpenInFront starts from an
                // unminimised window.
                if (_AppLaunch==true)
                    WindowState = WindowState.Normal;
                else
                    WindowState = WindowState.Minimized;
                // The window leaves the taskbar and is hidden; the tray icon stays as the only
                // entry point.
                ShowInTaskbar = false;
                Hide();
                _AppLaunch = false;
                // FindWindow matches any top-level window with exactly this title, including the
                // duplicate-file MessageBox; only the first match per title is closed, and only
                // when this process owns it. WM_CLOSE asks the window to close.
                IntPtr POpenWindow = FindWindow(null, "Warning");
                IntPtr COpenWindow = FindWindow(null, "Confirmation");
                uint processId = (uint)Process.GetCurrentProcess().Id;
                if (POpenWindow != IntPtr.Zero && GetWindowThreadProcessId(POpenWindow, out uint pOwnerId) != 0 && pOwnerId == processId)
                    SendMessage(POpenWindow, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                if (COpenWindow != IntPtr.Zero && GetWindowThreadProcessId(COpenWindow, out uint cOwnerId) != 0 && cOwnerId == processId)
                    SendMessage(COpenWindow, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }));
            // These two lines run immediately on the calling thread, not inside the queued action.
            // The tray tooltip comes from the resource table.
            App.TrayIcon.Visible = true;
            App.TrayIcon.Text = Convert.ToString(App.MinoZoResource["MinoZoPrintDriver"]);
        }

        /// <summary>
        /// Queued to the dispatcher, so it can be called from the pipe thread or the timer thread.
        /// The height depends on a reference comparison: 400 for the login page, 580 for every
        /// other page.
        /// </summary>
        private void OpenInFront()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ContainerHolder == LoginWindow)
                    this.Height = 400;
                else
                    this.Height = 580;

                Show();
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                WindowState = WindowState.Normal;
                ShowInTaskbar = true;
                // Setting Topmost and then clearing it lifts the window above other applications
                // without leaving it pinned on top.
                Topmost = true;
                Focus();
                Activate();
                Topmost = false;
            }));
        }

        #endregion

        #region TrayIcon Events

        /// <summary>
        /// this method shows the context menu
        /// </summary>
        private void ShowContextMenu()
        {
            // NotifyIcon offers no public way to open its menu at the cursor, so its non-public
            // instance method "ShowContextMenu" is found by reflection and invoked on the tray
            // icon.
            System.Reflection.MethodInfo mi = typeof(WinFormsClasses.NotifyIcon).GetMethod("ShowContextMenu", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            mi.Invoke(App.TrayIcon, null);
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the menu is opened through the application dispatcher.
        /// The timer is stopped every time, so each MouseUp gives at most one menu.
        /// </summary>
        private void ShowContextMenuTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (!hasDoubleClicked)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ShowContextMenu();
                }));
            }

            showContextMenuTimer.Stop();
            hasDoubleClicked = false;
        }

        private void TrayIcon_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only a left button release starts the timer. Right clicks are handled by the
            // NotifyIcon's own ContextMenuStrip.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (showContextMenuTimer != null)
                    showContextMenuTimer.Start();
            }
        }

        private void TrayIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A double click only marks the pending timer tick to be skipped; it does not open
            // anything itself.
            hasDoubleClicked = true;
        }

        /// <summary>
        /// this event handles the left click event of the system tray icon and shows the main window
        /// </summary>
        private void TrayIcon_MouseSingleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Clears any stale double-click mark before this click is handled.
            hasDoubleClicked = false;

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (showContextMenuTimer != null)
                    showContextMenuTimer.Stop();

                // Every left click re-validates the token over the network before choosing between
                // the login and documents pages.
                var userToken = App.RegistryService.GetEncryptedToken();
                var result = CheckTokenValidityAndUpdateUI(userToken);

                if (!result)
                {
                    ShowLogIn();
                }
                else
                {
                    IsLoginScreen = false;
                    ShowPrintOption();
                }

            }
        }

        #endregion

        #region SignedOutContextMenu Events

        /// <summary>
        /// this event is to handle the context menu signed out strip item clicked event
        /// </summary>
        private void ContextMenuSignedOutStrip_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
        {
            // Case when seperator is clicked or when tag is empty(signed out menu is clicked) 
            if (e.ClickedItem.Tag == null) return;

            // Tag strings are set in RefreshSignedOutTrayMenu, and each comparison here must match
            // them exactly.
            if (e.ClickedItem.Tag.ToString() == "Connect")
            {
                // Queued to the UI thread so SignIn runs after the menu has closed.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SignIn();
                }));
            }

            else if (e.ClickedItem.Tag.ToString() == "Quit")
            {
                // Ends the application; this menu item and the signed-in Quit item are the only
                // exits in this file.
                Application.Current.Shutdown();
            }
            else if (e.ClickedItem.Tag.ToString() == "Settings")
            {

                // Each click creates another SettingsWindow owned by this window, so several can
                // be open at once.
                this.Activate();
                settingsWindow = new SettingsWindow();
                settingsWindow.Owner = this;
                settingsWindow.WindowState = WindowState.Normal;
                settingsWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                settingsWindow.Show();
                settingsWindow.Activate();
            }

            else if (e.ClickedItem.Tag.ToString() == "Support")
            {
                // Opens the support address held in Constants.RAppUrl.support.
                CommonHelper.LaunchBrowser(Constants.RAppUrl.support);
            }

            else if (e.ClickedItem.Tag.ToString() == "About")
            {
                // A local instance hides the aboutWindow field. It is shown modally, so this
                // handler waits until it is closed.
                AboutWindow aboutWindow = new AboutWindow();
                aboutWindow.WindowState = WindowState.Normal;
                aboutWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                aboutWindow.ShowDialog();
            }
        }

        #endregion

        #region SignedInContextMenu Events

        /// <summary>
        /// this event is to handle the context menu signed in strip item clicked event
        /// </summary>
        private void ContextMenuSignedInStrip_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs eventArgs)
        {
            // Case when seperator is clicked or when tag is empty(signed in header is clicked) 
            if (eventArgs.ClickedItem.Tag == null) return;

            // Disconnect clears the stored identity and local data, swaps in the signed-out menu,
            // shows a 3000 ms balloon, hides the window, closes settings windows titled "Settings"
            // and shows the login page. ShowLogIn then runs DisconnectFromRApp, which repeats
            // these registry removals and also clears App.User and the file list.
            if (eventArgs.ClickedItem.Tag.ToString() == "Disconnect")
            {
                App.RegistryService.RemoveUsername();
                App.RegistryService.RemoveEncryptedToken();
                App.RegistryService.RemoveRSignUserPlan();
                App.RegistryService.RemoveRMailUserPlan();
                CommonHelper.RemoveDataFromApplicationData();
                App.TrayIcon.ContextMenuStrip = menuSignedOut;
                App.TrayIcon.ShowBalloonTip(3000, Convert.ToString(App.MinoZoResource["Notification_Idle_Title"]), Convert.ToString(App.MinoZoResource["Notification_DisConnected"]), WinFormsClasses.ToolTipIcon.Info);
                IsSignedInSuccess = false;
                MinimizeToTray();
                CloseSettingsWindow("Settings");
                ShowLogIn();
            }
            else if (eventArgs.ClickedItem.Tag.ToString() == "MyActionItems")
            {
                // Activates the window, then shows the notifications page through
                // GoToViewNotificationWindow.
                this.Activate();
                GoToViewNotificationWindow();
            }
            else if (eventArgs.ClickedItem.Tag.ToString() == "PrintQueue")
            {
                // PrintQueue only clears the login flag; it does not change the page or show the
                // window.
                IsLoginScreen = false;
            }
            else if (eventArgs.ClickedItem.Tag.ToString() == "Settings")
            {
                this.Activate();
                settingsWindow = new SettingsWindow();
                settingsWindow.Owner = this;
                settingsWindow.WindowState = WindowState.Normal;
                settingsWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                settingsWindow.Show();
                settingsWindow.Activate();
            }

            else if (eventArgs.ClickedItem.Tag.ToString() == "Support")
            {
                CommonHelper.LaunchBrowser(Constants.RAppUrl.support);

            }
            else if (eventArgs.ClickedItem.Tag.ToString() == "About")
            {
                // The About window is created on first use with this window as Owner, and that
                // same instance is shown again on later clicks.
                IsLoginScreen = false;
                this.Activate();
                if (aboutWindow == null)
                {
                    aboutWindow = new AboutWindow();
                    aboutWindow.WindowState = WindowState.Normal;
                    aboutWindow.Owner = this;
                    aboutWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }

                aboutWindow.Show();
                aboutWindow.Activate();
            }
            else if (eventArgs.ClickedItem.Tag.ToString() == "Quit")
            {
                Application.Current.Shutdown();
            }

            else if (eventArgs.ClickedItem.Tag.ToString() == "GotoRSign")
            {
                // The token is re-validated so that an expired session opens only the server base
                // address instead of a credentialed link.
                var token = App.RegistryService.GetEncryptedToken();
                var result = CheckTokenValidityAndUpdateUI(token);
                if (result)
                {
                    // When PrepareEncryptedURL returns null or empty, the fallback URL is built
                    // from the server URL, the URL-encoded email and the raw token.
                    var rSignLaunchUrl=  CommonHelper.PrepareEncryptedURL("RSignDetails",HttpUtility.UrlEncode(App.RegistryService.UserEmail), token, "", "", "RSign", "");

                    if (string.IsNullOrEmpty(rSignLaunchUrl))
                        rSignLaunchUrl = App.RegistryService.ServerUrl + "Account/RSignDetails?" + "ru=" + HttpUtility.UrlEncode(App.RegistryService.UserEmail) + "&rpk=" + token;

                    if (!string.IsNullOrWhiteSpace(rSignLaunchUrl) &&
                        (rSignLaunchUrl.ToLower().StartsWith("http://") || rSignLaunchUrl.ToLower().StartsWith("https://")))
                    {
                        CommonHelper.LaunchBrowser(rSignLaunchUrl);
                    }
                }
                else
                {
                    // With an invalid token the browser opens the plain server address, with no
                    // user parameters.
                    CommonHelper.LaunchBrowser(App.RegistryService.ServerUrl);
                }
            }
            else if (eventArgs.ClickedItem.Tag.ToString() == "GotoRMail")
            {
                var token = App.RegistryService.GetEncryptedToken();
                var userResult = CheckTokenValidityAndUpdateUI(token);

                if (userResult)
                {
                    // The URL is built from the mail server base, the fixed parameter hdo=2, the
                    // URL-encoded email and the raw token.
                    var rMailLaunchUrl = App.RegistryService.RMailServerUrl + "login?" + "hdo=2&ru="+ HttpUtility.UrlEncode(App.RegistryService.UserEmail) + "&rpk="+ token;

                    if (!string.IsNullOrWhiteSpace(rMailLaunchUrl) &&
                        (rMailLaunchUrl.ToLower().StartsWith("http://") || rMailLaunchUrl.ToLower().StartsWith("https://")))
                    {
                        CommonHelper.LaunchBrowser(rMailLaunchUrl);
                    }
                }
                else
                {
                    // With an invalid token the browser opens the mail server base address.
                    CommonHelper.LaunchBrowser(App.RegistryService.RMailServerUrl);
                }
            }
            else if (eventArgs.ClickedItem.Tag.ToString() == "OpenRApp")
            {
                // Behaves the same as a left click on the tray icon: validate the token, then show
                // the login page or the documents page.
                var token = App.RegistryService.GetEncryptedToken();
                var result = CheckTokenValidityAndUpdateUI(token);

                if (!result)
                {
                    ShowLogIn();
                }
                else
                {
                    IsLoginScreen = false;
                    ShowPrintOption();
                }
            }
        }

        /// <summary>
        /// this event updates the signed in tray menu items when it opens
        /// </summary>
        private void MenuSignedIn_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs every time the signed-in menu opens, so the name, server and count texts are
            // read fresh from the registry and current fields.
            foreach (var item in menuSignedIn.Items.Cast<System.Windows.Forms.ToolStripItem>())
            {
                // Separators have a null Tag, so the null-conditional chain makes them match none
                // of the branches.
                if (item?.Tag?.ToString() == "UserName")
                {
                    item.Text = Convert.ToString(App.MinoZoResource["Menu_UserName"]) + " " + App.RegistryService.GetUsername();
                }
                else if (item?.Tag?.ToString() == "Server")
                {
                    string serverValue;
                    // Any server setting other than Staging is labelled Production.
                    if (App.RegistryService.SelectedServer == ServerType.Staging)
                    {
                        serverValue = Convert.ToString(App.MinoZoResource["Staging"]);
                    }
                    else
                    {
                        serverValue = Convert.ToString(App.MinoZoResource["Production"]);
                    }
                    item.Text = Convert.ToString(App.MinoZoResource["SettingsWindow_ServerLabel"]) + " " + serverValue;
                }
                else if (item?.Tag?.ToString() == "MyActionItems")
                {
                    // The item appears if any of the three sources is enabled. Its count is the
                    // last computed NotificationCount and is not re-fetched here: with a count of
                    // 4 the text is the label followed by " (4)".
                    var rsignNotification = App.RegistryService.GetNotificationEnabledSetting("RSignNotificationEnabled");
                    var rmailNotification = App.RegistryService.GetNotificationEnabledSetting("RMailNotificationEnabled");
                    var rdocsNotification = App.RegistryService.GetNotificationEnabledSetting("RDocsNotificationEnabled");
                    if (rsignNotification || rmailNotification || rdocsNotification)
                    {
                        item.Text = Convert.ToString(App.MinoZoResource["Menu_MyActionItems"]) + " (" + NotificationCount.ToString() + ")";
                        item.Visible = true;
                    }
                    else
                    {
                        item.Visible = false;
                    }

                }
            }
        }

        #endregion

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Opens the hyperlink's absolute URI through the shell. Marking the event handled
            // stops the hyperlink's own navigation.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens a fixed support web address in the browser.
            CommonHelper.LaunchBrowser("https://www.vendor.example/support/");
        }

        /// <summary>
        /// This is a wait event for opening main print option window if the message is received
        /// </summary>
        private void OpenPrintOptionsEventWait()
        {
            // Allows at most one server instance, so only one client is served per listener.
            // WaitForConnection blocks this background task until a client connects.
            var pipeServer = new NamedPipeServerStream("MinoZoDesktopServicePipeChannel",
                PipeDirection.InOut,1);
            pipeServer.WaitForConnection();

            try
            {
                // The protocol is one greeting string written by this side, then one JSON string
                // read from the client.
                var ss = new StreamString(pipeServer);
                ss.WriteString("MinoZoDesktopServicePipeServer");

                try
                {
                    // The expected payload is a JSON array of FileStructure. A null result adds
                    // nothing, but the token check and page display still run.
                    var response = JsonConvert.DeserializeObject<List<FileStructure>>(ss.ReadString());
                    if (response != null)
                    {
                        // Locks the same object that ShowPrintOption locks while it copies and
                        // clears the queue.
                        lock (App.FileQueue)
                        {
                            foreach (var file in response)
                            {
                                App.FileQueue.Add(file);
                            }
                        }
                    }

                    var token = App.RegistryService.GetEncryptedToken();
                    // Runs on the pipe thread. OpenInFront queues its work to the dispatcher, and
                    // ShowPrintOption adds files to the list through Dispatcher.Invoke.
                    var result = CheckTokenValidityAndUpdateUI(token);

                    if (!result)
                    {
                        ShowLogIn();
                    }
                    else
                    {
                        ShowPrintOption();
                    }
                }
                catch (Exception ex)
                {
                    // The inner catch logs any failure while reading, parsing or showing pages;
                    // the outer catch handles IOException from the greeting write.
                    App.Logger.Log(LogLevels.ERROR, ex, "MainWindow.xaml.cs", "OpenPrintOptionsEventWait => StreamRead");
                }
            }
            catch (IOException ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "MainWindow.xaml.cs", "OpenPrintOptionsEventWait => Root");
            }

            // After each client the pipe is closed and a new task starts listening. Chaining tasks
            // instead of looping keeps the call stack flat.
            pipeServer.Close();
            Task.Factory.StartNew(OpenPrintOptionsEventWait);
        }

        private void ShowStatusNotification()
        {
            // The "Connect" text is shown when no user object exists but the success flag is still
            // set; every other case shows "Connected".
            if (!IsSignedIn && IsSignedInSuccess)
            {
                App.TrayIcon.ShowBalloonTip(3000, Convert.ToString(App.MinoZoResource["Notification_Idle_Title"]), Convert.ToString(App.MinoZoResource["Notification_Connect"]), WinFormsClasses.ToolTipIcon.Info);
            }
            else
            {
                App.TrayIcon.ShowBalloonTip(3000, Convert.ToString(App.MinoZoResource["Notification_Idle_Title"]), Convert.ToString(App.MinoZoResource["Notification_Connected"]), WinFormsClasses.ToolTipIcon.Info);

            }
        }

        /// <summary>
        /// To display login page 
        /// </summary>
        public void SignIn(bool showNotification = false)
        {
            // Does nothing once sign-in has succeeded. Otherwise it blanks the login fields, shows
            // the login page and brings the window forward.
            if (!IsSignedInSuccess)
            {
                App.Logger.Log(LogLevels.TRACE, "SignIn entry", "MainWindow.xaml.cs", "SignIn");
                App.Logger.Log(LogLevels.DEBUG, "Bring AuthWindow to Focus", "MainWindow.xaml.cs", "SignIn");

                LoginWindow.Username = "";
                LoginWindow.Password = LoginWindow.PasswordText = "";
                LoginWindow.ShowLogin("login");
                IsLoginScreen = true;
                ContainerHolder = LoginWindow;
                OpenInFront();

                // The balloon is shown only when the caller asks for it; the default is none.
                if (showNotification)
                    ShowStatusNotification();
            }
        }

        /// <summary>
        /// To display print option page 
        /// </summary>
        public void ShowPrintOption(bool isEmailSent = false)
        {
            //To set server type in the footer
            SetServerType();

            // The queue count is logged before it is drained below.
            App.Logger.Log(LogLevels.TRACE, $"ShowPrintOption is called,File in Queue = {App.FileQueue?.Count}", "MainWindow.xaml.cs", "ShowPrintOption");
            // Only when the registry holds a token, a username and an email does the method try to
            // show files; otherwise the login page is shown.
            var result = CheckExistanceOfTokenAndUsernameInRegistry();
            if (result)
            {
                // The pipe thread adds to the queue while this may run on either thread, so the
                // queued files are taken out under the lock and each goes to one caller only.
                List<FileStructure> files;
                lock (App.FileQueue)
                {
                    // The copy is taken under the lock and the queue is emptied, so files arriving
                    // afterwards wait for the next call.
                    files = new List<FileStructure>(App.FileQueue);
                    App.FileQueue.Clear();
                }
                try
                {
                    // A new list replaces the old one after an email send or when none exists yet.
                    // Otherwise the new files are appended to the files already listed.
                    if (isEmailSent || PrintOptions.FileInfo == null)
                    {
                        PrintOptions.FileInfo = new System.Collections.ObjectModel.ObservableCollection<FileDetails>();
                    }

                    var duplicateFileCount = 0;
                    // Walks the taken files from the end; each is either listed or counted as a
                    // duplicate.
                    for (var i = files.Count - 1; i >= 0; i--)
                    {
                        // Names are compared case-insensitively, and files added earlier in the
                        // same batch count too. Example: with "a.pdf" listed and a batch of
                        // ["b.pdf", "A.PDF"], index 1 is counted as a duplicate, index 0 is added,
                        // and the count ends at 1.
                        var isDuplicate = PrintOptions.FileInfo.Where(f => f.FileName.ToLower() == files[i].OriginalName.ToLower()).ToList().Count > 0;

                        if (isDuplicate == false)
                        {
                            // Invoke is synchronous, so the bound collection changes on the UI
                            // thread and the captured loop index cannot move before the add
                            // completes.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                PrintOptions.FileInfo.Add(new FileDetails { FileName = files[i].OriginalName, FilePath = files[i].FilePath });
                            }));
                        }
                        else
                        {
                            duplicateFileCount = duplicateFileCount + 1;
                        }
                    }
                    // One modal warning is shown however many duplicates there were. Its title
                    // "Warning" is one of the titles MinimizeToTray searches for and closes.
                    if (duplicateFileCount > 0)
                        MessageBox.Show("One of the uploaded document is duplicated.", "Warning");
                    // Removing before adding keeps exactly one subscription, even though this
                    // method runs many times. Removing a handler that was never added does
                    // nothing.
                    PrintOptions.NextTemplateEvent -= wnd_NextTemplateEvent;
                    PrintOptions.NextTemplateEvent += wnd_NextTemplateEvent;

                    PrintOptions.OpenConfirmationEvent -= wnd_NextConfirmationEvent;
                    PrintOptions.OpenConfirmationEvent += wnd_NextConfirmationEvent;

                    //Send to RMail
                    PrintOptions.NextRMailEvent -= wnd_NextRMailEvent;
                    PrintOptions.NextRMailEvent += wnd_NextRMailEvent;

                    //RDocs
                    PrintOptions.NextRDocsEvent -= wnd_NextRDocsEvent;
                    PrintOptions.NextRDocsEvent += wnd_NextRDocsEvent;

                    // If the documents page reports a false envelope status, the login page is
                    // shown, which also clears the stored credentials.
                    if (PrintOptions.CheckEnvelopeStatus() == false)
                    {
                        App.Logger.Log(LogLevels.TRACE, "checkEnvelopeStatus is false. So invoking login window", "MainWindow.xaml.cs", "ShowPrintOption");
                        ShowLogIn();
                    }
                    else
                    {
                        //Get all RSign,RMail & RDocs notification
                        App.Logger.Log(LogLevels.TRACE, "Getting Notification Count and LoadRSignNotificationEvents is called", "MainWindow.xaml.cs", "ShowPrintOption");
                        // Counts are computed from start index 0 before the page becomes visible,
                        // so the badge is correct when it first appears.
                        CalculateNotificationCount("0", 0);
                        ContainerHolder = PrintOptions;
                        IsLoginScreen = false;
                        CurrentWindow = "Document";
                        App.Logger.Log(LogLevels.TRACE, $"Notification Count is: {NotificationCount} and EnabledNotification = {EnabledNotification} and IsLoginScreen= {IsLoginScreen}", "MainWindow.xaml.cs", "ShowPrintOption");
                        OpenInFront();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is logged and ends on the login page, which signs the user out
                    // through DisconnectFromRApp.
                    App.Logger.Log(LogLevels.ERROR, ex.ToString(), "MainWindow.xaml.cs", "ShowPrintOption");

                    ShowLogIn();
                }
            }
            else
            {
                ShowLogIn();
            }

        }

        /// <summary>
        /// Sign In Success event
        /// </summary>
        private void SignInSuccess(UserInfoResponse response)
        {
            try
            {
                // The spinner stays visible while the settings and files below are prepared.
                LoginWindow.FaSpinner = Visibility.Visible;

                // A response with no content returns to the login page.
                if (response.ResultContent == null)
                {
                    ShowLogIn();
                }
                else
                {

                    // When both names are blank the email is stored as the display name; otherwise
                    // "First Last" is stored.
                    if (string.IsNullOrWhiteSpace(response.ResultContent?.FirstName) && string.IsNullOrWhiteSpace(response.ResultContent?.LastName))
                    {
                        App.RegistryService.SetUsername(response.ResultContent?.Email);
                    }
                    else
                    {
                        App.RegistryService.SetUsername(response?.ResultContent?.FirstName + " " + response?.ResultContent?.LastName);
                    }

                    App.RegistryService.SetUserEmail(response?.ResultContent?.Email);
                    App.RegistryService.SetRSignUserPlan(response?.ResultContent?.Plan.Code);
                    // The config file, the download folder and the default settings are prepared
                    // before the documents page is shown.
                    CommonHelper.CreateConfigJsonFile();
                    var defaultDirectoryPath= CreateDefaultLocalStorageDirectory();
                    UpdateUserDefaultSeetings(defaultDirectoryPath);
                    // The tray switches to the signed-in menu before ShowPrintOption runs.
                    App.TrayIcon.ContextMenuStrip = menuSignedIn;
                    ShowPrintOption();
                    // Set only after the documents page is shown. If anything above throws, or
                    // ShowPrintOption falls back to the login page, the flag stays false.
                    if (!IsLoginScreen)
                    {
                        IsSignedInSuccess = true;
                        App.TrayIcon.ShowBalloonTip(3000, Convert.ToString(App.MinoZoResource["MinoZoPrintDriver"]), Convert.ToString(App.MinoZoResource["Notification_Connected"]), WinFormsClasses.ToolTipIcon.Info);
                    }
                    // The spinner is hidden on both paths: success and fallback to login.
                    LoginWindow.FaSpinner = Visibility.Collapsed;
                }
            }
            catch (Exception)
            {
                // Any exception hides the spinner and returns to the login page.
                LoginWindow.FaSpinner = Visibility.Collapsed;
                ShowLogIn();
            }
        }

        /// <summary>
        /// Print success event
        /// </summary>
        public void PrintSuccess(bool isToClose)
        {
            // Pages call this after a print action. True hides the window to the tray; false
            // leaves it as it is.
            if (isToClose)
            {
                MinimizeToTray();
            }
        }

        /// <summary>
        /// Refreshing the SignedOut tray menu
        /// </summary>
        public void RefreshSignedOutTrayMenu()
        {
            // Creates a new strip object. The tray icon keeps whichever strip was assigned earlier
            // until the next assignment.
            menuSignedOut = new WinFormsClasses.ContextMenuStrip();

            // Custom renderer and color table with 6 px vertical padding; items use white text.
            menuSignedOut.Renderer = new CustomToolStripRenderer(new CustomToolStripColorTable())
            {
                VerticalPadding = 6
            };

            // One ItemClicked handler routes every item by its Tag string.
            menuSignedOut.ItemClicked += ContextMenuSignedOutStrip_ItemClicked;
            menuSignedOut.Items.Add(new WinFormsClasses.ToolStripMenuItem(Convert.ToString(App.MinoZoResource["Connect"]))
            {
                Tag = "Connect",
                ForeColor = System.Drawing.Color.White,
                Padding = new WinFormsClasses.Padding(6)
            });

            // Separators get no Tag and are ignored by the click handler.
            menuSignedOut.Items.Add(new WinFormsClasses.ToolStripSeparator());

            menuSignedOut.Items.Add(new WinFormsClasses.ToolStripMenuItem(Convert.ToString(App.MinoZoResource["Menu_Settings"]))
            {
                Tag = "Settings",
                ForeColor = System.Drawing.Color.White,
                Padding = new WinFormsClasses.Padding(6)
            });

            menuSignedOut.Items.Add(new WinFormsClasses.ToolStripMenuItem(Convert.ToString(App.MinoZoResource["Menu_Support"]))
            {
                Tag = "Support",
                ForeColor = System.Drawing.Color.White,
                Padding = new WinFormsClasses.Padding(6)
            });

            menuSignedOut.Items.Add(new WinFormsClasses.ToolStripMenuItem(Convert.ToString(App.MinoZoResource["Menu_About"]))
            {
                Tag = "About",
                ForeColor = System.Drawing.Color.White,
                Padding = new WinFormsClasses.Padding(6)
            });

            menuSignedOut.Items.Add(new WinFormsClasses.ToolStripMenuItem(Convert.ToString(App.MinoZoResource["QuitTray"]))
            {
                Tag = "Quit",
                ForeColor = System.Drawing.Color.White,
                Padding = new WinFormsClasses.Padding(6)

            });
        }

        /// <summary>
        /// Refreshing the SignedIn tray menu
        /// </summary>
        private void RefreshSignedInTrayMenu()
        {
            menuSignedIn = new WinFormsClasses.ContextMenuStrip();

            menuSignedIn.Renderer = new CustomToolStripRenderer(new CustomToolStripColorTable()) {
                 VerticalPadding = 6
            };

            menuSignedIn.ItemClicked += ContextMenuSignedInStrip_ItemClicked;

            // The user name and server rows are disabled grey labels. Their text is replaced each
            // time the menu opens.
            menuSignedIn.Items.Add(new WinFormsClasses.ToolStripMenuItem(Convert.ToString(App.MinoZoResource["Menu_UserName"]))
            {
                Tag = "UserName",
                ForeColor = System.Drawing.ColorTranslator.FromHtml("#666666"),
                Padding = new WinFormsClasses.Padding(6),
                Enabled = false
            });

            menuSignedIn.Items.Add(new WinFormsClasses.ToolStripMenuItem(Convert.ToString(App.MinoZoResource["SettingsWindow_ServerLabel"]) + ": ")
            {
                Tag = "Server",
                ForeColor = System.Drawing.ColorTranslator.FromHtml("#666666"),
                Padding = new WinFormsClasses.Padding(6),
                Enabled = false
            });

            // The item that opens the main window is drawn in bold.
            menuSignedIn.Items.Add(new WinFormsClasses.ToolStripMenuItem(Convert.ToString(App.MinoZoResource["Menu_OpenRApp"]))
            {
                Tag = "OpenRApp",
                Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 9, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.White,
                Padding = new WinFormsClasses.Padding(6)
            });

            // Its visibility and count suffix are set in MenuSignedIn_Opening.
            menuSignedIn.Items.Add(new WinFormsClasses.ToolStripMenuItem(Convert.ToString(App.MinoZoResource["Menu_MyActionItems"]))
            {
                Tag = "MyActionItems",
                ForeColor = System.Drawing.Color.White,
                Padding = new WinFormsClasses.Padding(6)
            });

            menuSignedIn.Items.Add(new WinFormsClasses.ToolStripSeparator());

            menuSignedIn.Items.Add(new WinFormsClasses.ToolStripMenuItem(Convert.ToString(App.MinoZoResource["Menu_Goto"]))
            {
                Tag = "GotoRSign",
                ForeColor = System.Drawing.Color.White,
                Padding = new WinFormsClasses.Padding(6)

            });
            menuSignedIn.Items.Add(new WinFormsClasses.ToolStripMenuItem(Convert.ToString(App.MinoZoResource["Menu_GotoRMail"]))
            {
                Tag = "GotoRMail",
                ForeColor = System.Drawing.Color.White,
                Padding = new WinFormsClasses.Padding(6)

            });

            menuSignedIn.Items.Add(new WinFormsClasses.ToolStripSeparator());

            menuSignedIn.Items.Add(new WinFormsClasses.ToolStripMenuItem(Convert.ToString(App.MinoZoResource["Menu_Settings"]))
            {
                Tag = "Settings",
                ForeColor = System.Drawing.Color.White,
                Padding = new WinFormsClasses.Padding(6)
            });

            menuSignedIn.Items.Add(new WinFormsClasses.ToolStripMenuItem(Convert.ToString(App.MinoZoResource["Menu_Support"]))
            {
                Tag = "Support",
                ForeColor = System.Drawing.Color.White,
                Padding = new WinFormsClasses.Padding(6)
            });

            menuSignedIn.Items.Add(new WinFormsClasses.ToolStripMenuItem(Convert.ToString(App.MinoZoResource["Menu_About"]))
            {
                Tag = "About",
                ForeColor = System.Drawing.Color.White,
                Padding = new WinFormsClasses.Padding(6)
            });

            menuSignedIn.Items.Add(new WinFormsClasses.ToolStripSeparator());

            // Disconnect clears the session; Quit, below it, ends the application.
            menuSignedIn.Items.Add(new WinFormsClasses.ToolStripMenuItem(Convert.ToString(App.MinoZoResource["Menu_Disconnect"]))
            {
                Tag = "Disconnect",
                ForeColor = System.Drawing.Color.White,
                Padding = new WinFormsClasses.Padding(6)
            });

            menuSignedIn.Items.Add(new WinFormsClasses.ToolStripMenuItem(Convert.ToString(App.MinoZoResource["Menu_Quit"]))
            {
                Tag = "Quit",
                ForeColor = System.Drawing.Color.White,
                Padding = new WinFormsClasses.Padding(6)
            });

            // The Opening handler is attached last, after all tagged items exist.
            menuSignedIn.Opening += MenuSignedIn_Opening;
        }

        /// <summary>
        /// check and update the if user's token is still valid
        /// </summary>
        private bool CheckTokenValidityAndUpdateUI(string token)
        {
            // The continuation writes isValid. Wait() blocks until it finishes, so the value is
            // final by the return.
            bool isValid = false;

            try
            {
                if (!string.IsNullOrWhiteSpace(token))
                {
                    // GetUserInfo is called with the scheme "bearer" and the token. Exceptions
                    // from either task surface through Wait and are caught below, giving false.
                    Task<UserInfoResponse>.Factory.StartNew(() => App.RCSApiHelper.GetUserInfo("bearer", token))
                        .ContinueWith((prev) =>
                        {
                            // Only HTTP 200 counts as valid. Any other status or a null result
                            // selects the signed-out menu.
                            if (prev?.Result != null &&
                                    (prev?.Result).StatusCode == (int)HttpStatusCode.OK)
                            {
                                if (string.IsNullOrWhiteSpace(prev.Result.ResultContent?.FirstName) && string.IsNullOrWhiteSpace(prev.Result.ResultContent?.LastName))
                                {
                                    App.RegistryService.SetUsername(prev.Result.ResultContent?.Email);
                                }
                                else
                                {
                                    App.RegistryService.SetUsername(prev.Result?.ResultContent?.FirstName + " " + prev.Result?.ResultContent?.LastName);
                                }

                                App.RegistryService.SetUserEmail(prev.Result.ResultContent?.Email);

                                App.TrayIcon.ContextMenuStrip = menuSignedIn;

                                isValid = true;
                            }
                            else
                            {
                                App.TrayIcon.ContextMenuStrip = menuSignedOut;
                            }
                        }).Wait();
                }
                else
                {
                    // A blank token selects the signed-out menu without any network call.
                    App.TrayIcon.ContextMenuStrip = menuSignedOut;
                }

                return isValid;
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "MainWindow.xaml.cs", "CheckTokenValidityAndUpdateUI");
                return false;
            }
        }

        /// <summary>
        /// Check if the token and username exists in registry
        /// </summary>
        private bool CheckExistanceOfTokenAndUsernameInRegistry()
        {
            App.Logger.Log(LogLevels.TRACE, "CheckExistanceOfTokenAndUsernameInRegistry is called", "MainWindow.xaml.cs", "CheckExistanceOfTokenAndUsernameInRegistry");
            try
            {
                // Opens the HKCU subkey read-only. A missing key returns false.
                using (var registryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.HKCU_UninstallMinoZoPrint))
                {
                    if (registryKey == null)
                    {
                        return false;
                    }

                    // All three values must be non-blank; Convert.ToString turns a missing (null)
                    // value into an empty string, so a missing value fails the test.
                    return !string.IsNullOrWhiteSpace(Convert.ToString(registryKey.GetValue("value")))
                        && !string.IsNullOrWhiteSpace(Convert.ToString(registryKey.GetValue("Username")))
                        && !string.IsNullOrWhiteSpace(Convert.ToString(registryKey.GetValue("UserEmail")));
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "MainWindow.xaml.cs", "CheckExistanceOfTokenAndUsernameInRegistry");
                return false;
            }
        }

        /// <summary>
        /// Gets the RSign launch url from the server
        /// </summary>
        private string GetRSignLaunchUrl(string endUri, string email, string token)
        {
            try
            {
                string actionName = "RSignDetailsEncr";
                string adUrl = $"{endUri}Account/{actionName}?" + "ru=" + HttpUtility.UrlEncode(email) + "&rpk=" + token;

                string responseData = String.Empty;
                var request = (HttpWebRequest)WebRequest.Create(adUrl);

                // Gzip responses are decompressed automatically before being read as text.
                request.AutomaticDecompression = System.Net.DecompressionMethods.GZip;
                
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader readStream = new StreamReader(stream))
                        {
                            responseData = readStream.ReadToEnd();
                        }
                    }
                }

                return responseData;

            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        #region MainWindow ChildPages Events

        /// <summary>
        /// RSign Option Next Templages event 
        /// </summary>
        private void wnd_NextPrepareEvent(object value)
        {
            // Expects an object[] of four entries: a template id string parseable as a Guid, a
            // template type, EnvelopeDetails, and the file collection. A non-Guid string throws
            // FormatException.
            var valuearrayobj = value as object[];
            ContainerHolder = PrepareOptions;
            PrepareOptions.SelectedTemplateID = new Guid(valuearrayobj[0].ToString());
            PrepareOptions.TemplateType = valuearrayobj[1].ToString();
            PrepareOptions.EnvelopeDetails = (PInvokeRestAPI.Models.RSign.EnvelopeDetails)valuearrayobj[2];
            PrepareOptions.FileInfo = (System.Collections.ObjectModel.ObservableCollection<FileDetails>)valuearrayobj[3];

            //Subscribe to the events, when to go back and when to open confirmation wondow

            //Back Prepare Event
            PrepareOptions.BackTemplateEvent -= wnd_BackPrepareEvent;
            PrepareOptions.BackTemplateEvent += wnd_BackPrepareEvent;
            PrepareOptions.OpenConfirmationEvent -= wnd_NextConfirmationEvent;
            PrepareOptions.OpenConfirmationEvent += wnd_NextConfirmationEvent;

            // Template details are loaded before the progress bar is hidden and the window is
            // shown.
            PrepareOptions.GetTemplateDetails();           
            PrepareOptions.ProgressBarVisibilty = Visibility.Hidden;
            CurrentWindow = "PrepareOptions";
            OpenInFront();
        }

        /// <summary>
        /// RSign option Template Options Next Event
        /// </summary>
        private void wnd_NextTemplateEvent(object value)
        {
            // Expects an object[] of three entries: the print option as an int-convertible value,
            // a TemplateOrRuleList, and the file collection.
            var valuearrayobj = value as object[];
            ContainerHolder = TemplateRuleOptions;
            TemplateRuleOptions.PrintOptionChecked = Convert.ToInt32(valuearrayobj[0]);
            TemplateRuleOptions.TemplateList = (PInvokeRestAPI.Models.RSign.TemplateOrRuleList)valuearrayobj[1];
            TemplateRuleOptions.FileInfo = (System.Collections.ObjectModel.ObservableCollection<FileDetails>)valuearrayobj[2];
            TemplateRuleOptions.NextPrepareEvent -= wnd_NextPrepareEvent;
            TemplateRuleOptions.NextPrepareEvent += wnd_NextPrepareEvent;

            TemplateRuleOptions.BackDocumentEvent -= wnd_BackDocumentEvent;
            TemplateRuleOptions.BackDocumentEvent += wnd_BackDocumentEvent;

            // The list is loaded after the handlers are subscribed, so events raised during
            // loading reach this window.
            TemplateRuleOptions.LoadTemplateRuleList();
            CurrentWindow = "TemplateRuleOptions";

            OpenInFront();
        }

        /// <summary>
        /// value picks which docs button is enabled: 1 enables send, 2 enables create, and any
        /// other value leaves both flags as they were. value1 restores the selected option.
        /// </summary>
        private void wnd_BackDocumentEvent(int value,int value1)
        {
            PrintOptions.PrintOptionChecked = PInvokeRestAPI.Helpers.APIConstants.PrintActions.SendToOneClick;
            PrintOptions.SelectOptionChecked = value1;
            PrintOptions.EnableRSign = Visibility.Visible;
            if (value == 1)
            {
                PrintOptions.RDocSendEnabled = true;
                PrintOptions.RDocCreateEnabled = false;
            }
            else if (value == 2)
            {
                PrintOptions.RDocCreateEnabled = true;
                PrintOptions.RDocSendEnabled = false;
            }
            ContainerHolder = PrintOptions;
            CurrentWindow = "Document";
            OpenInFront();
        }

        /// <summary>
        /// RSign Prepare Window event
        /// </summary>
        private void wnd_BackPrepareEvent(string value)
        {
            // The template page is restored with the option the prepare page passes back.
            TemplateRuleOptions.TemplateOptionChecked = value;
            ContainerHolder = TemplateRuleOptions;
            CurrentWindow = "TemplateRuleOptions";
            OpenInFront();
        }

        /// <summary>
        /// RSign Rule Window Confirmation event
        /// </summary>
        private void wnd_NextConfirmationEvent(string value, string value2, string value3,string value4,string value5)
        {
            // The five arguments are message, second message, a URL or file name, base64 document
            // data, and a mode string. The documents page and RDocs fields are reset so the next
            // batch starts empty.
            ContainerHolder = ConfirmationWindow;
            ConfirmationWindow.Message = value;
            ConfirmationWindow.Message2 = value2;
            ConfirmationWindow.PrefillUrl = value3;
            ConfirmationWindow.DownloadDocBase64 = value4;
            PrintOptions.FileInfo = new System.Collections.ObjectModel.ObservableCollection<FileDetails>();
            PrintOptions.RDocsTo = "";
            PrintOptions.RDocsSubject = "";
            PrintOptions.RDocsDescription = "";
            PrintOptions.RDocsEmailBody = "";
            PrintOptions.AuthorizedReaders = "";
            RDocs.AuthorizedReaders = "";
            // value5 must not be null, since ToLower is called on it. With document data and
            // "create", IsRDocCreate is true. With "send", with or without data, it is false. In
            // both cases value3 becomes FileName and the URL is cleared. In any other case value3
            // stays as PrefillUrl and FileName is empty.
            if (!string.IsNullOrEmpty(value4) && value5.ToLower() == "create")
            {
                ConfirmationWindow.IsRDocCreate = true;
                ConfirmationWindow.PrefillUrl = "";
                ConfirmationWindow.FileName = value3;
            }
            else if (!string.IsNullOrEmpty(value4) && value5.ToLower() == "send")
            {
                ConfirmationWindow.IsRDocCreate = false;
                ConfirmationWindow.PrefillUrl = "";
                ConfirmationWindow.FileName = value3;
            }
            else if (string.IsNullOrEmpty(value4) && value5.ToLower() == "send")
            {
                ConfirmationWindow.IsRDocCreate = false;
                ConfirmationWindow.PrefillUrl = "";
                ConfirmationWindow.FileName = value3;
            }
            else
            {
                ConfirmationWindow.IsRDocCreate = false;
                ConfirmationWindow.FileName = "";
            }
            // The window is loaded using the create flag chosen above.
            ConfirmationWindow.LoadConfirmationWindow(ConfirmationWindow.IsRDocCreate);
            CurrentWindow = "ConfirmationWindow";
            OpenInFront();
        }


        /// <summary>
        /// RMAil Option Next event
        /// </summary>
        private void wnd_NextRMailEvent(object value,int tabIndex,bool isCopyMe)
        {
            // The mail page receives the caller's array, the tab index and the copy-me flag after
            // its back and confirmation handlers are wired.
            var valuearrayobj = value as object[];
            ContainerHolder = SendToRMail;
            SendToRMail.BackDocumentEvent -= wnd_BackDocumentEvent;
            SendToRMail.BackDocumentEvent += wnd_BackDocumentEvent;
            SendToRMail.OpenConfirmationEvent -= wnd_NextConfirmationEvent;
            SendToRMail.OpenConfirmationEvent += wnd_NextConfirmationEvent;
            SendToRMail.LoadSendToRMail(valuearrayobj,tabIndex, isCopyMe);
            CurrentWindow = "SendToRMail";
            OpenInFront();
        }

        /// <summary>
        /// RDOCs option Next event
        /// </summary>
        private void wnd_NextRDocsEvent(object value,int tabIndex)
        {
            // Same flow as the mail page, without a copy flag.
            var valuearrayobj = value as object[];
            ContainerHolder = RDocs;
            RDocs.BackDocumentEvent -= wnd_BackDocumentEvent;
            RDocs.BackDocumentEvent += wnd_BackDocumentEvent;
            RDocs.OpenConfirmationEvent -= wnd_NextConfirmationEvent;
            RDocs.OpenConfirmationEvent += wnd_NextConfirmationEvent;
            RDocs.LoadRDocs(valuearrayobj, tabIndex);
            CurrentWindow = "RDocs";
            OpenInFront();
        }

        /// <summary>
        /// RSign,RMail & RDocs Notifications Show Log In event
        /// </summary>
        private void ShowLogIn()
        {
            // Every path that reaches the login page first clears the stored credentials, the file
            // list and App.User, so showing login also signs the user out.
            DisconnectFromRApp();
            LoginWindow.Username = "";
            LoginWindow.Password = LoginWindow.PasswordText = "";
            LoginWindow.ErrorMessage = String.Empty;
            LoginWindow.ShowLogin("login");
            ContainerHolder = LoginWindow;
            IsLoginScreen = true;
            OpenInFront();
            // A 3000 ms "Connect" balloon is shown every time the login page is shown.
            App.TrayIcon.ShowBalloonTip(3000, Convert.ToString(App.MinoZoResource["Notification_Idle_Title"]), Convert.ToString(App.MinoZoResource["Notification_Connect"]), WinFormsClasses.ToolTipIcon.Info);

        }

        public void SetServerType()
        {
            // Reads the selected server from the registry each time, so the footer follows changes
            // made in settings.
            if (App.RegistryService.SelectedServer == ServerType.Staging)
            {
                ServerTypeVal = "- Staging";
            }
            else
            {
                ServerTypeVal = String.Empty;
            }
        }

        public void GetAssemblyVersion()
        {
            string assemblyVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string assemblyLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string fileVersion = FileVersionInfo.GetVersionInfo(assemblyLocation).ProductVersion;
            VersionNo = "v" + assemblyVersion;
        }

        #endregion

        /// <summary>
        /// Handles the notification button in the window. CurrentWindow is left unchanged, so the
        /// back event returns to the page that was open before.
        /// </summary>
        private void GoToViewNotification_Click(object sender, RoutedEventArgs e)
        {
            this.Activate();

            if (CurrentWindow == "TemplateRuleOptions")
            {
                // Refreshes the Next button state on the template page before leaving it.
                TemplateRuleOptions.ShowHideNextButton();
            }
            // Removing before adding keeps one subscription per event across repeated clicks.
            ViewNotifications.BackHomeEvent -= wnd_BackHomeEvent;
            ViewNotifications.BackHomeEvent += wnd_BackHomeEvent;
            ViewNotifications.DismissRSignNotificationEvent -= wnd_DismissRSignNotificationEventEvent;
            ViewNotifications.DismissRSignNotificationEvent += wnd_DismissRSignNotificationEventEvent;
            ViewNotifications.DismissRMailNotificationEvent -= wnd_DismissRMailNotificationEventEvent;
            ViewNotifications.DismissRMailNotificationEvent += wnd_DismissRMailNotificationEventEvent;
            ViewNotifications.DismissRDocsNotificationEvent -= wnd_DismissRDocsNotificationEvent;
            ViewNotifications.DismissRDocsNotificationEvent += wnd_DismissRDocsNotificationEvent;
            ViewNotifications.GoBackEvent -= wnd_GoBackEvent;
            ViewNotifications.GoBackEvent += wnd_GoBackEvent;
            // Loads all enabled sources from start index 0 and shows the notifications page.
            CommonLoadAllNotificationEvents("0", 0);
        }

        /// <summary>
        /// Re-subscribes the dismiss handlers, then returns to the documents page, which also
        /// drains any queued files.
        /// </summary>
        private void wnd_BackHomeEvent(int value,int value1)
        {
            ViewNotifications.DismissRSignNotificationEvent -= wnd_DismissRSignNotificationEventEvent;
            ViewNotifications.DismissRSignNotificationEvent += wnd_DismissRSignNotificationEventEvent;
            ViewNotifications.DismissRMailNotificationEvent -= wnd_DismissRMailNotificationEventEvent;
            ViewNotifications.DismissRMailNotificationEvent += wnd_DismissRMailNotificationEventEvent;
            ViewNotifications.DismissRDocsNotificationEvent -= wnd_DismissRDocsNotificationEvent;
            ViewNotifications.DismissRDocsNotificationEvent += wnd_DismissRDocsNotificationEvent;
            ShowPrintOption();
        }

        /// <summary>
        /// Chooses the return page from CurrentWindow. The documents and confirmation pages, and a
        /// null value, go through ShowPrintOption; the others restore the stored page instance.
        /// </summary>
        private void wnd_GoBackEvent(int value,int value1)
        {
            if (CurrentWindow == "Document")
            {
                ShowPrintOption();
            }
            else if (CurrentWindow == "PrepareOptions")
            {
                ContainerHolder = PrepareOptions;
                OpenInFront();
            }
            else if (CurrentWindow == "TemplateRuleOptions")
            {
                TemplateRuleOptions.ShowHideNextButton();
                ContainerHolder = TemplateRuleOptions;
                OpenInFront();
            }
            else if (CurrentWindow == "SendToRMail")
            {
                ContainerHolder = SendToRMail;
                OpenInFront();
            }
            else if (CurrentWindow == "RDocs")
            {
                ContainerHolder = RDocs;
                OpenInFront();
            }
            else if (CurrentWindow == "ConfirmationWindow" || CurrentWindow == null)
            {
                ShowPrintOption();
            }
        }

        /// <summary>
        /// The integer start index is converted to a string so all three dismiss paths share one
        /// loader.
        /// </summary>
        private void wnd_DismissRSignNotificationEventEvent(int value,int value1)
        {
            CommonLoadAllNotificationEvents(Convert.ToString(value), value1);
        }

        private void wnd_DismissRMailNotificationEventEvent(string value,int value1)
        {
            CommonLoadAllNotificationEvents(value, value1);
        }

        private void wnd_DismissRDocsNotificationEvent(string value,int value1)
        {
            CommonLoadAllNotificationEvents(value, value1);
        }

        /// <summary>
        /// Recomputes the counts, which also reloads the lists on the notifications page, then
        /// shows that page.
        /// </summary>
        private void CommonLoadAllNotificationEvents(string value,int value1)
        {
            CalculateNotificationCount(value,value1);
            ContainerHolder = ViewNotifications;
            OpenInFront();
        }

        /// <summary>
        /// To calcualate Notifications count while loading the window or performing an action in notification window
        /// </summary>
        /// <param name="value">startIndex</param>
        /// <param name="value1">if 1, re-calculate notifications</param>
        public void CalculateNotificationCount(string value,int value1)
        {
            // Both values are reset before summing so stale counts never carry over. Example:
            // source one has 2 with its flag false, source two has 3 with its flag true, source
            // three is disabled; the result is a count of 5 with EnabledNotification true.
            NotificationCount = 0;
            EnabledNotification = false;
            var rsignNotification = App.RegistryService.GetNotificationEnabledSetting("RSignNotificationEnabled");
            if (rsignNotification == true)
            {
                string actualValue = value;
                // value1 == 1 resets only the first source's start index to "0". The other two
                // sources still receive value, which must be numeric for Convert.ToInt32.
                if(value1==1)
                {
                    actualValue = "0";
                }
                ViewNotifications.LoadRSignNotificationEvents(Convert.ToInt32(actualValue));               
                NotificationCount = ViewNotifications.RSignNotificationCount;
                EnabledNotification = ViewNotifications.IsRSignNotificationEnabled;
            }
            var rmailNotification = App.RegistryService.GetNotificationEnabledSetting("RMailNotificationEnabled");
            if (rmailNotification == true)
            {
                ViewNotifications.LoadRMailNotificationEvents(value);
                NotificationCount = NotificationCount + ViewNotifications.RMailNotificationCount;
                if (EnabledNotification == false)
                {
                    // The enabled flag is taken from a later source only while no earlier source
                    // has set it to true.
                    EnabledNotification = ViewNotifications.IsRMailNotificationEnabled;
                }
            }
            var rdocsNotification = App.RegistryService.GetNotificationEnabledSetting("RDocsNotificationEnabled");
            if (rdocsNotification == true)
            {
                ViewNotifications.LoadRDocsNotificationEvents(value);
                NotificationCount = NotificationCount + ViewNotifications.RDocsNotificationCount;
                if (EnabledNotification == false)
                {
                    EnabledNotification = ViewNotifications.IsRDocsNotificationEnabled;
                }
            }
        }

        /// <summary>
        /// Opened from the tray menu. Sets CurrentWindow to "MyActionItems" before the notification
        /// lists are loaded and shown.
        /// </summary>
        public void GoToViewNotificationWindow()
        {
            ViewNotifications.BackHomeEvent -= wnd_BackHomeEvent;
            ViewNotifications.BackHomeEvent += wnd_BackHomeEvent;
            ViewNotifications.DismissRSignNotificationEvent -= wnd_DismissRSignNotificationEventEvent;
            ViewNotifications.DismissRSignNotificationEvent += wnd_DismissRSignNotificationEventEvent;
            ViewNotifications.DismissRMailNotificationEvent -= wnd_DismissRMailNotificationEventEvent;
            ViewNotifications.DismissRMailNotificationEvent += wnd_DismissRMailNotificationEventEvent;
            ViewNotifications.DismissRDocsNotificationEvent -= wnd_DismissRDocsNotificationEvent;
            ViewNotifications.DismissRDocsNotificationEvent += wnd_DismissRDocsNotificationEvent;
            ViewNotifications.GoBackEvent -= wnd_GoBackEvent;
            ViewNotifications.GoBackEvent += wnd_GoBackEvent;
            IsLoginScreen = false;
            CurrentWindow = "MyActionItems";
            CommonLoadAllNotificationEvents("0",0);
            

        }

        /// <summary>
        /// Stores the default download folder, saves default notification settings through a
        /// separate ViewNotifications instance, and then loads the mail notification settings into
        /// the shared page.
        /// </summary>
        private void UpdateUserDefaultSeetings(string defaultDirectoryPath)
        {
            try
            {
                StorageViewModel storageViewModel = new StorageViewModel();

                storageViewModel.UpdateUserDefaultStorageSettings(defaultDirectoryPath);
                //Save Notifications Setting By Default
                ViewNotifications viewNotificationViewModel = new ViewNotifications();
                viewNotificationViewModel.UpdateUserDefaultNotificationSettings();
                //For RMail - Process event is not allowed so load default notification settings
                ViewNotifications.GetUserRMailNotificationSettings();
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "MainWindow.xaml.cs", "UpdateUserDefaultSeetings");
            }
        }

        private string CreateDefaultLocalStorageDirectory()
        {
            string defaultPath = "";

            try
            {
                // The folder sits under the application's base directory. The path is returned
                // even if creating it failed.
                defaultPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DownloadDocuments");

                //Just create only one time
                if(!Directory.Exists(defaultPath))
                {
                    Directory.CreateDirectory(defaultPath);
                }
                App.Logger.Log(LogLevels.TRACE, $"Directory is created:" + defaultPath, "MainWindow.xaml.cs", "CreateDefaultLocalStorageDirectory");
            }
            catch (Exception ex)
            {

                App.Logger.Log(LogLevels.ERROR, $"Directory is not created and error message is:" + ex?.ToString(), "MainWindow.xaml.cs", "CreateDefaultLocalStorageDirectory");

            }

            return defaultPath;
        }

        private void DisconnectFromRApp()
        {
            // Clears the registry identity, replaces the file list, switches to the signed-out
            // menu and drops App.User. PrintOptions must already exist when this runs.
            App.RegistryService.RemoveUsername();
            App.RegistryService.RemoveEncryptedToken();
            App.RegistryService.RemoveRSignUserPlan();
            App.RegistryService.RemoveRMailUserPlan();
            PrintOptions.FileInfo = new System.Collections.ObjectModel.ObservableCollection<FileDetails>();
            App.TrayIcon.ContextMenuStrip = menuSignedOut;
            App.User = null;

        }

        private void CloseSettingsWindow(string title)
        {
            // The title match is exact and case-sensitive. ToList copies the matches first,
            // because closing a window changes Application.Current.Windows during iteration.
            bool isSettingsWindowExists = Application.Current.Windows.OfType<SettingsWindow>().Any(w => w.Title.Equals(title));
            // Close the settings window, if it's already open
            if (isSettingsWindowExists == true)
            {
                foreach (var wnd in Application.Current.Windows.OfType<SettingsWindow>()
                    .Where(w => w.Title.Equals(title)).ToList())
                {
                    wnd.Close();
                }
            }
        }

        /// <summary>
        /// Same as the menu Settings items: a new owned window, centred and activated, each time.
        /// </summary>
        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            Activate();
            settingsWindow = new SettingsWindow();
            settingsWindow.Owner = this;
            settingsWindow.WindowState = WindowState.Normal;
            settingsWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            settingsWindow.Show();
            settingsWindow.Activate();

        }

        private void ButtonMinimise_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the close button, this minimises the window and keeps it on the taskbar.
            this.WindowState = WindowState.Minimized;
        }
    }
}
