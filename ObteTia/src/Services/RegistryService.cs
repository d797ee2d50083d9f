/*
 * Keeps the application's settings in properties that mirror values under one per-user registry
 * key, with a few values kept under machine-wide keys. The constructor runs Load, which fills the
 * properties from the per-user key and falls back to built-in defaults for anything absent. The
 * save methods write properties back, and the small Get/Set/Remove methods each open the key,
 * handle one value and keep the matching property in step, so the properties act as a cache of the
 * registry. GetBrowserList builds a map of installed browsers from the StartMenuInternet
 * registrations and, when no browser is saved, picks the system default. GetBrowser reads that
 * map, so it only returns a path after GetBrowserList has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;

using ObteTia.Helpers;
using Microsoft.Win32;
using ObteTia.Models.Enum;
using static ObteTia.Helpers.Constants;
using System.IO;

namespace ObteTia.Services
{
    /// <summary>
    /// Most setters assign the property right after their SetValue call, so a write that throws
    /// leaves the previous property value in place.
    /// </summary>
    public class RegistryService
    {
        /// <summary>
        /// Server URL
        /// </summary>
        public string ServerUrl { get; set; }

        /// <summary>
        /// Selected Server
        /// </summary>
        public ServerType SelectedServer { get; set; }

        /// <summary>
        /// List of installed browsers and their paths
        /// </summary>
        public Dictionary<string, string> InstalledBrowsers { get; set; }

        /// <summary>
        /// Default ConnectionId/AccountID
        /// </summary>
        public string DefaultAccountId { get; set; }

        /// <summary>
        /// Obtained from user settings
        /// </summary>
        public PrintAction DefaultPrintAction { get; set; }

        /// <summary>
        /// Obtained from user settings (True/False)
        /// </summary>
        public bool AlwaysShowPrintingOptions { get; set; }

        /// <summary>
        /// Obtained from user settings (True/False)
        /// </summary>
        public bool AutomaticallyGotoRSign { get; set; }

        /// <summary>
        /// Obtained from user settings (True/False)
        /// </summary>
        public bool ResetSessionOnFinish { get; set; }

        /// <summary>
        /// Desired browser to load the dashboard
        /// </summary>
        public string Browser { get; set; }

        /// <summary>
        /// Desired language for localized displays
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Loaded from the "LogLevel" DWORD in Load, DEBUG when absent; SaveCurrentUserKeys and
        /// SaveCurrentUserLogSettings write it back as an int.
        /// </summary>
        public LogLevels LoggerLevel { get; set; }

        /// <summary>
        /// Load fills this from "LogPath", or from App.tempLogPath when that value is absent, then
        /// trims surrounding '"' characters; a blank or whitespace-only path becomes an empty
        /// string.
        /// </summary>
        public string LogPath { get; set; }

        /// <summary>
        /// Desired Server instance
        /// </summary>
        public int ServerInstance { get; set; }

        /// <summary>
        /// Custom Server instance
        /// </summary>
        public string CustomServerInstance { get; set; }

        /// <summary>
        /// Set to True if the app needs to launch on startup
        /// </summary>
        public bool LaunchOnStartup { get; set; }

        /// <summary>
        /// Extension change override setting
        /// </summary>
        public bool ExtensionChangeOverride { get; set; }

        /// <summary>
        /// Set to true if the user doesn't want to log in each time when the Send dialog is opened.
        /// </summary>
        public bool PersistLogin { get; set; }

        /// <summary>
        /// Unique installation ID
        /// </summary>
        public string SeedGuid { get; set; }

        /// <summary>
        /// Set to true to upload files in chunks
        /// </summary>
        public bool UseChunkedUpload { get; set; }

        /// <summary>
        /// Size of an upload chunk
        /// </summary>
        public int ChunkSize { get; set; }

        /// <summary>
        /// API version
        /// </summary>
        public string ApiVersion { get; set; }
        /// <summary>
        /// Current user name
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Current user email
        /// </summary>
        public string UserEmail { get; set; }

        /// <summary>
        /// Dump path for email files
        /// </summary>
        public string DumpPath { get; set; }

        /// <summary>
        /// Login when user starts the tray
        /// </summary>
        public bool LoginOnStartUp { get; set; }

        /// <summary>
        /// Load does not read this; GetEnvelopeId and SetEnvelopeId fill it from and with the
        /// "EnvelopeID" value.
        /// </summary>
        public string EnvelopeID { get; set; }

        /// <summary>
        /// Current user's default print option selection for Send preview
        /// </summary>
        public bool DefaultPrintOption { get; set; }

        /// <summary>
        /// Global app location for other sub apps (e.g. RMail)
        /// </summary>
        public string RAppLocation { get; set; }

        /// <summary>
        /// Loaded from "RSignUserPlan" in Load; SetRSignUserPlan, GetRSignUserPlan and
        /// RemoveRSignUserPlan keep it in step with the registry, the last one setting it to null.
        /// </summary>
        public string RSignUserPlan { get; set; }

        /// <summary>
        /// Loaded from "RMailUserPlan"; SetRMailUserPlan turns null into an empty string, so after
        /// that call this holds "" rather than null.
        /// </summary>
        public string RMailUserPlan { get; set; }

        /// <summary>
        /// Loaded from "RDocsUserPlan"; SetRDocsUserPlan is the only later writer, and it also
        /// stores null as an empty string.
        /// </summary>
        public string RDocsUserPlan { get; set; }

        /// <summary>
        /// Loaded from "RMailServerUrl"; SaveCurrentUserRMailServerSetting replaces it after
        /// writing the value.
        /// </summary>
        public string RMailServerUrl { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public RegistryService()
        {
            // Only Load runs here, so InstalledBrowsers stays null until GetBrowserList is called.
            // Load has no catch, so a setting stored with a registry type its cast cannot unbox
            // makes the constructor throw.
            Load();
        }

        /// <summary>
        /// Obtain a list of browsers that are installed on the machine
        /// </summary>
        public void GetBrowserList()
        {
            // The outer catch keeps the method from throwing; on an unexpected failure
            // InstalledBrowsers may stay unassigned and Browser keeps its loaded value.
            try
            {
                // Registrations are read from the per-user hive first, then the machine hive, each
                // in its native and WOW6432Node view. OpenSubKey gives null for a view that does
                // not exist, and those entries are skipped below. This order decides which
                // registration wins when two of them use the same browser name.
                List<RegistryKey> registryKeys = new List<RegistryKey>
                {
                     Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Clients\StartMenuInternet", RegistryKeyPermissionCheck.ReadSubTree),
                     Registry.CurrentUser.OpenSubKey(@"SOFTWARE\WOW6432Node\Clients\StartMenuInternet", RegistryKeyPermissionCheck.ReadSubTree),
                     Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\StartMenuInternet", RegistryKeyPermissionCheck.ReadSubTree),
                     Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Clients\StartMenuInternet", RegistryKeyPermissionCheck.ReadSubTree),
                };

                // Maps the display name, taken from each subkey's default value, to its open
                // command text.
                var browserKeys = new Dictionary<string, string>();
                // Reverse of browserKeys, used later to turn the system default browser's
                // executable path into a display name.
                var browserExePathNameMap = new Dictionary<string, string>(); //executable path, browser name

                foreach (RegistryKey browserKeyHive in registryKeys)
                {
                    // Each opened hive key is disposed once its subkeys have been read.
                    if (browserKeyHive != null)
                        using (browserKeyHive)
                        {
                            // Catches a failure of GetSubKeyNames, so one unreadable hive does not
                            // stop the others from being read.
                            try
                            {
                                foreach (var browserName in browserKeyHive.GetSubKeyNames())
                                {
                                    // A per-browser try: a subkey without a default value makes
                                    // ToString throw on null, and only that browser is skipped,
                                    // with a TRACE log.
                                    try
                                    {
                                        using (RegistryKey subkey = browserKeyHive.OpenSubKey(browserName))
                                        {
                                            // The display name, not the subkey name, becomes the
                                            // key, so two subkeys with the same default value
                                            // collapse into one entry.
                                            var name = subkey.GetValue(null).ToString().StripQuotes();

                                            // The first registration of a name is kept and later
                                            // ones are ignored, so a per-user entry wins over a
                                            // machine entry with the same name.
                                            if (!browserKeys.ContainsKey(name))
                                            {
                                                // A browser with no shell\open\command subkey, or
                                                // whose command has no default value, stays out of
                                                // both maps.
                                                var openPath = subkey.OpenSubKey(@"shell\open\command", false);
                                                if (openPath != null)
                                                {
                                                    var openPathVal = openPath.GetValue(null);
                                                    if (openPathVal != null)
                                                    {
                                                        // The command text goes through StripQuotes before
                                                        // it is stored and used as the reverse-map key; the
                                                        // default-browser lookup below puts its path through
                                                        // the same call so the two forms can match.
                                                        browserKeys[name] = openPathVal.ToString().StripQuotes();
                                                        browserExePathNameMap[browserKeys[name]] = name;
                                                    }
                                                }

                                            }

                                        }
                                    }
                                    catch (Exception ex1)
                                    {
                                        App.Logger.Log(LogLevels.TRACE, "Browser registry - fail to open or read key", "RegistryService.cs", "GetBrowserList");
                                        App.Logger.Log(LogLevels.TRACE, ex1, "RegistryService.cs", "GetBrowserList");
                                    }
                                }
                            }
                            catch (Exception ex2)
                            {
                                App.Logger.Log(LogLevels.WARNING, "Browser registry unexpected error", "RegistryService.cs", "GetBrowserList");
                                App.Logger.Log(LogLevels.WARNING, ex2, "RegistryService.cs", "GetBrowserList");
                            }
                        }
                }

                try
                {
                    // Edge is added on its own: CurrentMajorVersionNumber must be 10 or more and
                    // the per-user AppContainer storage key named here must exist. Its value is
                    // the microsoft-edge: protocol rather than an executable path, and it
                    // overwrites any "Microsoft Edge" entry found above.
                    var vobj = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentMajorVersionNumber", null);
                    using RegistryKey edgeStorage = Registry.CurrentUser.OpenSubKey(@"Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppContainer\Storage\microsoft.microsoftedge_8wekyb3d8bbwe");
                    // double.Parse works on the DWORD's text, so a stored 10 becomes "10" and
                    // passes. A value that does not parse throws, which is logged at TRACE and
                    // leaves Edge out.
                    if (vobj != null
                        && double.Parse(vobj.ToString()) >= 10
                        && edgeStorage != null)
                    {
                        //win10 and application key exists
                        browserKeys["Microsoft Edge"] = @"microsoft-edge:";
                    }
                }
                catch(Exception edgeDetectEx)
                {
                    App.Logger.Log(LogLevels.TRACE, "Fail to detect MS Edge", "RegistryService.cs", "GetBrowserList");
                    App.Logger.Log(LogLevels.TRACE, edgeDetectEx, "RegistryService.cs", "GetBrowserList");
                }

                // Published even when empty, so once this point is reached callers see an empty
                // dictionary rather than null.
                InstalledBrowsers = browserKeys;

                //Check if no browsers were found
                if (browserKeys == null || browserKeys.Count == 0)
                {
                    // With no browsers, Browser keeps whatever Load read and no default is chosen.
                    App.Logger.Log(LogLevels.ERROR, "No browsers found!!!!", "RegistryService.cs", "GetBrowserList");
                    return;
                }

                //Registry entry to Browser
                if (string.IsNullOrEmpty(Browser) && InstalledBrowsers.Count > 0)
                {
                    //Do not set browser: Get default browser from registry

                    Browser = InstalledBrowsers.First().Key;

                    // This per-user key holds the handler the user chose for http links.
                    using (RegistryKey userChoiceKey =
                        Registry.CurrentUser.OpenSubKey(
                            @"SOFTWARE\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice"))
                    {
                        // No user choice recorded, so the first installed browser stays selected.
                        if (userChoiceKey == null)
                        {
                            Browser = InstalledBrowsers.First().Key;
                            return;
                        }

                        // The cast requires ProgId to be a string value; any other type throws
                        // into the outer catch.
                        var progId = (String)userChoiceKey.GetValue("ProgId");

                        //W10 or above and MS Edge is default
                        if (progId == "AppXq0fevzme2pys62n3e0fbqa7peapykr8v")
                        {
                            // The name is set even if the Edge check above did not add that entry;
                            // GetBrowser then falls back to the first installed browser.
                            Browser = "Microsoft Edge";
                            return;
                        }

                        if (progId == null)
                        {
                            Browser = InstalledBrowsers.First().Key;
                            return;
                        }

                        // The ProgId's open command under HKEY_CLASSES_ROOT points at the default
                        // browser's executable; if it is missing the fallback stays.
                        using (RegistryKey pathKey = Registry.ClassesRoot.OpenSubKey($@"{progId}\shell\open\command"))
                        {
                            if (pathKey == null)
                            {
                                Browser = InstalledBrowsers.First().Key;
                                return;
                            }

                            //Returns the Open path is of the default browser
                            String openCmd = (String)pathKey.GetValue(null);

                            if (openCmd == null)
                            {
                                Browser = InstalledBrowsers.First().Key;
                                return;
                            }

                            // Lazy match of the first double-quoted section of the command. For a
                            // command whose text is the quoted path C:\Apps\b.exe followed by a
                            // quoted "%1", the match is the quoted path, quote characters
                            // included. A command without quotes gives no match and leaves the
                            // fallback.
                            var filePathMatch = Regex.Match(openCmd, @"""(.*?)""");

                            if (filePathMatch.Success)
                            {
                                // The matched text still carries its quotes, so it goes through
                                // StripQuotes like the map keys did.
                                var exePath = filePathMatch.Value.StripQuotes();
                                // A path that is not a key of the reverse map leaves the first
                                // installed browser selected.
                                if (browserExePathNameMap.ContainsKey(exePath))
                                {
                                    Browser = browserExePathNameMap[exePath];
                                }

                            }
                        }
                    }
                    // Every path through the default-browser branch ends the method here.
                    return;
                }

                if (InstalledBrowsers.Count == 0)
                    App.Logger.Log(LogLevels.WARNING, "Cannot detect list of installed browsers", "RegistryService.cs", "GetBrowserList");

            }
            catch (Exception ex)
            {
                // Any unexpected failure ends here and is only logged; the method does not
                // rethrow.
                App.Logger.Log(LogLevels.ERROR, "Detect browser unexpected error", "RegistryService.cs", "GetBrowserList");
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "GetBrowserList");
            }
        }

        /// <summary>
        /// Load user keys from registry
        /// </summary>
        public void Load()
        {

            // Opened read-only. When the key does not exist currentUserData is null, each ?. chain
            // yields null and every property takes its ?? default, which is what a first run sees.
            using (RegistryKey currentUserData = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint,
                RegistryKeyPermissionCheck.ReadSubTree))
            {
                // Two casts: the stored object is unboxed to int? and then converted to the enum;
                // a missing value stays null and selects SendToNewEnvelope. A value stored as a
                // string cannot be unboxed to int and throws.
                DefaultPrintAction = (PrintAction?)(int?)(currentUserData?.GetValue("DefaultPrintAction")) ??
                    PrintAction.SendToNewEnvelope;

                // Same pattern for the server: an absent value means Production.
                SelectedServer = (ServerType?)(int?)(currentUserData?.GetValue("Server")) ??
                    ServerType.Production;

                // No default here, so ServerUrl is null when the value is absent and "" when
                // SaveCurrentUserKeys stored a null.
                ServerUrl = (string)(currentUserData?.GetValue("ServerUrl"));

                // Flags are DWORDs where any nonzero value means true. The ?? supplies the default
                // when absent: 1 for AlwaysShowPrintingOptions and AutomaticallyGotoRSign, 0 for
                // ResetSessionOnFinish.
                AlwaysShowPrintingOptions = Convert.ToBoolean((Int32?)(currentUserData?.GetValue("AlwaysShowPrintingOptions")) ?? 1);
                AutomaticallyGotoRSign = Convert.ToBoolean((Int32?)(currentUserData?.GetValue("AutomaticallyGotoRSign")) ?? 1);
                ResetSessionOnFinish = Convert.ToBoolean((Int32?)(currentUserData?.GetValue("ResetSessionOnFinish")) ?? 0);

                // A null Browser here is what lets GetBrowserList choose the system default
                // browser later.
                Browser = (string)(currentUserData?.GetValue("Browser"));
                // An absent value gives "en-US"; an empty stored string stays empty.
                Language =  ((string)currentUserData?.GetValue("Language"))
                    ?? "en-US"; //Default

                // Absent log level means DEBUG; the int is cast into LogLevels without a range
                // check.
                LoggerLevel = (LogLevels?)(int?)(currentUserData?.GetValue("LogLevel")) ?? LogLevels.DEBUG;

                // The fallback applies only when the value is absent. The next line removes the
                // quotes the save methods add, and turns blank or whitespace-only text into an
                // empty string.
                LogPath = ((string)currentUserData?.GetValue("LogPath")) ?? App.tempLogPath;
                LogPath = string.IsNullOrWhiteSpace(LogPath) ? string.Empty : LogPath.Trim(new char[] { '"' });
                // ServerInstance defaults to 0, while CustomServerInstance is null when absent.
                ServerInstance = (int?)(currentUserData?.GetValue("ServerInstance")) ?? 0;
                CustomServerInstance = (string)(currentUserData?.GetValue("CustomServerInstance"));
                // Launch on startup is on unless a stored 0 says otherwise.
                LaunchOnStartup = Convert.ToBoolean((Int32?)(currentUserData?.GetValue("LaunchOnStartup")) ?? 1);

                // ExtensionChangeOverride defaults to off and PersistLogin to on.
                ExtensionChangeOverride = Convert.ToBoolean((Int32?)(currentUserData?.GetValue("ExtensionChangeOverride")) ?? 0);
                PersistLogin = Convert.ToBoolean((Int32?)(currentUserData?.GetValue("PersistLogin")) ?? 1);
                // SeedGuid comes from the value named "Guid" and is null when absent.
                SeedGuid = (string)(currentUserData?.GetValue("Guid"));

                // Chunked upload is off by default; ChunkSize falls back to
                // Constants.Defaults.ChunkSize.
                UseChunkedUpload = Convert.ToBoolean((Int32?)(currentUserData?.GetValue("ChunkedUpload")) ?? 0);
                ChunkSize =         ((Int32?)(currentUserData?.GetValue("ChunkSize"))) ?? Constants.Defaults.ChunkSize;

                // A null or empty ApiVersion is replaced after this block.
                ApiVersion = (string)(currentUserData?.GetValue("ApiVersion"));

                DumpPath = (string)(currentUserData?.GetValue("DumpPath"));

                // On unless a stored 0 says otherwise; SaveCurrentUserKeys writes it back.
                LoginOnStartUp = Convert.ToBoolean((Int32?)(currentUserData?.GetValue("LoginOnStartUp")) ?? 1);

                // Each plan string is null when its value is absent.
                RSignUserPlan = (string)(currentUserData?.GetValue("RSignUserPlan"));
                RMailUserPlan = (string)(currentUserData?.GetValue("RMailUserPlan"));
                RDocsUserPlan = (string)(currentUserData?.GetValue("RDocsUserPlan"));
                RMailServerUrl = (string)(currentUserData?.GetValue("RMailServerUrl"));
            }

            // Covers both a missing value and one stored as an empty string, turning either into
            // "V2".
            if (string.IsNullOrEmpty(ApiVersion))
            {
                ApiVersion = "V2";
            }

            // Re-opens the same per-user key and reassigns the listed settings only where a value
            // exists, so properties whose value is absent keep the defaults set above.
            using (RegistryKey userData = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint,
                RegistryKeyPermissionCheck.ReadSubTree))
            {                
                if ((userData?.GetValue("DefaultPrintAction")) != null)
                    DefaultPrintAction = (PrintAction)userData?.GetValue("DefaultPrintAction");
                if ((userData?.GetValue("AlwaysShowPrintingOptions")) != null)
                    AlwaysShowPrintingOptions = Convert.ToBoolean((Int32?)userData?.GetValue("AlwaysShowPrintingOptions"));
                if ((userData?.GetValue("AutomaticallyGotoRSign")) != null)
                    AutomaticallyGotoRSign = Convert.ToBoolean((Int32?)userData?.GetValue("AutomaticallyGotoRSign"));
                if ((userData?.GetValue("ResetSessionOnFinish")) != null)
                    ResetSessionOnFinish = Convert.ToBoolean((Int32?)userData?.GetValue("ResetSessionOnFinish"));
                if ((userData?.GetValue("Language")) != null)
                    Language = (string)userData?.GetValue("Language");
                if ((userData?.GetValue("LogLevel")) != null)
                    LoggerLevel = (LogLevels)userData?.GetValue("LogLevel");
                if ((userData?.GetValue("LaunchOnStartup")) != null)
                    LaunchOnStartup = Convert.ToBoolean((Int32?)userData?.GetValue("LaunchOnStartup"));

                if ((userData?.GetValue("LogPath")) != null)
                {
                    // Convert.ToString accepts any stored type, for example a DWORD becomes its
                    // digits, before the same quote trimming as in the first pass.
                    LogPath = Convert.ToString(userData.GetValue("LogPath"));
                    LogPath = string.IsNullOrWhiteSpace(LogPath) ? string.Empty : LogPath.Trim(new char[] { '"' });
                }
            }
        }

        /// <summary>
        /// Save all user keys to local machine registry
        /// </summary>
        public void SaveLocalMachineKeys()
        {
            App.Logger.Log(LogLevels.DEBUG, "Machine Registry Saving", "RegistryService.cs", "SaveLocalMachineKeys");
            try
            {
                // Writes a subset of settings to the machine key, which must already exist:
                // OpenSubKey returns null otherwise and the first SetValue throws. Writing under
                // HKEY_LOCAL_MACHINE also needs rights the process may lack. Any failure is only
                // logged, and values written before it remain stored.
                using (RegistryKey localMachineData = Registry.LocalMachine.OpenSubKey(RegistryPath.HKLU_UninstallMinoZoPrintWow64,
                    true))
                {
                    // The registry copy is stored in quotes, for example C:\logs becomes "C:\logs";
                    // the LogPath property keeps the plain path. A blank path is stored as an empty
                    // string.
                    localMachineData.SetValue("LogPath", string.IsNullOrWhiteSpace(LogPath) ? string.Empty : $"\"{LogPath}\"");
                    // An int is stored as a DWORD, the bool as 0 or 1 through Convert.ToInt32, and
                    // the strings have null replaced by "" because SetValue rejects null.
                    localMachineData.SetValue("ServerInstance", ServerInstance);
                    localMachineData.SetValue("CustomServerInstance", CustomServerInstance ?? string.Empty);
                    localMachineData.SetValue("PersistLogin", Convert.ToInt32(PersistLogin));
                    localMachineData.SetValue("Browser", Browser ?? string.Empty);
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, "Registry Service failed to save...", "RegistryService.cs", "SaveLocalMachineKeys");
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "SaveLocalMachineKeys");
            }
        }

        /// <summary>
        /// Save user changes in current user registry
        /// </summary>
        public void SaveCurrentUserKeys()
        {
            App.Logger.Log(LogLevels.DEBUG, "Current User Registry Saving", "RegistryService.cs", "SaveCurrentUserKeys");
            try
            {
                // CreateSubKey opens the key for writing and creates it if absent, so this also
                // works on a first run.
                using (RegistryKey userData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
                {                   
                    // The print action is stored as its int and the flags as 0 or 1, the forms
                    // Load's int? casts read back. A failure partway leaves the values written
                    // before it in place.
                    userData.SetValue("DefaultPrintAction", (Int32)DefaultPrintAction);
                    userData.SetValue("AlwaysShowPrintingOptions", Convert.ToInt32(AlwaysShowPrintingOptions));
                    userData.SetValue("AutomaticallyGotoRSign", Convert.ToInt32(AutomaticallyGotoRSign));
                    userData.SetValue("ResetSessionOnFinish", Convert.ToInt32(ResetSessionOnFinish));
                    // SetValue throws ArgumentNullException for a null value, so a null Browser or
                    // ServerUrl is saved as an empty string, which reads back as not set.
                    userData.SetValue("Browser", Browser ?? string.Empty);
                    userData.SetValue("Language", Language ?? string.Empty);
                    // The log level is stored as its int value.
                    userData.SetValue("LogLevel", (int)LoggerLevel);
                    userData.SetValue("LoginOnStartUp", Convert.ToInt32(LoginOnStartUp));
                    // An empty ServerUrl is stored when the property is null.
                    userData.SetValue("ServerUrl", ServerUrl ?? string.Empty);
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, "Registry Service failed to save...", "RegistryService.cs", "SaveCurrentUserKeys");
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "SaveCurrentUserKeys");
            }
        }

        /// <summary>
        /// Save user changes in current user registry
        /// </summary>
        public void SaveCurrentUserKeysPrintOptions(int? action, bool show)
        {
            App.Logger.Log(LogLevels.DEBUG, "Current User Registry Saving Print Options", "RegistryService.cs", "SaveCurrentUserKeysPrintOptions");
            try
            {
                using (RegistryKey userData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
                {
                    // A null action leaves both the stored action and the property unchanged; the
                    // show flag is written either way.
                    if (action != null)
                    {
                        // The boxed int? holds an int at this point, so SetValue stores a DWORD.
                        userData.SetValue("DefaultPrintAction", action);
                        // The property is assigned only after the write, so a failed write keeps
                        // the previous action.
                        DefaultPrintAction = (PrintAction)action.Value;
                    }                  

                    userData.SetValue("AlwaysShowPrintingOptions", Convert.ToInt32(show));
                    AlwaysShowPrintingOptions = show;
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, "Registry Service failed to save...", "RegistryService.cs", "SaveCurrentUserKeysPrintOptions");
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "SaveCurrentUserKeysPrintOptions");
            }
        }

        /// <summary>
        /// Save user changes in current user registry
        /// </summary>
        public void SaveCurrentUserBrowserOption(string value)
        {
            App.Logger.Log(LogLevels.DEBUG, "Current User Registry Saving Browser", "RegistryService.cs", "SaveCurrentUserBrowserOption");
            try
            {
                using (RegistryKey userData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
                {
                    // A null, empty or whitespace-only value writes nothing and keeps Browser,
                    // although the key is still created.
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        userData.SetValue("Browser", value);
                        Browser = value;
                    }
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, "Registry Service failed to save...", "RegistryService.cs", "SaveCurrentUserBrowserOption");
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "SaveCurrentUserBrowserOption");
            }
        }

        /// <summary>
        /// Save user changes in current user registry
        /// </summary>
        public void SaveCurrentUserServerSetting(ServerType server, string serverUrl = "")
        {
            App.Logger.Log(LogLevels.DEBUG, "Current User Registry Saving Server", "RegistryService.cs", "SaveCurrentUserServerSetting");
            try
            {
                using (RegistryKey userData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
                {
                    // Registry value names are not case-sensitive, so "serverUrl" here is the same
                    // value Load reads as "ServerUrl". A null serverUrl throws after Server has
                    // been written; the catch logs it and neither property changes.
                    userData.SetValue("Server", (int)server);
                    userData.SetValue("serverUrl", serverUrl);
                    ServerUrl = serverUrl;
                    SelectedServer = server;
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, "Registry Service failed to save...", "RegistryService.cs", "SaveCurrentUserServerSetting");
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "SaveCurrentUserServerSetting");
            }
        }

        /// <summary>
        /// Stores a bool under a value name chosen by the caller; GetNotificationEnabledSetting
        /// reads it back with the same name.
        /// </summary>
        public void SaveCurrentUserNotificationEnabledSetting(bool notificationEnabled, String key)
        {
            App.Logger.Log(LogLevels.DEBUG, "Current User Registry Saving Server", "RegistryService.cs", "SaveCurrentUserNotificationEnabledSetting");
            try
            {
                using (RegistryKey userData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
                {
                    // A bool passed to SetValue is stored as the string "True" or "False".
                    userData.SetValue(key, notificationEnabled);
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, "Registry Service failed to save...", "RegistryService.cs", "SaveCurrentUserNotificationEnabledSetting");
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "SaveCurrentUserNotificationEnabledSetting");
            }
        }

        /// <summary>
        /// Returns false when the key or the value is missing. Convert.ToBoolean accepts the stored
        /// "True"/"False" text or a number, but throws on other text, and nothing here catches
        /// that.
        /// </summary>
        public bool GetNotificationEnabledSetting(string key)
        {
            bool result = false;
            using (RegistryKey settingData = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                if (settingData == null)
                    return result;
                else
                    return Convert.ToBoolean(settingData.GetValue(key, false));
            }
        }

        internal void RemoveEncryptedToken()
        {
            using (RegistryKey token = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint, true))
            {
                // DeleteValue with only a name throws when the value is missing, hence the
                // existence check; an absent key is also a no-op. "Value" and "value" name the
                // same registry value, so this removes what SetEncryptedToken writes.
                if (token != null && token.GetValue("Value") != null)
                {
                    token.DeleteValue("Value");
                }
            }
        }

        /// <summary>
        /// Returns null when the key or value is absent; a value that is not a string makes the
        /// cast throw.
        /// </summary>
        public string GetEncryptedToken()
        {
            using (RegistryKey settingData = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                if (settingData == null)
                    return null;
                else
                    return (string)settingData.GetValue("value", null);
            }
        }

        /// <summary>
        /// No catch: a null token makes SetValue throw to the caller.
        /// </summary>
        public void SetEncryptedToken(string token)
        {
            using (RegistryKey settingData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                settingData.SetValue("value", token);
            }
        }

        internal void RemoveUsername()
        {
            using (RegistryKey username = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint, true))
            {
                // The property is cleared only when a stored value was deleted; otherwise Username
                // keeps its current content.
                if (username != null && username.GetValue("Username") != null)
                {
                    username.DeleteValue("Username");
                    Username = null;
                }
            }
        }

        internal void RemoveRSignUserPlan()
        {
            using (RegistryKey username = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint, true))
            {
                // Same pattern as RemoveUsername for the RSign plan value and property.
                if (username != null && username.GetValue("RSignUserPlan") != null)
                {
                    username.DeleteValue("RSignUserPlan");
                    RSignUserPlan = null;
                }
            }
        }

        internal void RemoveRMailUserPlan()
        {
            using (RegistryKey username = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint, true))
            {
                // Same pattern for the RMail plan value and property.
                if (username != null && username.GetValue("RMailUserPlan") != null)
                {
                    username.DeleteValue("RMailUserPlan");
                    RMailUserPlan = null;
                }
            }
        }


        /// <summary>
        /// Refreshes the cached Username on every call, setting it to null when the key or the
        /// value is missing.
        /// </summary>
        public string GetUsername()
        {
            using (RegistryKey settingData = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                if (settingData == null)
                {
                    Username = null;
                    return null;
                }

                var username = (string)settingData.GetValue("Username", null);
                Username = username;
                return username;
            }
        }

        /// <summary>
        /// A null username throws in SetValue before the property is assigned.
        /// </summary>
        public void SetUsername(string username)
        {
            using (RegistryKey settingData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                settingData.SetValue("Username", username);
                Username = username;
            }
        }

        internal void RemoveUserEmail()
        {
            using (RegistryKey email = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint, true))
            {
                // The property is cleared only when a stored email value was deleted.
                if (email != null && email.GetValue("UserEmail") != null)
                {
                    email.DeleteValue("UserEmail");
                    UserEmail = null;
                }
            }
        }

        /// <summary>
        /// Refreshes UserEmail on every call, null when the key or value is missing.
        /// </summary>
        public string GetUserEmail()
        {
            using (RegistryKey settingData = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                if (settingData == null)
                {
                    UserEmail = null;
                    return null;
                }

                var useremail = (string)settingData.GetValue("UserEmail", null);
                UserEmail = useremail;
                return useremail;
            }
        }

        /// <summary>
        /// Any failure, including a null address making SetValue throw, is logged, and UserEmail
        /// keeps its previous value.
        /// </summary>
        public void SetUserEmail(string useremail)
        {
            try
            {
                using (RegistryKey settingData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
                {
                    settingData.SetValue("UserEmail", useremail);
                    UserEmail = useremail;
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "SetUserEmail");
            }
        }

        /// <summary>
        /// No null handling: a null plan throws in SetValue and the property keeps its value.
        /// </summary>
        public void SetRSignUserPlan(string userplan)
        {
            using (RegistryKey settingData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                settingData.SetValue("RSignUserPlan", userplan);
                RSignUserPlan = userplan;
            }
        }

        /// <summary>
        /// Refreshes RSignUserPlan from the registry, null when the key or value is missing.
        /// </summary>
        public string GetRSignUserPlan()
        {
            using (RegistryKey settingData = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                if (settingData == null)
                {
                    RSignUserPlan = null;
                    return null;
                }

                var userplan = (string)settingData.GetValue("RSignUserPlan", null);
                RSignUserPlan = userplan;
                return userplan;
            }
        }

        public void SetRMailUserPlan(string userplan)
        {
            // Null becomes "" so SetValue accepts it; the property then holds "" and
            // GetRMailUserPlan later returns "" rather than null.
            if (userplan == null)
                userplan = string.Empty;
            using (RegistryKey settingData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                settingData.SetValue("RMailUserPlan", userplan);
                RMailUserPlan = userplan;
            }
        }

        public void SetRDocsUserPlan(string userplan)
        {
            // As in SetRMailUserPlan, null is stored and cached as an empty string.
            if (userplan == null)
                userplan = string.Empty;
            using (RegistryKey settingData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                settingData.SetValue("RDocsUserPlan", userplan);
                RDocsUserPlan = userplan;
            }
        }

        /// <summary>
        /// Refreshes RMailUserPlan from the registry, null when the key or value is missing.
        /// </summary>
        public string GetRMailUserPlan()
        {
            using (RegistryKey settingData = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                if (settingData == null)
                {
                    RMailUserPlan = null;
                    return null;
                }

                var userplan = (string)settingData.GetValue("RMailUserPlan", null);
                RMailUserPlan = userplan;
                return userplan;
            }
        }

        public string GetAppVersion()
        {
            // Reads "version", the value HasAgreedLicense stores with the current version number;
            // null when absent.
            using (RegistryKey settingData = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                if (settingData == null)
                    return null;
                else
                    return (string)settingData.GetValue("version", null);
            }
        }

        /// <summary>
        /// Gets browser path
        /// </summary>
        public string GetBrowser()
        {
            try
            {
                // Null when no Browser name is set, or when GetBrowserList has not run or found
                // nothing.
                if (string.IsNullOrEmpty(Browser) || InstalledBrowsers == null || InstalledBrowsers.Count == 0)
                {
                    App.Logger.Log(LogLevels.WARNING, $"GetBrowser() is returning null. \nDesignated Browser Name: {(string.IsNullOrEmpty(Browser) ? "empty" : Browser)} " +
                        $"InstalledBrowsersCount: {(InstalledBrowsers == null ? "null" : InstalledBrowsers.Count.ToString())}", "RegistryService.cs", "GetBrowser", 443);
                    return null; //No browser found, which means GetBrowserList failed
                }
                
                // get the browser path key value
                if (InstalledBrowsers.ContainsKey(Browser))
                {
                    return InstalledBrowsers[Browser];
                }
                else
                {
                    //default to the first browser in the list
                    return InstalledBrowsers.Values.First();
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "GetBrowser");
                return null;
            }
        }

        /// <summary>
        /// Get absolute path based on given relative path
        /// How to use: e.g. var path = getAbsolutePath("../Images/close.png");
        /// </summary>
        /// <param name="relativePath">Relative path of a file</param>
        public string GetAbsolutePath(string relativePath)
        {
            // GetCallingAssembly is the assembly of the method that called GetAbsolutePath, so
            // paths are relative to that assembly's folder. Path.Combine does not collapse ".."
            // segments and returns relativePath unchanged when it is rooted.
            string directoryPath = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
            return Path.Combine(directoryPath, relativePath);
        }

        /// <summary>
        /// Update the name of the Named Pipe name
        /// </summary>
        /// <param name="pipeName"></param>
        public void UpdatePipeName(string pipeName)
        {
            try
            {
                // The first block only makes sure the key exists, disposing a newly created key at
                // once; the second reopens it writable to store the name under "pname". Failures
                // are logged and not rethrown.
                using (RegistryKey existingKey = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.HKCU_UninstallMinoZoPrint, true))
                {
                    if (existingKey == null)
                        Registry.CurrentUser.CreateSubKey(Constants.RegistryPath.HKCU_UninstallMinoZoPrint, RegistryKeyPermissionCheck.Default).Dispose();
                }

                using (RegistryKey addInData = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.HKCU_UninstallMinoZoPrint, true))
                {
                    addInData.SetValue("pname", pipeName);
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, "Registry value for pipe named failed to update.", "RegistryService.cs", "UpdatePipeName");
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "UpdatePipeName");
            }
        }

        /// <summary>
        /// Retrieve the max file size from the registry
        /// </summary>
        /// <returns></returns>
        public long GetMaxFileSize()
        {
            // Starts from the default, which is also what comes back when the key or value is
            // absent or anything fails.
            var result = Constants.Defaults.MaxFileSize;
            try
            {
                using RegistryKey appSettings = Registry.LocalMachine.OpenSubKey(RegistryPath.HKLU_UninstallMinoZoPrintWow64);
                if (appSettings != null)
                {
                    var maxFileSizeObject = appSettings.GetValue("MaxFileSize");
                    //check if maxFileSize record exist in registry
                    if (maxFileSizeObject != null)
                    {
                        // Convert.ToUInt64 accepts a DWORD, a QWORD or a numeric string; for
                        // example "1048576" gives 1048576. A negative string throws
                        // OverflowException, and a value above long.MaxValue turns negative in the
                        // cast. Zero or negative results reach the throw below, so each of these
                        // cases ends in the catch and returns the default.
                        result = (long)Convert.ToUInt64(maxFileSizeObject);
                        // The value is logged before the range check, so a rejected value still
                        // shows in the DEBUG log.
                        App.Logger.Log(LogLevels.DEBUG, string.Format("MaxFileSize obtained from registry. Value: {0}", result), "RegistryService.cs", "GetMaxFileSize");
                        if (result < 1)
                        {
                            throw new ArgumentOutOfRangeException("MaxFileSize", result, "must not be less than 1");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = Constants.Defaults.MaxFileSize;
                App.Logger.Log(LogLevels.WARNING, ex, "RegistryService.cs", "GetMaxFileSize");
                App.Logger.Log(LogLevels.WARNING, string.Format("Exception while obtaining MaxFileSize from registry. Defaulting to: {0}", result), "RegistryService.cs", "GetMaxFileSize");
            }
            return result;
        }

        /// <summary>
        /// To determine whether to show the commercial use licence agreement
        /// and version
        /// </summary>
        /// <returns></returns>
        public bool HasAgreedLicense()
        {
            App.Logger.Log(LogLevels.DEBUG, "Check Version and License agreement in registry", "RegistryService.cs", "HasAgreedLicense", 526);
            try
            {
                // CreateSubKey with true opens the key for writing and creates it on a first run.
                using (RegistryKey MinoZoEntry = Registry.CurrentUser.CreateSubKey(Constants.RegistryPath.HKCU_UninstallMinoZoPrint, true))
                {
                    // A missing version reads as "", which never equals the current number. On a
                    // first run or after a version change, the new version is stored, the license
                    // flag reset to 0 and false returned, so the agreement is asked for again.
                    if ((MinoZoEntry.GetValue("version") ?? "").ToString() != CommonHelper.GetVersionNumber())
                    {
                        MinoZoEntry.SetValue("version", CommonHelper.GetVersionNumber());
                        MinoZoEntry.SetValue("license", 0);
                        return false;
                    }
                    else
                    {
                        // With the same version the stored license flag decides; a missing flag
                        // counts as 0, meaning not agreed.
                        return Convert.ToBoolean(MinoZoEntry?.GetValue("license") ?? 0);
                    }
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, "Check Version and License agreement Registry Service failed to save...", "RegistryService.cs", "HasAgreedLicense", 546);
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "HasAgreedLicense", 547);
            }
            // Reached only after a logged failure, which is treated as not agreed.
            return false;
        }

        /// <summary>
        /// Update license number to 1 to indicate 
        /// user has agreed license
        /// </summary>
        public void SaveAgreedLicenseAgreement()
        {
            try
            {
                App.Logger.Log(LogLevels.DEBUG, "Saving License agreement in registry", "RegistryService.cs", "SaveAgreedLicenseAgreement", 556);

                // Should follow a HasAgreedLicense call that stored the current version; otherwise
                // the next HasAgreedLicense sees a different version and resets this flag to 0.
                using (RegistryKey MinoZoEntry = Registry.CurrentUser.CreateSubKey(Constants.RegistryPath.HKCU_UninstallMinoZoPrint, true))
                {
                    MinoZoEntry.SetValue("license", 1);
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, "License agreement Registry Service failed to save...", "RegistryService.cs", "SaveAgreedLicenseAgreement", 564);
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "SaveAgreedLicenseAgreement", 565);
            }
        }

        /// <summary>
        /// Save user changes in current user registry
        /// </summary>
        public void SaveCurrentUserLogSettings(string logPath, int? logLevel, int? logSaveOption)
        {
            App.Logger.Log(LogLevels.DEBUG, "Current User setting", "RegistryService.cs", "SaveCurrentUserLogSettings");
            try
            {
                using (RegistryKey userData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
                {
                    // A blank logPath leaves both LogPath and the stored value unchanged; a
                    // non-blank one is stored wrapped in quotes, which Load trims again.
                    if (!string.IsNullOrWhiteSpace(logPath))
                    {
                        userData.SetValue("LogPath", $"\"{logPath}\"");
                        LogPath = logPath;
                    }

                    // A null logLevel skips the update. The boxed int is stored as a DWORD, and
                    // the cast into LogLevels accepts any int.
                    if (logLevel != null)
                    {
                        userData.SetValue("LogLevel", logLevel);
                        LoggerLevel = (LogLevels)logLevel.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, "Registry Service failed to save...", "RegistryService.cs", "SaveCurrentUserLogSettings");
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "SaveCurrentUserLogSettings");
            }
        }

        /// <summary>
        /// Gets Envelope ID
        /// </summary>
        public string GetEnvelopeId()
        {
            // Refreshes EnvelopeID on every call, null when the key or value is missing.
            using (RegistryKey settingData = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                if (settingData == null)
                {
                    EnvelopeID = null;
                    return null;
                }

                var envelopeId = (string)settingData.GetValue("EnvelopeID", null);
                EnvelopeID = envelopeId;
                return envelopeId;
            }
        }

        /// <summary>
        /// Sets Envelope Id
        /// </summary>
        public void SetEnvelopeId(string envelopeId)
        {
            // A null envelopeId throws in SetValue before the property is assigned.
            using (RegistryKey settingData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                settingData.SetValue("EnvelopeID", envelopeId);
                EnvelopeID = envelopeId;
            }
        }

        /// <summary>
        /// Gets Default print option
        /// </summary>
        public bool GetDefaultPrintOption()
        {
            using (RegistryKey settingData = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                if (settingData == null)
                {
                    DefaultPrintOption = false;
                    return false;
                }

                // Convert.ToBoolean accepts the 0/1 DWORD written by SetDefaultPrintOption; a
                // missing value uses the false default.
                var defaultPrintOption = Convert.ToBoolean(settingData.GetValue("DefaultPrintOption", false));
                DefaultPrintOption = defaultPrintOption;
                return defaultPrintOption;
            }
        }

        /// <summary>
        /// Sets Default print option
        /// </summary>
        public void SetDefaultPrintOption(bool defaultPrintOption)
        {
            using (RegistryKey settingData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                // Stored as DWORD 1 or 0, the form the getter converts back.
                settingData.SetValue("DefaultPrintOption", Convert.ToInt32(defaultPrintOption));
                DefaultPrintOption = defaultPrintOption;
            }
        }

        /// <summary>
        /// Gets Default Print action
        /// </summary>
        public PrintAction GetDefaultPrintAction()
        {
            using (RegistryKey settingData = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                if (settingData == null)
                {
                    DefaultPrintAction = PrintAction.SendToNewEnvelope;
                    return PrintAction.SendToNewEnvelope;
                }

                // The fallback passed to GetValue is the enum itself. A stored DWORD unboxes into
                // PrintAction because the cast matches its int underlying type; a string-typed
                // value throws.
                var defaultPrintAction = (PrintAction)settingData.GetValue("DefaultPrintAction", PrintAction.SendToNewEnvelope);
                DefaultPrintAction = defaultPrintAction;
                return defaultPrintAction;
            }
        }

        /// <summary>
        /// Sets Default Print action
        /// </summary>
        public void SetDefaultPrintAction(int defaultPrintAction)
        {
            using (RegistryKey settingData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                // Stored as a DWORD; the enum cast accepts any int.
                settingData.SetValue("DefaultPrintAction", defaultPrintAction);
                DefaultPrintAction = (PrintAction)defaultPrintAction;
            }
        }

        /// <summary>
        /// Gets R app location
        /// </summary>
        public string GetRAppLocation()
        {
            using (RegistryKey settingData = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                if (settingData == null)
                {
                    RAppLocation = null;
                    return null;
                }

                // Reads the value named "rapplocation" and caches it, null when the key or value
                // is missing.
                var rAppLocation = (string)settingData.GetValue("rapplocation", null);
                RAppLocation = rAppLocation;
                return rAppLocation;
            }
        }

        public void SaveCurrentUserFrequencySetting(string value)
        {
            App.Logger.Log(LogLevels.DEBUG, "Current User Registry Saving Server", "RegistryService.cs", "SaveCurrentUserFrequencySetting");
            try
            {
                // This and the following shared and local storage setters write under
                // HKEY_LOCAL_MACHINE, creating the key if needed. Without write access there the
                // exception is logged and nothing is stored.
                using (RegistryKey userData = Registry.LocalMachine.CreateSubKey(RegistryPath.HKLU_UninstallLocalMachineMinoZoPrint))
                {
                    userData.SetValue("Frequency", value);
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, "Registry Service failed to save...", "RegistryService.cs", "SaveCurrentUserFrequencySetting");
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "SaveCurrentUserFrequencySetting");
            }
        }

        /// <summary>
        /// Save user changes in local machine registry
        /// </summary>
        internal void SaveSharedStorageUsernameSetting(string sharedStorageUsername)
        {
            App.Logger.Log(LogLevels.DEBUG, "Current User Registry Saving Server", "RegistryService.cs", "SaveSharedStorageUsernameSetting");
            try
            {
                using (RegistryKey userData = Registry.LocalMachine.CreateSubKey(RegistryPath.HKLU_UninstallLocalMachineMinoZoPrint))
                {
                    // A null username makes SetValue throw, which is logged the same way.
                    userData.SetValue("SharedStorageUsername", sharedStorageUsername);
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, "Registry Service failed to save...", "RegistryService.cs", "SaveSharedStorageUsernameSetting");
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "SaveSharedStorageUsernameSetting");
            }
        }

        /// <summary>
        /// Save user changes in local machine registry
        /// </summary>
        internal void SaveSharedStoragePasswordSetting(string sharedStoragePassword)
        {
            App.Logger.Log(LogLevels.DEBUG, "Current User Registry Saving Server", "RegistryService.cs", "SaveSharedStoragePasswordSetting");
            try
            {
                using (RegistryKey userData = Registry.LocalMachine.CreateSubKey(RegistryPath.HKLU_UninstallLocalMachineMinoZoPrint))
                {
                    // The password text is stored as given; a null makes SetValue throw and is
                    // logged.
                    userData.SetValue("SharedStoragePassword", sharedStoragePassword);
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, "Registry Service failed to save...", "RegistryService.cs", "SaveSharedStoragePasswordSetting");
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "SaveSharedStoragePasswordSetting");
            }
        }

        /// <summary>
        /// Save user changes in local machine registry
        /// </summary>
        internal void SaveSharedStoragePath(string storagePath)
        {
            App.Logger.Log(LogLevels.DEBUG, "Current User Registry Saving Server", "RegistryService.cs", "SaveSharedStoragePath");
            try
            {
                using (RegistryKey userData = Registry.LocalMachine.CreateSubKey(RegistryPath.HKLU_UninstallLocalMachineMinoZoPrint))
                {
                    // The path is stored as a plain string; a null is rejected by SetValue and
                    // logged.
                    userData.SetValue("SharedStoragePath", storagePath);
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, "Registry Service failed to save...", "RegistryService.cs", "SaveSharedStoragePath");
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "SaveSharedStoragePath");
            }
        }

        internal void SaveLocalStoragePath(string storagePath)
        {
            App.Logger.Log(LogLevels.DEBUG, "Current User Registry Saving Server", "RegistryService.cs", "SaveLocalStoragePath");
            try
            {
                using (RegistryKey userData = Registry.LocalMachine.CreateSubKey(RegistryPath.HKLU_UninstallLocalMachineMinoZoPrint))
                {
                    // Same write pattern for the local storage path.
                    userData.SetValue("LocalStoragePath", storagePath);
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, "Registry Service failed to save...", "RegistryService.cs", "SaveLocalStoragePath");
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "SaveLocalStoragePath");
            }
        }

        public string GetRegistryValue(string key)
        {
            var value = "";
            // Returns "" when the key or value is missing; other stored types become text through
            // Convert.ToString.
            using (RegistryKey user = Registry.CurrentUser.OpenSubKey(RegistryPath.HKLU_UninstallLocalMachineMinoZoPrint))
            {
                if (user == null)
                {
                    value = "";
                }
                else
                {
                    value = Convert.ToString(user.GetValue(key, ""));
                }
            }
            return value;

        }

        /// <summary>
        /// Gets Remember me
        /// </summary>
        public bool IsRememberMeChecked(string RememberMe)
        {
            try
            {
                // The value name comes from the caller, for example "RememberMe" as written by
                // SetRememberMe.
                using (RegistryKey settingData = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
                {
                    if (settingData == null)
                        return false;

                    // A stored DWORD of 1 or 0 maps to true or false; a missing value unboxes to
                    // null and GetValueOrDefault turns it into 0, so false.
                    return Convert.ToBoolean(((int?)settingData.GetValue(RememberMe)).GetValueOrDefault());
                }                
            }
            catch (Exception)
            {
                // Any exception, such as a value not stored as a DWORD, returns true.
                return true;
            }
        }

        /// <summary>
        /// Sets Remember me
        /// </summary>
        /// <param name="rememberMe">The remember me.</param>
        public void SetRememberMe(bool rememberMe)
        {
            using (RegistryKey settingData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                // Stored as DWORD 1 or 0 so IsRememberMeChecked's int? cast can read it.
                if (rememberMe)
                    settingData.SetValue("RememberMe", 1);
                else
                    settingData.SetValue("RememberMe", 0);
            }
        }

        /// <summary>
        /// Save user changes in Encrypt and Track & Prove settings in current user registry
        /// </summary>
        public void SetRMailTrackProveRememberSetting(string rMailTrackProveRememberSetting)
        {
            using (RegistryKey settingData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                // The setting text is stored as given; a null throws to the caller.
                settingData.SetValue("RMailTrackProveRememberSetting", rMailTrackProveRememberSetting);
            }
        }

        /// <summary>
        /// Save user changes in Encrypt and Track & Prove settings in current user registry
        /// </summary>
        public void SetRMailEncryptRememberSetting(string rMailEncryptRememberSetting)
        {
            using (RegistryKey settingData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                // Same as the Track & Prove setter; a null throws.
                settingData.SetValue("RMailEncryptRememberSetting", rMailEncryptRememberSetting);
            }
        }

        /// <summary>
        /// Save user changes in File Sharer settings in current user registry
        /// </summary>
        public void SetRMailFileSharerRememberSetting(string rMailFileSharerRememberSetting)
        {
            using (RegistryKey settingData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                // Same pattern for the File Sharer setting.
                settingData.SetValue("RMailFileSharerRememberSetting", rMailFileSharerRememberSetting);
            }
        }

        /// <summary>
        /// The bool is stored under the caller's value name as the string "True" or "False", which
        /// GetRememberSetting reads back.
        /// </summary>
        public void SetRememberSetting(string key, bool rememberSettingsTrackProve)
        {
            using (RegistryKey settingData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                settingData.SetValue(key, rememberSettingsTrackProve);
            }
        }
        
        public bool GetRememberSetting(string key)
        {
            using (RegistryKey settingData = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                if (settingData == null)
                    return false;

                // A missing value uses the false default; text other than "True" or "False" makes
                // Convert.ToBoolean throw, and this method does not catch it.
                return Convert.ToBoolean(settingData.GetValue(key, false));
            }
        }

        public string  GetRememberSettingValue(string key)
        {
            using (RegistryKey settingData = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                if (settingData == null)
                    return "";

                // Returns the raw text, "" when the key or value is missing.
                return Convert.ToString(settingData.GetValue(key, ""));
            }
        }

        /// <summary>
        /// Save user changes in current user registry
        /// </summary>
        public void SaveCurrentUserRMailServerSetting(ServerType server, string serverUrl = "")
        {
            App.Logger.Log(LogLevels.DEBUG, "Current User Registry Saving Server", "RegistryService.cs", "SaveCurrentUserRMailServerSetting");
            try
            {
                using (RegistryKey userData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
                {
                    // The URL is written to "RMailServerUrl" and then cached; a null URL throws,
                    // is logged, and leaves the property unchanged.
                    userData.SetValue("RMailServerUrl", serverUrl);
                    RMailServerUrl = serverUrl;
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, "Registry Service failed to save...", "RegistryService.cs", "SaveCurrentUserRMailServerSetting");
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "SaveCurrentUserRMailServerSetting");
            }
        }

        /// <summary>
        /// Save user changes in current user registry
        /// </summary>
        public void SetCurrentTabItem(string value)
        {
            App.Logger.Log(LogLevels.DEBUG, "Current User Registry SetCurrentTabItem", "RegistryService.cs", "SetCurrentTabItem");
            try
            {
                using (RegistryKey userData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
                {
                    // The value name is literally "SetCurrentTabItem", so GetCurrentTabItem must
                    // be called with that name to read it back. A blank value writes nothing.
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        userData.SetValue("SetCurrentTabItem", value);
                    }
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, "Registry Service failed to save SetCurrentTabItem", "RegistryService.cs", "SetCurrentTabItem");
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "SetCurrentTabItem");
            }
        }

        /// <summary>
        /// Returns "" when the key or value is missing.
        /// </summary>
        public string GetCurrentTabItem(string key)
        {
            var value = "";
            using (RegistryKey user = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                if (user == null)
                {
                    value = "";
                }
                else
                {
                    value = Convert.ToString(user.GetValue(key, ""));
                }
            }
            return value;
        }

        public void SetUserIdValue(Guid userId)
        {
            App.Logger.Log(LogLevels.DEBUG, "Current User Registry SetUserIdValue", "RegistryService.cs", "SetUserIdValue");
            try
            {
                using (RegistryKey userData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
                {
                    // Convert.ToString on a Guid gives its 36-character hyphenated form, stored as
                    // text under "UserValue".
                    string value = Convert.ToString(userId);
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        userData.SetValue("UserValue", value);
                    }
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, "Registry Service failed to save SetUserIdValue", "RegistryService.cs", "SetUserIdValue");
                App.Logger.Log(LogLevels.ERROR, ex, "RegistryService.cs", "SetUserIdValue");
            }
        }

        public void SetIsTimerJobFinished(bool isTimerJobFinished)
        {
            using (RegistryKey settingData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                // Stored as DWORD 1 or 0.
                if (isTimerJobFinished)
                    settingData.SetValue("IsTimerJobFinished", 1);
                else
                    settingData.SetValue("IsTimerJobFinished", 0);
            }
        }

        /// <summary>
        /// Set the registry key with the provided value
        /// </summary>
        /// <param name="key"></param>
        /// <param name="val"></param>
        public void SetRegistryKeyVal(string key, string val)
        {
            using (RegistryKey settingData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                // General-purpose string writer into the per-user key; a null val throws to the
                // caller.
                settingData.SetValue(key, val);
            }
        }

        /// <summary>
        /// Gets registry key value
        /// </summary>
        public string GetUserSettingKeyValue(string key)
        {
            var result = "";
            using (RegistryKey user = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                if (user == null)
                {
                    result = "";
                }
                else
                {
                    // General-purpose reader paired with SetRegistryKeyVal; "" when the key or
                    // value is missing.
                    result = Convert.ToString(user.GetValue(key, ""));
                }
            }
            return result;
        }

        public void SetMaxFileSizeInBytes(double maxFileSizeInBytes)
        {
            using (RegistryKey settingData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                // Convert.ToString on a double uses the current culture, so 1.5 may be stored as
                // "1.5" or "1,5"; a whole number such as 1048576 has no separator.
                settingData.SetValue("MaxFileSizeInBytes", Convert.ToString(maxFileSizeInBytes));
            }
        }

        public void SetMaxFileCount(int maxFileCount)
        {
            using (RegistryKey settingData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                // Stored as text rather than a DWORD, read back as a string by GetFileSizeData.
                settingData.SetValue("MaxFileCount", Convert.ToString(maxFileCount));
            }
        }

        public void SetMaxPageCount(int maxPageCount)
        {
            using (RegistryKey settingData = Registry.CurrentUser.CreateSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                // Also stored as text, like MaxFileCount.
                settingData.SetValue("MaxPageCount", Convert.ToString(maxPageCount));
            }
        }

        public string GetFileSizeData(string key)
        {
            var result = "";
            using (RegistryKey user = Registry.CurrentUser.OpenSubKey(RegistryPath.HKCU_UninstallMinoZoPrint))
            {
                if (user == null)
                {
                    return result;
                }
                else
                {
                    // The default passed is false, so a missing value under an existing key comes
                    // back as "False", while a missing key gives "".
                    return Convert.ToString(user.GetValue(key, false));
                }
            }
        }
    }
}
