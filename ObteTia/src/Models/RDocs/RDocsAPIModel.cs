/*
 * Request body that pairs a file name and sender address with its document options.
 */
namespace ObteTia.Models.RDocs
{
    public class RDocsAPIModel
    {
        public string filename { get; set; }

        public string senderAddress { get; set; }

        public DocumentOptions documentOptions { get; set; }
    }
}
