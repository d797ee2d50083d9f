/*
 * Pairs a file name with its Base64 content and a map of extra post parameters.
 */
using System.Collections.Generic;

namespace ObteTia.Models
{
    public class FileBase64Model
    {
        public string FileName { get; set; }
        public string Base64Data { get; set; }
        public Dictionary<string, object> postParameters { get; set; }
    }
}
