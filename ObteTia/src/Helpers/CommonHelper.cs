/*
 * Provides static utilities for a desktop client: version and local IPv4 lookup, browser launch,
 * email validation, building an encrypted sign-in URL, and persistence of JSON files. One
 * machine-wide config file in CommonApplicationData is written from registry values by
 * CreateConfigJsonFile and WriteDataIntoApplicationData and blanked by
 * RemoveDataFromApplicationData. Three notification files per user live in a folder named by the
 * "UserValue" registry entry. Each Write…JsonData method merges new events into its file. The
 * matching Read…JsonData method drops dismissed and expired entries, rewrites the file with what
 * is left and returns it. Nearly every method catches its own exceptions and logs them rather than
 * throwing.
 */
namespace ObteTia.Helpers
{
    using Models.Enum;
    using Newtonsoft.Json;
    using ObteTia.Models.RDocs;
    using ObteTia.PInvokeRestAPI.Models.RSign;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using BradeLix.PInvokeRestAPI.Models.RMail;
    using BradeLix.PInvokeRestAPI.Models.RDocs;
    using EventInfo = BradeLix.PInvokeRestAPI.Models.RMail.EventInfo;
    /// <summary>
    /// Common Helpers
    /// </summary>
    public static class CommonHelper
    {
        #region Public Methods

        /// <summary>
        /// Get version number
        /// </summary>
        /// <returns>App version</returns>
        public static string GetVersionNumber()
        {
            // The bitness tag reflects the operating system, not the running process, so a 32-bit
            // process on 64-bit Windows still reports " (x64)".
            var suffix = string.Format(" ({0})", Environment.Is64BitOperatingSystem ? "x64" : "x86");
            return Assembly.GetEntryAssembly().GetName().Version.ToString() + suffix;
        }

        /// <summary>
        /// Is in correct email format or not
        /// </summary>
        /// <param name="email">email id</param>
        /// <returns>valid or not</returns>
        public static bool IsEmail(string email)
        {
            // Null is rejected before matching, because Regex.IsMatch throws on null input. The
            // anchored pattern refuses a leading dot and any doubled dot. It accepts either a
            // quoted local part or a run of allowed characters, then either a bracketed
            // dotted-number domain or dot-separated labels whose final label is 2 to 24
            // characters.
            return email != null && Regex.IsMatch(email, MatchEmailPattern);
        }

        /// <summary>
        /// To Launch a Browser
        /// </summary>
        /// <param name="url">url</param>
        public static void LaunchBrowser(string url)
        {
            // An empty or null browser setting falls through to the default launch path below.
            var browser = App.RegistryService.GetBrowser();
            if (!string.IsNullOrEmpty(browser))
            {
                // A trailing colon means the setting is used as a prefix and joined to the URL
                // into one start target, instead of being run as an executable with an argument.
                if (browser.EndsWith(":"))
                {
                    System.Diagnostics.Process.Start(browser + url);
                }
                else
                {
                    // Here the setting is treated as the program to run, with the URL passed as
                    // its command-line argument.
                    System.Diagnostics.Process.Start(browser, url);
                }
            }
            else
            {
                if (url != null)
                {
                    // With no configured browser, the URL itself is handed to Process.Start, so
                    // whatever handler the system associates with it opens it.
                    System.Diagnostics.Process.Start(url);
                }
                else
                {
                    App.Logger.Log(LogLevels.WARNING, "url is null", "CommonHelper.cs", "LaunchBrowser");
                }                    
            }
        }

        /// <summary>
        /// Get the IP address
        /// </summary>
        /// <returns>IP address</returns>
        public static IPAddress GetIPAddress()
        {
            IPAddress returnIpAddress = null;

            // An empty host name makes Dns.GetHostAddresses return the addresses of the local
            // machine.
            IPAddress[] localIps = Dns.GetHostAddresses(string.Empty);

            // The first address that passes the filter wins, so on a multi-homed machine the
            // result depends on the order the resolver returns addresses in.
            foreach (var ipaddress in localIps)
            {
                // We are only interested in IPv4 addresses
                if (ipaddress.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ipaddress) && !ipaddress.ToString().StartsWith("169.254."))
                {
                    returnIpAddress = ipaddress;
                    break;
                }
            }

            // Null means no usable IPv4 address was found, so callers must handle null.
            return returnIpAddress;
        }

        /// <summary>
        /// CreateConfigJsonFile
        /// </summary>
        public static void CreateConfigJsonFile()
        {
            try
            {
                // The file sits in the machine-wide application data folder, so it is shared by
                // all users of the machine.
                String fileLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RAppConfig.json");
                App.Logger.Log(LogLevels.TRACE, "CreateConfigJsonFile is called", "CommonHelper.cs", "CreateConfigJsonFile");
                if (File.Exists(fileLocation))
                {
                    App.Logger.Log(LogLevels.TRACE, "File is exists", "CommonHelper.cs", "CreateConfigJsonFile");
                    // An existing file is simply overwritten, because WriteDataIntoApplicationData
                    // opens it with File.CreateText, which truncates.
                    WriteDataIntoApplicationData(fileLocation);
                }
                else
                {
                    // A missing file is created first and then filled by the same write call as
                    // the existing-file branch, so both paths end with identical content.
                    using (StreamWriter sw = File.CreateText(fileLocation))
                    {
                        sw.WriteLine("");
                    }

                    App.Logger.Log(LogLevels.TRACE, "File is not exists", "CommonHelper.cs", "CreateConfigJsonFile");
                    WriteDataIntoApplicationData(fileLocation);
                }

                App.Logger.Log(LogLevels.TRACE, "CreateConfigJsonFile is completed", "CommonHelper.cs", "CreateConfigJsonFile");
            }
            catch (Exception ex)
            {
                // Failures such as access denied on the shared folder are only logged at TRACE
                // level and never reach the caller.
                App.Logger.Log(LogLevels.TRACE, ex, "CommonHelper.cs", "CreateConfigJsonFile");
            }
        }

        /// <summary>
        /// Write Data Into Application Data
        /// </summary>
        /// <param name="fileLocation">File Location</param>
        public static void WriteDataIntoApplicationData(string fileLocation)
        {
            try
            {
                App.Logger.Log(LogLevels.TRACE, "WriteDataIntoApplicationData is called", "CommonHelper.cs", "WriteDataIntoApplicationData");
                Models.UserConfigData userConfigData = new Models.UserConfigData();
                // The server choice is stored as a number: Production becomes 0 and Staging
                // becomes 1. Any other SelectedServer value leaves Server at whatever
                // UserConfigData initializes it to.
                if(App.RegistryService.SelectedServer == Models.Enum.ServerType.Production)
                {
                    userConfigData.Server = 0;
                }
                else if(App.RegistryService.SelectedServer == Models.Enum.ServerType.Staging)
                {
                    userConfigData.Server = 1;
                }
                userConfigData.UserEmailAddress = App.RegistryService.GetUserEmail();
                // The token is written as returned by GetEncryptedToken, and the whole object is
                // serialized as a single JSON line.
                userConfigData.UserToken = App.RegistryService.GetEncryptedToken();
                string json = JsonConvert.SerializeObject(userConfigData);
                // File.CreateText truncates or creates the file, so each call replaces the
                // previous config completely rather than appending.
                using (StreamWriter sw = File.CreateText(fileLocation))
                {
                    sw.WriteLine(json);
                }

                App.Logger.Log(LogLevels.TRACE, "WriteDataIntoApplicationData is completed", "CommonHelper.cs", "WriteDataIntoApplicationData");
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.TRACE, ex, "CommonHelper.cs", "WriteDataIntoApplicationData");
            }
        }

        /// <summary>
        /// Remove Data From Application Data
        /// </summary>
        public static void RemoveDataFromApplicationData()
        {
            string target = "";
            try
            {
                target = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),"RAppConfig.json");

                App.Logger.Log(LogLevels.TRACE, "RemoveDataFromApplicationData is called", "CommonHelper.cs", "RemoveDataFromApplicationData");
                if (File.Exists(target))
                {
                    // The file is truncated to zero length rather than deleted, so it keeps
                    // existing with no content.
                    File.WriteAllText(target, string.Empty);
                }

                App.Logger.Log(LogLevels.TRACE, "RemoveDataFromApplicationData is called and File is deleted", "CommonHelper.cs", "RemoveDataFromApplicationData");
            }
            catch (Exception)
            {
                // If truncation failed, the method falls back to deleting the file. A failure here
                // is swallowed too, so the method never throws.
                try
                {
                    if (File.Exists(target))
                    {
                        File.Delete(target);
                    }
                }
                catch(Exception)
                {
                    target = "";
                }
            }
        }

        /// <summary>
        /// Write RSign Json Data
        /// </summary>
        /// <param name="rsignNotificationEvents">rsign Notification Events</param>
        public static void WriteRSignJsonData(List<RAppNotificationEvents> rsignNotificationEvents) 
        {
            try
            {
                // Notification files are kept per user, in a subfolder named by the "UserValue"
                // registry entry under the local file path. The folder is created on demand.
                var userValue = App.RegistryService.GetRegistryValue("UserValue");
                var folderPath = Path.Combine(Constants.UserLocalPath.LocalFilePath, userValue);
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                
                String fileLocation = Path.Combine(folderPath, Constants.NotificationFileType.RSign);

                App.Logger.Log(LogLevels.TRACE, "WriteRSignJsonData is called", "CommonHelper.cs", "WriteRSignJsonData");
                string json = string.Empty;
                List<RAppNotificationEvents> existingJson = new List<RAppNotificationEvents>();
                // A missing file just gets the incoming events. They are not deduplicated,
                // filtered or sorted on this path.
                if (!File.Exists(fileLocation))
                {
                    using (StreamWriter sw = File.CreateText(fileLocation))
                    {
                        sw.WriteLine("");
                    }
                    json = JsonConvert.SerializeObject(rsignNotificationEvents);
                }
                else
                {
                    // Malformed JSON throws here and is caught below, which leaves the existing
                    // file untouched. A null or empty result falls back to writing only the new
                    // events.
                    existingJson = JsonConvert.DeserializeObject<List<RAppNotificationEvents>>(File.ReadAllText(fileLocation));
                    if (existingJson != null && existingJson.Count() > 0)
                    {
                        // The order of steps matters. New events are appended after the stored
                        // ones so that deduplication keeps the stored copy. Superseded signing
                        // requests are removed next, and sorting comes last so the file is
                        // newest-first by EnvelopeEventId.
                        existingJson.AddRange(rsignNotificationEvents);
                        existingJson = RemoveDuplicateEvents(existingJson);
                        existingJson = RemoveSigningRequestNotifications(existingJson);
                        existingJson = existingJson.OrderByDescending(n => n.EnvelopeEventId).ToList();
                        json = JsonConvert.SerializeObject(existingJson);
                    }
                    else
                    {
                        json = JsonConvert.SerializeObject(rsignNotificationEvents);
                    }

                }
                // Deleting and then appending recreates the file from scratch, so the new JSON
                // fully replaces the old content.
                File.Delete(fileLocation);
                using (StreamWriter sw = File.AppendText(fileLocation))
                {
                    sw.WriteLine(json);
                }

                App.Logger.Log(LogLevels.TRACE, "WriteRSignJsonData is completed", "CommonHelper.cs", "WriteRSignJsonData");
            }
            catch (Exception ex)
            {
                // Any failure, including a bad registry value or unreadable file, is logged and
                // the incoming events are lost for this call.
                App.Logger.Log(LogLevels.TRACE, ex, "CommonHelper.cs", "WriteRSignJsonData");
            }
        }

        /// <summary>
        /// Removed the duplicate notifications if any
        /// </summary>
        /// <param name="existingJsonList">existingJsonList</param>
        /// <returns></returns>
        private static List<RAppNotificationEvents> RemoveDuplicateEvents(List<RAppNotificationEvents> existingJsonList)
        {
            // GroupBy keeps groups in order of first appearance, and FirstOrDefault takes the
            // earliest entry per EnvelopeEventId. For the stored list [10, 11] plus incoming [11,
            // 12], the result is [10, 11, 12], with 11 taken from the stored entry.
            existingJsonList = existingJsonList.GroupBy(s => s.EnvelopeEventId).Select(grp => grp.FirstOrDefault()).ToList();
            return existingJsonList;
        }

        /// <summary>
        /// Remove SigningRequest Notifications If the EnvelopeTerminated or EnvelopeCancelled
        /// </summary>
        /// <param name="existingJsonList">existing Json List</param>
        /// <returns></returns>
        private static List<RAppNotificationEvents> RemoveSigningRequestNotifications(List<RAppNotificationEvents> existingJsonList)
        {
            // Every SigningRequest made obsolete is collected by EnvelopeEventId first and
            // filtered out in one pass at the end.
            var supersededEventIds = new List<int>();
            foreach (var item in existingJsonList)
            {
                // A terminated or cancelled envelope supersedes every SigningRequest of that
                // envelope, whatever the recipient.
                if (item.NotificationTypeCode == "EnvelopeTerminated" || item.NotificationTypeCode == "EnvelopeCancelled")
                {
                    supersededEventIds.AddRange(existingJsonList.Where(n => n.EnvelopeId == item.EnvelopeId && n.NotificationTypeCode == "SigningRequest").Select(n => n.EnvelopeEventId));
                }
                // A completed signing supersedes only the SigningRequest for the same envelope and
                // recipient. For envelope E with requests 10 (recipient R1) and 11 (recipient R2),
                // a SigningCompleted for R1 removes 10 and keeps 11.
                if (item.NotificationTypeCode == "SigningCompleted")
                {
                    supersededEventIds.AddRange(existingJsonList.Where(n => n.EnvelopeId == item.EnvelopeId && n.RecipientId == item.RecipientId && n.NotificationTypeCode == "SigningRequest").Select(n => n.EnvelopeEventId));
                }
            }
            if (supersededEventIds.Count > 0)
            {
                // The terminating, cancelling and completion events themselves stay in the list,
                // and only the matched SigningRequest entries are dropped.
                existingJsonList = existingJsonList.Where(n => !supersededEventIds.Contains(n.EnvelopeEventId)).ToList();
            }
            return existingJsonList;
        }

        /// <summary>
        /// WriteRMail Json Data
        /// </summary>
        /// <param name="rAppRMailNotificationEventsList">rAppRMail Notification Events List</param>
        public static void WriteRMailJsonData(List<EventInfo> rAppRMailNotificationEventsList)
        {
            // Unlike the RSign writer, this merge only appends: no deduplication, filtering or
            // sorting is applied, so repeated events accumulate until the read method prunes
            // expired or dismissed ones.
            try
            {
                App.Logger.Log(LogLevels.TRACE, "WriteRMailJsonData is called", "CommonHelper.cs", "WriteRMailJsonData");
                var userValue = App.RegistryService.GetRegistryValue("UserValue");
                var folderPath = Path.Combine(Constants.UserLocalPath.LocalFilePath, userValue);
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                String fileLocation = Path.Combine(folderPath, Constants.NotificationFileType.RMail);
                string json = string.Empty;
                List<EventInfo> existingJson = new List<EventInfo>();
                if (!File.Exists(fileLocation))
                {
                    // if file does not exists
                    using (StreamWriter sw = File.CreateText(fileLocation))
                    {
                        sw.WriteLine("");
                    }
                    json = JsonConvert.SerializeObject(rAppRMailNotificationEventsList);
                }
                else
                {
                    //if file already exists
                    existingJson = JsonConvert.DeserializeObject<List<EventInfo>>(File.ReadAllText(fileLocation));
                    if (existingJson != null && existingJson.Count() > 0)
                    {
                        existingJson.AddRange(rAppRMailNotificationEventsList);
                        json = JsonConvert.SerializeObject(existingJson);
                    }
                    else
                    {
                        json = JsonConvert.SerializeObject(rAppRMailNotificationEventsList);
                    }
                }
                // The delete-then-append pair rewrites the whole file with the merged list.
                File.Delete(fileLocation);
                using (StreamWriter sw = File.AppendText(fileLocation))
                {
                    sw.WriteLine(json);
                }
                App.Logger.Log(LogLevels.TRACE, "WriteRMailJsonData is completed", "CommonHelper.cs", "WriteRMailJsonData");
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.TRACE, ex, "CommonHelper.cs", "WriteRMailJsonData");
            }
        }

        /// <summary>
        /// Write RDocs Json Data
        /// </summary>
        /// <param name="rAppRDocsNotificationEventsList">rAppRDocs Notification Events List</param>
        public static void WriteRDocsJsonData(List<RDocsEventInfo> rAppRDocsNotificationEventsList)
        {
            // Same flow as WriteRMailJsonData, applied to RDocsEventInfo and its own per-user
            // file.
            try
            {
                App.Logger.Log(LogLevels.TRACE, "WriteRDocsJsonData is called", "CommonHelper.cs", "WriteRDocsJsonData");
                var userValue = App.RegistryService.GetRegistryValue("UserValue");
                var folderPath = Path.Combine(Constants.UserLocalPath.LocalFilePath, userValue);
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                
                String fileLocation = Path.Combine(folderPath, Constants.NotificationFileType.RDocs);
                string json = string.Empty;
                List<RDocsEventInfo> existingJson = new List<RDocsEventInfo>();
                if (!File.Exists(fileLocation))
                {
                    // if file does not exists
                    using (StreamWriter sw = File.CreateText(fileLocation))
                    {
                        sw.WriteLine("");
                    }
                    json = JsonConvert.SerializeObject(rAppRDocsNotificationEventsList);
                }
                else
                {
                    //if file already exists
                    existingJson = JsonConvert.DeserializeObject<List<RDocsEventInfo>>(File.ReadAllText(fileLocation));
                    if (existingJson != null && existingJson.Count() > 0)
                    {
                        existingJson.AddRange(rAppRDocsNotificationEventsList);
                        json = JsonConvert.SerializeObject(existingJson);
                    }
                    else
                    {
                        json = JsonConvert.SerializeObject(rAppRDocsNotificationEventsList);
                    }
                }
                // The file is recreated with the merged list, replacing the previous content.
                File.Delete(fileLocation);
                using (StreamWriter sw = File.AppendText(fileLocation))
                {
                    sw.WriteLine(json);
                }
                App.Logger.Log(LogLevels.TRACE, "WriteRDocsJsonData is completed", "CommonHelper.cs", "WriteRDocsJsonData");
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.TRACE, ex, "CommonHelper.cs", "WriteRDocsJsonData");
            }
        }

        /// <summary>
        /// Read Rsign Json Data
        /// </summary>
        /// <param name="dismisedNotificationId">dismised Notification Id</param>
        /// <returns></returns>
        public static List<RAppNotificationEvents> ReadRSignJsonData(int dismisedNotificationId)
        {
            // The empty list created here is what callers get on a missing file or any exception,
            // so they never receive null.
            var rsignNotificationEvents = new List<RAppNotificationEvents>();
            try
            {
                var userValue = App.RegistryService.GetRegistryValue("UserValue");
                var folderPath = Path.Combine(Constants.UserLocalPath.LocalFilePath, userValue);
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                String fileLocation = Path.Combine(folderPath, Constants.NotificationFileType.RSign);

                if (File.Exists(fileLocation))
                {
                    //if file already exists
                    rsignNotificationEvents = JsonConvert.DeserializeObject<List<RAppNotificationEvents>>(File.ReadAllText(fileLocation));
                    if (rsignNotificationEvents != null && rsignNotificationEvents.Count > 0)
                    {
                        // Reading also prunes entries. Only unread, non-dismissed, unexpired
                        // events survive, and the pruned list is written back. Because DateTime
                        // comparison ignores Kind, ExpirationDateInfo is treated as UTC here.
                        rsignNotificationEvents = rsignNotificationEvents.Where(n => n.IsRead == false && n.EnvelopeEventId != dismisedNotificationId && n.ExpirationDateInfo > DateTime.UtcNow).ToList();
                        // The file is rewritten even when nothing was removed, so every read
                        // replaces it.
                        File.Delete(fileLocation);
                        string json = JsonConvert.SerializeObject(rsignNotificationEvents);
                        using (StreamWriter sw = File.AppendText(fileLocation))
                        {
                            sw.WriteLine(json);
                        }
                    }
                    else
                    {
                        // A null deserialization result is replaced with an empty list and the
                        // file is left as it was.
                        rsignNotificationEvents = new List<RAppNotificationEvents>();
                    }

                    // Events are returned in file order, which is newest-first by EnvelopeEventId
                    // when the writer sorted them.
                    return rsignNotificationEvents;
                }
                else
                {
                    return rsignNotificationEvents;
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "CommonHelper.cs", "ReadRSignJsonData");
                return rsignNotificationEvents;
            }
        }

        /// <summary>
        /// Read RMail Json Data
        /// </summary>
        /// <param name="dismissedEventId">Dismissed Event Id</param>
        /// <returns></returns>
        public static List<EventInfo> ReadRMailJsonData(string dismissedEventId)
        {
            List<EventInfo> eventInfoList = new List<EventInfo>();
            List<EventInfo> returnNotificationContent = new List<EventInfo>();
            App.Logger.Log(LogLevels.TRACE, "ReadRMailJsonData is called", "CommonHelper.cs", "ReadRMailJsonData");
            try
            {
                var userValue = App.RegistryService.GetRegistryValue("UserValue");
                var folderPath = Path.Combine(Constants.UserLocalPath.LocalFilePath, userValue);
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                String fileLocation = Path.Combine(folderPath, Constants.NotificationFileType.RMail);
                if (File.Exists(fileLocation))
                {
                    //if file already exists
                    eventInfoList = JsonConvert.DeserializeObject<List<EventInfo>>(File.ReadAllText(fileLocation));
                    if (eventInfoList != null && eventInfoList.Count > 0)
                    {
                        // Only dismissal by Id and expiry are checked here. There is no read flag
                        // on this type, unlike the RSign read.
                        eventInfoList = eventInfoList.Where(n => n.Id != dismissedEventId && n.ExpirationDate > (DateTime.UtcNow)).ToList();
                        File.Delete(fileLocation);
                        string json = JsonConvert.SerializeObject(eventInfoList);
                        using (StreamWriter sw = File.AppendText(fileLocation))
                        {
                            sw.WriteLine(json);
                        }
                        // The returned list is the pruned list in reverse, while the file keeps
                        // the original order. Stored [A, B, C] is returned as [C, B, A], so the
                        // most recently appended events come first.
                        for (int i= eventInfoList.Count -1; i > -1; i--)
                        {
                            returnNotificationContent.Add(eventInfoList[i]);
                        }
                        return returnNotificationContent;
                    }
                    else
                    {
                        returnNotificationContent = new List<EventInfo>();
                        App.Logger.Log(LogLevels.TRACE, "ReadRMailJsonData is completed", "CommonHelper.cs", "ReadRMailJsonData");
                        return returnNotificationContent;
                    }
                }
                else
                {
                    App.Logger.Log(LogLevels.TRACE, "ReadRMailJsonData is completed", "CommonHelper.cs", "ReadRMailJsonData");
                    return eventInfoList;
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "CommonHelper.cs", "ReadRMailJsonData");
                // On failure this returns whatever eventInfoList held at that point: an empty list
                // if the error came before deserialization, or possibly the unpruned list if it
                // came during the rewrite.
                return eventInfoList;
            }
        }

        /// <summary>
        /// Read RDocs Json Data
        /// </summary>
        /// <param name="dismissedEventId">Dismissed Event Id</param>
        /// <returns></returns>
        public static List<RDocsEventInfo> ReadRDocsJsonData(string dismissedEventId)
        {
            List<RDocsEventInfo> eventInfoList = new List<RDocsEventInfo>();
            List<RDocsEventInfo> returnNotificationContent = new List<RDocsEventInfo>();
            App.Logger.Log(LogLevels.TRACE, "ReadRDocsJsonData is called", "CommonHelper.cs", "ReadRDocsJsonData");
            try
            {
                var userValue = App.RegistryService.GetRegistryValue("UserValue");
                var folderPath = Path.Combine(Constants.UserLocalPath.LocalFilePath, userValue);
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                String fileLocation = Path.Combine(folderPath, Constants.NotificationFileType.RDocs);
                if (File.Exists(fileLocation))
                {
                    //if file already exists 
                    eventInfoList = JsonConvert.DeserializeObject<List<RDocsEventInfo>>(File.ReadAllText(fileLocation));
                    if (eventInfoList != null && eventInfoList.Count > 0)
                    {
                        // Expired and dismissed entries are dropped, and the pruned list is saved
                        // back before being returned reversed.
                        eventInfoList = eventInfoList.Where(n => n.Id != dismissedEventId && n.ExpirationDate > (DateTime.UtcNow)).ToList();
                        File.Delete(fileLocation);
                        string json = JsonConvert.SerializeObject(eventInfoList);
                        using (StreamWriter sw = File.AppendText(fileLocation))
                        {
                            sw.WriteLine(json);
                        }
                        // Iterating from the last index down to 0 reverses the order, putting the
                        // newest appended events first.
                        for (int i = eventInfoList.Count - 1; i > -1; i--)
                        {
                            returnNotificationContent.Add(eventInfoList[i]);
                        }
                        return returnNotificationContent;
                    }
                    else
                    {
                        returnNotificationContent = new List<RDocsEventInfo>();
                        App.Logger.Log(LogLevels.TRACE, "ReadRDocsJsonData is completed", "CommonHelper.cs", "ReadRDocsJsonData");
                        return returnNotificationContent;
                    }
                }
                else
                {
                    App.Logger.Log(LogLevels.TRACE, "ReadRDocsJsonData is completed", "CommonHelper.cs", "ReadRDocsJsonData");
                    return eventInfoList;
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "CommonHelper.cs", "ReadRDocsJsonData");
                // This returns the list as it stood when the exception occurred, which may be
                // empty or the unpruned entries.
                return eventInfoList;
            }
        }

        /// <summary>
        /// Validate Email Values
        /// </summary>
        /// <param name="CheckValue">Value</param>
        /// <returns></returns>
        public static RDocsValidationModel HandleValidations(string CheckValue)
        {
            // CheckValue must not be null, because IndexOf is called on it and would throw
            // NullReferenceException.
            List<string> listEmail = new List<string>();
            List<string> finalList = new List<string>();
            bool IsValid = false;
            // A separator counts only at an index greater than 0, so a value that starts with a
            // comma is not split on commas at all.
            if (CheckValue.IndexOf(',') > 0)
            {
                listEmail = CheckValue
                .Split(',')
                .Select(sValue => sValue.Trim())
                .ToList();
            }
            if (CheckValue.IndexOf(';') > 0)
            {
                if (listEmail.Count > 0)
                {
                    foreach (string value in listEmail)
                    {
                        List<string> values = new List<string>();
                        values = value
                        .Split(';')
                        .Select(sValue => sValue.Trim()).ToList();
                        finalList.AddRange(values);
                    }
                }
                else
                {
                    finalList = CheckValue
                    .Split(';')
                    .Select(sValue => sValue.Trim())
                    .ToList();
                }
            }

            // This picks the most finely split list: semicolon parts replace comma parts when any
            // exist. With commas only, the comma list stays as it is.
            if (listEmail.Count == 0)
            {
                listEmail.AddRange(finalList);
            }
            else if (finalList.Count > 0)
            {
                listEmail = finalList;
            }
            if (listEmail.Count > 0)
            {
                IsValid = !listEmail.Any(tr => !IsEmail(tr));
            }
            if (CheckValue.IndexOf(',') == -1 && CheckValue.IndexOf(';') == -1)
            {
                IsValid = IsEmail(CheckValue);
            }
            if (listEmail.Count == 0)
            {
                // An unsplit value is returned as its own single-item list, so Count is never 0.
                listEmail.Add(CheckValue);
            }
            return new RDocsValidationModel()
            {
                IsValid = IsValid,
                Count = listEmail.Count,
                ListEmails = listEmail
            };
        }

        /// <summary>
        /// Prepares encrypted URL
        /// </summary>
        /// <param name="type">type</param>
        /// <param name="email">email</param>
        /// <param name="token">token value</param>
        /// <param name="eDisplayCode">eDisplayCode value</param>
        /// <param name="envelopeId">envelope Id</param>
        /// <param name="appname">appName</param>
        /// <param name="clientId">clientId</param>
        /// <returns>encrypted URL</returns>
        public static string PrepareEncryptedURL(string type, string email, string token, string eDisplayCode, string envelopeId, string appname, string clientId)
        {
            string targetUrl = string.Empty;
            string serverUrl = string.Empty;
            try
            {
                // The email, token, access code, envelope, app and client values are serialized to
                // JSON and then encrypted by EncryptQueryString, together with a constant second
                // argument.
                string encryptedString = PInvokeRestAPI.Helpers.Encrypt.EncryptQueryString(JsonConvert.SerializeObject(new
                {
                    AppCode = email,
                    Token = token,
                    AccessCode = eDisplayCode,
                    EnvelopeId = envelopeId,
                    AppName = appname,
                    ClientId = clientId,
                    IsExternalRecipient = false
                }), "esignapp");

                serverUrl = App.RegistryService.ServerUrl;

                // With ServerUrl S and type T, this builds "SAccount/T?eKey=" followed by the
                // URL-encoded ciphertext. T is concatenated into the format string, so braces in
                // it would make string.Format throw.
                targetUrl = string.Format("{0}Account/" + type, serverUrl) + "?eKey=" + System.Web.HttpUtility.UrlEncode(encryptedString);
            }
            catch (Exception)
            {
                // Any failure, including encryption or formatting errors, yields an empty string
                // rather than an exception, so callers must check for an empty result.
                return targetUrl;
            }
            return targetUrl;
        }

        #endregion Public Methods

        # region Private Variables

        /// <summary>
        /// Matching pattern for Email-Id's
        /// </summary>
        public static string MatchEmailPattern = @"^(?!\.)+(?!.*?\.\.)+(?("")("".+?(?<!\\)""@)|(([0-9a-zA-Z-_!#$&%'*+-/\=?^{}`|~åäöÅÄÖ]((\.(?!\.))|[-!#\$&%'\*\+/=\?\^`\{\}\|~\wåäöÅÄÖ])*)(?<=[0-9a-zA-Z-_!#$&%'*.+-/\=?^{}`\[\]|~åäöÅÄÖ])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]*\.)+[a-zA-Z0-9][\-a-zA-Z0-9]{0,22}[a-zA-Z0-9åäöÅÄÖ]))$";

        #endregion Private Variables
    }
}
