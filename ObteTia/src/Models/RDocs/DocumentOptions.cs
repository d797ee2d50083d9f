/*
 * Groups the recipients, subject, message, language, source and access-control text sent with a
 * document, where each recipient carries only an email.
 */
using System.Collections.Generic;

namespace ObteTia.Models.RDocs
{
    public class DocumentOptions
    {
        public List<Recipient> Recipients { get; set; }

        public string Subject { get; set; }

        public string Message { get; set; }

        public string Language { get; set; }

        public string Source { get; set; }

        public string AccessControl { get; set; }
    }

    public class Recipient
    {
        public string Email { get; set; }
    }
}
