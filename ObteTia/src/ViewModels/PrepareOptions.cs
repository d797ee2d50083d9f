/*
 * Backs a WPF page where the user reviews an envelope's subject, message and recipient rows before
 * sending the loaded files for signature. The host sets FileInfo, EnvelopeDetails, TemplateType
 * and SelectedTemplateID, then calls GetTemplateDetails, which fills the bound recipient
 * collection. For template and rule types that collection comes from the server roles; for the
 * tags type it starts with one blank signer row. The add, delete and sequence commands edit that
 * collection and renumber its Order values. PrintDocumentFunc validates the rows, sends a request
 * through App.RSignAPIHelper on a background task, and on success raises OpenConfirmationEvent on
 * the UI thread.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using ObteTia.PInvokeRestAPI.Models.RSign;
using ObteTia.Helpers;
using ObteTia.Models;
using ObteTia.Models.Enum;
using ObteTia.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using static ObteTia.Helpers.Constants;

namespace ObteTia.ViewModels
{
    class PrepareOptions : BaseViewModel
    {
        /// <summary>
        /// Raised after a successful send with the server message, the "Envelope code is ..." text,
        /// the prefill signing URL or an empty string, and then two empty strings.
        /// </summary>
        public delegate void OpenConfirmationDelegate(string value, string value2, string value3, string value4, string value5);
        public event OpenConfirmationDelegate OpenConfirmationEvent;
        public Action<bool> PrintSuccess;

        /// <summary>
        /// Snapshot of FileInfo.Count taken in GetTemplateDetails; PrintDocumentFunc checks this
        /// value against the maximum file count, so files added to FileInfo later are not counted
        /// until GetTemplateDetails runs again.
        /// </summary>
        private int FileCount;
        /// <summary>
        /// Running counter that gives each new recipient row its RowId; it is pre-incremented for
        /// each row created and is not reset in this class, so ids keep rising across reloads,
        /// starting at 1.
        /// </summary>
        private int RowId;


        public ObservableCollection<FileDetails> FileInfo { get; set; }

        /// <summary>
        /// Lookup from recipient type GUIDs to display names, filled once by BindRecipientSource in
        /// the constructor.
        /// </summary>
        private Dictionary<Guid, string> _recipientType;
        public Dictionary<Guid, string> RecipientType
        {
            get { return _recipientType; }
            set
            {
                _recipientType = value;
                OnPropertyChanged("RecipientType");
            }
        }

        Guid _selectedTemplateID;

        public KeyValuePair<Guid, string> _selectedItem { get; set; }
        public KeyValuePair<Guid, string> SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }
        /// <summary>
        /// Template or rule id sent as TemplateID in the template/rule request and shown in the
        /// load and send log and warning text.
        /// </summary>
        public Guid SelectedTemplateID
        {
            get { return _selectedTemplateID; }
            set
            {
                _selectedTemplateID = value;
                OnPropertyChanged("SelectedTemplateID");
            }
        }

        bool _signInSequence;
        public bool SignInSequence
        {
            get { return _signInSequence; }
            set
            {
                _signInSequence = value;
                OnPropertyChanged("SignInSequence");
            }
        }

        ObservableCollection<TemplateRecipientList> _templateRoleBasicInfo;
        public ObservableCollection<TemplateRecipientList> TemplateRoleBasicInfo
        {
            get { return _templateRoleBasicInfo; }
            set
            {
                _templateRoleBasicInfo = value;
                OnPropertyChanged("TemplateRoleBasicInfo");
            }
        }

        public string Subject { get; set; }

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
        public Uri HtmlUri
        {
            get { return _htmlUri; }
            set
            {
                _htmlUri = value;
                OnPropertyChanged("HtmlUri");
            }
        }

        /// <summary>
        /// Selects the load and send path: the tags type starts with one blank row and sends
        /// through SendEnvelopesFromTags, while template and rule types load server roles and send
        /// from PrintDocumentFunc.
        /// </summary>
        public string TemplateType { get; set; }

        public int PrintOptionChecked { get; set; }
        /// <summary>
        /// SignInSequenceChange reads this with .Value, so it needs a value before rows are
        /// renumbered in parallel mode.
        /// </summary>
        public bool? IsTemplateEditable { get; set; }

        private bool? _isOrderEditable;
        public bool? IsOrderEditable
        {
            get { return _isOrderEditable; }
            set
            {
                _isOrderEditable = value;
                OnPropertyChanged("IsOrderEditable");
            }
        }

        /// <summary>
        /// Made visible when a send task starts; the first continuation after that task hides it
        /// again on the UI thread.
        /// </summary>
        private Visibility _progressBarVisibilty;
        public Visibility ProgressBarVisibilty
        {
            get { return _progressBarVisibilty; }
            set
            {
                _progressBarVisibilty = value;
                OnPropertyChanged("ProgressBarVisibilty");
            }
        }
        /// <summary>
        /// Print and back are disabled at the start of PrintDocumentFunc and re-enabled on each
        /// validation failure or send error; after a successful send both stay disabled.
        /// </summary>
        private bool? _isPrintEnabled;
        public bool? IsPrintEnabled
        {
            get { return _isPrintEnabled; }
            set
            {
                _isPrintEnabled = value;
                OnPropertyChanged("IsPrintEnabled");
            }
        }
        private bool? _isBackEnabled;
        public bool? IsBackEnabled
        {
            get { return _isBackEnabled; }
            set
            {
                _isBackEnabled = value;
                OnPropertyChanged("IsBackEnabled");
            }
        }

        EnvelopeDetails _envelopeDetails;
        public EnvelopeDetails EnvelopeDetails
        {
            get { return _envelopeDetails; }
            set
            {
                _envelopeDetails = value;
                OnPropertyChanged("EnvelopeDetails");
            }
        }

        /// <summary>
        /// Each read creates a new command bound to BackTemplateFunc; the two add-recipient
        /// commands below follow the same pattern.
        /// </summary>
        public DelegateCommand<string> BackTemplateCommand
        {
            get { return new DelegateCommand<string>(BackTemplateFunc); }
        }
        public delegate void BackTemplateDelegate(string value);
        public event BackTemplateDelegate BackTemplateEvent;

        public DelegateCommand<string> AddRecipientCommand
        {
            get { return new DelegateCommand<string>(AddRecipientFunc); }
        }
        public DelegateCommand<string> AddMeRecipientCommand
        {
            get { return new DelegateCommand<string>(AddMeRecipientFunc); }
        }

        public ICommand SignInSequenceCommand { get; set; }
        public ICommand DeleteRecipientCommand { get; set; }
        public ICommand PrintDocumentCommand { get; set; }
        public ICommand RecipientTypeCommand { get; set; }
        /// <summary>
        /// Builds the recipient type lookup and wires the relay commands; TemplateRoleBasicInfo
        /// stays unset until GetTemplateDetails assigns it.
        /// </summary>
        public PrepareOptions()
        {
            BindRecipientSource();
            SignInSequenceCommand = new RelayCommand(SignInSequenceChange, canexecutemethod);
            DeleteRecipientCommand = new RelayCommand(DeleteRecipient, canexecutemethod);
            PrintDocumentCommand = new RelayCommand(PrintDocumentFunc, canexecutemethod);
            // Bound to the same handler as SignInSequenceCommand, so changing a row's type
            // renumbers all rows according to the current sequence mode.
            RecipientTypeCommand = new RelayCommand(SignInSequenceChange, canexecutemethod);
            ProgressBarVisibilty = Visibility.Hidden;
        }

        /// <summary>
        /// Loads the page state from EnvelopeDetails and must run after FileInfo, EnvelopeDetails
        /// and TemplateType are set. On any exception it logs the error, resets the page through
        /// DefaultPrepare (which disables printing) and shows a warning that names
        /// SelectedTemplateID.
        /// </summary>
        public void GetTemplateDetails()
        {
            App.Logger.Log(LogLevels.TRACE, "GetTemplateDetails is called", "PrepareOptions.cs", "GetTemplateDetails");
            try
            {
                IsPrintEnabled = true;
                IsBackEnabled = true;
                Subject = string.Empty;
                Body = string.Empty;
                SignInSequence = false;
                // A null FileInfo throws here and ends in the catch below.
                FileCount = FileInfo.Count;
                Subject = EnvelopeDetails != null && !string.IsNullOrEmpty(EnvelopeDetails.Subject) ? EnvelopeDetails.Subject : string.Empty;
                Body = EnvelopeDetails != null && !string.IsNullOrEmpty(EnvelopeDetails.Message) ? EnvelopeDetails.Message : string.Empty;

                // A null EnvelopeDetails throws here, which leads to the catch and DefaultPrepare
                // with Subject and Body left empty.
                SignInSequence = EnvelopeDetails.IsSequenceCheck;

                // Template and TemplateMaster take their editability from IsTemplateEditable; any
                // other non-tags type uses IsRuleEditable. The rows are then rebuilt from
                // EnvelopeDetails.RoleList, sorted by Order and then by creation time.
                if (TemplateType != Constants.TemplateOrRuleType.Tags)
                {
                    if (TemplateType == Constants.TemplateOrRuleType.Template || TemplateType == Constants.TemplateOrRuleType.TemplateMaster)
                    {
                        IsTemplateEditable = EnvelopeDetails.IsTemplateEditable;
                    }
                    else
                    {
                        IsTemplateEditable = EnvelopeDetails.IsRuleEditable;
                    }
                    TemplateRoleBasicInfo = FillTemplateRoles(EnvelopeDetails.RoleList);
                }
                else
                {
                    // Tags envelopes have no server roles, so the grid starts as a fresh
                    // collection holding one blank signer row from AddRecipientFunc.
                    // SignInSequence is already set above, so that row gets order 1 and is locked
                    // when sequencing is on.
                    IsTemplateEditable = true;
                    TemplateRoleBasicInfo = new ObservableCollection<TemplateRecipientList>();
                    if (TemplateRoleBasicInfo != null)
                    {
                        TemplateRoleBasicInfo.Clear();
                    }
                    AddRecipientFunc(string.Empty);
                }
                // Order cells follow template editability but are locked whenever sign-in-sequence
                // is on, because orders are then assigned automatically.
                IsOrderEditable = IsTemplateEditable;

                // The editor page path is built from the process's current working directory, so
                // it depends on that directory at call time; DefaultPrepare builds the same URI.
                HtmlUri = new Uri(string.Format(@"file:///{0}/Content/Editor.html", Directory.GetCurrentDirectory()));

                if (SignInSequence)
                {
                    IsOrderEditable = false;
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "PrepareOptions.cs", "GetTemplateDetails");
                DefaultPrepare();
                MessageBox.Show(string.Format("Error occured while loading Template/Rule details {0}", SelectedTemplateID), "Warning");
            }
        }
        /// <summary>
        /// Fallback after a load failure: empties the text fields, points the editor at the same
        /// local page, disables printing and editing and clears any existing rows. IsBackEnabled is
        /// left as it was, so the user can still go back.
        /// </summary>
        private void DefaultPrepare()
        {
            Body = string.Empty;
            Subject = string.Empty;
            HtmlUri = new Uri(string.Format(@"file:///{0}/Content/Editor.html", Directory.GetCurrentDirectory()));
            IsPrintEnabled = false;
            SignInSequence = false;
            IsOrderEditable = false;
            IsTemplateEditable = false;
            if (TemplateRoleBasicInfo != null)
            {
                TemplateRoleBasicInfo.Clear();
            }

        }

        /// <summary>
        /// Shared can-execute check for the relay commands: true for any non-null parameter,
        /// whatever its value.
        /// </summary>
        private bool canexecutemethod(object parameter)
        {
            return parameter != null ? true : false;
        }

        /// <summary>
        /// Renumbers TemplateRoleBasicInfo in place. The parameter is ignored; the current
        /// SignInSequence value decides the mode. Errors are logged and swallowed, which can leave
        /// some rows updated and others not.
        /// </summary>
        public void SignInSequenceChange(object parameter)
        {
            App.Logger.Log(LogLevels.TRACE, "SignInSequenceChange is called", "PrepareOptions.cs", "SignInSequenceChange");
            try
            {
                // Sequential mode: signers get 1, 2, 3 and so on in list order, non-signers get 0,
                // and every row's order cell is locked. Example: Signer, CC, Signer gives orders
                // 1, 0, 2.
                if (SignInSequence)
                {
                    int order = 1;
                    foreach (var item in TemplateRoleBasicInfo)
                    {
                        if (item.RecipientTypeID == RecipientTypes.Signer)
                        {
                            item.Order = order++;
                            item.IsRowEnable = false;
                        }
                        else
                        {
                            item.Order = 0;
                            item.IsRowEnable = false;
                        }
                    }
                }
                else
                {
                    // Parallel mode: each signer gets order 1 and is editable only when the
                    // template is editable, while non-signers stay at 0 and locked. Reading
                    // IsTemplateEditable.Value throws when it is null, and the catch logs that.
                    foreach (var item in TemplateRoleBasicInfo)
                    {
                        if (item.RecipientTypeID == RecipientTypes.Signer)
                        {
                            item.Order = 1;
                            item.IsRowEnable = IsTemplateEditable.Value ? true : false;
                        }
                        else
                        {
                            item.Order = 0;
                            item.IsRowEnable = false;
                        }
                    }
                }
                OnPropertyChanged("TemplateRecipientList");
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "PrepareOptions.cs", "SignInSequenceChange");
            }

        }
        /// <summary>
        /// Builds a three-entry lookup keyed by the Signer, CC and Prefill constants.
        /// </summary>
        private void BindRecipientSource()
        {
            Dictionary<Guid, string> recipientTypes = new Dictionary<Guid, string>();
            recipientTypes.Add(RecipientTypes.Signer, "Signer");
            recipientTypes.Add(RecipientTypes.CC, "CC");
            recipientTypes.Add(RecipientTypes.Prefill, "Prefill");
            RecipientType = recipientTypes;
        }

        /// <summary>
        /// Validates the rows in a fixed order and stops at the first failure, showing a warning
        /// from App.MinoZoResource and re-enabling print and back. Rows that pass go to the
        /// template/rule send on a background task or, for the tags type, through subject and body
        /// checks to SendEnvelopesFromTags. The outer catch only sees exceptions on the calling
        /// thread; failures inside the task are handled by the task's own catch blocks.
        /// </summary>
        private void PrintDocumentFunc(object parameter)
        {
            IsPrintEnabled = false;
            IsBackEnabled = false;
            App.Logger.Log(LogLevels.TRACE, string.Format("PrintDocumentFunc is called for {0}", SelectedTemplateID), "PrepareOptions.cs", "PrintDocumentFunc");
            try
            {
                // At least one signer row is required; CheckSignerExists returns a count, so this
                // tests for zero.
                if (CheckSignerExists(Constants.RecipientTypes.Signer) == 0)
                {
                    IsPrintEnabled = true;
                    IsBackEnabled = true;
                    MessageBox.Show(Convert.ToString(App.MinoZoResource["PrintError_OneSigner"]), "Warning");
                    return;
                }
                // More than one prefill row is rejected; zero or one passes.
                if (CheckSignerExists(Constants.RecipientTypes.Prefill) > 1)
                {
                    IsPrintEnabled = true;
                    IsBackEnabled = true;
                    MessageBox.Show(Convert.ToString(App.MinoZoResource["PrintError_OnePrefill"]), "Warning");
                    return;
                }
                // FileCount is the snapshot taken in GetTemplateDetails, compared with the shared
                // maximum.
                if (FileCount > Constants.MaxFileCount.MaximumFilesCount)
                {
                    IsPrintEnabled = true;
                    IsBackEnabled = true;
                    MessageBox.Show(Convert.ToString(App.MinoZoResource["PrintError_MoreThan100Files"]), "Warning");
                    return;
                }
                // Every row needs both an email and a name. This check also ensures the non-empty
                // emails that CheckMultipleSigner trims further down.
                if (TemplateRoleBasicInfo.Any(tr => string.IsNullOrEmpty(tr.RecipientEmail)) || TemplateRoleBasicInfo.Any(tr => string.IsNullOrEmpty(tr.RecipientName)))
                {
                    IsPrintEnabled = true;
                    IsBackEnabled = true;
                    MessageBox.Show(Convert.ToString(App.MinoZoResource["PrintError_RecipientEmpty"]), "Warning");
                    return;
                }
                // Each email must pass CommonHelper.IsEmail; one failing row blocks the send.
                if (TemplateRoleBasicInfo.Any(tr => !CommonHelper.IsEmail(tr.RecipientEmail)))
                {
                    IsPrintEnabled = true;
                    IsBackEnabled = true;
                    MessageBox.Show(Convert.ToString(App.MinoZoResource["PrintError_InvalidEmail"]), "Warning");
                    return;
                }
                // Duplicate signer emails are rejected only in parallel mode; with
                // sign-in-sequence on, the same address may appear in several signer rows.
                if (!SignInSequence)
                {
                    if (CheckMultipleSigner(Constants.RecipientTypes.Signer))
                    {
                        IsPrintEnabled = true;
                        IsBackEnabled = true;
                        MessageBox.Show(Convert.ToString(App.MinoZoResource["PrintError_SameSigner"]), "Warning");
                        return;
                    }
                }
                // CheckSequenceOrder shows its own warning and re-enables the buttons, so
                // returning is all that is needed here.
                if (!CheckSequenceOrder())
                {
                    return;
                }

                // Template and rule types are sent from here. The task body assigns status,
                // message, secondMessage and PrefillRecipient, and the continuations read them
                // after the task finishes.
                if (TemplateType != Constants.TemplateOrRuleType.Tags)
                {
                    bool status = false;
                    string message = string.Empty;
                    string secondMessage = string.Empty;
                    ProgressBarVisibilty = Visibility.Visible;
                    // On a non-OK response the body cancels this source. The
                    // OperationCanceledException thrown next is caught by the body's own catch,
                    // and the token also cancels the confirmation continuation that was given it.
                    CancellationTokenSource tokenSendSource = new CancellationTokenSource();
                    CancellationToken token = tokenSendSource.Token;
                    string PrefillUrl = string.Empty;

                    // Starts as an empty object and is replaced by the first "Prefill" recipient
                    // in the response, or by null when there is none; the continuation checks for
                    // both before using a signing URL.
                    APIRecipientList PrefillRecipient = new APIRecipientList();
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            TemplateDataRequest templateDataRequest = new TemplateDataRequest();
                            List<APIEnvelopeDocumentRequest> apiEnvelopeDocumentRequestList = new List<APIEnvelopeDocumentRequest>();
                            templateDataRequest.TemplateID = SelectedTemplateID;
                            templateDataRequest.Subject = Subject;
                            templateDataRequest.Body = Body;
                            templateDataRequest.AuthToken = App.RegistryService.GetEncryptedToken();
                            templateDataRequest.CreatedSource = Constants.CreatedSource.RApp;

                            // Overload resolution picks the List<TemplateRecipientList> overload,
                            // which copies the rows into request roles without clearing the bound
                            // collection.
                            templateDataRequest.TemplateRoleRecipientMapping = FillTemplateRoles(TemplateRoleBasicInfo.ToList());

                            // Collects the signer orders so IsSequential can decide whether they
                            // form a sequence even when the box is off; Order.Value throws for a
                            // signer row with no order.
                            var templateSequences = new List<int>();
                            foreach (var item in templateDataRequest.TemplateRoleRecipientMapping)
                            {
                                if (item.RecipientTypeID == RecipientTypes.Signer)
                                {
                                    templateSequences.Add(item.Order.Value);
                                }
                            }
                            // Example: with the box off, signer orders 1 and 2 give true, while
                            // two signers both at 1, or a single signer, give false.
                            templateDataRequest.IsSequenceCheck = SignInSequence ? SignInSequence : IsSequential(templateSequences);
                            templateDataRequest.SignInSequence = templateDataRequest.IsSequenceCheck;
                            templateDataRequest.AppKey = string.Empty;

                            foreach (var fileItem in FileInfo)
                            {
                                // Each file is read whole from its path and base64-encoded; a
                                // missing or unreadable file throws into the general catch.
                                // IsNewDocumentUpload is false for Rule and MasterRule and true
                                // for the other types.
                                var base64Data = Convert.ToBase64String(File.ReadAllBytes(fileItem.FilePath));
                                apiEnvelopeDocumentRequestList.Add(new APIEnvelopeDocumentRequest
                                {
                                    Name = fileItem.FileName,
                                    DocumentBase64Data = base64Data,
                                    IsNewDocumentUpload =TemplateType != Constants.TemplateOrRuleType.Rule && TemplateType != Constants.TemplateOrRuleType.MasterRule,
                                    IsUploadBefore = false
                                });
                            }

                            templateDataRequest.Documents = apiEnvelopeDocumentRequestList;
                            var VersionString = GetAssemblyVersion();

                            // Synchronous call made on the background thread; VersionString is the
                            // "v"-prefixed assembly version.
                            var templatedataresponse = App.RSignAPIHelper.SendEnvelopeFromTemplateOrRule(templateDataRequest, TemplateType, VersionString);
                            App.Logger.Log(LogLevels.TRACE, templatedataresponse.StatusCode.ToString(), "PrepareOptions.cs", "PrintDocumentFunc");

                            if (templatedataresponse.StatusCode != HttpStatusCode.OK)
                            {
                                message = string.IsNullOrEmpty(templatedataresponse.Message) ? "Error while sending the envelope." : templatedataresponse.Message;
                                status = false;
                                App.Logger.Log(LogLevels.ERROR, message, "PrepareOptions.cs", "PrintDocumentFunc");
                                // Cancelling and then throwing moves control to the
                                // OperationCanceledException catch with status still false;
                                // message keeps the server text for the log line written there.
                                tokenSendSource.Cancel();
                                if (token.IsCancellationRequested)
                                {
                                    token.ThrowIfCancellationRequested();
                                }
                            }
                            else
                            {
                                status = true;
                                // A success response without a prefill recipient leaves
                                // PrefillRecipient null. The full line with the envelope code is
                                // logged, then split into message and secondMessage for the
                                // confirmation.
                                PrefillRecipient = templatedataresponse.RecipientList.FirstOrDefault(x => x.Type == "Prefill");
                                message = string.Format("{0} Envelope code is {1}", templatedataresponse.Message, templatedataresponse.EnvelopeCode);
                                App.Logger.Log(LogLevels.TRACE, message, "PrepareOptions.cs", "PrintDocumentFunc");
                                message = templatedataresponse.Message;
                                secondMessage = "Envelope code is " + templatedataresponse.EnvelopeCode;
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // Runs on the worker thread after a non-OK response: it re-enables the
                            // buttons and shows a fixed warning, and no confirmation follows.
                            IsPrintEnabled = true;
                            IsBackEnabled = true;
                            App.Logger.Log(LogLevels.TRACE,
                                "Error while sending the envelope. " + message,
                                "PrepareOption.cs", "PrintDocumentFunc", 416);

                            MessageBox.Show(
                                "Error while sending the envelope.",
                                "Warning");
                        }
                        catch (Exception ex)
                        {
                            // Any other failure while building or sending the request, such as a
                            // file read error, re-enables the buttons and shows the exception
                            // text.
                            IsPrintEnabled = true;
                            IsBackEnabled = true;
                            status = false;
                            App.Logger.Log(LogLevels.TRACE,
                                "Error while sending the envelope. " + ex.Message.ToString(),
                                "PrepareOption.cs", "PrintDocumentFunc", 422);

                            MessageBox.Show(
                                "Error while sending the envelope. " + ex.Message.ToString(),
                                "Warning");
                        }
                        finally
                        {
                            // The source is disposed when the body ends, before either
                            // continuation runs.
                            tokenSendSource.Dispose();
                        }
                    }, token).ContinueWith(_ =>
                    {
                        // Runs on the UI thread whatever the outcome, because it has no token and
                        // no condition, and hides the progress bar.
                        ProgressBarVisibilty = Visibility.Hidden;
                        return ProgressBarVisibilty;
                    }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext())
                    .ContinueWith((prev) =>
                    {
                        // Runs on the UI thread unless the token was cancelled, and raises the
                        // confirmation only when status is true; with no subscriber the event call
                        // would throw inside this continuation.
                        if (status)
                        {
                            if (PrefillRecipient != null && !string.IsNullOrEmpty(PrefillRecipient.SigningUrl))
                            {
                                PrefillUrl = PrefillRecipient.SigningUrl;
                            }
                            // Arguments: server message, envelope code line, prefill signing URL
                            // or an empty string, then two empty strings.
                            OpenConfirmationEvent(message, secondMessage,
                              PrefillUrl, string.Empty, string.Empty);
                        }
                    }, token, TaskContinuationOptions.NotOnCanceled, TaskScheduler.FromCurrentSynchronizationContext());
                }
                else
                {
                    // The tags path also requires a subject and a body before sending.
                    if (string.IsNullOrEmpty(Subject))
                    {
                        IsPrintEnabled = true;
                        IsBackEnabled = true;
                        MessageBox.Show(Convert.ToString(App.MinoZoResource["PrintError_Subject"]), "Warning");
                        return;
                    }
                    if (string.IsNullOrEmpty(Body))
                    {
                        IsPrintEnabled = true;
                        IsBackEnabled = true;
                        MessageBox.Show(Convert.ToString(App.MinoZoResource["PrintError_Body"]), "Warning");
                        return;
                    }
                    SendEnvelopesFromTags();
                }
            }
            catch (Exception ex)
            {
                // Reached for exceptions on the calling thread, such as a null
                // TemplateRoleBasicInfo during validation. Unlike a validation failure, this path
                // leaves printing disabled and only back enabled.
                ProgressBarVisibilty = Visibility.Hidden;
                IsPrintEnabled = false;
                IsBackEnabled = true;
                App.Logger.Log(LogLevels.ERROR, ex.ToString(), "PrepareOptions.cs", "PrintDocumentFunc");
                MessageBox.Show("Error while sending the envelope.", "Warning");
            }
        }

        /// <summary>
        /// Raises BackTemplateEvent with the current TemplateType and ignores the string parameter;
        /// with no subscriber, the resulting NullReferenceException is logged and swallowed.
        /// </summary>
        private void BackTemplateFunc(string t)
        {
            App.Logger.Log(LogLevels.TRACE, "BackTemplateFunc is called", "PrepareOptions.cs", "BackTemplateFunc");
            try
            {
                BackTemplateEvent(TemplateType);
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "PrepareOptions.cs", "BackTemplateFunc");
            }
        }

        /// <summary>
        /// Appends a blank signer row marked "A". With sign-in-sequence on, the row takes the order
        /// after the current maximum and is locked; otherwise it gets order 1 and is editable.
        /// Example: orders 1, 0, 2 with the box on give the new row order 3.
        /// </summary>
        private void AddRecipientFunc(string t)
        {
            App.Logger.Log(LogLevels.TRACE, "AddRecipientFunc is called", "PrepareOptions.cs", "AddRecipientFunc");
            try
            {
                int order = 1;
                if (SignInSequence && TemplateRoleBasicInfo.Count > 0)
                {
                    order = TemplateRoleBasicInfo.Max(s => s.Order.Value) + 1;
                }
                TemplateRoleBasicInfo.Add(new TemplateRecipientList()
                {
                    RowId = ++this.RowId,
                    RecipientTypeID = RecipientTypes.Signer,
                    ActionStatus = "A",
                    Order = order,
                    IsRowEnable = SignInSequence ? false : true,
                    RoleID = Guid.Empty
                });
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "PrepareOptions.cs", "AddRecipientFunc");
            }
        }
        /// <summary>
        /// Works like AddRecipientFunc, but fills the new row with the user email and name from
        /// App.RegistryService.
        /// </summary>
        private void AddMeRecipientFunc(string param)
        {
            App.Logger.Log(LogLevels.TRACE, "AddMeRecipientFunc is called", "PrepareOptions.cs", "AddMeRecipientFunc");
            try
            {
                int order = 1;
                if (SignInSequence && TemplateRoleBasicInfo.Count > 0)
                {
                    order = TemplateRoleBasicInfo.Max(s => s.Order.Value) + 1;
                }
                TemplateRoleBasicInfo.Add(new TemplateRecipientList()
                {
                    RowId = ++this.RowId,
                    RecipientEmail = App.RegistryService.UserEmail,
                    RecipientName = App.RegistryService.Username,
                    RecipientTypeID = RecipientTypes.Signer,
                    ActionStatus = "A",
                    Order = order,
                    IsRowEnable = SignInSequence ? false : true,
                    RoleID = Guid.Empty
                });
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "PrepareOptions.cs", "AddMeRecipientFunc");
            }
        }

        /// <summary>
        /// Removes the given row and, when rows remain, renumbers them through
        /// SignInSequenceChange; the boolean passed there is ignored. A null item throws
        /// ArgumentNullException, which is caught and logged, so nothing changes. A non-row item
        /// becomes null after the cast, so Remove finds nothing.
        /// </summary>
        private void DeleteRecipient(object item)
        {
            App.Logger.Log(LogLevels.TRACE, "DeleteRecipient is called", "PrepareOptions.cs", "DeleteRecipient");
            try
            {
                if (item == null)
                {
                    throw new ArgumentNullException("item");
                }
                var recipient = item as TemplateRecipientList;
                this.TemplateRoleBasicInfo.Remove(recipient);

                if (this.TemplateRoleBasicInfo.Count > 0)
                {
                    SignInSequenceChange(SignInSequence);
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "PrepareOptions.cs", "DeleteRecipient");
            }
        }
        /// <summary>
        /// Counts the rows whose type equals the given GUID; PrintDocumentFunc uses it for both
        /// signers and prefills.
        /// </summary>
        private int CheckSignerExists(Guid RecipientType)
        {
            int SignerExists = 0;
            foreach (var tr in TemplateRoleBasicInfo)
            {
                if (tr.RecipientTypeID == RecipientType)
                {
                    SignerExists++;
                }
            }
            return SignerExists;
        }
        /// <summary>
        /// Groups signer rows by trimmed email using case-sensitive string equality, so surrounding
        /// spaces do not hide a duplicate but different letter case does. Returns true when any
        /// address appears more than once.
        /// </summary>
        private bool CheckMultipleSigner(Guid RecipientType)
        {
            bool isDupicateSigner = false;
            var listOfSigner = TemplateRoleBasicInfo.Where(x => x.RecipientTypeID == RecipientType).ToList();
            var results = listOfSigner.GroupBy(x => x.RecipientEmail.Trim()).Where(g => g.Count() > 1)
                            .Select(y => new { Email = y.Key, Counter = y.Count() })
                            .ToList();
            if (results.Count > 0)
            {
                isDupicateSigner = results.Any(x => x.Counter > 1);
            }
            return isDupicateSigner;
        }
        /// <summary>
        /// Converts server role details into bound rows sorted by Order and then CreatedDateTime,
        /// and clears the current TemplateRoleBasicInfo first as a side effect. Rows are marked "U"
        /// and get fresh RowIds, and only signer rows are editable. On an exception it logs and
        /// returns the rows built so far.
        /// </summary>
        private ObservableCollection<TemplateRecipientList> FillTemplateRoles(List<RoleDetails> apiRoleDetails)
        {
            ObservableCollection<TemplateRecipientList> ucRoles = new ObservableCollection<TemplateRecipientList>();
            try
            {
                if (TemplateRoleBasicInfo != null)
                {
                    TemplateRoleBasicInfo.Clear();
                }
                foreach (var item in apiRoleDetails.OrderBy(o => o.Order).ThenBy(o => o.CreatedDateTime).ToList())
                {
                    TemplateRecipientList obj = new TemplateRecipientList();
                    obj.RoleID = item.ID;
                    obj.TemplateID = item.TemplateID;
                    obj.RecipientTypeID = item.RoleTypeID;
                    obj.RoleName = item.RoleName;
                    // Prefill roles get the signed-in user's name plus "(P)" and the user's email,
                    // with prefill editing turned off. Other roles fall back to the role name when
                    // no recipient name is given, and to an empty email.
                    if (item.RoleTypeID == RecipientTypes.Prefill)
                    {
                        obj.RecipientName = App.RegistryService.GetUsername() + "(P)";
                        obj.RecipientEmail = App.RegistryService.GetUserEmail();
                        obj.IsPrefillEnabled = false;
                    }
                    else
                    {
                        obj.RecipientName = !string.IsNullOrEmpty(item.RecipientName) ? item.RecipientName : item.RoleName;
                        obj.IsPrefillEnabled = true;
                        obj.RecipientEmail = !string.IsNullOrEmpty(item.EmailAddress) ? item.EmailAddress : string.Empty;
                    }
                    obj.Order = item.Order;
                    obj.ActionStatus = "U";
                    obj.CreatedDateTime = item.CreatedDateTime;
                    obj.IsRowEnable = item.RoleTypeID == RecipientTypes.Signer ? true : false;
                    obj.RowId = ++RowId;
                    ucRoles.Add(obj);
                }
                return ucRoles;
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "PrepareOptions.cs", "FillTemplateRoles");
                return ucRoles;
            }
        }
        /// <summary>
        /// Maps bound rows back into TemplateRoleBasicInfo objects for the send request, stamping
        /// CreatedDateTime with the current local time rather than the row's stored value. Returns
        /// the partial list on error.
        /// </summary>
        private List<TemplateRoleBasicInfo> FillTemplateRoles(List<TemplateRecipientList> apiRoleDetails)
        {
            List<TemplateRoleBasicInfo> ucRoles = new List<TemplateRoleBasicInfo>();
            try
            {
                foreach (var item in apiRoleDetails)
                {
                    TemplateRoleBasicInfo obj = new TemplateRoleBasicInfo();
                    obj.RoleID = item.RoleID;
                    obj.TemplateID = item.TemplateID;
                    obj.RecipientTypeID = item.RecipientTypeID;
                    obj.RoleName = item.RoleName;
                    obj.RecipientName = item.RecipientName;
                    obj.RecipientEmail = item.RecipientEmail;
                    obj.Order = item.Order;
                    obj.RoleType = item.RoleType;
                    obj.CreatedDateTime = DateTime.Now;
                    ucRoles.Add(obj);
                }
                return ucRoles;
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "PrepareOptions.cs", "FillTemplateRoles");
                return ucRoles;
            }
        }
        /// <summary>
        /// Checks the distinct Order values of all rows, including CC and prefill rows at 0: an
        /// order 1 must exist and the distinct values must be consecutive. On failure it shows its
        /// own warning and re-enables the buttons.
        /// </summary>
        private bool CheckSequenceOrder()
        {
            bool isProceed = true;
            var routingOrder = TemplateRoleBasicInfo.OrderBy(o => o.Order).Select(o => o.Order).Distinct().ToList();
            isProceed = routingOrder.Any(x => x == 1);
            if (!isProceed)
            {
                IsPrintEnabled = true;
                IsBackEnabled = true;
                MessageBox.Show(Convert.ToString(App.MinoZoResource["PrintError_FirstSequenceOrder"]), "Warning");
                return isProceed;
            }
            // Subtracting each value's index yields a single constant for a gap-free run. Example:
            // [0, 1, 2] gives 0, 0, 0 and passes; [1, 3] gives 1, 2 and fails.
            isProceed = routingOrder.Select((i, j) => i - j).Distinct().Skip(1).Any() ? false : true;
            if (!isProceed)
            {
                IsPrintEnabled = true;
                IsBackEnabled = true;
                MessageBox.Show(Convert.ToString(App.MinoZoResource["PrintError_SequenceOrder"]), "Warning");
                return isProceed;
            }

            return isProceed;
        }

        /// <summary>
        /// Uses the same task, cancellation and continuation pattern as the template path in
        /// PrintDocumentFunc, but builds an APIEnvelopeRequest with one recipient per row and calls
        /// SendEnvelopeFromTags.
        /// </summary>
        private void SendEnvelopesFromTags()
        {
            bool status = false;
            string message = string.Empty;
            string secondMessage = string.Empty;
            ProgressBarVisibilty = Visibility.Visible;
            CancellationTokenSource tokenSendSource = new CancellationTokenSource();
            CancellationToken token = tokenSendSource.Token;
            string PrefillUrl = string.Empty;

            APIRecipientList PrefillRecipient = new APIRecipientList();
            Task.Factory.StartNew(() =>
            {
                try
                {
                    APIEnvelopeRequest sendtagsrequest = new APIEnvelopeRequest();
                    List<APIEnvelopeDocumentRequest> apiEnvelopeDocumentRequestList = new List<APIEnvelopeDocumentRequest>();
                    sendtagsrequest.Subject = Subject;
                    sendtagsrequest.Body = Body;
                    sendtagsrequest.AuthToken = App.RegistryService.GetEncryptedToken();
                    sendtagsrequest.CreatedSource = Constants.CreatedSource.RApp;
                    // Recipients are mapped from a snapshot of the rows taken on the worker
                    // thread, and each recipient gets its own placeholder control list.
                    sendtagsrequest.Recipients = FillTemplateRolesForTags(TemplateRoleBasicInfo.ToList());
                    sendtagsrequest.AppKey = string.Empty;
                    var templateSequences = new List<int>();
                    foreach (var item in TemplateRoleBasicInfo.ToList())
                    {
                        if (item.RecipientTypeID == RecipientTypes.Signer)
                        {
                            templateSequences.Add(item.Order.Value);
                        }
                    }

                    // Same rule as the template path: true when the box is on, otherwise true only
                    // when two or more signer orders form a consecutive run.
                    sendtagsrequest.IsSequenceCheck = SignInSequence ? SignInSequence : IsSequential(templateSequences);
                    sendtagsrequest.IsSequence = sendtagsrequest.IsSequenceCheck;
                    foreach (var fileItem in FileInfo)
                    {
                        var base64Data = Convert.ToBase64String(File.ReadAllBytes(fileItem.FilePath));
                        apiEnvelopeDocumentRequestList.Add(new APIEnvelopeDocumentRequest
                        {
                            Name = fileItem.FileName,
                            DocumentBase64Data = base64Data
                        });
                    }
                    sendtagsrequest.Documents = apiEnvelopeDocumentRequestList;
                    var versionString = GetAssemblyVersion();
                    var sendtagsresponse = App.RSignAPIHelper.SendEnvelopeFromTags(sendtagsrequest, versionString);

                    App.Logger.Log(LogLevels.ERROR, sendtagsresponse.StatusCode.ToString(), "PrepareOptions.cs", "SendEnvelopesFromTags");
                    // Here the status code is compared with the number 200, and on success the
                    // envelope data is read from Data.
                    if (sendtagsresponse.StatusCode != 200)
                    {
                        message = string.IsNullOrEmpty(sendtagsresponse.Message) ? "Error while sending the envelope." : sendtagsresponse.Message;
                        status = false;
                        App.Logger.Log(LogLevels.ERROR, message, "PrepareOptions.cs", "SendEnvelopesFromTags");
                        // As in the template path, cancelling moves control to the
                        // OperationCanceledException catch and stops the confirmation
                        // continuation; here the warning also includes the server message.
                        tokenSendSource.Cancel();

                        if (token.IsCancellationRequested)
                        {
                            token.ThrowIfCancellationRequested();
                        }
                    }
                    else
                    {
                        status = true;
                        // On success, status, the first prefill recipient and the split message
                        // lines are set for the UI-thread continuation.
                        PrefillRecipient = sendtagsresponse.Data.RecipientList.FirstOrDefault(x => x.Type == "Prefill");
                        message = string.Format("{0} Envelope code is {1}", sendtagsresponse.Message, sendtagsresponse.Data.EnvelopeCode);
                        App.Logger.Log(LogLevels.TRACE, message, "PrepareOptions.cs", "SendEnvelopesFromTags");
                        message = sendtagsresponse.Message;
                        secondMessage = "Envelope code is " + sendtagsresponse.Data.EnvelopeCode;
                    }
                }
                catch (OperationCanceledException)
                {
                    IsPrintEnabled = true;
                    IsBackEnabled = true;
                    App.Logger.Log(LogLevels.TRACE,
                        "Error while sending the envelope. " + message,
                        "PrepareOption.cs", "SendEnvelopesFromTags", 737);

                    MessageBox.Show(
                        "Error while sending the envelope. " + message,
                        "Warning");
                }
                catch (Exception ex)
                {
                    IsPrintEnabled = true;
                    IsBackEnabled = true;
                    status = false;
                    App.Logger.Log(LogLevels.TRACE,
                        "Error while sending the envelope. " + ex.Message.ToString(),
                        "PrepareOption.cs", "SendEnvelopesFromTags", 743);

                    MessageBox.Show(
                        "Error while sending the envelope. " + ex.Message.ToString(),
                        "Warning");
                }
                finally
                {
                    tokenSendSource.Dispose();
                }
            }, token).ContinueWith(_ =>
            {
                // Hides the progress bar on the UI thread after the task ends, whatever its
                // outcome.
                ProgressBarVisibilty = Visibility.Hidden;
                return ProgressBarVisibilty;
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext())
            .ContinueWith((prev) =>
            {
                if (status)
                {
                    if (PrefillRecipient != null && !string.IsNullOrEmpty(PrefillRecipient.SigningUrl))
                    {
                        PrefillUrl = PrefillRecipient.SigningUrl;
                    }
                    OpenConfirmationEvent(message, secondMessage,
                      PrefillUrl, string.Empty, string.Empty);
                }
            }, token, TaskContinuationOptions.NotOnCanceled, TaskScheduler.FromCurrentSynchronizationContext());
        }
        /// <summary>
        /// Maps rows to tag-send recipients: the CC and Signer GUIDs map to their names, and any
        /// other type falls through to prefill. Each recipient gets a separate list from
        /// GetListofControls. Returns the partial list on error.
        /// </summary>
        private List<APIEnvelopeRecipientRequest> FillTemplateRolesForTags(List<TemplateRecipientList> apiRoleDetails)
        {
            List<APIEnvelopeRecipientRequest> ucRoles = new List<APIEnvelopeRecipientRequest>();
            try
            {
                foreach (var item in apiRoleDetails)
                {
                    APIEnvelopeRecipientRequest obj = new APIEnvelopeRecipientRequest();
                    obj.Name = item.RecipientName;
                    obj.Email = item.RecipientEmail;
                    obj.Order = item.Order;
                    obj.Controls = GetListofControls();
                    obj.RecipientType = item.RecipientTypeID == RecipientTypes.CC ? RecipientName.cc : item.RecipientTypeID == RecipientTypes.Signer ? RecipientName.signer : RecipientName.prefill;

                    ucRoles.Add(obj);
                }
                return ucRoles;
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "PrepareOptions.cs", "FillTemplateRolesForTags");
                return ucRoles;
            }
        }
        /// <summary>
        /// Returns a new one-item list holding a control with empty text fields and the read-only
        /// and required flags set to false.
        /// </summary>
        private List<APIControlRequest> GetListofControls()
        {
            List<APIControlRequest> apiControlRequestList = new List<APIControlRequest>();

            try
            {
                    APIControlRequest apiControlRequest = new APIControlRequest();
                    apiControlRequest.Name = "";
                    apiControlRequest.Tag = "";
                    apiControlRequest.ControlValue = "";
                    apiControlRequest.SignatureControlValue = "";
                    apiControlRequest.IsReadOnly = false;
                    apiControlRequest.IsRequired = false;
                    apiControlRequest.LabelText = "";

                    apiControlRequestList.Add(apiControlRequest);

                return apiControlRequestList;
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "PrepareOptions.cs", "GetListofControls");
                return apiControlRequestList;
            }
        }

        /// <summary>
        /// True only when there are at least two values and together they cover every integer from
        /// the minimum to minimum + count - 1. Example: [2, 1, 3] covers 1..3 with nothing missing,
        /// so true; [1, 1] and [1, 3] both miss 2, so false; a single value gives false.
        /// </summary>
        private bool IsSequential(List<int> order)
        {
            bool isSequential = false;
            if (order.Count > 1)
            {
                var start = order.Min();
                var length = order.Count;
                var missing = Enumerable.Range(start, length).Except(order).ToList();
                if (missing.Count == 0)
                {
                    isSequential = true;
                }
            }
            return isSequential;
        }

        public string GetAssemblyVersion()
        {
            string displayableVersion = $"v{System.Reflection.Assembly.GetExecutingAssembly().GetName().Version}";
            var VersionInfo = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            return displayableVersion;
        }
    }
}
