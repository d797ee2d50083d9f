/*
 * Data shapes for RDocs settings, notification events and tracked documents, with no behaviour of
 * their own. The replies share one envelope: Status, an HttpStatusCode, StatusText, a list of
 * RDocsMessage and a ResultContent. They differ only in what ResultContent holds, which is a
 * settings model, an event list or a bare object. Requests mirror them: settings are posted as an
 * email address plus an RDocsNotification, and push events are requested by email address,
 * installation key and event codes. DocumentDto nests its options, distributions and open records,
 * and each open record nests a geolocation result.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace BradeLix.PInvokeRestAPI.Models.RDocs
{
    /// <summary>
    /// Same three values as RDocsEvent; this type is used in the settings reply and that one in the
    /// posted notification.
    /// </summary>
    public class RDocsEvents
    {
        public string Code { get; set; }

        public string Description { get; set; }

        public bool Selected { get; set; }
    }

    public class DropDownOptions
    {
        public string Id { get; set; }
        public string FieldName { get; set;}
        public string Lang { get; set; }
        public string Key { get; set; }
        public string KeyValue { get; set; }
        public string Status { get; set; }
    }

    public class RDocsMessage
    {
        public string Messages { get; set; }

        public string MessageId { get; set; }
    }

    public class RDocsResultContentModel
    {
        public string Id { get; set; }
        public bool Enabled { get; set; }

        public int ExpirationDays { get; set; }

        public string Language { get; set; }

        public List<RDocsEvents> Events { get; set; }

        /// <summary>
        /// Each option is a DropDownOptions whose members are all strings, while the chosen
        /// ExpirationDays is an int, so matching the two needs a conversion.
        /// </summary>
        public List<DropDownOptions> ExpirationDaysOptions { get; set; }

        /// <summary>
        /// ownerId and configLevel use lower camel case, unlike the members around them; renaming
        /// them changes the member names any reflection-based serializer sees.
        /// </summary>
        public string ownerId { get; set; }

        public string configLevel { get; set; }

        public string CreatedBy { get; set; }

        /// <summary>
        /// CreatedAt and ModifiedAt are not nullable, so an unset value reads as DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime CreatedAt { get; set; }

        public string ModifiedBy { get; set; }

        public DateTime ModifiedAt { get; set; }
    }


    public class APIResponseRDocsDefaultUserSettings
    {
        public string Status { get; set; }

        /// <summary>
        /// StatusCode is an HttpStatusCode here, whereas RestResponseMessage in the RCS models
        /// keeps it as a string.
        /// </summary>
        public HttpStatusCode StatusCode { get; set; }

        public string StatusText { get; set; }

        public List<RDocsMessage> Message { get; set; }

        public RDocsResultContentModel ResultContent { get; set; }
    }


    public class RDocsEvent
    {
        public string Code { get; set; }
        public bool Selected { get; set; }
        public string Description { get; set; }
    }

    public class RDocsNotification
    {
        public bool Enabled { get; set; }
        public int ExpirationDays { get; set; }
        public string Language { get; set; }
        public List<RDocsEvent> Events { get; set; }
    }

    public class APIRequestPostRDocsUserSettingsModel
    {
        public string EmailAddress { get; set; }
        public RDocsNotification Notification { get; set; }
    }


    public class APIResponsePostRDocsUserSettingsModel
    {
        public string Status { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string StatusText { get; set; }
        public List<RDocsMessage> Message { get; set; }
        /// <summary>
        /// ResultContent is object because this reply's payload has no fixed shape among these
        /// models.
        /// </summary>
        public object ResultContent { get; set; }
    }

    public class APIRequestRDocsUserPushNotificationEvents
    {
        public string EmailAddress { get; set; }
        public string InstallationKey { get; set; }
        /// <summary>
        /// The requested event codes are plain strings, not RDocsEvent objects.
        /// </summary>
        public List<string> Events { get; set; }
    }

    public class RDocsEventInfo
    {
        public string Id { get; set; }
        public string MessageId { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// Date is text while ExpirationDate is a DateTime, and no code here ties the two together.
        /// </summary>
        public string Date { get; set; }
        public string Description { get; set; }
        public string ExpirationInfo { get; set; }
        public DateTime ExpirationDate { get; set; }
        public string DocumentName { get; set; }
        public string DocumentId { get; set; }
        /// <summary>
        /// DocumentName, DocumentId and ReaderEmail set this apart from the RMail EventInfo, which
        /// otherwise has the same members.
        /// </summary>
        public string ReaderEmail { get; set; }
    }

    public class RDocsEventsResultContent
    {
        /// <summary>
        /// EventCount is stored apart from EventInfo, so nothing here keeps it equal to the list's
        /// length.
        /// </summary>
        public int EventCount { get; set; }
        public List<RDocsEventInfo> EventInfo { get; set; }
    }

    public class APIResponseRDocsUserPushNotificationEvents
    {
        public string Status { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        public string StatusText { get; set; }

        public List<RDocsMessage> Message { get; set; }

        public RDocsEventsResultContent ResultContent { get; set; }
    }


    public class RDocsSetting
    {
        public bool RDocSendEnabled { get; set; }

        public bool RDocCreateEnabled { get; set; }

        public bool SendRPDViaRDocEnabled { get; set; }
    }

    public class UserCredentials
    {
        public string Email { get; set; }
        public string Password { get; set; }
    }

    public class JwtTokenModel
    {
        public string jwt { get; set; }
    }
    /// <summary>
    /// Holds either a document with its token or an error, and isErrorResponse says which; nothing
    /// here makes sure only one side is filled.
    /// </summary>
    public class RDocResp
    {
        public DocumentDto documentDto { get; set; }
        public string token { get; set; }
        public string errorMessage { get; set; }
        public bool isErrorResponse { get; set; }
    }

    public class DocumentDto
    {
        public string Id { get; set; }

        public string OwnerId { get; set; }

        public string FileName { get; set; }

        public string SenderAddress { get; set; }

        public DocumentOptionsDto DocumentOptions { get; set; }

        public List<Distribution> Distributions { get; set; }

        public List<OpenRecord> OpenRecords { get; set; }

        public string Data { get; set; }

        public string Rpd { get; set; }

        /// <summary>
        /// Pages and Modified are nullable, so absent values stay null, whereas Created falls back
        /// to DateTime.MinValue.
        /// </summary>
        public int? Pages { get; set; }

        public DateTime Created { get; set; }

        public DateTime? Modified { get; set; }

        public string RpdType { get; set; }

        /// <summary>
        /// Both Id and DocumentId exist on the document, and no code here relates them.
        /// </summary>
        public string DocumentId { get; set; }
    }

    public class Recipients
    {
        public string Email { get; set; }
    }

    public class DocumentOptionsDto
    {
        /// <summary>
        /// Each recipient wraps a single Email rather than being a bare string, while Ips below is
        /// a plain string list.
        /// </summary>
        public List<Recipients> Recipients { get; set; }

        public string Subject { get; set; }

        public string Message { get; set; }

        public string SideNote { get; set; }

        public bool Enabled { get; set; }

        public bool OpenRecord { get; set; }

        public bool Geolocation { get; set; }

        public bool VerifyCode { get; set; }

        public bool ProofOfSending { get; set; }

        public bool ReadNotification { get; set; }

        public bool ReaderIp { get; set; }

        public bool ReaderEmail { get; set; }

        public bool ReadTimes { get; set; }

        public bool ReadTiming { get; set; }

        public bool Voting { get; set; }

        public bool VoteSharing { get; set; }

        public bool DistRestriction { get; set; }

        public bool DistributionList { get; set; }

        /// <summary>
        /// Domains is one string, not a list, so any separator between several domains is left to
        /// the code that fills it.
        /// </summary>
        public string Domains { get; set; }

        /// <summary>
        /// Watermark and MaxReads are ints that default to 0, and no code here gives 0 a special
        /// meaning.
        /// </summary>
        public int Watermark { get; set; }

        public int MaxReads { get; set; }

        public bool Steganography { get; set; }

        public bool Timestamp { get; set; }

        public bool Print { get; set; }

        public List<Regions> Regions { get; set; }

        public List<string> Ips { get; set; }

        /// <summary>
        /// StartTime and ExpiryTime are nullable, so either bound can be left unset.
        /// </summary>
        public DateTime? StartTime { get; set; }

        public DateTime? ExpiryTime { get; set; }

        public string AllowResponsesTo { get; set; }

        public string Language { get; set; }
    }
    public class Distribution
    {
        public string Email { get; set; }

        /// <summary>
        /// Id is a nullable Guid, unlike the string ids on DocumentDto.
        /// </summary>
        public Guid? Id { get; set; }

        public bool Enabled { get; set; }
    }

    public class OpenRecord
    {
        public Guid? Id { get; set; }

        public string Email { get; set; }

        public DateTime? Opened { get; set; }

        public string Ip { get; set; }

        public GeolocationResult Geolocation { get; set; }

        /// <summary>
        /// Opened, Geolocation and ActivityTime can each be null on their own.
        /// </summary>
        public int? ActivityTime { get; set; }

        public string Client { get; set; }
    }

    public class GeolocationResult
    {
        public string Ip { get; set; }

        public string Network { get; set; }

        public string Version { get; set; }

        public string City { get; set; }

        public string Region { get; set; }

        public string RegionCode { get; set; }

        public string Country { get; set; }

        public string CountryCode { get; set; }

        public string CountryName { get; set; }

        public string CountryCodesIso3 { get; set; }

        public string ContinentCode { get; set; }

        public string Postal { get; set; }

        /// <summary>
        /// Latitude and Longitude are nullable doubles, so a lookup without coordinates can leave
        /// them null; every other member is text.
        /// </summary>
        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public string TimeZone { get; set; }

        public string UtcOffset { get; set; }

        public string CountryCallingCode { get; set; }

        public string Asn { get; set; }
    }

    /// <summary>
    /// Carries only the error text, matching the errorMessage member of RDocResp.
    /// </summary>
    public class RDocErrorResp
    {
        public string errorMessage { get; set; }
    }
}
