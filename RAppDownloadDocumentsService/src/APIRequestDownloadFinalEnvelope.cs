/*
 * Body posted to SaveDownloadDocumentsInfo: the downloaded envelope rows and the user's email.
 */
using System.Data;

namespace RAppDownloadDocumentsService
{
    public class APIRequestDownloadFinalEnvelope
    {
        public DataTable dtEnvelopeId { get; set; }
        public string Email { get; set; }
    }
}
