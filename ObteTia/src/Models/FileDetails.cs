/*
 * Holds a file's name and path, and raises a change notice through BaseViewModel each time either
 * one is set, even to the same value, so bound views refresh.
 */
using ObteTia.ViewModels;

namespace ObteTia.Models
{
    public class FileDetails : BaseViewModel
    {
        private string _fileName;
        private string _filePath;

        public string FileName
        {
            get { return _fileName; }
            set 
            { 
            _fileName = value;
            OnPropertyChanged("FileName");
            }
        }

        public string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                OnPropertyChanged("FilePath");
            }
        }
    }
}
