using BradeLix.PInvokeRestAPI.Helpers;
using BradeLix.PInvokeRestAPI.Models.RDocs;
using Newtonsoft.Json;
using ObteTia.Helpers;
using ObteTia.Models;
using ObteTia.Models.Enum;
using ObteTia.Models.RDocs;
using ObteTia.PInvokeRestAPI.Models.RMail;
using ObteTia.PInvokeRestAPI.Models.RSign;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ObteTia.ViewModels
{
    /// <summary>
    /// The documents page: the printed files and, per tab, how to send them (RSign, the three
    /// RMail ways, RDocs). Next checks the files against the service's limits and goes on to the
    /// service's next page, or uploads them to RSign and opens the confirmation.
    /// </summary>
    public class PrintOptions : BaseViewModel
    {
        /// <summary>
        /// Called with true after a job that sends the app back to the tray.
        /// </summary>
        public Action<bool> PrintSuccess;

        /// <summary>
        /// One-click: (option, TemplateOrRuleList, FileInfo) for the template/rule page.
        /// </summary>
        public delegate void NextTemplateDelegate(object value);
        public event NextTemplateDelegate NextTemplateEvent;

        /// <summary>
        /// Arguments: server message, envelope-code text, the URL to finish in the browser, then
        /// two empty strings.
        /// </summary>
        public delegate void OpenConfirmationDelegate(string value, string value2, string value3, string value4, string value5);
        public event OpenConfirmationDelegate OpenConfirmationEvent;

        /// <summary>
        /// RMail tabs: (FileInfo, the tab's settings, its password), the tab index and copy-me.
        /// </summary>
        public delegate void NextRMailDelegate(object value, int tabIndex, bool isCopyMe);
        public event NextRMailDelegate NextRMailEvent;

        /// <summary>
        /// RDocs tab: (RDocsModel) and the tab index.
        /// </summary>
        public delegate void NextRDocsDelegate(object value, int tabIndex);
        public event NextRDocsDelegate NextRDocsEvent;

        /// <summary>
        /// The link lifetimes offered for a file share
        /// </summary>
        public Dictionary<int, string> LinkExpiryDays { get; } = RMailHelper.GetLinkExpiryDays();

        /// <summary>
        /// The last envelope, shown beside "Existing envelope"; blank when there is none
        /// </summary>
        public string LastEnvelopeDisplayString
        {
            get { return App.User == null ? "" : App.User.LastEnvelopeDisplayString; }
        }

        ObservableCollection<FileDetails> _fileInfo;
        /// <summary>
        /// The documents waiting to be sent; MainWindow replaces and fills it
        /// </summary>
        public ObservableCollection<FileDetails> FileInfo
        {
            get { return _fileInfo; }
            set
            {
                _fileInfo = value;
                OnPropertyChanged("FileInfo");
            }
        }

        int _printOptionChecked;
        /// <summary>
        /// The RSign action chosen (PrintActions: 0 new envelope, 1 existing, 2 new template, 3 one-click, 4 draft)
        /// </summary>
        public int PrintOptionChecked
        {
            get { return _printOptionChecked; }
            set
            {
                _printOptionChecked = value;
                OnPropertyChanged("PrintOptionChecked");
            }
        }

        int _selectOptionChecked;
        /// <summary>
        /// The choice the template/rule page hands back on its way back here
        /// </summary>
        public int SelectOptionChecked
        {
            get { return _selectOptionChecked; }
            set
            {
                _selectOptionChecked = value;
                OnPropertyChanged("SelectOptionChecked");
            }
        }

        Visibility _enableRSign;
        /// <summary>
        /// Shows the RSign actions
        /// </summary>
        public Visibility EnableRSign
        {
            get { return _enableRSign; }
            set
            {
                _enableRSign = value;
                OnPropertyChanged("EnableRSign");
            }
        }

        Visibility _enableRSignRMail;
        /// <summary>
        /// Shows the RSign and RMail area (every tab but RDocs)
        /// </summary>
        public Visibility EnableRSignRMail
        {
            get { return _enableRSignRMail; }
            set
            {
                _enableRSignRMail = value;
                OnPropertyChanged("EnableRSignRMail");
            }
        }

        Visibility _enableRDocs;
        /// <summary>
        /// Shows the RDocs area
        /// </summary>
        public Visibility EnableRDocs
        {
            get { return _enableRDocs; }
            set
            {
                _enableRDocs = value;
                OnPropertyChanged("EnableRDocs");
            }
        }

        int _currentTabItemIndex;
        /// <summary>
        /// The tab's service number (RAppType; RSign and track and prove are both 1)
        /// </summary>
        public int CurrentTabItemIndex
        {
            get { return _currentTabItemIndex; }
            set
            {
                _currentTabItemIndex = value;
                OnPropertyChanged("CurrentTabItemIndex");
            }
        }

        string _currentTabItem;
        /// <summary>
        /// The name of the current tab; Next goes by it
        /// </summary>
        public string CurrentTabItem
        {
            get { return _currentTabItem; }
            set
            {
                _currentTabItem = value;
                OnPropertyChanged("CurrentTabItem");
            }
        }

        bool _nextEnabled;
        /// <summary>
        /// Enables Next
        /// </summary>
        public bool NextEnabled
        {
            get { return _nextEnabled; }
            set
            {
                _nextEnabled = value;
                OnPropertyChanged("NextEnabled");
            }
        }

        bool _rememberSettingsTrackProve;
        /// <summary>
        /// Track and prove: keep the options for next time
        /// </summary>
        public bool RememberSettingsTrackProve
        {
            get { return _rememberSettingsTrackProve; }
            set
            {
                _rememberSettingsTrackProve = value;
                OnPropertyChanged("RememberSettingsTrackProve");
            }
        }

        bool _rememberSettingsEncrypt;
        /// <summary>
        /// Encrypt: keep the options for next time
        /// </summary>
        public bool RememberSettingsEncrypt
        {
            get { return _rememberSettingsEncrypt; }
            set
            {
                _rememberSettingsEncrypt = value;
                OnPropertyChanged("RememberSettingsEncrypt");
            }
        }

        bool _rememberSettingsFileShare;
        /// <summary>
        /// File share: keep the options for next time
        /// </summary>
        public bool RememberSettingsFileShare
        {
            get { return _rememberSettingsFileShare; }
            set
            {
                _rememberSettingsFileShare = value;
                OnPropertyChanged("RememberSettingsFileShare");
            }
        }

        bool _rememberSettingsRDocs;
        /// <summary>
        /// RDocs: keep the mode for next time
        /// </summary>
        public bool RememberSettingsRDocs
        {
            get { return _rememberSettingsRDocs; }
            set
            {
                _rememberSettingsRDocs = value;
                OnPropertyChanged("RememberSettingsRDocs");
            }
        }

        bool _marked;
        /// <summary>
        /// Track and prove: the message is marked as registered
        /// </summary>
        public bool Marked
        {
            get { return _marked; }
            set
            {
                _marked = value;
                OnPropertyChanged("Marked");
            }
        }

        bool _unmarked;
        /// <summary>
        /// Track and prove: the message is not marked
        /// </summary>
        public bool Unmarked
        {
            get { return _unmarked; }
            set
            {
                _unmarked = value;
                OnPropertyChanged("Unmarked");
            }
        }

        bool _activeTrackerTrackProve;
        /// <summary>
        /// Track and prove: track the message's opening
        /// </summary>
        public bool ActiveTrackerTrackProve
        {
            get { return _activeTrackerTrackProve; }
            set
            {
                _activeTrackerTrackProve = value;
                OnPropertyChanged("ActiveTrackerTrackProve");
            }
        }

        bool _copyMeTrackProve;
        /// <summary>
        /// Track and prove: send a copy to the sender
        /// </summary>
        public bool CopyMeTrackProve
        {
            get { return _copyMeTrackProve; }
            set
            {
                _copyMeTrackProve = value;
                OnPropertyChanged("CopyMeTrackProve");
            }
        }

        bool _transmission;
        /// <summary>
        /// Encrypt: encrypt in transmission only
        /// </summary>
        public bool Transmission
        {
            get { return _transmission; }
            set
            {
                _transmission = value;
                OnPropertyChanged("Transmission");
            }
        }

        bool _messageLevel;
        /// <summary>
        /// Encrypt: encrypt the message itself
        /// </summary>
        public bool MessageLevel
        {
            get { return _messageLevel; }
            set
            {
                _messageLevel = value;
                OnPropertyChanged("MessageLevel");
            }
        }

        bool _activeTrackerEncrypt;
        /// <summary>
        /// Encrypt: track the message's opening
        /// </summary>
        public bool ActiveTrackerEncrypt
        {
            get { return _activeTrackerEncrypt; }
            set
            {
                _activeTrackerEncrypt = value;
                OnPropertyChanged("ActiveTrackerEncrypt");
            }
        }

        bool _copyMeEncrypt;
        /// <summary>
        /// Encrypt: send a copy to the sender
        /// </summary>
        public bool CopyMeEncrypt
        {
            get { return _copyMeEncrypt; }
            set
            {
                _copyMeEncrypt = value;
                OnPropertyChanged("CopyMeEncrypt");
            }
        }

        bool _rmailSendPassword;
        /// <summary>
        /// Encrypt: RMail makes and sends the password
        /// </summary>
        public bool RmailSendPassword
        {
            get { return _rmailSendPassword; }
            set
            {
                _rmailSendPassword = value;
                OnPropertyChanged("RmailSendPassword");
            }
        }

        bool _enablePasswordOption;
        /// <summary>
        /// Encrypt: the sender gives the password
        /// </summary>
        public bool EnablePasswordOption
        {
            get { return _enablePasswordOption; }
            set
            {
                _enablePasswordOption = value;
                OnPropertyChanged("EnablePasswordOption");
            }
        }

        bool _oneTimeDownload;
        /// <summary>
        /// File share: the files can be downloaded once
        /// </summary>
        public bool OneTimeDownload
        {
            get { return _oneTimeDownload; }
            set
            {
                _oneTimeDownload = value;
                OnPropertyChanged("OneTimeDownload");
            }
        }

        bool _documentRetrivalExpires;
        /// <summary>
        /// File share: the link expires after CmbLinkExpiryDaysItem
        /// </summary>
        public bool DocumentRetrivalExpires
        {
            get { return _documentRetrivalExpires; }
            set
            {
                _documentRetrivalExpires = value;
                OnPropertyChanged("DocumentRetrivalExpires");
            }
        }

        bool _markedFileShare;
        /// <summary>
        /// File share: the message is marked as registered; only then can it be encrypted
        /// </summary>
        public bool MarkedFileShare
        {
            get { return _markedFileShare; }
            set
            {
                _markedFileShare = value;
                OnPropertyChanged("MarkedFileShare");
                ShowTransmissionMessageLevelPanel = value;
                ForegroundColor = value ? Brushes.Black : Brushes.Gray;
            }
        }

        bool _unmarkedFileShare;
        /// <summary>
        /// File share: the message is not marked
        /// </summary>
        public bool UnmarkedFileShare
        {
            get { return _unmarkedFileShare; }
            set
            {
                _unmarkedFileShare = value;
                OnPropertyChanged("UnmarkedFileShare");
            }
        }

        bool _transmissionFileShare;
        /// <summary>
        /// File share: encrypt in transmission only
        /// </summary>
        public bool TransmissionFileShare
        {
            get { return _transmissionFileShare; }
            set
            {
                _transmissionFileShare = value;
                OnPropertyChanged("TransmissionFileShare");
            }
        }

        bool _messageLevelFileShare;
        /// <summary>
        /// File share: encrypt the message itself
        /// </summary>
        public bool MessageLevelFileShare
        {
            get { return _messageLevelFileShare; }
            set
            {
                _messageLevelFileShare = value;
                OnPropertyChanged("MessageLevelFileShare");
            }
        }

        bool _enablePasswordOptionFileShare;
        /// <summary>
        /// File share: the sender gives the password
        /// </summary>
        public bool EnablePasswordOptionFileShare
        {
            get { return _enablePasswordOptionFileShare; }
            set
            {
                _enablePasswordOptionFileShare = value;
                OnPropertyChanged("EnablePasswordOptionFileShare");
            }
        }

        bool _rmailSendPasswordFileShare;
        /// <summary>
        /// File share: RMail makes and sends the password
        /// </summary>
        public bool RmailSendPasswordFileShare
        {
            get { return _rmailSendPasswordFileShare; }
            set
            {
                _rmailSendPasswordFileShare = value;
                OnPropertyChanged("RmailSendPasswordFileShare");
            }
        }

        Brush _foregroundColor;
        /// <summary>
        /// File share: text colour of the encryption options (gray while they are off)
        /// </summary>
        public Brush ForegroundColor
        {
            get { return _foregroundColor; }
            set
            {
                _foregroundColor = value;
                OnPropertyChanged("ForegroundColor");
            }
        }

        bool _showTransmissionMessageLevelPanel;
        /// <summary>
        /// File share: enables the encryption options
        /// </summary>
        public bool ShowTransmissionMessageLevelPanel
        {
            get { return _showTransmissionMessageLevelPanel; }
            set
            {
                _showTransmissionMessageLevelPanel = value;
                OnPropertyChanged("ShowTransmissionMessageLevelPanel");
            }
        }

        KeyValuePair<int, string> _cmbLinkExpiryDaysItem;
        /// <summary>
        /// File share: the link's lifetime, one of LinkExpiryDays
        /// </summary>
        public KeyValuePair<int, string> CmbLinkExpiryDaysItem
        {
            get { return _cmbLinkExpiryDaysItem; }
            set
            {
                _cmbLinkExpiryDaysItem = value;
                OnPropertyChanged("CmbLinkExpiryDaysItem");
            }
        }

        bool _rbnRDocNoChecked;
        /// <summary>
        /// RDocs: the files do not each get their own description
        /// </summary>
        public bool RbnRDocNoChecked
        {
            get { return _rbnRDocNoChecked; }
            set
            {
                _rbnRDocNoChecked = value;
                OnPropertyChanged("RbnRDocNoChecked");
            }
        }

        bool _rbnRDocYesChecked;
        /// <summary>
        /// RDocs: each file gets its own description
        /// </summary>
        public bool RbnRDocYesChecked
        {
            get { return _rbnRDocYesChecked; }
            set
            {
                _rbnRDocYesChecked = value;
                OnPropertyChanged("RbnRDocYesChecked");
            }
        }

        Visibility _separateRdocFilesText;
        /// <summary>
        /// RDocs: shows the common description box
        /// </summary>
        public Visibility SeparateRdocFilesText
        {
            get { return _separateRdocFilesText; }
            set
            {
                _separateRdocFilesText = value;
                OnPropertyChanged("SeparateRdocFilesText");
            }
        }

        bool _rDocSendEnabled;
        /// <summary>
        /// RDocs: send the documents
        /// </summary>
        public bool RDocSendEnabled
        {
            get { return _rDocSendEnabled; }
            set
            {
                _rDocSendEnabled = value;
                OnPropertyChanged("RDocSendEnabled");
            }
        }

        bool _rDocCreateEnabled;
        /// <summary>
        /// RDocs: generate the document for download
        /// </summary>
        public bool RDocCreateEnabled
        {
            get { return _rDocCreateEnabled; }
            set
            {
                _rDocCreateEnabled = value;
                OnPropertyChanged("RDocCreateEnabled");
            }
        }

        bool _sendRPDViaRDocEnabled;
        /// <summary>
        /// RDocs: send the generated document through RDocs
        /// </summary>
        public bool SendRPDViaRDocEnabled
        {
            get { return _sendRPDViaRDocEnabled; }
            set
            {
                _sendRPDViaRDocEnabled = value;
                OnPropertyChanged("SendRPDViaRDocEnabled");
            }
        }

        Visibility _rDocSendVisible;
        /// <summary>
        /// RDocs: shows the send fields
        /// </summary>
        public Visibility RDocSendVisible
        {
            get { return _rDocSendVisible; }
            set
            {
                _rDocSendVisible = value;
                OnPropertyChanged("RDocSendVisible");
            }
        }

        Visibility _rDocCreateVisible;
        /// <summary>
        /// RDocs: shows the generate fields
        /// </summary>
        public Visibility RDocCreateVisible
        {
            get { return _rDocCreateVisible; }
            set
            {
                _rDocCreateVisible = value;
                OnPropertyChanged("RDocCreateVisible");
            }
        }

        Visibility _sendRPDViaRDocVisible;
        /// <summary>
        /// RDocs: shows the send-through-RDocs option
        /// </summary>
        public Visibility SendRPDViaRDocVisible
        {
            get { return _sendRPDViaRDocVisible; }
            set
            {
                _sendRPDViaRDocVisible = value;
                OnPropertyChanged("SendRPDViaRDocVisible");
            }
        }

        Brush _showSeparateRdocFilesForegroundColor;
        /// <summary>
        /// RDocs: text colour of the Yes/No question (gray with one file)
        /// </summary>
        public Brush ShowSeparateRdocFilesForegroundColor
        {
            get { return _showSeparateRdocFilesForegroundColor; }
            set
            {
                _showSeparateRdocFilesForegroundColor = value;
                OnPropertyChanged("ShowSeparateRdocFilesForegroundColor");
            }
        }

        bool _showSeparateRdocFilesTextPanel;
        /// <summary>
        /// RDocs: enables the Yes/No question
        /// </summary>
        public bool ShowSeparateRdocFilesTextPanel
        {
            get { return _showSeparateRdocFilesTextPanel; }
            set
            {
                _showSeparateRdocFilesTextPanel = value;
                OnPropertyChanged("ShowSeparateRdocFilesTextPanel");
            }
        }

        string _rdocCommonFilesText;
        /// <summary>
        /// RDocs: the description common to all files
        /// </summary>
        public string RdocCommonFilesText
        {
            get { return _rdocCommonFilesText; }
            set
            {
                _rdocCommonFilesText = value;
                OnPropertyChanged("RdocCommonFilesText");
            }
        }

        string _rDocsTo;
        /// <summary>
        /// RDocs: the recipients
        /// </summary>
        public string RDocsTo
        {
            get { return _rDocsTo; }
            set
            {
                _rDocsTo = value;
                OnPropertyChanged("RDocsTo");
            }
        }

        string _rDocsSubject;
        /// <summary>
        /// RDocs: the subject
        /// </summary>
        public string RDocsSubject
        {
            get { return _rDocsSubject; }
            set
            {
                _rDocsSubject = value;
                OnPropertyChanged("RDocsSubject");
            }
        }

        string _rDocsDescription;
        /// <summary>
        /// RDocs: the description
        /// </summary>
        public string RDocsDescription
        {
            get { return _rDocsDescription; }
            set
            {
                _rDocsDescription = value;
                OnPropertyChanged("RDocsDescription");
            }
        }

        string _rDocsEmailBody;
        /// <summary>
        /// RDocs: the e-mail body
        /// </summary>
        public string RDocsEmailBody
        {
            get { return _rDocsEmailBody; }
            set
            {
                _rDocsEmailBody = value;
                OnPropertyChanged("RDocsEmailBody");
            }
        }

        string _authorizedReaders;
        /// <summary>
        /// RDocs: who may read the generated document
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

        string _encryptPassword;
        /// <summary>
        /// Encrypt: the password typed
        /// </summary>
        public string EncryptPassword
        {
            get { return _encryptPassword; }
            set
            {
                _encryptPassword = value;
                OnPropertyChanged("EncryptPassword");
            }
        }

        string _password;
        /// <summary>
        /// Encrypt: the password typed (the view sets both)
        /// </summary>
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        string _fileSharePassword;
        /// <summary>
        /// File share: the password typed
        /// </summary>
        public string FileSharePassword
        {
            get { return _fileSharePassword; }
            set
            {
                _fileSharePassword = value;
                OnPropertyChanged("FileSharePassword");
            }
        }

        string _passwordFileShare;
        /// <summary>
        /// File share: the password typed (the view sets both)
        /// </summary>
        public string PasswordFileShare
        {
            get { return _passwordFileShare; }
            set
            {
                _passwordFileShare = value;
                OnPropertyChanged("PasswordFileShare");
            }
        }

        /// <summary>
        /// Next: goes on with the documents as the current tab says
        /// </summary>
        public DelegateCommand<string> NextCommand
        {
            get { return new DelegateCommand<string>(NextFunc); }
        }

        /// <summary>
        /// Starts on the RSign tab with the first choice of each tab's options
        /// </summary>
        public PrintOptions()
        {
            FileInfo = new ObservableCollection<FileDetails>();
            CurrentTabItem = "rsignTabItem";
            CurrentTabItemIndex = 1;
            NextEnabled = true;
            EnableRSign = EnableRSignRMail = Visibility.Visible;
            EnableRDocs = RDocCreateVisible = SendRPDViaRDocVisible = SeparateRdocFilesText = Visibility.Collapsed;
            Marked = Transmission = RmailSendPassword = MarkedFileShare = RDocSendEnabled = RbnRDocYesChecked = true;
        }

        /// <summary>
        /// With a stored last envelope, asks RSign whether it can still take documents and forgets
        /// it when not. False only when RSign refuses the token.
        /// </summary>
        public bool CheckEnvelopeStatus()
        {
            try
            {
                var envelopeId = App.RegistryService.GetEnvelopeId();
                if (string.IsNullOrEmpty(envelopeId))
                {
                    return true;
                }
                var status = App.RSignAPIHelper.GetEnvelopeStatus(new Guid(envelopeId), App.RegistryService.GetEncryptedToken());
                if (status.StatusCode == 401)
                {
                    App.Logger.Log(LogLevels.TRACE, "The token is refused: " + status.Message, "PrintOptions.cs", "CheckEnvelopeStatus");
                    return false;
                }
                if (!status.CanAppend)
                {
                    ForgetLastEnvelope();
                }
                return true;
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "PrintOptions.cs", "CheckEnvelopeStatus");
                return true;
            }
        }

        private void NextFunc(string parameter)
        {
            App.Logger.Log(LogLevels.TRACE, "NextFunc is called for " + CurrentTabItem, "PrintOptions.cs", "NextFunc");
            try
            {
                switch (CurrentTabItem)
                {
                    case "rmailtrackproveTabItem":
                        if (CheckFiles(Constants.MaxFileCount.RMailMaximumFilesCount, Constants.MaxFileSize.RMailMaximumFileSize, "RMail"))
                        {
                            var trackProve = new RMailTrackProveSetting { Marked = Marked, Unmarked = Unmarked, ActiveTrackerTrackProve = ActiveTrackerTrackProve, CopyMeTrackProve = CopyMeTrackProve };
                            Remember("RememberSettingsTrackProve", RememberSettingsTrackProve, JsonConvert.SerializeObject(trackProve), App.RegistryService.SetRMailTrackProveRememberSetting);
                            NextRMailEvent?.Invoke(new object[] { FileInfo, trackProve, "" }, CurrentTabItemIndex, CopyMeTrackProve);
                        }
                        break;
                    case "rmailencryptTabItem":
                        if (CheckFiles(Constants.MaxFileCount.RMailMaximumFilesCount, Constants.MaxFileSize.RMailMaximumFileSize, "RMail"))
                        {
                            var encrypt = new RMailEncryptSetting { Transmission = Transmission, MessageLevel = MessageLevel, ActiveTrackerEncrypt = ActiveTrackerEncrypt, CopyMeEncrypt = CopyMeEncrypt, RmailSendPassword = RmailSendPassword, EnablePasswordOption = EnablePasswordOption };
                            Remember("RememberSettingsEncrypt", RememberSettingsEncrypt, JsonConvert.SerializeObject(encrypt), App.RegistryService.SetRMailEncryptRememberSetting);
                            NextRMailEvent?.Invoke(new object[] { FileInfo, encrypt, EncryptPassword ?? "" }, CurrentTabItemIndex, CopyMeEncrypt);
                        }
                        break;
                    case "rmailFileShareTabItem":
                        if (CheckFiles(Constants.MaxFileCount.RMailMaximumFilesCount, Constants.MaxFileSize.RMailFileShareMaximumFileSize, "RMail file share"))
                        {
                            var fileShare = new RMailFileShareSetting { OneTimeDownload = OneTimeDownload, DocumentRetrivalExpires = DocumentRetrivalExpires, MarkedFileShare = MarkedFileShare, UnmarkedFileShare = UnmarkedFileShare, TransmissionFileShare = TransmissionFileShare, MessageLevelFileShare = MessageLevelFileShare, EnablePasswordOptionFileShare = EnablePasswordOptionFileShare, RmailSendPasswordFileShare = RmailSendPasswordFileShare, CmbLinkExpiryDaysItem = CmbLinkExpiryDaysItem.Key };
                            Remember("RememberSettingsFileShare", RememberSettingsFileShare, JsonConvert.SerializeObject(fileShare), App.RegistryService.SetRMailFileSharerRememberSetting);
                            NextRMailEvent?.Invoke(new object[] { FileInfo, fileShare, FileSharePassword ?? "" }, CurrentTabItemIndex, false);
                        }
                        break;
                    case "rdocsTabItem":
                        if (CheckFiles(Constants.MaxFileCount.MaximumFilesCount, RDocCreateEnabled ? Constants.MaxFileSize.RDocCreateMaximumFileSize : Constants.MaxFileSize.RDocSendMaximumFileSize, "RDocs"))
                        {
                            var rdocsSetting = new RDocsSetting { RDocSendEnabled = RDocSendEnabled, RDocCreateEnabled = RDocCreateEnabled, SendRPDViaRDocEnabled = SendRPDViaRDocEnabled };
                            Remember("RememberSettingsRDocs", RememberSettingsRDocs, JsonConvert.SerializeObject(rdocsSetting), value => App.RegistryService.SetRegistryKeyVal("RDocsRememberSettingValue", value));
                            var rdocsModel = new RDocsModel { IsSend = RDocSendEnabled, IsCreate = RDocCreateEnabled, IsSendViaRDocs = SendRPDViaRDocEnabled, To = RDocsTo, Subject = RDocsSubject, EmailBody = RDocsEmailBody, Description = RDocsDescription, AuthorizedReaders = AuthorizedReaders, FileInfo = FileInfo, RbnRDocNoChecked = RbnRDocNoChecked, RdocCommonFilesText = RdocCommonFilesText };
                            NextRDocsEvent?.Invoke(new object[] { rdocsModel }, Constants.RAppType.RDocs);
                        }
                        break;
                    default:
                        NextRSign();
                        break;
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "PrintOptions.cs", "NextFunc");
                MessageBox.Show("Error while sending the documents. " + ex.Message, "Warning");
            }
        }

        /// <summary>
        /// One-click opens the template/rule page; the other actions upload the documents as a new
        /// envelope, draft or template, or into the last envelope, then open the confirmation.
        /// </summary>
        private void NextRSign()
        {
            if (!CheckFiles(Constants.MaxFileCount.MaximumFilesCount, Constants.MaxFileSize.RSignMaximumFileSize, "RSign"))
            {
                return;
            }
            string token = App.RegistryService.GetEncryptedToken();
            if (PrintOptionChecked == Constants.PrintActions.SendToOneClick)
            {
                var list = App.RSignAPIHelper.GetTemplateOrRuleList(token);
                if (list == null)
                {
                    MessageBox.Show("The templates and rules could not be loaded.", "Warning");
                    return;
                }
                NextTemplateEvent?.Invoke(new object[] { PrintOptionChecked, list, FileInfo });
                return;
            }
            // The documents go as Base64, as the prepare page sends them.
            var documents = FileInfo.Select(f => new APIEnvelopeDocumentRequest { Name = f.FileName, DocumentBase64Data = Convert.ToBase64String(File.ReadAllBytes(f.FilePath)) }).ToList();
            APIResponseUploadEnvelope response;
            if (PrintOptionChecked == Constants.PrintActions.CreateNewTemplate)
            {
                response = App.RSignAPIHelper.InitializeTemplate(documents, token);
            }
            else if (PrintOptionChecked == Constants.PrintActions.SendToExistingEnvelope)
            {
                var envelopeId = App.RegistryService.GetEnvelopeId();
                var status = string.IsNullOrEmpty(envelopeId) ? null : App.RSignAPIHelper.GetEnvelopeStatus(new Guid(envelopeId), token);
                if (status == null || !status.CanAppend)
                {
                    if (status == null || status.StatusCode != 401)
                    {
                        ForgetLastEnvelope();
                    }
                    MessageBox.Show("There is no envelope that can take the documents. " + status?.Message, "Warning");
                    return;
                }
                response = App.RSignAPIHelper.AppendToEnvelope(new Guid(envelopeId), documents, token);
            }
            else
            {
                response = App.RSignAPIHelper.InitializeEnvelope(documents, PrintOptionChecked == Constants.PrintActions.SendToDraftEnvelope, token);
            }
            if (response.StatusCode != 200)
            {
                App.Logger.Log(LogLevels.ERROR, "Upload refused: " + response.Message, "PrintOptions.cs", "NextRSign");
                MessageBox.Show("Error while uploading the documents. " + response.Message, "Warning");
                return;
            }
            if (PrintOptionChecked != Constants.PrintActions.CreateNewTemplate)
            {
                App.RegistryService.SetEnvelopeId(response.EnvelopeId.ToString());
                if (App.User != null)
                {
                    App.User.LastEnvelopeDateTime = DateTime.Now;
                    App.User.LastEnvelope = new EnvelopeViewModel { Id = response.EnvelopeId };
                }
                OnPropertyChanged("LastEnvelopeDisplayString");
            }
            OpenConfirmationEvent?.Invoke(response.Message, "Envelope code is " + response.EnvelopeCode, response.EnvelopeUrl, "", "");
        }

        /// <summary>
        /// Shows a "Warning" naming the limit and returns false when there is no file, too many
        /// files, or a file larger than the service takes.
        /// </summary>
        private bool CheckFiles(int maxCount, long maxSize, string service)
        {
            string message = null;
            if (FileInfo == null || FileInfo.Count == 0)
            {
                message = "There is no document to send.";
            }
            else if (FileInfo.Count > maxCount)
            {
                message = string.Format("{0} takes at most {1} documents at a time.", service, maxCount);
            }
            else
            {
                var tooLarge = FileInfo.FirstOrDefault(f => new System.IO.FileInfo(f.FilePath).Length > maxSize);
                if (tooLarge != null)
                {
                    message = string.Format("{0} is larger than {1} MB, the most {2} takes for a document.", tooLarge.FileName, maxSize / 1048576, service);
                }
            }
            if (message != null)
            {
                App.Logger.Log(LogLevels.TRACE, message, "PrintOptions.cs", "CheckFiles");
                MessageBox.Show(message, "Warning");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the tab's remember flag, and its settings when the flag is on.
        /// </summary>
        private void Remember(string key, bool remember, string value, Action<string> save)
        {
            App.RegistryService.SetRememberSetting(key, remember);
            if (remember)
            {
                save(value);
            }
        }

        private void ForgetLastEnvelope()
        {
            App.RegistryService.SetEnvelopeId("");
            if (App.User != null)
            {
                App.User.LastEnvelope = null;
            }
            OnPropertyChanged("LastEnvelopeDisplayString");
        }
    }
}
