/*
 * Relative API paths for downloading final signed documents and saving download records.
 */
namespace RAppDownloadDocumentsService
{
    public static class Storage
    {

        public static readonly string DownloadFinalSignedDocuments = "api/V1/Document/DownloadFinalSignedDocuments";
        public static readonly string SaveDownloadDocumentsInfo = "api/V1/Storage/SaveDownloadDocumentsInfo";

    }
}
