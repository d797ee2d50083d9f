/*
 * Reports whether input passed validation, along with a count and the emails involved.
 */
using System.Collections.Generic;

namespace ObteTia.Models.RDocs
{
    public class RDocsValidationModel
    {
        public bool IsValid { get; set; }
        public int Count { get; set; }
        public List<string> ListEmails { get; set; }
    }
}
