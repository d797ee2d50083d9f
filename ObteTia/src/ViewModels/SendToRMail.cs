/*
 * Drives the RMail page. LoadSendToRMail receives the documents page's files, the active tab's
 * settings object and password, and the tab index. The Send command validates the To, Cc and Bcc
 * fields and the subject before sending. On a worker task each file is read and uploaded through
 * App.RMailAPIHelper, the returned ids are attached to one RMailSendRequest, and the message is
 * sent with the same token. The outcome passes through captured locals to a continuation on the UI
 * context, which re-enables the page and either clears the fields and raises OpenConfirmationEvent
 * or shows the error.
 */
using ObteTia.Helpers;
using ObteTia.Models;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI.Models.RMail;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace ObteTia.ViewModels
{
    /// <summary>
    /// The RMail page: sends the documents page's files by RMail with the options of the tab that
    /// led here (1 track and prove, 2 encrypt, 3 file share).
    /// </summary>
    public class SendToRMail : BaseViewModel
    {
        /// <summary>
        /// Arguments: server message, message id text, then three empty strings.
        /// </summary>
        public delegate void OpenConfirmationDelegate(string value, string value2, string value3, string value4, string value5);
        /// <summary>
        /// Raised only when the send returns status code 200, just after the page's fields are
        /// cleared.
        /// </summary>
        public event OpenConfirmationDelegate OpenConfirmationEvent;

        /// <summary>
        /// Back to the documents page: 0 leaves the RDocs flags alone, value1 is the RMail tab.
        /// </summary>
        public delegate void BackDocumentDelegate(int value, int value1);
        public event BackDocumentDelegate BackDocumentEvent;

        /// <summary>
        /// Null when LoadSendToRMail's first value is not an
        /// ObservableCollection&lt;FileDetails&gt;; SendFunc then sends with no documents.
        /// </summary>
        public ObservableCollection<FileDetails> FileInfo { get; set; }
        /// <summary>
        /// Copied into the request's RAppType and returned through BackDocumentEvent.
        /// </summary>
        public int TabIndex { get; set; }
        /// <summary>
        /// When true and a user email is registered, SendFunc adds that email to Cc.
        /// </summary>
        public bool IsCopyMe { get; set; }
        /// <summary>
        /// The tab's settings object: RMailTrackProveSetting, RMailEncryptSetting or RMailFileShareSetting.
        /// </summary>
        public object Options { get; set; }
        /// <summary>
        /// Sent as is with the request; LoadSendToRMail stores "" instead of null.
        /// </summary>
        public string Password { get; set; }

        string _to;
        public string To
        {
            get { return _to; }
            set
            {
                _to = value;
                OnPropertyChanged("To");
            }
        }

        string _cc;
        public string Cc
        {
            get { return _cc; }
            set
            {
                _cc = value;
                OnPropertyChanged("Cc");
            }
        }

        string _bcc;
        public string Bcc
        {
            get { return _bcc; }
            set
            {
                _bcc = value;
                OnPropertyChanged("Bcc");
            }
        }

        string _subject;
        public string Subject
        {
            get { return _subject; }
            set
            {
                _subject = value;
                OnPropertyChanged("Subject");
            }
        }

        string _body;
        public string Body
        {
            get { return _body; }
            set
            {
                _body = value;
                OnPropertyChanged("Body");
            }
        }

        Uri _htmlUri;
        /// <summary>
        /// Set by LoadSendToRMail to the Content/Editor.html file under the application's base
        /// directory.
        /// </summary>
        public Uri HtmlUri
        {
            get { return _htmlUri; }
            set
            {
                _htmlUri = value;
                OnPropertyChanged("HtmlUri");
            }
        }

        private Visibility _progressBarVisibilty = Visibility.Hidden;
        public Visibility ProgressBarVisibilty
        {
            get { return _progressBarVisibilty; }
            set
            {
                _progressBarVisibilty = value;
                OnPropertyChanged("ProgressBarVisibilty");
            }
        }

        private bool _isSendEnabled = true;
        public bool IsSendEnabled
        {
            get { return _isSendEnabled; }
            set
            {
                _isSendEnabled = value;
                OnPropertyChanged("IsSendEnabled");
            }
        }

        public DelegateCommand<string> SendCommand
        {
            get { return new DelegateCommand<string>(SendFunc); }
        }
        public DelegateCommand<string> BackCommand
        {
            get { return new DelegateCommand<string>(BackFunc); }
        }

        /// <summary>
        /// values = { FileInfo, the tab's settings object, the tab's password ("" when none) }.
        /// </summary>
        public void LoadSendToRMail(object[] values, int tabIndex, bool isCopyMe)
        {
            App.Logger.Log(LogLevels.TRACE, "LoadSendToRMail is called for tab " + tabIndex, "SendToRMail.cs", "LoadSendToRMail");
            // values must hold at least three elements. The casts give null for a file list of the
            // wrong type and "" for a non-string password, while Options stays untyped and is
            // sorted by type in SendFunc.
            FileInfo = values[0] as ObservableCollection<FileDetails>;
            Options = values[1];
            Password = values[2] as string ?? string.Empty;
            TabIndex = tabIndex;
            IsCopyMe = isCopyMe;
            // Restores the idle button and the hidden progress bar on each load.
            IsSendEnabled = true;
            ProgressBarVisibilty = Visibility.Hidden;
            HtmlUri = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content", "Editor.html"));
        }

        private void BackFunc(string parameter)
        {
            // The first argument is always 0 here; only the tab index varies.
            BackDocumentEvent?.Invoke(0, TabIndex);
        }

        private static List<string> Addresses(string text)
        {
            return (text ?? string.Empty).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()).Where(a => a.Length > 0).ToList();
        }

        /// <summary>
        /// Checks the addresses and subject, then uploads each file and sends the message off the
        /// UI thread; success opens the confirmation page, failure shows the server's message.
        /// </summary>
        private void SendFunc(string parameter)
        {
            App.Logger.Log(LogLevels.TRACE, "SendFunc is called", "SendToRMail.cs", "SendFunc");
            var to = Addresses(To);
            var cc = Addresses(Cc);
            var bcc = Addresses(Bcc);
            // To must hold at least one address, and every address in To, Cc and Bcc must pass
            // CommonHelper.IsEmail; Cc and Bcc may be empty.
            if (to.Count == 0 || to.Concat(cc).Concat(bcc).Any(a => !CommonHelper.IsEmail(a)))
            {
                MessageBox.Show(Convert.ToString(App.MinoZoResource["PrintError_InvalidEmail"]), "Warning");
                return;
            }
            if (string.IsNullOrWhiteSpace(Subject))
            {
                MessageBox.Show(Convert.ToString(App.MinoZoResource["PrintError_Subject"]), "Warning");
                return;
            }
            // The user's own address is added after validation, so IsEmail never checks it.
            if (IsCopyMe && !string.IsNullOrEmpty(App.RegistryService.GetUserEmail()))
            {
                cc.Add(App.RegistryService.GetUserEmail());
            }
            bool status = false;
            string message = string.Empty;
            string secondMessage = string.Empty;
            // Disabled before the worker starts so a second click cannot send twice; the
            // continuation enables it again.
            IsSendEnabled = false;
            ProgressBarVisibilty = Visibility.Visible;
            // Built on the UI thread from the bound fields. Options is cast three ways, so at most
            // one of TrackProve, Encrypt and FileShare is non-null, and all three are null when
            // Options is none of those types.
            var request = new RMailSendRequest
            {
                To = to,
                Cc = cc,
                Bcc = bcc,
                Subject = Subject,
                Body = Body,
                RAppType = TabIndex,
                TrackProve = Options as RMailTrackProveSetting,
                Encrypt = Options as RMailEncryptSetting,
                FileShare = Options as RMailFileShareSetting,
                Password = Password,
                Documents = new List<RMailDocument>()
            };
            // The list is copied here so the worker never reads FileInfo itself; null means no
            // files.
            var files = FileInfo?.ToList() ?? new List<FileDetails>();
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // One token is read once and used for every upload and for the send.
                    string token = App.RegistryService.GetEncryptedToken();
                    foreach (var file in files)
                    {
                        // Each file is read whole into memory and uploaded in order; a read or
                        // upload exception ends the worker through the catch before the message is
                        // sent.
                        request.Documents.Add(new RMailDocument { FileName = file.FileName, DocumentId = App.RMailAPIHelper.UploadDocument(token, file.FileName, File.ReadAllBytes(file.FilePath)) });
                    }
                    var response = App.RMailAPIHelper.SendToRMail(token, request);
                    // Only status code 200 counts as success; any other code shows the server's
                    // message as a warning.
                    status = response != null && response.StatusCode == 200;
                    message = response == null || string.IsNullOrEmpty(response.Message) ? "Error while sending the message." : response.Message;
                    if (status)
                    {
                        // With no ResultContent the id part is empty, which gives just "Message id
                        // is ".
                        secondMessage = "Message id is " + response.ResultContent?.MessageId;
                    }
                    App.Logger.Log(status ? LogLevels.TRACE : LogLevels.ERROR, message, "SendToRMail.cs", "SendFunc");
                }
                catch (Exception ex)
                {
                    message = "Error while sending the message. " + ex.Message;
                    App.Logger.Log(LogLevels.ERROR, ex, "SendToRMail.cs", "SendFunc");
                }
            }).ContinueWith(_ =>
            {
                // Runs on the UI context after the worker ends, whatever its result, because
                // exceptions are caught inside the worker.
                ProgressBarVisibilty = Visibility.Hidden;
                IsSendEnabled = true;
                if (status)
                {
                    // Fields are cleared only after success, so the entered values stay in place
                    // for another try after a failure.
                    To = Cc = Bcc = Subject = Body = string.Empty;
                    OpenConfirmationEvent?.Invoke(message, secondMessage, string.Empty, string.Empty, string.Empty);
                }
                else
                {
                    MessageBox.Show(message, "Warning");
                }
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
