using System;
using System.Collections.Generic;

namespace ObteTia.PInvokeRestAPI.Models.RSign
{
    /// <summary>
    /// Documents uploaded to start a new envelope, draft or template, or to add to an existing
    /// envelope (EnvelopeId).
    /// </summary>
    public class APIUploadEnvelopeRequest
    {
        public Guid EnvelopeId { get; set; }
        public bool IsDraft { get; set; }
        public string CreatedSource { get; set; }
        public List<APIEnvelopeDocumentRequest> Documents { get; set; }
    }

    /// <summary>
    /// Reply to an upload: the envelope or template it went to and the URL where the user
    /// finishes it in the browser.
    /// </summary>
    public class APIResponseUploadEnvelope
    {
        public int StatusCode { get; set; }
        public string Message { get; set; }
        public Guid EnvelopeId { get; set; }
        public string EnvelopeCode { get; set; }
        public string EnvelopeUrl { get; set; }
    }

    /// <summary>
    /// Reply to the envelope status: CanAppend tells whether documents can still be added.
    /// </summary>
    public class APIResponseEnvelopeStatus
    {
        public int StatusCode { get; set; }
        public string Message { get; set; }
        public string Status { get; set; }
        public bool CanAppend { get; set; }
    }
}
