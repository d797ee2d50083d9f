using System.Collections.Generic;

namespace ObteTia.PInvokeRestAPI.Models.RMail
{
    /// <summary>
    /// A file sent as one part of a multipart form post; a null FileName or ContentType falls back
    /// to the part's key and application/octet-stream.
    /// </summary>
    public class FileParameter
    {
        public byte[] File { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
    }

    /// <summary>
    /// The track-and-prove tab's options, kept as JSON in the RMailTrackProveRememberSetting value.
    /// </summary>
    public class RMailTrackProveSetting
    {
        public bool Marked { get; set; }
        public bool Unmarked { get; set; }
        public bool ActiveTrackerTrackProve { get; set; }
        public bool CopyMeTrackProve { get; set; }
    }

    /// <summary>
    /// The encrypt tab's options, kept as JSON in the RMailEncryptRememberSetting value.
    /// </summary>
    public class RMailEncryptSetting
    {
        public bool Transmission { get; set; }
        public bool MessageLevel { get; set; }
        public bool ActiveTrackerEncrypt { get; set; }
        public bool CopyMeEncrypt { get; set; }
        public bool RmailSendPassword { get; set; }
        public bool EnablePasswordOption { get; set; }
    }

    /// <summary>
    /// The file share tab's options, kept as JSON in the RMailFileSharerRememberSetting value;
    /// CmbLinkExpiryDaysItem is the link's lifetime in days.
    /// </summary>
    public class RMailFileShareSetting
    {
        public bool OneTimeDownload { get; set; }
        public bool DocumentRetrivalExpires { get; set; }
        public bool MarkedFileShare { get; set; }
        public bool UnmarkedFileShare { get; set; }
        public bool TransmissionFileShare { get; set; }
        public bool MessageLevelFileShare { get; set; }
        public bool EnablePasswordOptionFileShare { get; set; }
        public bool RmailSendPasswordFileShare { get; set; }
        public int CmbLinkExpiryDaysItem { get; set; }
    }

    /// <summary>
    /// A document the message carries: DocumentId is the part name it was uploaded under.
    /// </summary>
    public class RMailDocument
    {
        public string DocumentId { get; set; }
        public string FileName { get; set; }
    }

    /// <summary>
    /// The message sent to the mail service; RAppType says which tab sent it (1 track and prove, 2
    /// encrypt, 3 file share) and only that tab's settings object is set.
    /// </summary>
    public class RMailSendRequest
    {
        public List<string> To { get; set; }
        public List<string> Cc { get; set; }
        public List<string> Bcc { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public int RAppType { get; set; }
        public RMailTrackProveSetting TrackProve { get; set; }
        public RMailEncryptSetting Encrypt { get; set; }
        public RMailFileShareSetting FileShare { get; set; }
        public string Password { get; set; }
        public List<RMailDocument> Documents { get; set; }
    }

    /// <summary>
    /// The mail service's answer; ResultContent holds the id of the recorded message on success.
    /// </summary>
    public class RMailSendResponse
    {
        public string Status { get; set; }
        public int StatusCode { get; set; }
        public string StatusText { get; set; }
        public string Message { get; set; }
        public RMailSendResult ResultContent { get; set; }
    }

    public class RMailSendResult
    {
        public string MessageId { get; set; }
    }
}
