/*
 * Holds the base addresses and relative paths used to reach the remote services, plus integer
 * codes for actions. Base addresses live in APIUrls, where each overridable one is read from
 * appSettings once, when the class is first used, so a running process keeps the first value it
 * read. Endpoint paths are written without a host; a caller joins one after a base address, such
 * as one returned by APICommonHelper, whose defaults all end in a slash. PrintActions are plain
 * ints rather than an enum, so any int compares against them.
 */
using System.Configuration;

namespace ObteTia.PInvokeRestAPI.Helpers
{
    public static class APIConstants
    {
        /// <summary>
        /// Each URL a job calls can be pointed elsewhere by an appSettings key of the same name
        /// in the running program's .config; the written value is the default.
        /// </summary>
        public class APIUrls
        {
            /// <summary>
            /// ?? replaces only null, so the written default applies when the key is absent from
            /// appSettings, and any value set there is used as given. GetRCSLink and GetRMailLink
            /// both choose between this pair.
            /// </summary>
            public readonly static string RCS_Prod = ConfigurationManager.AppSettings["RCS_Prod"] ?? "https://webapi.rcs-service.example/";
            public readonly static string RCS_Stage = ConfigurationManager.AppSettings["RCS_Stage"] ?? "https://webapi.rcs-service-stage.example/";

            public readonly static string RSign_Prod = ConfigurationManager.AppSettings["RSign_Prod"] ?? "https://webapi.sign-service.example/";
            public readonly static string RSign_Stage = ConfigurationManager.AppSettings["RSign_Stage"] ?? "https://api.sign-service-stage.example/";
            /// <summary>
            /// RSign_Demo, RSign_Local, RSign_Core_Api_Local and RDocs_SandBox are fixed, with no
            /// appSettings key, and APICommonHelper returns none of them; it sends ServerType.Demo
            /// to the stage addresses.
            /// </summary>
            public readonly static string RSign_Demo = "http://sign-service-demo.example:8131/";
            public readonly static string RSign_Local = "http://localhost:52265/";
            /// <summary>
            /// APICommonHelper does not choose among the App addresses; it works only with the API
            /// pairs.
            /// </summary>
            public readonly static string RSign_App_Prod = ConfigurationManager.AppSettings["RSign_App_Prod"] ?? "https://app.sign-service.example/";
            public readonly static string RSign_App_Stage = ConfigurationManager.AppSettings["RSign_App_Stage"] ?? "https://app.sign-service-stage.example/";
            public readonly static string RMail_App_Prod = ConfigurationManager.AppSettings["RMail_App_Prod"] ?? "https://app.mail-service.example/";
            public readonly static string RMail_App_Stage = ConfigurationManager.AppSettings["RMail_App_Stage"] ?? "https://app.mail-service-stage.example/";
            public readonly static string RSign_Core_Api_Local = "http://localhost:26656/";
            /// <summary>
            /// GetRSignNotifiedEventsLink returns this pair, kept apart from the RSign pair that
            /// GetRSignLink returns.
            /// </summary>
            public readonly static string RSign_Core_Api_Stage = ConfigurationManager.AppSettings["RSign_Core_Api_Stage"] ?? "https://core-api.sign-service-stage.example/";
            public readonly static string RSign_Core_Api_Prod = ConfigurationManager.AppSettings["RSign_Core_Api_Prod"] ?? "https://core-api.sign-service.example/";

            /// <summary>
            /// GetRDocLink chooses between these two.
            /// </summary>
            public readonly static string RDocs_Prod = ConfigurationManager.AppSettings["RDocs_Prod"] ?? "https://api.docs-service.example/";
            public readonly static string RDocs_Stage = ConfigurationManager.AppSettings["RDocs_Stage"] ?? "https://api.docs-service-stage.example/";
            public readonly static string RDocs_App_Prod = ConfigurationManager.AppSettings["RDocs_App_Prod"] ?? "https://app.docs-service.example/";
            public readonly static string RDocs_App_Stage = ConfigurationManager.AppSettings["RDocs_App_Stage"] ?? "https://app.docs-service-stage.example/";
            public readonly static string RDocs_SandBox = "https://api.docs-service-sandbox.example/";
        }

        /// <summary>
        /// Integer codes 0 to 4, one per action named below; as static readonly fields rather than
        /// const they cannot be used as switch case labels, so comparisons against them use if or
        /// ==.
        /// </summary>
        public static class PrintActions
        {
            public static readonly int SendToNewEnvelope = 0;
            public static readonly int SendToExistingEnvelope = 1;
            public static readonly int CreateNewTemplate = 2;
            public static readonly int SendToOneClick = 3;
            public static readonly int SendToDraftEnvelope = 4;
        }

        public static class Endpoint
        {
            public static class RCS
            {
                /// <summary>
                /// Token is the only path here without the api/v1 prefix.
                /// </summary>
                public static readonly string Token = "Token";
                public static readonly string RSignUserInfo = "api/v1/RSign/UserInfo";
                public static readonly string RMailUserInfo = "api/v1/Users/UsageRemaining";
                public static readonly string RDocsUserInfo = "api/v1/Users/ProductlineUsageRemaining";
            }

            public static class RMail
            {
                /// <summary>
                /// UploadDocument has no version segment, unlike the other RMail paths.
                /// </summary>
                public static readonly string UploadDocument = "api/Upload";
                public static readonly string SendToRMail = "api/v1/Mail";
                public static readonly string GetDefaultSetting = "api/v1/rapprmail/Notification/Default";
                /// <summary>
                /// useremailaddress is part of the literal text; no code here replaces it.
                /// </summary>
                public static readonly string GetUserSetting = "api/v1/rapprmail/User/useremailaddress/Notification/Setting";
                public static readonly string SaveUserSettings = "api/v1/rapprmail/User/Notification/Setting";
                public static readonly string PushNotifications = "api/v1/rapprmail/User/Notification/Events";
            }

            public static class RDOCS
            {
                public static readonly string Login = "api/v1/auth/login";
                public static readonly string Send = "api/v1/docs/send";
                /// <summary>
                /// GetDefaultSetting ends in a slash without a leading one, while the three paths
                /// below start with a slash, unlike the rest of this class; code joining them after
                /// a base address that ends in a slash has to account for the extra one.
                /// </summary>
                public static readonly string GetDefaultSetting = "api/v1/Notification/";
                /// <summary>
                /// {userEmail} is a literal placeholder that must be replaced before sending;
                /// nothing here fills it in.
                /// </summary>
                public static readonly string GetUserSetting = "/api/v1/Notification/{userEmail}";
                public static readonly string SaveUserSettings = "/api/v1/Notification/SaveUserNotificationSettingDetails";
                public static readonly string PushNotifications = "/api/v1/Notification/PushRAppNotificatons";
            }
            public static class RSign
            {
                public static class Account
                {
                    public static readonly string ForgotPassword = "api/V1/Account/ForgotPassword";
                    public static readonly string RegisterUser = "api/V1/Account/RegisterUser";
                    public static readonly string ValidateToken = "api/V1/Account/ValidateToken";
                }

                public static class Authentication
                {
                    public static readonly string AddToken = "api/V1/Authentication/AddToken";
                    public static readonly string AuthenticateUser = "api/V1/Authentication/AuthenticateUser";
                }

                public static class Envelope
                {
                    public static readonly string InitializeEnvelope = "api/V1/Envelope/InitializeEnvelope";
                    public static readonly string SendEnvelope = "api/V1/Envelope/SendEnvelope";
                    /// <summary>
                    /// Paths ending in a slash expect a segment appended after them; this
                    /// GetTemplateDetails has the same text as Template.GetTemplateDetails.
                    /// </summary>
                    public static readonly string GetTemplateDetails = "api/V1/Template/GetTemplateDetails/";
                    public static readonly string SendEnvelopeFromTemplate = "api/V1/Envelope/SendEnvelopeFromTemplate";
                    public static readonly string SendEnvelopeFromRule = "api/V1/Envelope/SendEnvelopeFromRule";
                    /// <summary>
                    /// GetEnvelopeStatus points at the GetEnvelopeStatusToAppend action, not one
                    /// named GetEnvelopeStatus.
                    /// </summary>
                    public static readonly string GetEnvelopeStatus = "api/V1/Envelope/GetEnvelopeStatusToAppend/";
                    public static readonly string GetRAppEnvelopeDetails = "api/V1/Envelope/GetRAppEnvelopeDetails/";
                    public static readonly string SendEnvelopeFromTags = "api/V1/Envelope/SendEnvelopeFromSmartTags";
                }

                public static class Document
                {
                    /// <summary>
                    /// These upload paths differ only in their final action name; the Template
                    /// class reuses two of these action names under the Template controller.
                    /// </summary>
                    public static readonly string UploadLocalDocument = "api/V1/Document/UploadLocalDocument";
                    public static readonly string UploadGoogleDocument = "api/V1/Document/UploadGoogleDocument";
                    public static readonly string UploadSkydriveDocument = "api/V1/Document/UploadSkydriveDocument";
                    public static readonly string UploadDropboxDocument = "api/V1/Document/UploadDropboxDocument";
                    /// <summary>
                    /// UploadDocument maps to the plural UploadDocuments action.
                    /// </summary>
                    public static readonly string UploadDocument = "api/V1/Document/UploadDocuments";
                    public static readonly string UploadMultiLocalDocument = "api/V1/Document/UploadMultiLocalDocument";
                }

                public static class Template
                {
                    public static readonly string InitializeTemplate = "api/V1/Template/InitializeTemplate";
                    public static readonly string UploadLocalDocument = "api/V1/Template/UploadLocalDocument";
                    public static readonly string GetTemplateDetails = "api/V1/Template/GetTemplateDetails/";
                    public static readonly string UploadMultiLocalDocument = "api/V1/Template/UploadMultiLocalDocument";
                }

                public static class Dashboard
                {
                    public static readonly string GetTemplateRuleDictionary = "api/V1/Dashboard/GetTemplateRuleDictionary";
                }

                public static class Notification
                {
                    public static readonly string GetUserNotificationSettings = "api/V1/Notification/GetUserNotificationSettings/";
                    public static readonly string GetUserNotificationEvents = "api/V1/Notification/GetUserNotificationEvents/";
                    public static readonly string SaveUserNotificationSettingDetails = "api/V1/Notification/SaveUserNotificationSettingDetails";
                    public static readonly string UpdateUserNotificationEvent = "api/V1/Notification/UpdateUserNotificationEvent";
                    public static readonly string GetUserNotificationEventsSigningUrl = "api/V1/Notification/GetUserNotificationEventsSigningUrl/";
                    /// <summary>
                    /// GetViewSignedDocumentPDF points at the SignDocument controller although it
                    /// is grouped under Notification.
                    /// </summary>
                    public static readonly string GetViewSignedDocumentPDF = "api/V1/SignDocument/GetPDF/";
                    public static readonly string UpdateUserNotificationSetting = "api/V1/Notification/UpdateUserNotificationSetting";
                    /// <summary>
                    /// These last two lack the V1 segment that the other Notification paths carry.
                    /// </summary>
                    public static readonly string GetNotifiedRAppNotificationEvents = "api/Notification/GetAllRAppNotificationEvents/";
                    public static readonly string UpdateUserDefaultNotificationSetting = "api/Notification/SaveDefaultUserNotificationSettings/";
                }

                public static class Storage
                {
                    /// <summary>
                    /// Every Storage action carries an RApp prefix; DownloadFinalSignedDocuments
                    /// sits under the Document controller despite being grouped here.
                    /// </summary>
                    public static readonly string GetUserStorageSettings = "api/V1/Storage/RAppGetUserStorageSettings/";
                    public static readonly string SaveDefaultUserStorageSettings = "api/V1/Storage/RAppSaveDefaultUserStorageSettings";
                    public static readonly string SaveUserStorageSettingDetails = "api/V1/Storage/RAppSaveUserStorageSettingDetails";
                    public static readonly string UpdateUserStorageSetting = "api/V1/Storage/RAppUpdateUserStorageSetting";
                    public static readonly string DownloadFinalSignedDocuments = "api/V1/Document/RAppDownloadFinalSignedDocuments/";
                    public static readonly string SaveDownloadDocumentsInfo = "api/V1/Storage/RAppSaveDownloadDocumentsInfo/";
                    public static readonly string SaveUserDefaultLocalStoragePath = "api/V1/Storage/RAppSaveUserDefaultLocalStoragePath";
                }
            }
        }
    }
}
