/*
 * Holds the state of a send-or-create form: mode flags, recipients, subject, body, readers,
 * attachments, chosen files and an email list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ObteTia.Models.RDocs
{
    public class RDocsModel
    {
        public bool IsSend { get; set; }
        public bool IsCreate { get; set; }
        public bool IsSendViaRDocs { get; set; }
        public string To { get; set; }
        public string Subject { get; set; }
        public string EmailBody { get; set; }
        public string Description { get; set; }
        public string AuthorizedReaders { get; set; }
        public string Attachments { get; set; }
        /// <summary>
        /// This member is a public field, while the other members are properties.
        /// </summary>
        public ObservableCollection<FileDetails> FileInfo;
        public List<string> ListEmails { get; set; }
        public bool RbnRDocNoChecked { get; set; }
        public string RdocCommonFilesText { get; set; }
    }
}
