/*
 * Reply shapes from the RSign API for the download service. One carries only status and messages.
 * The other adds a list of files, each with envelope id and code, base64 contents, file name and a
 * FileType string that RApp maps to document flags.
 */
using System.Collections.Generic;
using System.Net;

namespace RAppDownloadDocumentsService
{
    public class APIResponseSaveStorageSettings
    {
        public HttpStatusCode StatusCode { get; set; }
        public string StatusMessage { get; set; }
        public string Message { get; set; }
    }

    public class APIResponseDownloadFinalSignedContracts
    {
        public HttpStatusCode StatusCode { get; set; }
        public string StatusMessage { get; set; }
        public string Message { get; set; }
        public List<APIResponseDownloadFinalEnvelope> APIResponseDownloadFinalEnvelope { get; set; }
    }
    public class APIResponseDownloadFinalEnvelope
    {

       
        public string EnvelopeId { get; set; }
        public string EnvelopeCode { get; set; }
        public string Base64FileData { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }

    }
}
