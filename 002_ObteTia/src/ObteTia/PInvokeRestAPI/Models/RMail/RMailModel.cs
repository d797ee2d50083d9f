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
}
