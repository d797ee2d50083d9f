// Part of the SignServiceStub stand-in: the mail service (RMail). It stands in for the message
// send that follows the uploads (api/Upload, served in the core) and keeps the messages in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Stubs.SignService
{
    public partial class SignServiceStub
    {
        /// <summary>
        /// Every message accepted by api/v1/Mail as it was sent, with the Id and Sender it was recorded under.
        /// </summary>
        public List<JObject> RMailMessages { get; } = new List<JObject>();

        /// <summary>
        /// Answers the request when it is one of this part's endpoints; false leaves it to the others.
        /// </summary>
        private bool HandleRMail(HttpListenerContext context, string path, byte[] body)
        {
            if (path.ToLowerInvariant() != "api/v1/mail" || context.Request.HttpMethod != "POST")
            {
                return false;
            }
            JObject user = UserOfHeader(context.Request.Headers["Authorization"], "bearer ");
            if (user == null)
            {
                Reply(context, 401, new { Status = "Unauthorized", StatusCode = 401, StatusText = "Unauthorized", Message = "Invalid token" });
                return true;
            }
            var mail = JObject.Parse(Encoding.UTF8.GetString(body));
            var to = RMailAddresses(mail["To"]);
            var all = to.Concat(RMailAddresses(mail["Cc"])).Concat(RMailAddresses(mail["Bcc"])).ToList();
            var documents = (mail["Documents"] as JArray ?? new JArray()).OfType<JObject>().ToList();
            string error = null;
            if (to.Count == 0 || all.Any(a => !Regex.IsMatch(a, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")))
            {
                error = "Every recipient must be a valid e-mail address, with at least one in To.";
            }
            else if (documents.Count == 0 || documents.Any(d => !Uploads.Any(u => u.Name == (string)d["DocumentId"] && u.FileName == (string)d["FileName"])))
            {
                error = "Every document of the message must be uploaded first.";
            }
            if (error != null)
            {
                Reply(context, 400, new { Status = "BadRequest", StatusCode = 400, StatusText = "BadRequest", Message = error });
                return true;
            }
            mail["Id"] = Guid.NewGuid().ToString();
            mail["Sender"] = (string)user["Email"];
            RMailMessages.Add(mail);
            Reply(context, 200, new { Status = "Success", StatusCode = 200, StatusText = "OK", Message = "The message has been sent.", ResultContent = new { MessageId = (string)mail["Id"] } });
            return true;
        }

        private static List<string> RMailAddresses(JToken list)
        {
            return (list as JArray ?? new JArray()).Select(a => (string)a ?? "").ToList();
        }
    }
}
