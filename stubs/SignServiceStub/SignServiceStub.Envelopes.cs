// Part of the SignServiceStub stand-in: the signing service's envelope upload and status API (RSign).
using System;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Stubs.SignService
{
    public partial class SignServiceStub
    {
        private JArray uploadedEnvelopes;

        /// <summary>
        /// The envelopes, drafts and templates this part holds: those in envelopes.json (EnvelopeId,
        /// EnvelopeCode, Sender, Kind: Envelope, Draft or Template, Status, Documents with Name and
        /// Data in Base64) and those uploaded since.
        /// </summary>
        public JArray UploadedEnvelopes
        {
            get { return uploadedEnvelopes ?? (uploadedEnvelopes = JArray.Parse(ReadOrDefault("envelopes.json", "[]"))); }
        }

        /// <summary>
        /// Answers the request when it is one of this part's endpoints; false leaves it to the others.
        /// </summary>
        private bool HandleEnvelopes(HttpListenerContext context, string path, byte[] body)
        {
            string lower = path.ToLowerInvariant();
            bool envelope = lower == "api/v1/envelope/initializeenvelope";
            bool template = lower == "api/v1/template/initializetemplate";
            bool append = lower == "api/v1/document/uploaddocuments";
            bool status = lower.StartsWith("api/v1/envelope/getenvelopestatustoappend/");
            if (!(envelope || template || append || status))
            {
                return false;
            }
            JObject user = UserOfAuthToken(context);
            if (user == null)
            {
                Reply(context, 401, new { StatusCode = 401, Message = "Invalid token" });
                return true;
            }
            JObject held;
            if (status)
            {
                held = HeldEnvelope(path.Substring(path.LastIndexOf('/') + 1), user);
                if (held == null)
                {
                    Reply(context, 404, new { StatusCode = 404, Message = "Envelope not found", CanAppend = false });
                    return true;
                }
                Reply(context, 200, new { StatusCode = 200, Message = "Envelope " + held["EnvelopeCode"] + " is " + held["Status"], Status = (string)held["Status"], CanAppend = CanAppend(held) });
                return true;
            }

            var request = JObject.Parse(Encoding.UTF8.GetString(body));
            var documents = request["Documents"] as JArray ?? new JArray();
            if (documents.Count == 0 || documents.Any(d => string.IsNullOrEmpty((string)d["Name"]) || string.IsNullOrEmpty((string)d["DocumentBase64Data"])))
            {
                Reply(context, 400, new { StatusCode = 400, Message = "At least one document with a name and its data is required" });
                return true;
            }
            if (append)
            {
                held = HeldEnvelope((string)request["EnvelopeId"], user);
                if (held == null || !CanAppend(held))
                {
                    Reply(context, 400, new { StatusCode = 400, Message = "The envelope cannot take documents" });
                    return true;
                }
            }
            else
            {
                string kind = template ? "Template" : (bool?)request["IsDraft"] == true ? "Draft" : "Envelope";
                held = new JObject
                {
                    ["EnvelopeId"] = Guid.NewGuid().ToString(),
                    ["EnvelopeCode"] = (template ? "TPL-" : "ENV-") + (7001 + UploadedEnvelopes.Count),
                    ["Sender"] = (string)user["Email"],
                    ["Kind"] = kind,
                    ["Status"] = kind == "Draft" ? "Draft" : "Prepare",
                    ["Documents"] = new JArray()
                };
                UploadedEnvelopes.Add(held);
            }
            foreach (var document in documents)
            {
                ((JArray)held["Documents"]).Add(new JObject { ["Name"] = document["Name"], ["Data"] = document["DocumentBase64Data"] });
            }
            Reply(context, 200, new
            {
                StatusCode = 200,
                Message = held["Kind"] + " " + held["EnvelopeCode"] + " holds " + ((JArray)held["Documents"]).Count + " documents.",
                EnvelopeId = (string)held["EnvelopeId"],
                EnvelopeCode = (string)held["EnvelopeCode"],
                EnvelopeUrl = BaseUrl + held["Kind"] + "/Prepare/" + held["EnvelopeId"]
            });
            return true;
        }

        /// <summary>
        /// The envelope, draft or template with this id that the user uploaded.
        /// </summary>
        private JObject HeldEnvelope(string id, JObject user)
        {
            return UploadedEnvelopes.OfType<JObject>().FirstOrDefault(e => string.Equals((string)e["EnvelopeId"], id, StringComparison.OrdinalIgnoreCase)
                && string.Equals((string)e["Sender"], (string)user["Email"], StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Documents can be added to an envelope or draft until it is completed; never to a template.
        /// </summary>
        private static bool CanAppend(JObject held)
        {
            return (string)held["Kind"] != "Template" && (string)held["Status"] != "Completed";
        }
    }
}
