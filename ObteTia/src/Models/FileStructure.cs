/*
 * Records a file's path, its original name and its source.
 */
namespace ObteTia.Models
{
    public class FileStructure
    {
        public string FilePath { get; set; }
        public string OriginalName { get; set; }
        public string Source { get; set; }

    }
}
