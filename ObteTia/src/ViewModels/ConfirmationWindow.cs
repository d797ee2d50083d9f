/*
 * View model behind a confirmation screen: callers set the message texts, file name, prefill URL
 * and an optional base64 document, then call LoadConfirmationWindow so the view shows either a
 * download button or a continue button, plus an optional file name label. Continue asks the main
 * window to show its print options and opens the prefill URL in a browser when one is set.
 * Download decodes the base64 payload and writes it as an .html file into the user's Downloads
 * folder under a free name, then shows a custom dialog. Every property setter raises change
 * notification so bound controls refresh.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Windows;

namespace ObteTia.ViewModels
{
    public class ConfirmationWindow : BaseViewModel
    {
        private string _message;
        private string _message2;
        private string _prefillUrl;
        private string _downloadDocBase64;
        private bool _isRDocCreate;
        private Visibility _isDownloadVisible;
        private Visibility _isContinueVisible;
        private string _fileName;
        private string _fileNameToDisplay;
        private Visibility _isFileNameVisible;
        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        public string Message2
        {
            get => _message2;
            set
            {
                _message2 = value;
                OnPropertyChanged(nameof(Message2));
            }
        }
        public string PrefillUrl
        {
            get => _prefillUrl;
            set
            {
                _prefillUrl = value;
                OnPropertyChanged(nameof(PrefillUrl));
            }
        }

        public string DownloadDocBase64
        {
            get => _downloadDocBase64;
            set
            {
                _downloadDocBase64 = value;
                OnPropertyChanged(nameof(DownloadDocBase64));
            }
        }
        public bool IsRDocCreate
        {
            get => _isRDocCreate;
            set
            {
                _isRDocCreate = value;
                OnPropertyChanged(nameof(IsRDocCreate));
            }
        }
        public Visibility IsDownloadVisible
        {
            get => _isDownloadVisible;
            set
            {
                _isDownloadVisible = value;
                OnPropertyChanged(nameof(IsDownloadVisible));
            }
        }
        public Visibility IsContinueVisible
        {
            get => _isContinueVisible;
            set
            {
                _isContinueVisible = value;
                OnPropertyChanged(nameof(IsContinueVisible));
            }
        }

        public string FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                OnPropertyChanged(nameof(FileName));
            }
        }
        public string FileNameToDisplay
        {
            get => _fileNameToDisplay;
            set
            {
                _fileNameToDisplay = value;
                OnPropertyChanged(nameof(FileNameToDisplay));
            }
        }

        public Visibility IsFileNameVisible
        {
            get => _isFileNameVisible;
            set
            {
                _isFileNameVisible = value;
                OnPropertyChanged(nameof(IsFileNameVisible));
            }
        }
        /// <summary>
        /// Each read of these properties builds a new command wrapping the handler; both handlers
        /// ignore the string parameter the view passes.
        /// </summary>
        public Helpers.DelegateCommand<string> ContinueCommand => new Helpers.DelegateCommand<string>(ContinueFunc);
        public Helpers.DelegateCommand<string> DownloadCommand => new Helpers.DelegateCommand<string>(DownloadFunc);
         
        /// <summary>
        /// Reads FileName, so it must run after FileName is set or the label stays collapsed; for
        /// example "report.pdf" yields "Doc Name: report.pdf".
        /// </summary>
        public void LoadConfirmationWindow(bool isRDocCreate)
        {
            // The flag picks exactly one action button: the two visibilities are always set
            // opposite to each other.
            if (isRDocCreate)
            {
                IsDownloadVisible = Visibility.Visible;
                IsContinueVisible = Visibility.Collapsed;
            }
            else
            {
                IsDownloadVisible = Visibility.Collapsed;
                IsContinueVisible = Visibility.Visible;
            }
            if (!string.IsNullOrEmpty(FileName))
            {
                IsFileNameVisible = Visibility.Visible;
                FileNameToDisplay = "Doc Name: "+ FileName;
            }
            else
            {
                IsFileNameVisible = Visibility.Collapsed;
                FileNameToDisplay = "";
            }
        }
        /// <summary>
        /// Print options are shown first; a null or empty URL means only that step happens.
        /// </summary>
        private void ContinueFunc(string t)
        {
            (Application.Current.MainWindow as MainWindow).ShowPrintOption(true);
            if (!string.IsNullOrEmpty(PrefillUrl))
            {
                Helpers.CommonHelper.LaunchBrowser(PrefillUrl);
            }
        }
        /// <summary>
        /// With no payload this behaves like the continue path's first step and only shows the
        /// print options.
        /// </summary>
        private void DownloadFunc(string t)
        {
            if (!string.IsNullOrEmpty(DownloadDocBase64))
            {
                try
                {
                    string fileName = FileName;
                    // Only the last extension is removed, so "a.b.pdf" becomes "a.b" and a name
                    // without a dot stays whole; ".html" is appended whatever the original type
                    // was. A null FileName throws here and ends in the catch below.
                    int lastIndex = fileName.LastIndexOf(".");
                    if(lastIndex >= 0)
                        fileName = fileName.Substring(0, lastIndex);

                    var downloadsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),"Downloads");
                    var fileNameToSave = Path.Combine(downloadsPath, fileName + ".html");
                    // The undecorated base is kept so suffixes are rebuilt from it rather than
                    // piling up.
                    string intialfileToSave = fileName;
                    int iterator = 0;
                    // Probes for a free name: if "report.html" exists, "report(1).html" is tried,
                    // then "report(2).html", and so on.
                    while (File.Exists(fileNameToSave))
                    {
                        iterator++;
                        fileName = intialfileToSave + "(" + iterator.ToString() + ")";
                        fileNameToSave = Path.Combine(downloadsPath, fileName + ".html");
                    }
                    // Invalid base64 throws a FormatException; that and any write failure fall to
                    // the catch, which names the original FileName in its warning.
                    File.WriteAllBytes(fileNameToSave, Convert.FromBase64String(DownloadDocBase64));
                    CustomMessageBox customMessageBox = new CustomMessageBox();
                    customMessageBox.ShowDialog();
                }
                catch (Exception)
                {
                    MessageBox.Show("Error while downloading the document " + FileName, "Warning");
                }
            }
            else
            {
                (Application.Current.MainWindow as MainWindow).ShowPrintOption(true);
            }
        }
     }
}
