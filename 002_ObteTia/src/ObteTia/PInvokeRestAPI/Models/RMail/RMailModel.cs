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
}
