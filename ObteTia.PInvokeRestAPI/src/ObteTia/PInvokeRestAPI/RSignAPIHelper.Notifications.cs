using BradeLix.PInvokeRestAPI.Models.RDocs;
using BradeLix.PInvokeRestAPI.Models.RMail;
using Newtonsoft.Json;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI.Helpers;
using ObteTia.PInvokeRestAPI.Models.RSign;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace ObteTia.PInvokeRestAPI
{
    /// <summary>
    /// The action item (notification) calls of the three services: RSign on its core API with the
    /// AuthToken header, RMail on its link with the user's bearer token, RDocs on its link with the
    /// bearer token TokenHelper makes for the user.
    /// </summary>
    public partial class RSignAPIHelper
    {
        /// <summary>
        /// Sends a GET (no body) or a JSON POST with the one auth header; a refused or failed
        /// request is logged and gives null.
        /// </summary>
        private static T Send<T>(string baseLink, string header, string token, string endpoint, object body) where T : class
        {
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, endpoint + " is called", "RSignAPIHelper.Notifications.cs", "Send");
            try
            {
                using (var client = new HttpClient { BaseAddress = new Uri(baseLink) })
                {
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.TryAddWithoutValidation(header, token);
                    var response = body == null ? client.GetAsync(endpoint).Result : client.PostAsync(endpoint, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result;
                    if (!response.IsSuccessStatusCode)
                    {
                        new APILogger(logPath, logLevel).Log(APILogLevels.ERROR, endpoint + " answered " + (int)response.StatusCode, "RSignAPIHelper.Notifications.cs", "Send");
                        return null;
                    }
                    return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
                }
            }
            catch (Exception ex)
            {
                new APILogger(logPath, logLevel).Log(APILogLevels.ERROR, ex, "RSignAPIHelper.Notifications.cs", "Send");
                return null;
            }
        }

        /// <summary>
        /// The user's RSign events not yet delivered to this installation.
        /// </summary>
        public List<RAppNotificationEvents> GetRSignNotificationEvents(string installationKey, string token)
        {
            return Send<List<RAppNotificationEvents>>(APICommonHelper.GetRSignNotifiedEventsLink(), "AuthToken", token, APIConstants.Endpoint.RSign.Notification.GetNotifiedRAppNotificationEvents + installationKey, null);
        }

        /// <summary>
        /// Gives the user RSign's default notification settings; true when saved.
        /// </summary>
        public bool SaveRSignDefaultNotificationSettings(string email, string token)
        {
            return Send<object>(APICommonHelper.GetRSignNotifiedEventsLink(), "AuthToken", token, APIConstants.Endpoint.RSign.Notification.UpdateUserDefaultNotificationSetting + Uri.EscapeDataString(email), new { }) != null;
        }

        /// <summary>
        /// Saves RMail's default notification settings as the user's; null when refused.
        /// </summary>
        public APIResponsePostUserSettingsModel SaveRMailDefaultUserSettings(string email, string token)
        {
            var defaults = Send<APIResponseRMailDefaultUserSettings>(APICommonHelper.GetRMailLink(), "Authorization", "bearer " + token, APIConstants.Endpoint.RMail.GetDefaultSetting, null)?.ResultContent;
            if (defaults == null)
            {
                return null;
            }
            var notification = new Notification { Enabled = defaults.Enabled, ExpirationDays = defaults.ExpirationDays, Language = defaults.Language, Events = defaults.Events?.Select(e => new Event { Code = e.Code, Selected = e.Selected }).ToList() };
            return Send<APIResponsePostUserSettingsModel>(APICommonHelper.GetRMailLink(), "Authorization", "bearer " + token, APIConstants.Endpoint.RMail.SaveUserSettings, new APIRequestPostUserSettingsModel { EmailAddress = email, Notification = notification });
        }

        /// <summary>
        /// The notification settings saved for the user with RMail.
        /// </summary>
        public APIResponseRMailDefaultUserSettings GetRMailUserSettings(string email, string token)
        {
            return Send<APIResponseRMailDefaultUserSettings>(APICommonHelper.GetRMailLink(), "Authorization", "bearer " + token, APIConstants.Endpoint.RMail.GetUserSetting.Replace("useremailaddress", Uri.EscapeDataString(email)), null);
        }

        /// <summary>
        /// The user's RMail events of the requested codes not yet delivered to the installation.
        /// </summary>
        public APIResponseUserPushNotificationEvents GetRMailNotificationEvents(APIRequestUserPushNotificationEvents request, string token)
        {
            return Send<APIResponseUserPushNotificationEvents>(APICommonHelper.GetRMailLink(), "Authorization", "bearer " + token, APIConstants.Endpoint.RMail.PushNotifications, request);
        }

        /// <summary>
        /// Saves RDocs' default notification settings as the user's; null when refused.
        /// </summary>
        public APIResponsePostRDocsUserSettingsModel SaveRDocsDefaultUserSettings(string email, string token)
        {
            var defaults = Send<APIResponseRDocsDefaultUserSettings>(APICommonHelper.GetRDocLink(), "Authorization", "Bearer " + token, APIConstants.Endpoint.RDOCS.GetDefaultSetting, null)?.ResultContent;
            if (defaults == null)
            {
                return null;
            }
            var notification = new RDocsNotification { Enabled = defaults.Enabled, ExpirationDays = defaults.ExpirationDays, Language = defaults.Language, Events = defaults.Events?.Select(e => new RDocsEvent { Code = e.Code, Selected = e.Selected, Description = e.Description }).ToList() };
            return Send<APIResponsePostRDocsUserSettingsModel>(APICommonHelper.GetRDocLink(), "Authorization", "Bearer " + token, APIConstants.Endpoint.RDOCS.SaveUserSettings, new APIRequestPostRDocsUserSettingsModel { EmailAddress = email, Notification = notification });
        }

        /// <summary>
        /// The user's RDocs events not yet delivered to the installation; token is
        /// TokenHelper.GenerateToken of the user's e-mail.
        /// </summary>
        public APIResponseRDocsUserPushNotificationEvents GetRDocsNotificationEvents(APIRequestRDocsUserPushNotificationEvents request, string token)
        {
            return Send<APIResponseRDocsUserPushNotificationEvents>(APICommonHelper.GetRDocLink(), "Authorization", "Bearer " + token, APIConstants.Endpoint.RDOCS.PushNotifications, request);
        }
    }
}
