/*
 * Lets the user choose one template, template master, rule, master rule or the tags option. On
 * Next it either passes straight on (tags) or fetches the chosen item's details in the background
 * before raising NextPrepareEvent. The choice is held in three layers: the radio in
 * _templateOptionChecked, the two type combos, and four separate id fields. SelectedType and
 * SelectedID derive from these and pick one id. Most bound properties are computed, so every
 * setter calls ShowHideNextButton to re-announce them all. _isLoading blocks Next while a fetch
 * runs, and LoadTemplateRuleList resets the page before it is reused.
 */
using ObteTia.Helpers;
using ObteTia.Models;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI.Models.RSign;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using static ObteTia.Helpers.Constants;

namespace ObteTia.ViewModels
{
    /// <summary>
    /// The one-click page: the user picks a template, template master, rule or master rule, or
    /// tags; Next loads the chosen item's details and hands them to the prepare page.
    /// </summary>
    class TemplateRuleOptions : BaseViewModel
    {
        /// <summary>
        /// Argument: object[] { id as GUID text, template type, EnvelopeDetails, file list }.
        /// </summary>
        public delegate void NextPrepareDelegate(object value);
        /// <summary>
        /// Raised once per successful Next: at once for tags, otherwise from the fetch's
        /// continuation, on the synchronization context that NextFunc was called on.
        /// </summary>
        public event NextPrepareDelegate NextPrepareEvent;
        public delegate void BackDocumentDelegate(int value, int value1);
        /// <summary>
        /// Raised by BackCommand with 0 and RAppType.RSign; nothing else in this class raises it.
        /// </summary>
        public event BackDocumentDelegate BackDocumentEvent;

        /// <summary>
        /// Holds the radio only: the public setter stores Template for both template kinds and Rule
        /// for both rule kinds. A value outside the five known types checks no radio, and
        /// SelectedType then falls through to Tags.
        /// </summary>
        private string _templateOptionChecked = TemplateOrRuleType.Template;
        private string _selectedTemplateType = TemplateOrRuleType.Template;
        private string _selectedRuleType = TemplateOrRuleType.Rule;
        /// <summary>
        /// One id per kind, kept apart so that switching the radio or a combo does not lose the
        /// other choices; SelectedID reads only the one matching SelectedType.
        /// </summary>
        private Guid? _selectedTemplate;
        private Guid? _selectedTemplateMaster;
        private Guid? _selectedRule;
        private Guid? _selectedMasterRule;
        /// <summary>
        /// True from the start of a details fetch until its continuation runs; while true, Next is
        /// disabled and the progress bar shows.
        /// </summary>
        private bool _isLoading;
        private TemplateOrRuleList _templateList;

        /// <summary>
        /// Only written to the trace log in this class.
        /// </summary>
        public int PrintOptionChecked { get; set; }
        /// <summary>
        /// Passed on unchanged as the fourth element of the NextPrepareEvent argument, for tags and
        /// fetched items alike.
        /// </summary>
        public ObservableCollection<FileDetails> FileInfo { get; set; }

        public TemplateOrRuleList TemplateList
        {
            get { return _templateList; }
            set
            {
                _templateList = value;
                OnPropertyChanged("TemplateList");
            }
        }

        /// <summary>
        /// Keys are the type codes that SelectedTemplateType and SelectedRuleType hold; values are
        /// the display text.
        /// </summary>
        public Dictionary<string, string> TemplateTypes { get; } = new Dictionary<string, string> { { TemplateOrRuleType.Template, "Template" }, { TemplateOrRuleType.TemplateMaster, "Template Master" } };
        public Dictionary<string, string> RuleTypes { get; } = new Dictionary<string, string> { { TemplateOrRuleType.Rule, "Rule" }, { TemplateOrRuleType.MasterRule, "Master Rule" } };

        /// <summary>
        /// Template, Rule or Tags. Coming back from the prepare page it is the exact type, so
        /// TemplateMaster and MasterRule also select their type combo.
        /// </summary>
        public string TemplateOptionChecked
        {
            get { return _templateOptionChecked; }
            set
            {
                // Example: coming back with TemplateMaster sets the template combo to
                // TemplateMaster, then checks the Template radio, so TemplateMasterVisibility
                // becomes Visible. Any other value, such as Tags, goes to SelectOption as it is.
                if (value == TemplateOrRuleType.Template || value == TemplateOrRuleType.TemplateMaster)
                {
                    SelectedTemplateType = value;
                    value = TemplateOrRuleType.Template;
                }
                else if (value == TemplateOrRuleType.Rule || value == TemplateOrRuleType.MasterRule)
                {
                    SelectedRuleType = value;
                    value = TemplateOrRuleType.Rule;
                }
                SelectOption(value);
            }
        }

        public bool IsTemplateChecked
        {
            get { return _templateOptionChecked == TemplateOrRuleType.Template; }
            // A false value is ignored, so only the radio being checked changes the option.
            set { if (value) SelectOption(TemplateOrRuleType.Template); }
        }
        public bool IsRuleChecked
        {
            get { return _templateOptionChecked == TemplateOrRuleType.Rule; }
            set { if (value) SelectOption(TemplateOrRuleType.Rule); }
        }
        public bool IsTagsChecked
        {
            get { return _templateOptionChecked == TemplateOrRuleType.Tags; }
            set { if (value) SelectOption(TemplateOrRuleType.Tags); }
        }

        public string SelectedTemplateType
        {
            get { return _selectedTemplateType; }
            set
            {
                _selectedTemplateType = value;
                OnPropertyChanged("SelectedTemplateType");
                // The refresh is needed because SelectedType, SelectedID, the list visibilities
                // and IsNextEnabled all depend on the combo.
                ShowHideNextButton();
            }
        }
        public string SelectedRuleType
        {
            get { return _selectedRuleType; }
            set
            {
                _selectedRuleType = value;
                OnPropertyChanged("SelectedRuleType");
                ShowHideNextButton();
            }
        }
        public Guid? SelectedTemplate
        {
            get { return _selectedTemplate; }
            set
            {
                _selectedTemplate = value;
                OnPropertyChanged("SelectedTemplate");
                // Refreshes IsNextEnabled, which turns on once the id for the current type is
                // non-null.
                ShowHideNextButton();
            }
        }
        public Guid? SelectedTemplateMaster
        {
            get { return _selectedTemplateMaster; }
            set
            {
                _selectedTemplateMaster = value;
                OnPropertyChanged("SelectedTemplateMaster");
                ShowHideNextButton();
            }
        }
        public Guid? SelectedRule
        {
            get { return _selectedRule; }
            set
            {
                _selectedRule = value;
                OnPropertyChanged("SelectedRule");
                ShowHideNextButton();
            }
        }
        public Guid? SelectedMasterRule
        {
            get { return _selectedMasterRule; }
            set
            {
                _selectedMasterRule = value;
                OnPropertyChanged("SelectedMasterRule");
                ShowHideNextButton();
            }
        }

        /// <summary>
        /// The type Next sends: the radio, refined by its type combo.
        /// </summary>
        public string SelectedType => IsTemplateChecked ? SelectedTemplateType : IsRuleChecked ? SelectedRuleType : TemplateOrRuleType.Tags;

        /// <summary>
        /// The chosen item's id, Guid.Empty for Tags, null when nothing is chosen.
        /// </summary>
        public Guid? SelectedID => SelectedType == TemplateOrRuleType.Template ? SelectedTemplate : SelectedType == TemplateOrRuleType.TemplateMaster ? SelectedTemplateMaster
            : SelectedType == TemplateOrRuleType.Rule ? SelectedRule : SelectedType == TemplateOrRuleType.MasterRule ? SelectedMasterRule : Guid.Empty;

        /// <summary>
        /// Example: the Template radio with the combo on TemplateMaster shows the template type
        /// combo and the template master list, and collapses the template list. With the Rule radio
        /// checked, all template lists collapse, although SelectedTemplateType keeps its value.
        /// </summary>
        public Visibility TemplateTypeVisibility => Show(IsTemplateChecked);
        public Visibility RuleTypeVisibility => Show(IsRuleChecked);
        public Visibility TemplateVisibility => Show(SelectedType == TemplateOrRuleType.Template);
        public Visibility TemplateMasterVisibility => Show(SelectedType == TemplateOrRuleType.TemplateMaster);
        public Visibility RuleVisibility => Show(SelectedType == TemplateOrRuleType.Rule);
        public Visibility MasterRuleVisibility => Show(SelectedType == TemplateOrRuleType.MasterRule);
        /// <summary>
        /// The property name is spelled this way in ShowHideNextButton too; both must match for the
        /// progress bar to update.
        /// </summary>
        public Visibility ProgressBarVisibilty => _isLoading ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Next is enabled only when an item is chosen and no details are loading.
        /// </summary>
        public bool IsNextEnabled => !_isLoading && SelectedID != null;

        public DelegateCommand<string> NextCommand
        {
            // A new command is built on each read. NextFunc repeats the checks of IsNextEnabled,
            // so running it while loading or with nothing chosen does nothing.
            get { return new DelegateCommand<string>(NextFunc); }
        }
        public DelegateCommand<string> BackCommand
        {
            get { return new DelegateCommand<string>(BackFunc); }
        }

        /// <summary>
        /// Starts the page afresh for a new list: Template selected, nothing chosen.
        /// </summary>
        public void LoadTemplateRuleList()
        {
            App.Logger.Log(LogLevels.TRACE, "LoadTemplateRuleList is called for option " + PrintOptionChecked, "TemplateRuleOptions.cs", "LoadTemplateRuleList");
            // Clears the flag directly, without a refresh; the setters below refresh everything.
            _isLoading = false;
            // The assignments run right to left, each setter raising its own change and a refresh;
            // all four ids end null.
            SelectedTemplate = SelectedTemplateMaster = SelectedRule = SelectedMasterRule = null;
            // SelectedTemplateType needs no separate reset: the next line passes Template to
            // TemplateOptionChecked, which sets it to Template.
            SelectedRuleType = TemplateOrRuleType.Rule;
            TemplateOptionChecked = TemplateOrRuleType.Template;
            // Re-announces TemplateList without assigning it, so bindings reread the list held
            // now.
            OnPropertyChanged("TemplateList");
        }

        /// <summary>
        /// Refreshes the radios, the combos shown, the progress bar and Next.
        /// </summary>
        public void ShowHideNextButton()
        {
            // Every name here is a computed property with no notification of its own. Any change
            // to the option, a combo, an id or _isLoading must therefore raise them all, and a new
            // computed property bound in the view must be added to this list.
            foreach (string name in new[] { "IsTemplateChecked", "IsRuleChecked", "IsTagsChecked", "TemplateTypeVisibility", "RuleTypeVisibility", "TemplateVisibility",
                "TemplateMasterVisibility", "RuleVisibility", "MasterRuleVisibility", "ProgressBarVisibilty", "IsNextEnabled" })
            {
                OnPropertyChanged(name);
            }
        }

        private void SelectOption(string option)
        {
            // Writes the field directly, bypassing TemplateOptionChecked's mapping, so the radio
            // setters store exactly Template, Rule or Tags.
            _templateOptionChecked = option;
            OnPropertyChanged("TemplateOptionChecked");
            ShowHideNextButton();
        }

        private static Visibility Show(bool visible)
        {
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Tags go on at once with an empty EnvelopeDetails (the prepare page reads it before it
        /// checks the type); a template or rule first has its details fetched.
        /// </summary>
        private void NextFunc(string value)
        {
            // Captured once, so the fetch and its continuation use the choice made at click time
            // even if the user changes it while loading.
            string type = SelectedType;
            Guid? id = SelectedID;
            // Guards against repeated clicks while a fetch runs and against Next with nothing
            // chosen.
            if (id == null || _isLoading)
            {
                return;
            }
            App.Logger.Log(LogLevels.TRACE, "NextFunc is called for " + type + " " + id, "TemplateRuleOptions.cs", "NextFunc");
            if (type == TemplateOrRuleType.Tags)
            {
                // For tags the id is Guid.Empty, sent as its text; no fetch is made and _isLoading
                // stays false.
                NextPrepareEvent?.Invoke(new object[] { Guid.Empty.ToString(), type, new EnvelopeDetails(), FileInfo });
                return;
            }
            // Set before the task starts, so Next turns off and the progress bar shows during the
            // fetch.
            _isLoading = true;
            ShowHideNextButton();
            string token = App.RegistryService.GetEncryptedToken();
            // The details call is started as a task. The continuation runs on the synchronization
            // context current here, so it can raise events, update bindings and show a message
            // box.
            Task.Factory.StartNew(() => App.RSignAPIHelper.GetTemplateOrRuleDetails(id.Value, type, token)).ContinueWith(task =>
            {
                // Cleared before the result is checked, so Next comes back on after a failure as
                // well as after a success.
                _isLoading = false;
                ShowHideNextButton();
                // IsFaulted is tested first because reading Result of a faulted task throws; a
                // null result also counts as a failure.
                if (task.IsFaulted || task.Result == null)
                {
                    // GetBaseException gives the innermost exception of the task's
                    // AggregateException. For a null result, Exception is null and no message is
                    // appended.
                    App.Logger.Log(LogLevels.ERROR, "Details not loaded for " + type + " " + id + " " + task.Exception?.GetBaseException().Message, "TemplateRuleOptions.cs", "NextFunc");
                    MessageBox.Show(string.Format("Error occured while loading Template/Rule details {0}", id), "Warning");
                    return;
                }
                // id.ToString() on the nullable Guid gives its GUID text; task.Result is the
                // fetched details.
                NextPrepareEvent?.Invoke(new object[] { id.ToString(), type, task.Result, FileInfo });
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void BackFunc(string value)
        {
            BackDocumentEvent?.Invoke(0, RAppType.RSign);
        }
    }
}
