/*
 * Runs as a Windows service that downloads a user's finished signed documents from the RSign API
 * on a timer and writes them to a local or shared folder. OnStart and every timer tick reread
 * RAppConfig.json for the email, token and server, check the token against the RCS user-info
 * endpoint, and fetch the storage settings. A tick then pulls documents in rounds and saves each
 * file. It collects one row per envelope in dtEnvelopeId and posts those rows back before clearing
 * them. The stored frequency sets the timer interval, which is recomputed after each tick, and
 * every step logs to a text file and swallows its exceptions.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.IO;
using System.Timers;
using System.Threading.Tasks;
using ObteTia.PInvokeRestAPI.Models.RCS;
using ObteTia.PInvokeRestAPI.Models.RSign;
using ObteTia.PInvokeRestAPI.Helpers;
using Microsoft.Win32;
using System.Net;
using Newtonsoft.Json;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace RAppDownloadDocumentsService
{
    public class RApp : ServiceBase
    {
        /// <summary>
        /// Registry key under HKEY_LOCAL_MACHINE read by GetValuesFromRegistry and
        /// GetServerValuesFromRegistry; the shared-storage username and password come from its
        /// values.
        /// </summary>
        public static readonly string HKLU_UninstallLocalMachineMinoZoPrint = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\RApp\Print Driver";
        private IContainer components = null;
        /// <summary>
        /// System.Timers.Timer whose Elapsed event drives OnElapsedTime; CalculateFrequencyTimer
        /// sets its interval and starts it.
        /// </summary>
        Timer timer = new Timer();
        /// <summary>
        /// Set to "Local" or "Shared" once AssignStorageTypeAndPath matches an option; while it
        /// stays empty, DownloadFinalSignedDocuments saves nothing.
        /// </summary>
        string storageType = string.Empty;
        /// <summary>
        /// Target folder for saved files. OnStart replaces an empty value with the
        /// DownloadDocuments folder beside the executable. AssignStorageTypeAndPath overwrites it
        /// only when a Local option carries a path or any Shared option is seen.
        /// </summary>
        string storagePath = string.Empty;
        /// <summary>
        /// Credentials for the share, read from the registry; SaveDocumentsInSharedFolder connects
        /// only when both this and the password are non-empty.
        /// </summary>
        string networkUsername = string.Empty;
        string networkPassword = string.Empty;
        /// <summary>
        /// First usable IPv4 address of the host, or empty when there is none; it is written into
        /// every row's IPAddress column.
        /// </summary>
        string ipAddress = string.Empty;
        /// <summary>
        /// Number of envelope rows reported back during the current tick; it is logged and reset to
        /// zero when the tick ends.
        /// </summary>
        int totalDocuments = 0;
        /// <summary>
        /// Copied from the config file's Server value: 0 selects the production URLs, and any other
        /// value selects the stage URLs.
        /// </summary>
        int serverType;
        /// <summary>
        /// Rows describing the envelopes saved in the current batch. It starts with no columns, is
        /// replaced in OnStart by GenerateEnvelopeIdsDataTable, and is then reused and cleared
        /// between batches.
        /// </summary>
        DataTable dtEnvelopeId = new DataTable();
        string userEmailAddress = string.Empty;
        string userToken = string.Empty;
        /// <summary>
        /// Hours between downloads. The default 720 (monthly) is used when OnStart cannot load
        /// settings, which gives a 24-hour timer.
        /// </summary>
        int frequency = 720;
        private UserConfigData userConfigData = new UserConfigData();

        public RApp()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads config and storage settings once with isCount false, since no document count is
        /// needed yet. Whatever happens in the try block, the timer is still started afterwards, so
        /// later ticks retry the whole chain.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                AddEntryToLogFile("RApp Service is started at " + DateTime.Now.ToString(), "TRACE");
                // Subscribed before CalculateFrequencyTimer starts the timer, so the first tick
                // already reaches OnElapsedTime.
                timer.Elapsed += OnElapsedTime;

                GetUserConfigData();// get user email and token value for authentication

                AddEntryToLogFile("Getting user configuration data is done and email is:" + userEmailAddress, "TRACE");

                // Both values come from RAppConfig.json; if either is missing the service only
                // logs and keeps the default 720 frequency.
                if (!string.IsNullOrEmpty(userEmailAddress) && !string.IsNullOrEmpty(userToken))
                {
                    if (IsValidToken(userToken))
                    {
                        AddEntryToLogFile("Token is valid for user:" + userEmailAddress, "TRACE");
                        var storageSettingResponse = GetUserStorageSettings(false);
                        // A StorageSettingId of zero or less means there are no saved settings for
                        // this user. Error replies from GetUserStorageSettings also land here,
                        // because their StorageSettings is null.
                        if (storageSettingResponse != null && storageSettingResponse.StorageSettings != null && storageSettingResponse.StorageSettings.StorageSettingId > 0)
                        {
                            AssignStorageTypeAndPath(storageSettingResponse.StorageSettings);//set user storage settings details
                            frequency = storageSettingResponse.StorageSettings.Frequency;
                            AddEntryToLogFile("Storage settings are loaded: " + storageType + " storage, path \"" + storagePath + "\", frequency " + frequency.ToString(), "TRACE");
                        }
                        else
                        {
                            AddEntryToLogFile("Default storage settings are not updated for user:" + userEmailAddress, "ERROR");
                        }
                    }
                    else
                    {
                        AddEntryToLogFile("Token is not valid for user:" + userEmailAddress, "ERROR");
                    }
                }
                else
                {
                    AddEntryToLogFile("Token is not exists for user:" + userEmailAddress, "ERROR");
                }

            }
            catch (Exception ex)
            {
                AddEntryToLogFile("Some error occured while starting the service:" + ex?.ToString(), "ERROR");
            }


            // Runs outside the try, so the timer starts even when config, token or settings
            // failed; with the default 720 this is a 24-hour interval.
            CalculateFrequencyTimer(frequency);
            // Convert.ToString turns a null result from GetIPAddress into an empty string.
            ipAddress = Convert.ToString(GetIPAddress()); //to get the user IP address

            // Supplies the columns that AddDataToDataTable fills; this table is created once here
            // and reused on every tick.
            dtEnvelopeId = GenerateEnvelopeIdsDataTable(); //to define data table for envelopeids
            // An empty storagePath becomes the DownloadDocuments folder beside the executable; if
            // creating the folder fails, storagePath becomes empty.
            storagePath = CreateDefaultLocalStorageDirectory(storagePath); //create directory path

        }
        /// <summary>
        /// Fired when the service is stopped.
        /// </summary>
        protected override void OnStop()
        {
            AddEntryToLogFile("RApp Service is stopped at " + DateTime.Now.ToString(), "TRACE");
            // Disabling the timer stops further ticks; a tick that is already running is not
            // interrupted.
            timer.Enabled = false;
        }

        /// <summary>
        /// Called at the timer elapsed time.
        /// </summary>
        /// <param name="source">Timer object as source.</param>
        /// <param name="e">Elapsed event arguments.</param>


        private void OnElapsedTime(object source, ElapsedEventArgs e)
        {
            // Repeats the OnStart chain on every tick and rereads RAppConfig.json, so a changed
            // email, token or server takes effect without a restart.
            try
            {
                AddEntryToLogFile("RApp Service is recalled to download the documents at: " + DateTime.Now.ToString(), "TRACE");

                GetUserConfigData();// get user email and token value for authentication

                AddEntryToLogFile("Getting user configuration data is done and email is:" + userEmailAddress, "TRACE");
                if (!string.IsNullOrEmpty(userEmailAddress) && !string.IsNullOrEmpty(userToken))
                {
                    if (IsValidToken(userToken))
                    {
                        // isCount true asks for RSignDownloadDocumentsCount, which sets how many
                        // download rounds run.
                        var storageSettingResponse = GetUserStorageSettings(true);
                        if (storageSettingResponse != null && storageSettingResponse.StorageSettings != null && storageSettingResponse.StorageSettings.StorageSettingId > 0)
                        {

                            int rSignDocumentsCount = storageSettingResponse.RSignDownloadDocumentsCount;
                            AddEntryToLogFile("Total " + rSignDocumentsCount.ToString() + " documents to be downloaded", "TRACE");

                            CheckDownloadFinalSignedDocuments(storageSettingResponse.StorageSettings, rSignDocumentsCount);

                            // Recomputed after each run, so a frequency changed on the server
                            // applies to the next interval.
                            CalculateFrequencyTimer(storageSettingResponse.StorageSettings.Frequency);

                            AddEntryToLogFile("Total " + totalDocuments.ToString() + " documents download at: " + DateTime.Now.ToString(), "TRACE");
                            // Reset here and in the catch, so each tick's log reports only its own
                            // total.
                            totalDocuments = 0;

                            dtEnvelopeId.Rows.Clear();
                        }
                        else
                        {
                            AddEntryToLogFile("Storage settings are not updated for user:" + userEmailAddress, "ERROR");
                        }

                    }
                    else
                    {
                        AddEntryToLogFile("Token is not valid for user:" + userEmailAddress, "ERROR");
                    }
                }
                else
                {
                    AddEntryToLogFile("Token is not exists for user:" + userEmailAddress, "ERROR");
                }
            }
            catch (Exception ex)
            {
                // An exception anywhere in the chain still clears the counter and rows, so
                // leftovers are not posted on the next tick.
                totalDocuments = 0;
                if (dtEnvelopeId != null && dtEnvelopeId.Rows.Count > 0)
                {
                    dtEnvelopeId.Rows.Clear();
                }
                AddEntryToLogFile("Some error occured while downloading documents and error message is: " + ex?.ToString(), "ERROR");
            }
        }
        /// <summary>
        /// To create default local drive folder if default/user configured local storage folder path is not exists
        /// </summary>

        private string CreateDefaultLocalStorageDirectory(string storagePath)
        {

            // Returns the folder to use: the given path unchanged, or
            // BaseDirectory\DownloadDocuments when the path is null or empty, and creates the
            // folder if it is missing. On failure it logs and returns an empty string, which
            // OnStart stores as storagePath.
            try
            {
                string dirpath = string.Empty;
                if (!string.IsNullOrEmpty(storagePath))
                {
                    // Path.Combine with a single argument returns that argument as is.
                    dirpath = Path.Combine(storagePath);
                }
                else
                {
                    dirpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DownloadDocuments");
                }


                if (!Directory.Exists(dirpath))
                {
                    Directory.CreateDirectory(dirpath);
                }

                AddEntryToLogFile("RApp Service - directory is created and dirpath is:" + dirpath, "TRACE");
                return dirpath;
            }
            catch (Exception ex)
            {
                AddEntryToLogFile("RApp Service- directory is not created from CreateDirectoryFromService method:" + ex?.ToString(), "ERROR");
                return "";
            }

        }
        /// <summary>
        /// To Create RApp log file to track service operations
        /// </summary>

        public void AddEntryToLogFile(string message, string loglevel)
        {
            // Appends one line to RAppServiceLogs\RAppService.txt under the executable's folder,
            // creating the folder and file on first use. Every exception is swallowed, so logging
            // can never fail the caller; in that case nothing is written.
            try
            {
                string logFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RAppServiceLogs");

                if (!Directory.Exists(logFolderPath))
                {
                    Directory.CreateDirectory(logFolderPath);
                }

                var logFilePath = Path.Combine(logFolderPath, "RAppService.txt");

                if (!Directory.Exists(Path.GetDirectoryName(logFilePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(logFilePath));
                }


                if (!File.Exists(logFilePath))
                {
                    // Create a file to write to.   
                    File.Create(logFilePath).Dispose();
                }


                var timeStamp = DateTime.Now;
                var processId = Process.GetCurrentProcess().Id;

                // append: true keeps earlier entries; the writer is opened and closed on each
                // call, so no handle stays open between entries.
                using (StreamWriter writer = new StreamWriter(logFilePath, append: true))
                {
                    // Each line reads: level, [process id], [year-month-day hour:minute:second
                    // with two-digit parts], <RAppService.txt RAppService>: message. Placeholder
                    // {10} is the process id.
                    writer.WriteLine(
                        "{0} [{10}] [{1}-{2}-{3} {4}:{5}:{6}] <{7} {8}>: {9}",
                        loglevel,
                        timeStamp.Year,
                        timeStamp.Month.ToString("00"),
                        timeStamp.Day.ToString("00"),
                        timeStamp.Hour.ToString("00"),
                        timeStamp.Minute.ToString("00"),
                        timeStamp.Second.ToString("00"),
                        Path.GetFileName(logFilePath),
                        "RAppService",
                        message,
                        processId
                    );
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// To get the details from registry key
        /// </summary>
        public string GetValuesFromRegistry(string key)
        {
            // Returns null when the key does not exist or has no such value. Returns an empty
            // string when reading throws, for example when the value is not a string and the cast
            // fails. Callers treat both cases as no credential through string.IsNullOrEmpty.
            string value = "";
            try
            {
                using (RegistryKey _reg = Registry.LocalMachine.OpenSubKey(HKLU_UninstallLocalMachineMinoZoPrint))
                {
                    if (_reg == null)
                        value = null;
                    else
                        value = (string)_reg.GetValue(key, null);
                }
            }
            catch (Exception ex)
            {
                AddEntryToLogFile("Some error occured at GetValuesFromRegistry and error message is: " + ex?.ToString(), "ERROR");
            }

            return value;
        }

        /// <summary>
        /// To Calculate Frequency Timer
        /// </summary>
        private void CalculateFrequencyTimer(int frequency)
        {
            // Maps the stored frequency in hours to milliseconds: 6 gives 21,600,000, 12 gives
            // 43,200,000, 24 gives 86,400,000 and 168 gives 604,800,000. All of these fit in int
            // range before the assignment to double.
            int oneHourMilliseconds = 60 * 60 * 1000;
            double interval = 0.0;

            if (frequency == 6)
            {
                interval = oneHourMilliseconds * 6;//6 hour
            }
            else if (frequency == 12)
            {
                interval = oneHourMilliseconds * 12;//12 hour
            }
            else if (frequency == 24)
            {
                interval = oneHourMilliseconds * 24;//24 hour
            }
            else if (frequency == 168)
            {
                interval = oneHourMilliseconds * 24 * 7;//7 days
            }
            else if (frequency == 720)
            {
                // 720 shares the daily interval; CheckDownloadFinalSignedDocuments then lets only
                // the tick that falls on UTC day 1 download.
                interval = oneHourMilliseconds * 24;//24 hour
                //For one month-
                // if current date is 1st day of the month then only consider to get the result else skip to next day service calling
            }


            // Each call sets the interval anew and starts the timer; AutoReset keeps its default
            // of true, so the timer keeps firing at this interval until the next call changes it.
            timer.Interval = interval;
            timer.Enabled = true;
            timer.Start();
        }

        /// <summary>
        /// To Check Download Final signed documents and perform operations according to the storage type selection
        /// </summary>
        /// <param name="storageSettings">Storage configured settings</param>
        /// 

        private void CheckDownloadFinalSignedDocuments(StorageSettings storageSettings, int rSignDownloadDocumentsCount)
        {
            // Clears the counter and the row table before deciding whether this tick downloads at
            // all.
            totalDocuments = 0;
            dtEnvelopeId.Rows.Clear();

            // Monthly (720) downloads only when the tick lands on the first day of the month in
            // UTC, so a tick on the 15th does nothing. Any other frequency downloads on every
            // tick. The two conditions exclude each other, so at most one download runs per tick.
            if (storageSettings.Frequency == 720 && DateTime.UtcNow.Day == 1)
            {
                DownloadFinalSignedDocuments(storageSettings, rSignDownloadDocumentsCount);
            }
            if (storageSettings.Frequency != 720)
            {
                DownloadFinalSignedDocuments(storageSettings, rSignDownloadDocumentsCount);
            }
        }

        /// <summary>
        /// To Assign Storage Type and storage path to variabled
        /// </summary>
        /// <param name="storageSettings">Storage configured settings</param>
        /// 
        private string AssignStorageTypeAndPath(StorageSettings storageSettings)
        {
            // Walks every option, and a later option overwrites the type set by an earlier one, so
            // with both Local and Shared present the last one in the list wins. A Local option
            // with an empty path keeps the current storagePath, which is how the default folder
            // from OnStart survives. A Shared option always takes its path. A null StorageOptions
            // list throws and is caught, which leaves storagePath empty.
            try
            {
                foreach (var storageOption in storageSettings.StorageOptions)
                {
                    if (storageOption.StorageType == "Local")
                    {
                        storageType = "Local";
                        if (!string.IsNullOrEmpty(storageOption.StoragePath))
                        {
                            storagePath = storageOption.StoragePath;
                        }
                    }
                    else if (storageOption.StorageType == "Shared")
                    {
                        storageType = "Shared";
                        storagePath = storageOption.StoragePath;
                        // The credentials are reread from the registry on every call, so changing
                        // them needs no restart.
                        networkUsername = GetValuesFromRegistry("SharedStorageUsername");
                        networkPassword = GetValuesFromRegistry("SharedStoragePassword");
                    }

                }
            }

            catch (Exception ex)
            {
                storagePath = string.Empty;
                AddEntryToLogFile("Some error occured in AssignStorageTypeAndPath and error message is: " + ex?.ToString(), "ERROR");
            }

            return storagePath;


        }
        /// <summary>
        /// To download final signed documents
        /// </summary>
        /// <param name="storageSettings">Storage configured settings</param>
        /// 
        private void DownloadFinalSignedDocuments(StorageSettings storageSettings, int rSignDownloadDocumentsCount)
        {
            try
            {
                AddEntryToLogFile("DownloadFinalSignedDocuments process is started", "TRACE");
                // Reapplies the options from the freshly fetched settings before saving, so a
                // changed storage type or path takes effect this tick.
                AssignStorageTypeAndPath(storageSettings);

                // With EnableDownload false nothing is fetched, though the tick still logs and
                // recomputes the timer.
                if (!string.IsNullOrEmpty(userEmailAddress) && !string.IsNullOrEmpty(userToken) && storageSettings.EnableDownload)
                {
                    // Runs one request per 30 reported documents, rounding up. A count of 75 runs
                    // at 75, 45 and 15 and stops at -15, so three requests; a count of 0 or less
                    // makes none. The number of rounds does not depend on how many files each
                    // response returns.
                    while (rSignDownloadDocumentsCount > 0)
                    {
                        APIResponseDownloadFinalSignedContracts respDownload = ProcessDownloadFinalSignedDocuments(userEmailAddress);

                        if (respDownload != null)
                        {
                            List<APIResponseDownloadFinalEnvelope> responseDownloadFinalEnvelope = respDownload.APIResponseDownloadFinalEnvelope;
                            if (responseDownloadFinalEnvelope != null && responseDownloadFinalEnvelope.Count > 0)
                            {
                                AddEntryToLogFile("responseDownloadFinalEnvelope is exists and count is:" + responseDownloadFinalEnvelope.Count.ToString(), "TRACE");
                                // Each file is saved on its own; a failure is logged and the rest
                                // of the batch continues.
                                foreach (APIResponseDownloadFinalEnvelope item in responseDownloadFinalEnvelope)
                                {
                                    try
                                    {
                                        // An empty or unrecognised storageType saves nothing for
                                        // the item.
                                        if (storageType == "Local")
                                        {
                                            SaveDocumentsInLocalFolder(item, dtEnvelopeId);
                                        }
                                        else if (storageType == "Shared")
                                        {
                                            SaveDocumentsInSharedFolder(item, dtEnvelopeId);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        AddEntryToLogFile("Some error occured in while saving documents to " + storageType.ToString() + "and error message is: " + ex.ToString(), "ERROR");
                                    }
                                }

                                // Rows exist only for files that were written, so a batch with no
                                // successful saves posts nothing.
                                if (dtEnvelopeId.Rows.Count > 0)
                                {
                                    // Posted before the table is cleared; the call blocks on
                                    // .Result, so it returns only after the request completes.
                                    // totalDocuments grows by envelopes, not files: three files
                                    // from two envelopes add 2.
                                    SaveDownloadDocumentsInfo(dtEnvelopeId, userEmailAddress);
                                    totalDocuments = totalDocuments + dtEnvelopeId.Rows.Count;
                                    dtEnvelopeId.Rows.Clear();
                                }
                            }
                            else
                            {
                                AddEntryToLogFile("responseDownloadFinalEnvelope is null", "TRACE");
                            }
                        }
                        else
                        {
                            AddEntryToLogFile("respDownload is null", "TRACE");
                        }

                        rSignDownloadDocumentsCount = rSignDownloadDocumentsCount - 30;

                    }

                }

            }
            catch (Exception ex)
            {
                AddEntryToLogFile("Some error occured in DownloadFinalSignedDocuments method and error message is: " + ex?.ToString(), "ERROR");
            }
        }

        /// <summary>
        /// To Generate Envelope Ids Data Table
        /// </summary>

        private DataTable GenerateEnvelopeIdsDataTable()
        {
            // Column order matters: AddDataToDataTable adds rows positionally in this order, and
            // these columns form the payload that SaveDownloadDocumentsInfo posts.
            DataTable dt = new DataTable("EnvelopeTableType")
            {
                Columns =
                {
                    {"EnvelopeId",typeof(Guid)},
                    {"EnvelopeCode",typeof(string)},
                    {"DownloadedDate",typeof(DateTime)},
                    {"DownloadSource",typeof(string)},
                    {"IsFinalContract",typeof(bool)},
                    {"IsTransparency",typeof(bool)},
                    {"IsSignerAttachment",typeof(bool)},
                    {"IPAddress",typeof(string)},
                    {"IsActive",typeof(bool)},
                    {"IsDownloaded",typeof(bool)}
                }
            };

            return dt;
        }
        /// <summary>
        /// To save documents in shared folder 
        /// </summary>
        /// <param name="item">Download final signed documents</param>
        /// <param name="dtEnvelopeId">Envelope ids data table</param>
        /// 
        private void SaveDocumentsInSharedFolder(APIResponseDownloadFinalEnvelope item, DataTable dtEnvelopeId)
        {
            try
            {
                // A share that is already mounted (as on Linux) needs no credentials; otherwise
                // connect to it with the ones saved for shared storage.
                if (!string.IsNullOrEmpty(networkUsername) && !string.IsNullOrEmpty(networkPassword))
                {
                    var netResource = new NetResource { dwType = 1, lpRemoteName = storagePath };
                    // WNetAddConnection2 returns 0 on success and a Windows error code otherwise.
                    // On failure the code is logged but the save is still attempted, and a
                    // connection is requested again for every item.
                    int result = WNetAddConnection2(netResource, networkPassword, networkUsername, 0);
                    if (result != 0)
                    {
                        AddEntryToLogFile("Connecting to shared folder " + storagePath + " failed with error code: " + result.ToString(), "ERROR");
                    }
                }

                // The share's UNC path is in storagePath, so writing goes through the same local
                // routine, including its path check and row recording.
                SaveDocumentsInLocalFolder(item, dtEnvelopeId);
            }
            catch (Exception ex)
            {
                AddEntryToLogFile("Some error occured in SaveDocumentsInSharedFolder method and error message is: " + ex?.ToString(), "ERROR");
            }
        }

        /// <summary>
        /// The network resource WNetAddConnection2 connects to; dwType 1 is a disk share.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NetResource
        {
            /// <summary>
            /// Field order and types mirror the Win32 NETRESOURCE structure, and the sequential
            /// layout keeps them that way for marshaling; fields left unset stay zero or null.
            /// </summary>
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        /// <summary>
        /// Declared with Unicode strings to match the struct; the argument order, password then
        /// username, follows the Win32 function.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string username, int flags);
        /// <summary>
        /// To save documents in Local folder
        /// </summary>
        /// <param name="item">Download final signed documents</param>
        /// <param name="dtEnvelopeId">Envelope ids data table</param>
        /// 
        private void SaveDocumentsInLocalFolder(APIResponseDownloadFinalEnvelope item, DataTable dtEnvelopeId)
        {
            try
            {
                // storagePath is read at call time, so it reflects the latest
                // AssignStorageTypeAndPath.
                string userDirpath = storagePath;

                // FileName comes from the API response. A rooted name makes Path.Combine return
                // that name, and ".." segments can climb out of the folder; the next check rejects
                // both.
                string file = Path.Combine(userDirpath, item.FileName);

                // A skipped file adds no row, so it is not reported back as downloaded.
                if (!IsPathInsideFolder(userDirpath, file))
                {
                    AddEntryToLogFile("File name " + item.FileName + " of envelope " + item.EnvelopeId + " resolves outside the storage folder and is not saved", "ERROR");
                    return;
                }

                if (!Directory.Exists(userDirpath))
                {
                    Directory.CreateDirectory(userDirpath);
                }

                // Overwrites any file with the same name. Invalid base64 throws FormatException,
                // which is caught below and leaves no row.
                File.WriteAllBytes(file, Convert.FromBase64String(item.Base64FileData));

                // The row is added only after the bytes are written.
                AddDataToDataTable(item, dtEnvelopeId);
            }
            catch (Exception ex)
            {
                AddEntryToLogFile("Some error occured in SaveDocumentsInLocalFolder method and error message is: " + ex?.ToString(), "ERROR");
            }

        }

        private static bool IsPathInsideFolder(string folder, string path)
        {
            // Both paths are resolved to absolute form first, so ".." segments are collapsed. The
            // trailing separator keeps a sibling with the same prefix out: for folder C:\Docs the
            // base is C:\Docs\, so C:\Docs\a.pdf passes while C:\DocsOld\a.pdf fails. The
            // comparison ignores case, and an empty folder makes GetFullPath throw into the
            // caller's catch.
            string baseFull = Path.GetFullPath(folder);
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// To Add downloaded final signed document details in Envelope ids data table
        /// </summary>
        /// <param name="item">downloaded final signed document</param>
        /// <param name="dtEnvelopeId">Envelope ids data table</param>
        /// 
        private void AddDataToDataTable(APIResponseDownloadFinalEnvelope item, DataTable dtEnvelopeId)
        {
            // Keeps one row per envelope within the current batch. The FileType text picks which
            // flag is true; an unrecognised type leaves all three false.
            try
            {
                bool isFinal = false;
                bool isTransparency = false;
                bool isSignerAttachment = false;
                if (item.FileType == "Final Signed Document")
                {
                    isFinal = true;
                }
                else if (item.FileType == "Transparency Document")
                {
                    isTransparency = true;
                }
                else if (item.FileType == "Signer Attachments")
                {
                    isSignerAttachment = true;
                }

                if (dtEnvelopeId.Rows.Count > 0)
                {
                    // Compares the string form of the stored EnvelopeId with item.EnvelopeId, so
                    // both must use the same text form for a second file to merge into the first
                    // row.
                    List<DataRow> existingEnvelopeRow = dtEnvelopeId.Rows.OfType<DataRow>().Where(r => r["EnvelopeId"].ToString() == item.EnvelopeId).ToList();

                    if (existingEnvelopeRow != null && existingEnvelopeRow.Count > 0)
                    {
                        // A later file of the same envelope refreshes DownloadedDate and sets its
                        // own flag, and flags that are already true are not cleared. A final
                        // document followed by a transparency file leaves the row with both flags
                        // true.
                        foreach (var row in existingEnvelopeRow)
                        {
                            row["DownloadedDate"] = DateTime.UtcNow;

                            if (item.FileType == "Final Signed Document")
                            {
                                row["IsFinalContract"] = isFinal;
                            }
                            if (item.FileType == "Transparency Document")
                            {
                                row["IsTransparency"] = isTransparency;
                            }
                            if (item.FileType == "Signer Attachments")
                            {
                                row["IsSignerAttachment"] = isSignerAttachment;
                            }
                        }

                    }
                    else
                    {

                        // Values follow the column order from GenerateEnvelopeIdsDataTable:
                        // DownloadSource is "RApp", and IsActive and IsDownloaded are both true.
                        dtEnvelopeId.Rows.Add(item.EnvelopeId, item.EnvelopeCode, DateTime.UtcNow, "RApp", isFinal, isTransparency, isSignerAttachment, ipAddress, true, true);
                    }
                }
                else
                {

                    // Same row shape as above, used for the first item of a batch.
                    dtEnvelopeId.Rows.Add(item.EnvelopeId, item.EnvelopeCode, DateTime.UtcNow, "RApp", isFinal, isTransparency, isSignerAttachment, ipAddress, true, true);
                }
            }
            catch (Exception ex)
            {
                AddEntryToLogFile("Some error occured in AddDataToDataTable method and error message is: " + ex?.ToString(), "ERROR");
            }

        }

        /// <summary>
        /// To validate the user token
        /// </summary>
        /// <param name="token">user token value</param>

        private bool IsValidToken(string token)
        {
            // Valid only when GetUserInfo returns a response whose StatusCode is 200. That value
            // is read from the response body, and GetUserInfo's own failures report 400. Wait
            // blocks until the continuation has set isValid, and any exception, including one that
            // surfaces from Wait, yields false.
            bool isValid = false;
            try
            {
                if (!string.IsNullOrWhiteSpace(token))
                {
                    Task<UserInfoResponse>.Factory.StartNew(() => GetUserInfo("bearer", token))
                                  .ContinueWith((prev) =>
                                  {
                                      if (prev?.Result != null && prev?.Result?.StatusCode == 200)
                                      {
                                          isValid = true;
                                      }
                                      else
                                      {
                                          isValid = false;
                                      }
                                  }).Wait();
                }
                else
                {
                    isValid = false;
                }

                return isValid;
            }
            catch (Exception)
            {
                isValid = false;
                return isValid;
            }
        }
        /// <summary>
        /// To get Storage settings of a user
        /// </summary>
        /// <param name="isCount">whether the documents count is requested</param>
        /// 
        private APIResponseStorageSettings GetUserStorageSettings(bool isCount)
        {

            // Without an email or token it returns an empty response whose StorageSettings is
            // null, which callers treat as no settings.
            if (!string.IsNullOrEmpty(userEmailAddress) && !string.IsNullOrEmpty(userToken))
            {
                try
                {
                    // A new HttpClient is created per call and disposed when done. The token goes
                    // in a custom AuthToken header rather than Authorization.
                    using (var client = new HttpClient())
                    {
                        client.BaseAddress = new Uri(GetRSignLink());
                        client.DefaultRequestHeaders.Accept.Clear();
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        client.DefaultRequestHeaders.Add("AuthToken", userToken);

                        // The path ends with the email, a slash and bool.ToString(), so True or
                        // False. The HTTP status is not checked before the body is read; it is
                        // copied onto the result afterwards.
                        var response = client.GetAsync(APIConstants.Endpoint.RSign.Storage.GetUserStorageSettings + userEmailAddress + "/" + isCount.ToString()).Result;
                        // An empty body deserializes to null, and the next line then throws; the
                        // catch turns that into a NoContent response with null StorageSettings.
                        APIResponseStorageSettings storageSettingResponse = JsonConvert.DeserializeObject<APIResponseStorageSettings>(new StreamReader(response.Content.ReadAsStreamAsync().Result).ReadToEnd());
                        storageSettingResponse.StatusCode = response.StatusCode;
                        return storageSettingResponse;
                    }
                }
                catch (Exception e)
                {
                    APIResponseStorageSettings getStorageSettingResponse = new APIResponseStorageSettings();
                    getStorageSettingResponse.StatusCode = HttpStatusCode.NoContent;
                    getStorageSettingResponse.Message = e.Message.ToString();
                    AddEntryToLogFile("Some error occured in GetUserStorageSettings method and error message is: " + e?.ToString(), "ERROR");

                    return getStorageSettingResponse;
                }
            }
            else
            {
                return new APIResponseStorageSettings();
            }

        }
        /// <summary>
        /// To download final signed documents
        /// </summary>
        /// <param name="email">email</param>

        public APIResponseDownloadFinalSignedContracts ProcessDownloadFinalSignedDocuments(string email)
        {
            try
            {
                // Uses the same request setup as GetUserStorageSettings, with the email appended
                // directly to the download path. On any failure it returns a NoContent response
                // whose file list is null, which DownloadFinalSignedDocuments logs and counts as a
                // spent round.
                using (var client = new HttpClient())
                {

                    client.BaseAddress = new Uri(GetRSignLink());
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("AuthToken", userToken);

                    var response = client.GetAsync(APIConstants.Endpoint.RSign.Storage.DownloadFinalSignedDocuments + email).Result;
                    APIResponseDownloadFinalSignedContracts signedDocuments = JsonConvert.DeserializeObject<APIResponseDownloadFinalSignedContracts>(new StreamReader(response.Content.ReadAsStreamAsync().Result).ReadToEnd());
                    signedDocuments.StatusCode = response.StatusCode;
                    return signedDocuments;
                }
            }
            catch (Exception e)
            {
                APIResponseDownloadFinalSignedContracts signedDocuments = new APIResponseDownloadFinalSignedContracts();
                signedDocuments.StatusCode = HttpStatusCode.NoContent;
                signedDocuments.Message = e.Message.ToString();
                AddEntryToLogFile("Some error occured in ProcessDownloadFinalSignedDocuments method and error message is: " + e?.ToString(), "ERROR");

                return signedDocuments;
            }
        }


        /// <summary>
        /// To Save Downloaded Documents Information
        /// </summary>
        /// <param name="dtEnvelopeId">ds envelope id</param>
        /// <param name="email">email</param>

        public APIResponseSaveStorageSettings SaveDownloadDocumentsInfo(DataTable dtEnvelopeId, string email)
        {
            try
            {
                // Json.NET serializes the DataTable as an array of row objects keyed by column
                // name, inside a body that also carries the email. Failures return a BadRequest
                // response with the exception message.
                using (var client = new HttpClient())
                {
                    APIRequestDownloadFinalEnvelope downloadRequest = new APIRequestDownloadFinalEnvelope();

                    downloadRequest.dtEnvelopeId = dtEnvelopeId;
                    downloadRequest.Email = email;

                    client.BaseAddress = new Uri(GetRSignLink());
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("AuthToken", userToken);

                    var content = new StringContent(JsonConvert.SerializeObject(downloadRequest), Encoding.UTF8, "application/json");

                    string apiUrl = APIConstants.Endpoint.RSign.Storage.SaveDownloadDocumentsInfo;
                    var response = client.PostAsync(apiUrl, content).Result;
                    return JsonConvert.DeserializeObject<APIResponseSaveStorageSettings>(new StreamReader(response.Content.ReadAsStreamAsync().Result).ReadToEnd());

                }
            }
            catch (Exception e)
            {
                APIResponseSaveStorageSettings saveStorageSettingResponse = new APIResponseSaveStorageSettings();
                saveStorageSettingResponse.StatusCode = HttpStatusCode.BadRequest;
                saveStorageSettingResponse.Message = e.Message.ToString();
                AddEntryToLogFile("Some error occured in SaveDownloadDocumentsInfo method and error message is: " + e?.ToString(), "ERROR");

                return saveStorageSettingResponse;
            }
        }

        /// <summary>
        /// To Get User Information
        /// </summary>
        /// <param name="tokenType">user token type</param>
        /// <param name="token">user token</param>

        public UserInfoResponse GetUserInfo(string tokenType, string token)
        {
            // Uses the RCS host rather than RSign, with a standard Authorization header built as
            // tokenType, a space and the token, so IsValidToken sends "bearer" followed by the
            // token.
            try
            {
                using var httpClient = new HttpClient
                {
                    BaseAddress = new Uri(GetRCSLink())
                };
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Add("Authorization", tokenType + " " + token);
                var requestResponse = httpClient.GetAsync(APIConstants.Endpoint.RCS.RSignUserInfo).Result;
                // The body is parsed twice: first into a generic JSON value, then its text into
                // UserInfoResponse. An empty body parses to null and the ToString call throws,
                // which the catch turns into StatusCode 400.
                var responseJSON = JsonConvert.DeserializeObject(requestResponse.Content.ReadAsStringAsync().Result);
                return JsonConvert.DeserializeObject<UserInfoResponse>(responseJSON.ToString());

            }
            catch (Exception ex)
            {
                UserInfoResponse userResponse = new UserInfoResponse();
                userResponse.StatusCode = 400;
                AddEntryToLogFile("Some error occured in GetUserInfo method and error message is: " + ex?.ToString(), "ERROR");

                return userResponse;
            }
        }

        /// <summary>
        /// To get IP Address
        /// </summary>

        private object GetIPAddress()
        {
            // An empty host name makes Dns.GetHostAddresses return the local machine's addresses.
            // The first IPv4 address that is neither loopback nor link-local (169.254.x.x) wins;
            // IPv6 addresses are skipped, and null is returned when none qualify.
            var host = Dns.GetHostAddresses("");
            foreach (var ip in host)
            {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && !IPAddress.IsLoopback(ip) && !ip.ToString().StartsWith("169.254."))
                {
                    return ip;
                }
            }

            return null;
        }

        public string GetRCSLink()
        {
            // serverType stays 0 until the config data sets it, so production is the default.
            if (serverType == 0)//Live
            {
                return APIConstants.APIUrls.RCS_Prod;
            }
            else//Stage
            {
                return APIConstants.APIUrls.RCS_Stage;
            }
        }
        /// <summary>
        /// Same rule as GetRCSLink, applied to the RSign host used by the storage, download and
        /// save calls.
        /// </summary>
        public string GetRSignLink()
        {
            if (serverType == 0)//Live
            {
                return APIConstants.APIUrls.RSign_Prod;
            }
            else//Stage
            {
                return APIConstants.APIUrls.RSign_Stage;
            }
        }

        /// <summary>
        /// To get user config data
        /// </summary>
        private void GetUserConfigData()
        {

            // Reads RAppConfig.json from the common application data folder. When the file is
            // missing or deserializes to null, the previous email, token and server stay in place.
            // A parse error is logged and also leaves them unchanged.
            try
            {
                AddEntryToLogFile("Getting user config data is called: " + DateTime.Now.ToString(), "TRACE");
                string pathToRAppConfig = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RAppConfig.json");

                if (File.Exists(pathToRAppConfig))
                {
                    string RAppConfigJson = File.ReadAllText(pathToRAppConfig);
                    userConfigData = JsonConvert.DeserializeObject<UserConfigData>(RAppConfigJson);
                    if (userConfigData != null)
                    {
                        userEmailAddress = userConfigData.UserEmailAddress;
                        userToken = userConfigData.UserToken;
                        serverType = userConfigData.Server;
                    }

                    AddEntryToLogFile("Successfully got user config data : " + DateTime.Now.ToString(), "TRACE");
                }
            }
            catch (Exception ex)
            {
                AddEntryToLogFile("Failed to get user config data" + ex?.ToString(), "ERROR");
            }
        }
        /// <summary>
        /// To get the server details from registry key
        /// </summary>
        public int GetServerValuesFromRegistry(string key)
        {
            // Returns 0 when the key or value is missing or reading fails. The (int?) cast
            // succeeds for a DWORD value; a value of another type throws InvalidCastException,
            // which is caught and leaves 0.
            int value = 0;
            try
            {
                using (RegistryKey _reg = Registry.LocalMachine.OpenSubKey(HKLU_UninstallLocalMachineMinoZoPrint))
                {
                    if (_reg == null)
                        value = 0;
                    else
                        value = ((int?)_reg?.GetValue(key)).GetValueOrDefault();
                }
            }
            catch (Exception ex)
            {
                AddEntryToLogFile("Some error occured at GetServerValuesFromRegistry and error message is: " + ex?.ToString(), "ERROR");
            }

            return value;
        }

        /// <summary>
        /// components is never assigned in this class and stays null, so only the base disposal
        /// runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ServiceName must match the ServiceName set in ProjectInstaller, so that the installer's
        /// ServiceController can find and start this service.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "RApp";
        }

    }
}
