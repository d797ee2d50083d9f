using System;
using System.Collections.Generic;
using System.Net;

namespace ObteTia.PInvokeRestAPI.Models.RSign
{
    /// <summary>
    /// The user's templates, template masters, rules and master rules, each by id and name.
    /// </summary>
    public class TemplateOrRuleList
    {
        public Dictionary<Guid, string> Templates { get; set; }
        public Dictionary<Guid, string> TemplateMasters { get; set; }
        public Dictionary<Guid, string> Rules { get; set; }
        public Dictionary<Guid, string> MasterRules { get; set; }
    }

    /// <summary>
    /// The details of one template or rule: subject, message, sequence and its roles.
    /// </summary>
    public class EnvelopeDetails
    {
        public string Subject { get; set; }
        public string Message { get; set; }
        public bool IsSequenceCheck { get; set; }
        public bool? IsTemplateEditable { get; set; }
        public bool? IsRuleEditable { get; set; }
        public List<RoleDetails> RoleList { get; set; }
    }

    /// <summary>
    /// One role of a template or rule; RoleTypeID is the recipient type.
    /// </summary>
    public class RoleDetails
    {
        public Guid ID { get; set; }
        public Guid TemplateID { get; set; }
        public Guid RoleTypeID { get; set; }
        public string RoleName { get; set; }
        public string RecipientName { get; set; }
        public string EmailAddress { get; set; }
        public int? Order { get; set; }
        public DateTime? CreatedDateTime { get; set; }
    }

    /// <summary>
    /// A template role with the recipient chosen for it.
    /// </summary>
    public class TemplateRoleBasicInfo
    {
        public Guid RoleID { get; set; }
        public Guid TemplateID { get; set; }
        public Guid RecipientTypeID { get; set; }
        public string RoleName { get; set; }
        public string RecipientName { get; set; }
        public string RecipientEmail { get; set; }
        public string RoleType { get; set; }
        public int? Order { get; set; }
        public DateTime? CreatedDateTime { get; set; }
    }

    /// <summary>
    /// Request to send an envelope from a template or a rule.
    /// </summary>
    public class TemplateDataRequest
    {
        public Guid TemplateID { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string AuthToken { get; set; }
        public string CreatedSource { get; set; }
        public string AppKey { get; set; }
        public List<TemplateRoleBasicInfo> TemplateRoleRecipientMapping { get; set; }
        public bool IsSequenceCheck { get; set; }
        public bool SignInSequence { get; set; }
        public List<APIEnvelopeDocumentRequest> Documents { get; set; }
    }

    /// <summary>
    /// A document sent with an envelope, as Base64.
    /// </summary>
    public class APIEnvelopeDocumentRequest
    {
        public string Name { get; set; }
        public string DocumentBase64Data { get; set; }
        public bool IsNewDocumentUpload { get; set; }
        public bool IsUploadBefore { get; set; }
    }

    /// <summary>
    /// A recipient of a sent envelope; a Prefill recipient gets a signing URL.
    /// </summary>
    public class APIRecipientList
    {
        public string Type { get; set; }
        public string SigningUrl { get; set; }
    }

    /// <summary>
    /// Request to send an envelope whose documents carry their own tags.
    /// </summary>
    public class APIEnvelopeRequest
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public string AuthToken { get; set; }
        public string CreatedSource { get; set; }
        public string AppKey { get; set; }
        public List<APIEnvelopeRecipientRequest> Recipients { get; set; }
        public bool IsSequenceCheck { get; set; }
        public bool IsSequence { get; set; }
        public List<APIEnvelopeDocumentRequest> Documents { get; set; }
    }

    /// <summary>
    /// A recipient of a tags envelope; RecipientType is "signer", "cc" or "prefill".
    /// </summary>
    public class APIEnvelopeRecipientRequest
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string RecipientType { get; set; }
        public int? Order { get; set; }
        public List<APIControlRequest> Controls { get; set; }
    }

    /// <summary>
    /// A control of a tags recipient.
    /// </summary>
    public class APIControlRequest
    {
        public string Name { get; set; }
        public string Tag { get; set; }
        public string ControlValue { get; set; }
        public string SignatureControlValue { get; set; }
        public string LabelText { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsRequired { get; set; }
    }

    /// <summary>
    /// Reply to a send from a template or a rule.
    /// </summary>
    public class APIResponseSendEnvelopeFromTemplate
    {
        public HttpStatusCode StatusCode { get; set; }
        public string Message { get; set; }
        public string EnvelopeCode { get; set; }
        public List<APIRecipientList> RecipientList { get; set; }
    }

    /// <summary>
    /// Reply to a send from tags; the envelope's code and recipients are under Data.
    /// </summary>
    public class APIResponseSendEnvelopeFromTags
    {
        public int StatusCode { get; set; }
        public string Message { get; set; }
        public APIResponseSendEnvelopeData Data { get; set; }
    }

    /// <summary>
    /// The envelope a send from tags created.
    /// </summary>
    public class APIResponseSendEnvelopeData
    {
        public string EnvelopeCode { get; set; }
        public List<APIRecipientList> RecipientList { get; set; }
    }
}
