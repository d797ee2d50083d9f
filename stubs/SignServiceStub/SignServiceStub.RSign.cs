// Part of the SignServiceStub stand-in: the signing service's template and rule API and its sends (RSign).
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
        /// The signing service's recipient type ids and the names its replies give them.
        /// </summary>
        private static readonly Dictionary<string, string> recipientTypeNames = new Dictionary<string, string>
        {
            { "c20c350e-1c6d-4c03-9154-2cc688c099cb", "Signer" },
            { "63ea73c2-4b64-4974-a7d5-0312b49d29d0", "CC" },
            { "712f1a0b-1ac6-4013-8d74-aac4a9bf5568", "Prefill" }
        };

        private JArray templatesAndRules;

        /// <summary>
        /// Every envelope sent from a template, a rule or tags: its code, sender, template id,
        /// subject, documents and recipients.
        /// </summary>
        public List<JObject> SentEnvelopes { get; } = new List<JObject>();

        /// <summary>
        /// Answers the request when it is one of this part's endpoints; false leaves it to the others.
        /// templates.json lists the templates and rules: ID, Name, Type (Template, TemplateMaster,
        /// Rule or MasterRule), Subject, Message, IsSequenceCheck, IsTemplateEditable,
        /// IsRuleEditable and RoleList (ID, RoleTypeID, RoleName, RecipientName, EmailAddress, Order).
        /// </summary>
        private bool HandleRSign(HttpListenerContext context, string path, byte[] body)
        {
            string lower = path.ToLowerInvariant();
            bool list = lower == "api/v1/dashboard/gettemplateruledictionary";
            bool templateDetails = lower.StartsWith("api/v1/template/gettemplatedetails/");
            bool ruleDetails = lower.StartsWith("api/v1/envelope/getrappenvelopedetails/");
            bool fromTemplate = lower == "api/v1/envelope/sendenvelopefromtemplate";
            bool fromRule = lower == "api/v1/envelope/sendenvelopefromrule";
            bool fromTags = lower == "api/v1/envelope/sendenvelopefromsmarttags";
            if (!(list || templateDetails || ruleDetails || fromTemplate || fromRule || fromTags))
            {
                return false;
            }
            templatesAndRules = templatesAndRules ?? JArray.Parse(ReadOrDefault("templates.json", "[]"));
            JObject user = UserOfAuthToken(context);
            if (user == null)
            {
                Reply(context, 401, new { StatusCode = 401, Message = "Invalid token" });
                return true;
            }
            if (list)
            {
                Func<string, Dictionary<string, string>> named = type => templatesAndRules.Where(t => (string)t["Type"] == type).ToDictionary(t => (string)t["ID"], t => (string)t["Name"]);
                Reply(context, 200, new { Templates = named("Template"), TemplateMasters = named("TemplateMaster"), Rules = named("Rule"), MasterRules = named("MasterRule") });
                return true;
            }
            if (templateDetails || ruleDetails)
            {
                var item = FindTemplateOrRule(path.Substring(path.LastIndexOf('/') + 1), ruleDetails);
                if (item == null)
                {
                    Reply(context, 404, new { StatusCode = 404, Message = (ruleDetails ? "Rule" : "Template") + " not found" });
                    return true;
                }
                Reply(context, 200, item);
                return true;
            }

            var request = JObject.Parse(Encoding.UTF8.GetString(body));
            var documents = request["Documents"] as JArray ?? new JArray();
            var recipients = request[fromTags ? "Recipients" : "TemplateRoleRecipientMapping"] as JArray ?? new JArray();
            string error = null;
            if (!fromTags && FindTemplateOrRule((string)request["TemplateID"], fromRule) == null)
            {
                error = (fromRule ? "Rule" : "Template") + " not found";
            }
            else if (documents.Count == 0)
            {
                error = "At least one document is required";
            }
            else if (recipients.Count == 0)
            {
                error = "At least one recipient is required";
            }
            if (error != null)
            {
                Reply(context, 400, new { StatusCode = 400, Message = error });
                return true;
            }

            string code = "ENV-" + (5001 + SentEnvelopes.Count);
            var recipientList = recipients.Select(r =>
            {
                string type = fromTags ? (string)r["RecipientType"] : recipientTypeNames.TryGetValue(((string)r["RecipientTypeID"] ?? "").ToLowerInvariant(), out string name) ? name : "Signer";
                type = recipientTypeNames.Values.FirstOrDefault(v => string.Equals(v, type, StringComparison.OrdinalIgnoreCase)) ?? type;
                string email = (string)r[fromTags ? "Email" : "RecipientEmail"];
                return new { Type = type, Email = email, SigningUrl = type == "Prefill" ? BaseUrl + "Sign?code=" + code + "&email=" + Uri.EscapeDataString(email ?? "") : null };
            }).ToList();
            SentEnvelopes.Add(new JObject
            {
                ["EnvelopeCode"] = code,
                ["Sender"] = (string)user["Email"],
                ["TemplateID"] = request["TemplateID"],
                ["Subject"] = request["Subject"],
                ["Documents"] = documents,
                ["Recipients"] = JArray.FromObject(recipientList)
            });
            string message = "Envelope sent successfully.";
            if (fromTags)
            {
                Reply(context, 200, new { StatusCode = 200, Message = message, Data = new { EnvelopeCode = code, RecipientList = recipientList } });
            }
            else
            {
                Reply(context, 200, new { StatusCode = 200, Message = message, EnvelopeCode = code, RecipientList = recipientList });
            }
            return true;
        }

        /// <summary>
        /// The template (Template, TemplateMaster) or the rule (Rule, MasterRule) with this id.
        /// </summary>
        private JObject FindTemplateOrRule(string id, bool rule)
        {
            return templatesAndRules.OfType<JObject>().FirstOrDefault(t => string.Equals((string)t["ID"], id, StringComparison.OrdinalIgnoreCase)
                && ((string)t["Type"] == "Rule" || (string)t["Type"] == "MasterRule") == rule);
        }
    }
}
