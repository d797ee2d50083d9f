using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI.Helpers;
using ObteTia.PInvokeRestAPI.Models.RSign;
using System;
using System.Collections.Generic;

namespace ObteTia.PInvokeRestAPI
{
    /// <summary>
    /// Uploading documents as a new envelope, draft or template, or into an existing envelope, and
    /// asking whether an envelope can still take documents.
    /// </summary>
    public partial class RSignAPIHelper
    {
        /// <summary>
        /// Starts a new envelope, or a draft, with the documents.
        /// </summary>
        public APIResponseUploadEnvelope InitializeEnvelope(List<APIEnvelopeDocumentRequest> documents, bool isDraft, string token)
        {
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "InitializeEnvelope is called with " + documents.Count + " documents, draft " + isDraft, "RSignAPIHelper.Envelopes.cs", "InitializeEnvelope");
            return Post<APIResponseUploadEnvelope>(APIConstants.Endpoint.RSign.Envelope.InitializeEnvelope, new APIUploadEnvelopeRequest { IsDraft = isDraft, CreatedSource = "RApp", Documents = documents }, token);
        }

        /// <summary>
        /// Starts a new template with the documents.
        /// </summary>
        public APIResponseUploadEnvelope InitializeTemplate(List<APIEnvelopeDocumentRequest> documents, string token)
        {
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "InitializeTemplate is called with " + documents.Count + " documents", "RSignAPIHelper.Envelopes.cs", "InitializeTemplate");
            return Post<APIResponseUploadEnvelope>(APIConstants.Endpoint.RSign.Template.InitializeTemplate, new APIUploadEnvelopeRequest { CreatedSource = "RApp", Documents = documents }, token);
        }

        /// <summary>
        /// Adds the documents to an envelope that can still take them.
        /// </summary>
        public APIResponseUploadEnvelope AppendToEnvelope(Guid envelopeId, List<APIEnvelopeDocumentRequest> documents, string token)
        {
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "AppendToEnvelope is called for " + envelopeId + " with " + documents.Count + " documents", "RSignAPIHelper.Envelopes.cs", "AppendToEnvelope");
            return Post<APIResponseUploadEnvelope>(APIConstants.Endpoint.RSign.Document.UploadDocument, new APIUploadEnvelopeRequest { EnvelopeId = envelopeId, CreatedSource = "RApp", Documents = documents }, token);
        }

        /// <summary>
        /// Whether the envelope can still take documents; StatusCode 401 when the token is refused.
        /// </summary>
        public APIResponseEnvelopeStatus GetEnvelopeStatus(Guid envelopeId, string token)
        {
            new APILogger(logPath, logLevel).Log(APILogLevels.TRACE, "GetEnvelopeStatus is called for " + envelopeId, "RSignAPIHelper.Envelopes.cs", "GetEnvelopeStatus");
            return Get<APIResponseEnvelopeStatus>(APIConstants.Endpoint.RSign.Envelope.GetEnvelopeStatus + envelopeId, token);
        }
    }
}
