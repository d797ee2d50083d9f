using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using ObteTia.Helpers;
using ObteTia.Models;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI;
using ObteTia.PInvokeRestAPI.Helpers;
using ObteTia.Services;

namespace ObteTia
{
    /// <summary>
    /// Interaction logic for App.xaml: creates the shared services, then the main window, which starts hidden in the tray
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Log file used while the registry holds no log path
        /// </summary>
        public static string tempLogPath = Path.Combine(Path.GetTempPath(), "ObteTia.txt");

        /// <summary>
        /// The user settings kept in the registry
        /// </summary>
        public static RegistryService RegistryService { get; private set; }

        /// <summary>
        /// The program's log
        /// </summary>
        public static Logger Logger { get; private set; }

        /// <summary>
        /// The sign-in service client
        /// </summary>
        public static RCSAPIHelper RCSApiHelper { get; private set; }

        /// <summary>
        /// The signing service client
        /// </summary>
        public static RSignAPIHelper RSignAPIHelper { get; private set; }

        /// <summary>
        /// The document service client
        /// </summary>
        public static RDocsAPIHelper RDocsAPIHelper { get; private set; }

        /// <summary>
        /// The mail service client
        /// </summary>
        public static RMailAPIHelper RMailAPIHelper { get; private set; }

        /// <summary>
        /// Files received over the pipe and not yet shown on the documents page
        /// </summary>
        public static List<FileStructure> FileQueue { get; } = new List<FileStructure>();

        /// <summary>
        /// The texts of the program (Resources/MinoZoResource.xaml); TrayIconName holds the full path of the tray icon
        /// </summary>
        public static ResourceDictionary MinoZoResource { get; private set; }

        /// <summary>
        /// The tray icon, created by MainWindow
        /// </summary>
        public static System.Windows.Forms.NotifyIcon TrayIcon { get; set; }

        /// <summary>
        /// The signed-in user
        /// </summary>
        public static UserInfo User { get; set; }

        /// <summary>
        /// Creates the statics in the order their constructors need them, then the main window
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // RegistryService.Load falls back to tempLogPath; a blank registry value leaves LogPath empty.
            RegistryService = new RegistryService();
            var logPath = string.IsNullOrEmpty(RegistryService.LogPath) ? tempLogPath : RegistryService.LogPath;
            Logger = new Logger(logPath, RegistryService.LoggerLevel);
            // Until Settings is saved the registry holds no server URLs; the links use the selected server's.
            if (string.IsNullOrEmpty(RegistryService.ServerUrl))
            {
                RegistryService.ServerUrl = RegistryService.SelectedServer == ServerType.Staging ? APIConstants.APIUrls.RSign_App_Stage : APIConstants.APIUrls.RSign_App_Prod;
            }
            if (string.IsNullOrEmpty(RegistryService.RMailServerUrl))
            {
                RegistryService.RMailServerUrl = RegistryService.SelectedServer == ServerType.Staging ? APIConstants.APIUrls.RMail_App_Stage : APIConstants.APIUrls.RMail_App_Prod;
            }
            // GetBrowser, used by every link, needs InstalledBrowsers.
            RegistryService.GetBrowserList();
            // The action items are asked for with this installation's key, made once and kept under "Guid".
            if (string.IsNullOrEmpty(RegistryService.SeedGuid))
            {
                RegistryService.SeedGuid = Guid.NewGuid().ToString();
                RegistryService.SetRegistryKeyVal("Guid", RegistryService.SeedGuid);
            }
            RCSApiHelper = new RCSAPIHelper(logPath, (APILogLevels)RegistryService.LoggerLevel);
            RSignAPIHelper = new RSignAPIHelper(logPath, (APILogLevels)RegistryService.LoggerLevel);
            RDocsAPIHelper = new RDocsAPIHelper(logPath, (APILogLevels)RegistryService.LoggerLevel);
            RMailAPIHelper = new RMailAPIHelper(logPath, (APILogLevels)RegistryService.LoggerLevel);
            MinoZoResource = (ResourceDictionary)LoadComponent(new Uri("/ObteTia;component/src/Resources/MinoZoResource.xaml", UriKind.Relative));
            MinoZoResource["TrayIconName"] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Convert.ToString(MinoZoResource["TrayIconName"]));
            // The window is only hidden, never closed, so the program runs until Quit calls Shutdown.
            MainWindow = new MainWindow();
        }

        /// <summary>
        /// Takes the tray icon away on exit
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            if (TrayIcon != null)
            {
                TrayIcon.Visible = false;
                TrayIcon.Dispose();
            }
            base.OnExit(e);
        }
    }
}
