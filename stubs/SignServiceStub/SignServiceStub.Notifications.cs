// Part of the SignServiceStub stand-in: the notification (action item) API of RSign, RMail and RDocs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Stubs.SignService
{
    public partial class SignServiceStub
    {
        /// <summary>
        /// notifications.json: "Defaults" holds the RMail and RDocs default settings, "Events" each
        /// user's events by lower-case e-mail and then by service (RSign, RMail, RDocs).
        /// </summary>
        private JObject notificationData;
        private readonly Dictionary<string, JToken> savedNotificationSettings = new Dictionary<string, JToken>();
        private readonly HashSet<string> deliveredNotifications = new HashSet<string>();

        /// <summary>
        /// Answers the request when it is one of this part's endpoints; false leaves it to the others.
        /// </summary>
        private bool HandleNotifications(HttpListenerContext context, string path, byte[] body)
        {
            string lower = path.ToLowerInvariant();
            string[] segments = lower.Split('/');
            bool post = context.Request.HttpMethod == "POST";
            string service = lower.StartsWith("api/notification/") ? "RSign" : lower.StartsWith("api/v1/rapprmail/") ? "RMail" : lower.StartsWith("api/v1/notification") ? "RDocs" : null;
            string action = null;
            if (service == "RSign")
            {
                action = segments[2] == "getallrappnotificationevents" ? "events" : post && segments[2] == "savedefaultusernotificationsettings" ? "save" : null;
            }
            else if (service == "RMail")
            {
                action = !post && lower.EndsWith("/notification/default") ? "default" : post && lower.EndsWith("/user/notification/events") ? "events" : post && lower.EndsWith("/user/notification/setting") ? "save" : !post && segments.Length == 7 && lower.EndsWith("/notification/setting") ? "settings" : null;
            }
            else if (service == "RDocs")
            {
                action = !post && segments.Length == 3 ? "default" : post && lower.EndsWith("/pushrappnotificatons") ? "events" : post && lower.EndsWith("/saveusernotificationsettingdetails") ? "save" : null;
            }
            if (action == null)
            {
                return false;
            }
            notificationData = notificationData ?? JObject.Parse(ReadOrDefault("notifications.json", "{}"));
            string auth = context.Request.Headers["Authorization"];
            JObject user = service == "RSign" ? UserOfAuthToken(context) : service == "RMail" ? UserOfHeader(auth, "bearer ") : UserOfJwt(auth);
            JObject request = post && body.Length > 0 ? JObject.Parse(Encoding.UTF8.GetString(body)) : new JObject();
            string email = ((string)user?["Email"])?.ToLowerInvariant();
            // The user a request names in its path or body must be the token's user.
            string named = action == "settings" ? segments[4] : service == "RSign" && action == "save" ? segments.ElementAtOrDefault(3) : (string)request["EmailAddress"] ?? email;
            if (user == null || Uri.UnescapeDataString(named ?? "").ToLowerInvariant() != email)
            {
                NotificationReply(context, 401, "Invalid token", null);
                return true;
            }
            string key = service + "|" + email;
            if (action == "default")
            {
                NotificationReply(context, 200, "OK", notificationData["Defaults"]?[service]);
            }
            else if (action == "settings")
            {
                bool saved = savedNotificationSettings.TryGetValue(key, out JToken settings);
                NotificationReply(context, saved ? 200 : 404, saved ? "OK" : "No notification settings saved", settings);
            }
            else if (action == "save")
            {
                JToken settings = service == "RSign" ? new JObject { ["Enabled"] = true } : request["Notification"] as JObject;
                if (settings != null)
                {
                    savedNotificationSettings[key] = settings;
                }
                NotificationReply(context, settings == null ? 400 : 200, settings == null ? "Notification is required" : "Notification settings saved", settings);
            }
            else
            {
                string installation = service == "RSign" ? segments.ElementAtOrDefault(3) : (string)request["InstallationKey"];
                if (string.IsNullOrEmpty(installation))
                {
                    NotificationReply(context, 400, "InstallationKey is required", null);
                    return true;
                }
                // Each event goes once to an installation; an empty code list asks for every code.
                var codes = ((request["Events"] as JArray) ?? new JArray()).Select(c => (string)c).ToList();
                string idName = service == "RSign" ? "EnvelopeEventId" : "Id";
                var events = ((notificationData["Events"]?[email]?[service] as JArray) ?? new JArray()).OfType<JObject>()
                    .Where(e => (codes.Count == 0 || codes.Contains((string)e["Code"])) && deliveredNotifications.Add(key + "|" + installation + "|" + e[idName])).ToList();
                if (service == "RSign")
                {
                    Reply(context, 200, events);
                }
                else
                {
                    NotificationReply(context, 200, "OK", new JObject { ["EventCount"] = events.Count, ["EventInfo"] = new JArray(events) });
                }
            }
            return true;
        }

        private static void NotificationReply(HttpListenerContext context, int status, string text, JToken content)
        {
            Reply(context, status, new { Status = status == 200 ? "Success" : "Error", StatusCode = status, StatusText = text, StatusMessage = text, Message = new[] { new { Messages = text, MessageId = status.ToString() } }, ResultContent = content });
        }
    }
}
