/*
 * Groups the application's fixed settings into nested static classes: size and count limits,
 * registry paths, print and app type codes, recipient identifiers, file names and folders. The
 * fields are static readonly rather than const, so callers read the values at run time instead of
 * compiling them in.
 */
using System;

namespace ObteTia.Helpers
{
    public static class Constants
    {
        public static class Defaults
        {
            /// <summary>
            /// 26214400 bytes is 25 × 1,048,576, that is 25 MB. This is the same value as
            /// MaxFileSize.RSignMaximumFileSize and RDocCreateMaximumFileSize.
            /// </summary>
            public static readonly long MaxFileSize = 26214400;
            public static readonly int ChunkSize = 8388608; // In bytes. Default is 8MB
        }

        public static class RegistryPath
        {
            /// <summary>
            /// These are relative key paths, and the HKCU and HKLU prefixes name the hive each is
            /// meant for. The WOW6432Node path is where 32-bit uninstall entries appear on 64-bit
            /// Windows.
            /// </summary>
            public static readonly string HKCU_UninstallMinoZoPrint = "Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\RApp\\Print Driver";
            public static readonly string HKLU_UninstallMinoZoPrintWow64 = "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\MinoZoPrintDriver";
            public static readonly string HKLU_UninstallMinoZoPrint = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\MinoZoPrintDriver";
            public static readonly string HKLU_UninstallLocalMachineMinoZoPrint = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\RApp\\Print Driver";
        }

        public static class PrintActions
        {
            /// <summary>
            /// The codes 0 to 4 match the positions of the PrintAction enum members, where
            /// CreateNewTemplate corresponds to SendToNewTemplate.
            /// </summary>
            public static readonly int SendToNewEnvelope = 0;
            public static readonly int SendToExistingEnvelope = 1;
            public static readonly int CreateNewTemplate = 2;
            public static readonly int SendToOneClick = 3;
            public static readonly int SendToDraftEnvelope = 4;
        }

        public static class TemplateOrRuleType
        {
            public static readonly string Template = "Template";
            public static readonly string TemplateMaster = "TemplateMaster";
            public static readonly string Rule = "Rule";
            public static readonly string MasterRule = "MasterRule";
            public static readonly string Tags="Tags";
        }

        public static class RecipientTypes
        {
            /// <summary>
            /// Guid parsing ignores case, so the lowercase Prefill value parses like the others.
            /// </summary>
            public static readonly Guid CC = new Guid("{63EA73C2-4B64-4974-A7D5-0312B49D29D0}");
            public static readonly Guid Signer = new Guid("{C20C350E-1C6D-4C03-9154-2CC688C099CB}");
            public static readonly Guid Sender = new Guid("{26E35C91-5EE1-4ABF-B421-3B631A34F677}");
            public static readonly Guid Prefill = new Guid("{712f1a0b-1ac6-4013-8d74-aac4a9bf5568}");
        }

        public static class CreatedSource
        {
            public static readonly string RApp = "RApp";
        }

        public static class DefaultLanguage
        {
            public static readonly string Language = "en-us";
        }

        public static class RAppType
        {
            /// <summary>
            /// These are codes 0 to 4 for the app variants, and the same variant names recur in
            /// NotificationFileType and MaxFileSize.
            /// </summary>
            public static readonly int RSign = 0;
            public static readonly int RMail = 1;
            public static readonly int RMailEncrypt = 2;
            public static readonly int RMailFileShare = 3;
            public static readonly int RDocs = 4;
        }

        public static class RecipientName
        {
            public static readonly string cc = "cc";
            public static readonly string signer = "signer";
            public static readonly string prefill = "prefill";
        }
        public static class RAppUrl
        {
            public static readonly string support = "https://vendor.example/support/";
        }
		
        public static class NotificationFileType
        {
            public static readonly string RSign = "RAppRSignNotificationInfo.json";
            public static readonly string RMail = "RAppRMailNotificationInfo.json";
            public static readonly string RDocs = "RAppRDocsNotificationInfo.json";            
        }

        public static class UserLocalPath
        {
            /// <summary>
            /// Resolves to the machine-wide common application data folder shared by all users, not
            /// to a per-user folder. It is read once, when the class is first used.
            /// </summary>
            public static readonly string LocalFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }

        public static class MaxFileCount
        {
            /// <summary>
            /// RMail allows 10 files, against 100 for the rest.
            /// </summary>
            public static readonly int MaximumFilesCount = 100;
            public static readonly int RMailMaximumFilesCount = 10;
        }

        public static class MaxFileSize
        {
            /// <summary>
            /// The limits are in bytes: 26214400 is 25 MB, 15728640 is 15 MB, 1073741824 is 1 GB
            /// and 20971520 is 20 MB, each counted in units of 1,048,576 bytes.
            /// </summary>
            public static readonly long RSignMaximumFileSize = 26214400;
            public static readonly long RMailMaximumFileSize = 15728640; //15MB;
            public static readonly long RMailFileShareMaximumFileSize = 1073741824; //1GB;
            public static readonly long RDocSendMaximumFileSize = 20971520;
            public static readonly long RDocCreateMaximumFileSize = 26214400;
        }
    }
}
