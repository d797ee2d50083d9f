/*
 * Drives the RDocs page. LoadRDocs copies the documents page's RDocsModel into bindable state and
 * resets the reader options. The Send/Create command validates addresses, then shares the files
 * through App.RDocsAPIHelper on a worker task. RDocCreateEnabled comes from RDocsModel.IsCreate
 * and decides the button text, which addresses are checked, how the files are grouped and which
 * confirmation is raised. The worker writes its outcome into locals captured by the lambdas. A
 * continuation on the UI synchronization context then reads them, hides the progress bar,
 * re-enables the button, and raises OpenConfirmationEvent or shows a warning. BackFunc reports the
 * mode back to the documents page.
 */
using ObteTia.Helpers;
using ObteTia.Models;
using ObteTia.Models.Enum;
using ObteTia.Models.RDocs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace ObteTia.ViewModels
{
    /// <summary>
    /// The RDocs page: shares the documents page's files through RDocs, either sent to the
    /// recipients (send) or made into a document to download (create).
    /// </summary>
    public class RDocs : BaseViewModel
    {
        /// <summary>
        /// Arguments: message, second message, file name, base64 of the created document ("" for
        /// send), then "send" or "create".
        /// </summary>
        public delegate void OpenConfirmationDelegate(string value, string value2, string value3, string value4, string value5);
        /// <summary>
        /// Raised only after a successful send or create, from the UI-thread continuation in
        /// SendFunc; a failure shows a message box instead.
        /// </summary>
        public event OpenConfirmationDelegate OpenConfirmationEvent;

        /// <summary>
        /// Back to the documents page: value 1 for send, 2 for create; value1 is the tab.
        /// </summary>
        public delegate void BackDocumentDelegate(int value, int value1);
        /// <summary>
        /// Raised by BackFunc with 1 or 2 depending on RDocCreateEnabled, and TabIndex as the
        /// second argument.
        /// </summary>
        public event BackDocumentDelegate BackDocumentEvent;

        /// <summary>
        /// The documents page's RDocs tab as LoadRDocs received it.
        /// </summary>
        public RDocsModel RDocsModel { get; set; }
        /// <summary>
        /// Set by LoadRDocs and only passed back through BackDocumentEvent.
        /// </summary>
        public int TabIndex { get; set; }

        string _authorizedReaders;
        /// <summary>
        /// Starts as RDocsModel.AuthorizedReaders, but edits here are not written back to the
        /// model; SendFunc reads this property, not the model's.
        /// </summary>
        public string AuthorizedReaders
        {
            get { return _authorizedReaders; }
            set
            {
                _authorizedReaders = value;
                OnPropertyChanged("AuthorizedReaders");
            }
        }

        bool _isTrackReadersChecked;
        public bool IsTrackReadersChecked
        {
            get { return _isTrackReadersChecked; }
            set
            {
                _isTrackReadersChecked = value;
                OnPropertyChanged("IsTrackReadersChecked");
            }
        }

        bool _isLimitReadersChecked;
        public bool IsLimitReadersChecked
        {
            get { return _isLimitReadersChecked; }
            set
            {
                _isLimitReadersChecked = value;
                OnPropertyChanged("IsLimitReadersChecked");
            }
        }

        Visibility _isTrackReadersYellowVisible = Visibility.Hidden;
        public Visibility IsTrackReadersYellowVisible
        {
            get { return _isTrackReadersYellowVisible; }
            set
            {
                _isTrackReadersYellowVisible = value;
                OnPropertyChanged("IsTrackReadersYellowVisible");
            }
        }

        Visibility _isTrackReadersMinusVisible = Visibility.Visible;
        public Visibility IsTrackReadersMinusVisible
        {
            get { return _isTrackReadersMinusVisible; }
            set
            {
                _isTrackReadersMinusVisible = value;
                OnPropertyChanged("IsTrackReadersMinusVisible");
            }
        }

        Visibility _isLimitBrownVisible = Visibility.Hidden;
        public Visibility IsLimitBrownVisible
        {
            get { return _isLimitBrownVisible; }
            set
            {
                _isLimitBrownVisible = value;
                OnPropertyChanged("IsLimitBrownVisible");
            }
        }

        Visibility _isLimitMinusVisible = Visibility.Visible;
        public Visibility IsLimitMinusVisible
        {
            get { return _isLimitMinusVisible; }
            set
            {
                _isLimitMinusVisible = value;
                OnPropertyChanged("IsLimitMinusVisible");
            }
        }

        Visibility _isAuthorizedReadersVisible = Visibility.Hidden;
        public Visibility IsAuthorizedReadersVisible
        {
            get { return _isAuthorizedReadersVisible; }
            set
            {
                _isAuthorizedReadersVisible = value;
                OnPropertyChanged("IsAuthorizedReadersVisible");
            }
        }

        bool _rDocCreateEnabled;
        /// <summary>
        /// True in create mode; the view shows the authorised readers box only then.
        /// </summary>
        public bool RDocCreateEnabled
        {
            get { return _rDocCreateEnabled; }
            set
            {
                _rDocCreateEnabled = value;
                OnPropertyChanged("RDocCreateEnabled");
                // SendButtonText is computed from this flag, so its change must be announced here
                // or the button keeps the old text.
                OnPropertyChanged("SendButtonText");
            }
        }

        /// <summary>
        /// The text of the page's Send/Create button.
        /// </summary>
        public string SendButtonText
        {
            get { return RDocCreateEnabled ? "Create" : "Send"; }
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
        /// values[0] is the documents page's RDocsModel; tabIndex is its tab (RAppType.RDocs).
        /// Starts with tracking and limiting off, as the view shows them.
        /// </summary>
        public void LoadRDocs(object[] values, int tabIndex)
        {
            App.Logger.Log(LogLevels.TRACE, "LoadRDocs is called for tab " + tabIndex, "RDocs.cs", "LoadRDocs");
            // A null values array, or a first element that is not an RDocsModel, gives an empty
            // model, so later reads of RDocsModel need no null check.
            RDocsModel = values?[0] as RDocsModel ?? new RDocsModel();
            TabIndex = tabIndex;
            // Fixes the mode for the page until the next load: true means create, false means
            // send.
            RDocCreateEnabled = RDocsModel.IsCreate;
            AuthorizedReaders = RDocsModel.AuthorizedReaders;
            // Resetting every option on each load makes a reused page start with tracking and
            // limiting off, the same as the backing fields' defaults.
            IsTrackReadersChecked = IsLimitReadersChecked = false;
            IsTrackReadersYellowVisible = IsLimitBrownVisible = IsAuthorizedReadersVisible = Visibility.Hidden;
            IsTrackReadersMinusVisible = IsLimitMinusVisible = Visibility.Visible;
            // Puts the button and progress bar back in their idle state, whatever a previous send
            // left behind.
            IsSendEnabled = true;
            ProgressBarVisibilty = Visibility.Hidden;
        }

        private void BackFunc(string parameter)
        {
            // Example: in create mode with TabIndex 3 this raises (2, 3).
            BackDocumentEvent?.Invoke(RDocCreateEnabled ? 2 : 1, TabIndex);
        }

        /// <summary>
        /// Checks the addresses, then off the UI thread shares each document: all files as one
        /// when they are not sent separately (and always when creating), else one per file. Send
        /// opens the confirmation; create opens it with the generated document to download.
        /// </summary>
        private void SendFunc(string parameter)
        {
            App.Logger.Log(LogLevels.TRACE, "SendFunc is called", "RDocs.cs", "SendFunc");
            var recipients = new List<string>();
            // Only send mode takes recipients from To; in create mode the list starts empty and
            // the To field is ignored.
            if (!RDocCreateEnabled)
            {
                if (string.IsNullOrWhiteSpace(RDocsModel.To))
                {
                    MessageBox.Show(Convert.ToString(App.MinoZoResource["PrintError_RecipientEmpty"]), "Warning");
                    return;
                }
                // HandleValidations gives IsValid and the parsed addresses in ListEmails; an
                // invalid result stops the whole send before anything is shared.
                var to = CommonHelper.HandleValidations(RDocsModel.To);
                if (!to.IsValid)
                {
                    MessageBox.Show(Convert.ToString(App.MinoZoResource["PrintError_InvalidEmail"]), "Warning");
                    return;
                }
                recipients.AddRange(to.ListEmails);
            }
            // Authorized readers are validated and added only when creating with Limit checked; in
            // send mode the box is not read even if Limit is checked.
            if (IsLimitReadersChecked && RDocCreateEnabled)
            {
                var readers = CommonHelper.HandleValidations(AuthorizedReaders ?? string.Empty);
                if (!readers.IsValid)
                {
                    MessageBox.Show(Convert.ToString(App.MinoZoResource["PrintError_InvalidEmail"]), "Warning");
                    return;
                }
                // An address is added only when the list does not already hold it, ignoring case.
                recipients.AddRange(readers.ListEmails.Where(r => !recipients.Contains(r, StringComparer.OrdinalIgnoreCase)));
            }
            // A null file list is treated as empty, and the copy is taken here on the UI thread
            // before the worker starts.
            var files = RDocsModel.FileInfo?.ToList() ?? new List<FileDetails>();
            // Each file becomes its own document only in send mode, with more than one file and
            // RbnRDocNoChecked false; otherwise all files go as one document. Example: three files
            // in send mode give three one-file documents, while the same files in create mode give
            // one document of three. With no files there is still one empty document.
            var documents = files.Count > 1 && !RDocCreateEnabled && !RDocsModel.RbnRDocNoChecked ? files.Select(f => new List<FileDetails> { f }).ToList() : new List<List<FileDetails>> { files };
            string type = RDocCreateEnabled ? "create" : "send";
            string email = App.RegistryService.GetUserEmail();
            // Limit wins over Track when both are checked; with neither checked the value is
            // TrackViews.
            string accessControl = IsLimitReadersChecked ? "LimitReaders" : IsTrackReadersChecked ? "TrackReaders" : "TrackViews";
            // The worker task writes these locals and the continuation reads them, and the
            // continuation only runs after the task has finished.
            bool status = false;
            string message = string.Empty;
            string fileNames = string.Empty;
            string rpd = string.Empty;
            // Disabling the button before the task starts keeps a second click from starting a
            // parallel share; the continuation turns it back on.
            IsSendEnabled = false;
            ProgressBarVisibilty = Visibility.Visible;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var names = new List<string>();
                    // Documents are shared one after another; the first failure ends the loop, and
                    // any documents shared before it stay shared.
                    foreach (var document in documents)
                    {
                        // Files sent together go under the common name when the page gave one.
                        string fileName = document.Count > 1 && !string.IsNullOrWhiteSpace(RDocsModel.RdocCommonFilesText) ? RDocsModel.RdocCommonFilesText : document.FirstOrDefault()?.FileName;
                        var request = new RDocsAPIModel
                        {
                            filename = fileName,
                            senderAddress = email,
                            documentOptions = new DocumentOptions
                            {
                                Recipients = recipients.Select(r => new Recipient { Email = r }).ToList(),
                                Subject = RDocsModel.Subject,
                                Message = RDocsModel.EmailBody,
                                Language = App.RegistryService.Language,
                                Source = "RApp",
                                AccessControl = accessControl
                            }
                        };
                        // The same recipients, subject, message and access control go with every
                        // document; type is the mode string, also passed on to
                        // OpenConfirmationEvent.
                        var response = App.RDocsAPIHelper.SendDocument(request, RDocsModel.Description, document.Select(f => f.FilePath), email, type);
                        if (response == null || response.isErrorResponse)
                        {
                            // A null response or an empty error text falls back to a generic
                            // message.
                            message = response == null || string.IsNullOrEmpty(response.errorMessage) ? "Error while sharing the document." : response.errorMessage;
                            App.Logger.Log(LogLevels.ERROR, message, "RDocs.cs", "SendFunc");
                            // Leaves the worker lambda with status still false, so the
                            // continuation shows this message.
                            return;
                        }
                        names.Add(response.documentDto.FileName);
                        // Overwritten for each document, so it keeps the last one's value; create
                        // mode always has exactly one document, so there it is that document's
                        // Rpd.
                        rpd = response.documentDto.Rpd ?? string.Empty;
                    }
                    // Example: documents returned as a.pdf and b.pdf give "a.pdf, b.pdf".
                    fileNames = string.Join(", ", names);
                    status = true;
                }
                catch (Exception ex)
                {
                    // The exception's text is appended so the warning shows the cause, and status
                    // stays false.
                    message = "Error while sharing the document. " + ex.Message;
                    App.Logger.Log(LogLevels.ERROR, ex, "RDocs.cs", "SendFunc");
                }
            }).ContinueWith(_ =>
            {
                // Runs whether the worker succeeded or not, because failures are caught inside it
                // and the continuation has no condition. It is scheduled on the UI context
                // captured when SendFunc ran, so bound properties and message boxes are touched on
                // the UI thread.
                ProgressBarVisibilty = Visibility.Hidden;
                IsSendEnabled = true;
                if (!status)
                {
                    MessageBox.Show(message, "Warning");
                }
                else if (RDocCreateEnabled)
                {
                    // The fourth argument carries the created document's Rpd for download.
                    OpenConfirmationEvent?.Invoke("Your RDocs document has been created.", "Download it and share it with its readers.", fileNames, rpd, type);
                }
                else
                {
                    // In send mode the recipients list holds only the To addresses, because
                    // authorized readers are added only when creating.
                    OpenConfirmationEvent?.Invoke("Your document has been sent through RDocs.", "Sent to " + string.Join(", ", recipients), fileNames, string.Empty, type);
                }
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
