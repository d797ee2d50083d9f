using Newtonsoft.Json;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI.Helpers;
using ObteTia.PInvokeRestAPI.Models.RSign;
using System;

namespace ObteTia.PInvokeRestAPI
{
    /// <summary>
    /// Sending for signature from a template, a rule or tags.
    /// </summary>
    public partial class RSignAPIHelper
    {
        /// <summary>
        /// The user's templates and rules; null when the server refuses the request.
        /// </summary>
        public TemplateOrRuleList GetTemplateOrRuleList(string token)
        {
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "GetTemplateOrRuleList is called", "RSignAPIHelper.Templates.cs", "GetTemplateOrRuleList");
            return GetOrNull<TemplateOrRuleList>(APIConstants.Endpoint.RSign.Dashboard.GetTemplateRuleDictionary, token);
        }

        /// <summary>
        /// The details of a template (Template, TemplateMaster) or a rule (Rule, MasterRule); null
        /// when the server refuses the request.
        /// </summary>
        public EnvelopeDetails GetTemplateOrRuleDetails(Guid id, string templateType, string token)
        {
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "GetTemplateOrRuleDetails is called for " + templateType + " " + id, "RSignAPIHelper.Templates.cs", "GetTemplateOrRuleDetails");
            string endpoint = templateType == "Rule" || templateType == "MasterRule" ? APIConstants.Endpoint.RSign.Envelope.GetRAppEnvelopeDetails : APIConstants.Endpoint.RSign.Template.GetTemplateDetails;
            return GetOrNull<EnvelopeDetails>(endpoint + id, token);
        }

        /// <summary>
        /// Sends an envelope from a template (Template, TemplateMaster) or a rule (Rule, MasterRule).
        /// </summary>
        public APIResponseSendEnvelopeFromTemplate SendEnvelopeFromTemplateOrRule(TemplateDataRequest request, string templateType, string version)
        {
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "SendEnvelopeFromTemplateOrRule is called for " + templateType + " " + request.TemplateID + " by " + version, "RSignAPIHelper.Templates.cs", "SendEnvelopeFromTemplateOrRule");
            string endpoint = templateType == "Rule" || templateType == "MasterRule" ? APIConstants.Endpoint.RSign.Envelope.SendEnvelopeFromRule : APIConstants.Endpoint.RSign.Envelope.SendEnvelopeFromTemplate;
            return Post<APIResponseSendEnvelopeFromTemplate>(endpoint, request, request.AuthToken);
        }

        /// <summary>
        /// Sends an envelope whose documents carry their own tags.
        /// </summary>
        public APIResponseSendEnvelopeFromTags SendEnvelopeFromTags(APIEnvelopeRequest request, string version)
        {
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "SendEnvelopeFromTags is called by " + version, "RSignAPIHelper.Templates.cs", "SendEnvelopeFromTags");
            return Post<APIResponseSendEnvelopeFromTags>(APIConstants.Endpoint.RSign.Envelope.SendEnvelopeFromTags, request, request.AuthToken);
        }

        private T GetOrNull<T>(string endpoint, string token) where T : class
        {
            using (var client = NewClient(token))
            {
                var response = client.GetAsync(endpoint).Result;
                if (!response.IsSuccessStatusCode)
                {
                    new APILogger(logPath, logLevel).Log(APILogLevels.ERROR, endpoint + " answered " + (int)response.StatusCode, "RSignAPIHelper.Templates.cs", "GetOrNull");
                    return null;
                }
                return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
            }
        }
    }
}
