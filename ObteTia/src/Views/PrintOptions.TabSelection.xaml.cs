/*
 * Responds to a tab change in the print options control by loading that service's options into the
 * data-bound view model. When a TabControl's selection changes, the handler resets the shared
 * panel visibilities, records the current tab name and index, then reads a remember flag from
 * App.RegistryService and, if it is true, a JSON settings string whose fields are copied onto the
 * view model. Without stored settings it applies defaults or keeps and tidies what the user
 * already chose. The view model is reached through dynamic, so every member is bound at run time,
 * and an exception only leads to recording the current tab name.
 */
using Newtonsoft.Json;
using BradeLix.PInvokeRestAPI.Models.RDocs;
using ObteTia.PInvokeRestAPI.Models.RMail;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static ObteTia.Helpers.Constants;

namespace ObteTia.Views
{
    /// <summary>
    /// Interaction logic for PrintOptions.xaml
    /// </summary>
    public partial class PrintOptions : UserControl
    {
        /// <summary>
        /// Runs on each selection change that reaches this control and, for the five tab names
        /// handled, copies remembered or default option values onto the view model before the user
        /// moves on.
        /// </summary>
        private void RMailTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event, so selectors inside a tab, such as combo boxes
            // or list boxes, raise it here too. Only events whose source is a TabControl are
            // handled, so changing a value in one of those controls does not reload the tab's
            // settings.
            if (e.Source is TabControl)
            {
                // SelectedItem can be null, or something other than a TabItem, in which case the
                // as cast gives null and the try block does nothing.
                var tab = (e.Source as TabControl).SelectedItem as TabItem;
                // The data context is bound at run time, so a member the view model lacks throws a
                // binder exception only when it is reached. The catch below handles it.
                dynamic viewModel = this.DataContext;
                try
                {
                    if (tab != null)
                    {
                        // These are the defaults for every tab. Only the rdocsTabItem case
                        // reverses them, so the RSign and RMail options panel shows on all other
                        // tabs.
                        viewModel.EnableRSignRMail = Visibility.Visible;
                        viewModel.EnableRDocs = Visibility.Collapsed;
                        switch (tab.Name)
                        {
                            case "rsignTabItem":
                                viewModel.CurrentTabItemIndex = 1;
                                viewModel.CurrentTabItem = "rsignTabItem";
                                viewModel.NextEnabled = true;
                                break;
                            case "rmailtrackproveTabItem":
                                {
                                    // Unlike rsignTabItem, which uses a literal index, the mail
                                    // tabs take their index from RAppType.
                                    viewModel.CurrentTabItemIndex = RAppType.RMail;
                                    viewModel.CurrentTabItem = "rmailtrackproveTabItem";
                                    // Comparing with true means only an explicit true loads stored
                                    // settings. Any other value leaves the current view model
                                    // values as they are.
                                    var iTrackValue = App.RegistryService.GetRememberSetting("RememberSettingsTrackProve");
                                    if (iTrackValue == true)
                                    {
                                        viewModel.RememberSettingsTrackProve = iTrackValue;
                                        var trkSetting = App.RegistryService.GetRememberSettingValue("RMailTrackProveRememberSetting");
                                        if (!string.IsNullOrEmpty(trkSetting))
                                        {
                                            // A malformed string makes DeserializeObject throw,
                                            // and the text null yields a null object whose first
                                            // member access throws. Both end in the catch below.
                                            RMailTrackProveSetting setting = JsonConvert.DeserializeObject<RMailTrackProveSetting>(trkSetting);
                                            viewModel.Marked = setting.Marked;
                                            viewModel.Unmarked = setting.Unmarked;
                                            viewModel.ActiveTrackerTrackProve = setting.ActiveTrackerTrackProve;
                                            viewModel.CopyMeTrackProve = setting.CopyMeTrackProve;

                                        }
                                    }
                                    viewModel.NextEnabled = true;
                                    break;
                                }
                            case "rmailencryptTabItem":
                                {
                                    viewModel.CurrentTabItemIndex = RAppType.RMailEncrypt;
                                    viewModel.CurrentTabItem = "rmailencryptTabItem";
                                    // Stored encrypt settings are used only if this flag is true
                                    // and the stored string is not empty. Otherwise both fallbacks
                                    // below turn on transmission and password sending.
                                    var iValue = App.RegistryService.GetRememberSetting("RememberSettingsEncrypt");
                                    if (iValue == true)
                                    {
                                        viewModel.RememberSettingsEncrypt = iValue;
                                        var setting = App.RegistryService.GetRememberSettingValue("RMailEncryptRememberSetting");
                                        if (!string.IsNullOrEmpty(setting))
                                        {
                                            RMailEncryptSetting encryptSetting = JsonConvert.DeserializeObject<RMailEncryptSetting>(setting);
                                            viewModel.Transmission = encryptSetting.Transmission;
                                            viewModel.MessageLevel = encryptSetting.MessageLevel;
                                            viewModel.ActiveTrackerEncrypt = encryptSetting.ActiveTrackerEncrypt;
                                            viewModel.CopyMeEncrypt = encryptSetting.CopyMeEncrypt;
                                            // Password sending and the password option are
                                            // restored as stored, even if they differ from what
                                            // the user set earlier in this session.
                                            viewModel.RmailSendPassword = encryptSetting.RmailSendPassword;
                                            viewModel.EnablePasswordOption = encryptSetting.EnablePasswordOption;
                                        }
                                        else
                                        {
                                            // The chained assignment sets Transmission to true
                                            // first, then RmailSendPassword to the same value.
                                            viewModel.RmailSendPassword = viewModel.Transmission = true;
                                        }
                                    }
                                    else
                                    {
                                        viewModel.RmailSendPassword = viewModel.Transmission = true;
                                    }
                                    viewModel.NextEnabled = true;
                                    break;
                                }
                            case "rmailFileShareTabItem":
                                {
                                    viewModel.CurrentTabItemIndex = RAppType.RMailFileShare;
                                    viewModel.CurrentTabItem = "rmailFileShareTabItem";
                                    // There are three paths: stored settings copied over, remember
                                    // on with nothing stored, and remember off, where the user's
                                    // current share choice is kept and tidied.
                                    var fileShareValue = App.RegistryService.GetRememberSetting("RememberSettingsFileShare");
                                    if (fileShareValue == true)
                                    {
                                        // The flag is copied only after it tested true, so the
                                        // view model's remember option reflects the stored choice.
                                        viewModel.RememberSettingsFileShare = fileShareValue;
                                        var setting = App.RegistryService.GetRememberSettingValue("RMailFileSharerRememberSetting");
                                        if (!string.IsNullOrEmpty(setting))
                                        {
                                            RMailFileShareSetting fileShareSetting = JsonConvert.DeserializeObject<RMailFileShareSetting>(setting);
                                            viewModel.OneTimeDownload = fileShareSetting.OneTimeDownload;
                                            viewModel.DocumentRetrivalExpires = fileShareSetting.DocumentRetrivalExpires;
                                            viewModel.MarkedFileShare = fileShareSetting.MarkedFileShare;
                                            viewModel.UnmarkedFileShare = fileShareSetting.UnmarkedFileShare;

                                            // A marked share enables the transmission and message
                                            // level panel and draws its labels black. An unmarked
                                            // share hides the panel and draws them gray.
                                            if (fileShareSetting.MarkedFileShare)
                                            {
                                                viewModel.ForegroundColor = Brushes.Black;
                                                viewModel.ShowTransmissionMessageLevelPanel = true;
                                            }
                                            else
                                            {
                                                viewModel.ForegroundColor = Brushes.Gray;
                                                viewModel.ShowTransmissionMessageLevelPanel = false;
                                            }

                                            viewModel.TransmissionFileShare = fileShareSetting.TransmissionFileShare;
                                            viewModel.MessageLevelFileShare = fileShareSetting.MessageLevelFileShare;
                                            viewModel.EnablePasswordOptionFileShare = fileShareSetting.EnablePasswordOptionFileShare;
                                            viewModel.RmailSendPasswordFileShare = fileShareSetting.RmailSendPasswordFileShare;
                                            // Rebuilds the combo selection from the stored day
                                            // count, with the display text made from the number.
                                            // For example, 7 gives the pair (7, "7 Days").
                                            viewModel.CmbLinkExpiryDaysItem = new KeyValuePair<int, string>(fileShareSetting.CmbLinkExpiryDaysItem, fileShareSetting.CmbLinkExpiryDaysItem.ToString() + " Days");
                                        }
                                        else
                                        {
                                            // Together with the two assignments that follow, this
                                            // path leaves a marked share with password sending on
                                            // and with transmission and message level both off.
                                            viewModel.MarkedFileShare = viewModel.TransmissionFileShare = viewModel.RmailSendPasswordFileShare = true;
                                            // A key of 0, as in a default pair, gets 14 days,
                                            // shown as "14 Days". Any other selected count is
                                            // kept.
                                            if (viewModel.CmbLinkExpiryDaysItem.Key == 0)
                                            {
                                                viewModel.CmbLinkExpiryDaysItem = new KeyValuePair<int, string>(14, 14 + " Days");
                                            }
                                            viewModel.TransmissionFileShare = false;
                                            viewModel.MessageLevelFileShare = false;
                                        }
                                    }
                                    else
                                    {
                                        // Same 14 day default as above, applied when remembering
                                        // is off.
                                        if (viewModel.CmbLinkExpiryDaysItem.Key == 0)
                                        {
                                            viewModel.CmbLinkExpiryDaysItem = new KeyValuePair<int, string>(14, 14 + " Days");
                                        }
                                        // The chain keeps the share kind the user chose. When
                                        // neither is chosen, the assignments after it make a
                                        // marked share, with transmission, message level and
                                        // password sending all false.
                                        if (viewModel.MarkedFileShare == true)
                                        {
                                            // A marked share turns off the unmarked choice and the
                                            // password option, and turns transmission and password
                                            // sending on.
                                            viewModel.UnmarkedFileShare = viewModel.EnablePasswordOptionFileShare = false;
                                            viewModel.TransmissionFileShare = viewModel.RmailSendPasswordFileShare = true;
                                        }
                                        else if (viewModel.UnmarkedFileShare == true)
                                        {
                                            // An unmarked share clears the marked choice and every
                                            // transmission, message level and password flag.
                                            viewModel.MarkedFileShare = viewModel.TransmissionFileShare = viewModel.MessageLevelFileShare = viewModel.RmailSendPasswordFileShare = false;
                                        }
                                        else
                                        {
                                            viewModel.UnmarkedFileShare = viewModel.EnablePasswordOptionFileShare = false;
                                            viewModel.TransmissionFileShare = viewModel.RmailSendPasswordFileShare = true;
                                        }
                                        // Neither choice can stay false after the chain above, so
                                        // this block is a guard that forces a marked share if both
                                        // are still off.
                                        if (!viewModel.MarkedFileShare && !viewModel.UnmarkedFileShare)
                                        {
                                            viewModel.MarkedFileShare = true;
                                            viewModel.TransmissionFileShare = viewModel.MessageLevelFileShare = viewModel.RmailSendPasswordFileShare = false;
                                        }

                                    }
                                    break;
                                }
                            case "rdocsTabItem":
                                {
                                    viewModel.CurrentTabItemIndex = RAppType.RDocs;
                                    // Keeps the separate files choice (No) if the user picked it.
                                    // Otherwise this clears the text box, selects Yes and hides
                                    // the related text.
                                    if (viewModel.RbnRDocNoChecked == true)
                                    {
                                        viewModel.RbnRDocNoChecked = true;
                                        viewModel.RbnRDocYesChecked = false;
                                        viewModel.SeparateRdocFilesText = Visibility.Visible;
                                    }
                                    else
                                    {
                                        InputRdocCommonFilesText.Text = "";
                                        viewModel.RbnRDocNoChecked = false;
                                        viewModel.RbnRDocYesChecked = true;
                                        viewModel.SeparateRdocFilesText = Visibility.Collapsed;
                                    }
                                    // Only this tab reverses the panel defaults set before the
                                    // switch, showing the RDocs options in place of the RSign and
                                    // RMail panel.
                                    viewModel.EnableRSignRMail = Visibility.Collapsed;
                                    viewModel.EnableRDocs = Visibility.Visible;
                                    viewModel.CurrentTabItem = "rdocsTabItem";
                                    var iRDOCSValue = App.RegistryService.GetRememberSetting("RememberSettingsRDocs");
                                    if (iRDOCSValue == true)
                                    {
                                        viewModel.RememberSettingsRDocs = iRDOCSValue;
                                        var setting = App.RegistryService.GetRememberSettingValue("RDocsRememberSettingValue");
                                        if (!string.IsNullOrEmpty(setting))
                                        {
                                            RDocsSetting rdocSetting = JsonConvert.DeserializeObject<RDocsSetting>(setting);
                                            // A create option already turned on in this session
                                            // takes priority over the stored setting, and it turns
                                            // send and send-via-RDocs off.
                                            if (viewModel.RDocCreateEnabled == true)
                                            {
                                                viewModel.RDocSendEnabled = false;
                                                viewModel.RDocCreateEnabled = true;
                                                viewModel.SendRPDViaRDocEnabled = false;
                                            }
                                            else
                                            {
                                                viewModel.RDocSendEnabled = rdocSetting.RDocSendEnabled;
                                                viewModel.RDocCreateEnabled = rdocSetting.RDocCreateEnabled;
                                                viewModel.SendRPDViaRDocEnabled = rdocSetting.SendRPDViaRDocEnabled;
                                            }
                                        }
                                        else
                                        {
                                            // Remember is on but nothing is stored, so create is
                                            // kept if it is already on. Otherwise send becomes the
                                            // only enabled mode.
                                            if (viewModel.RDocCreateEnabled == true)
                                            {
                                                viewModel.RDocSendEnabled = false;
                                                viewModel.RDocCreateEnabled = true;
                                                viewModel.SendRPDViaRDocEnabled = false;
                                            }
                                            else
                                            {
                                                viewModel.RDocSendEnabled = true;
                                                viewModel.RDocCreateEnabled = false;
                                                viewModel.SendRPDViaRDocEnabled = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        setRdocsValues();
                                    }
                                    // Send takes priority over create for visibility. If neither
                                    // is enabled, the three visibility values stay as they were.
                                    if (viewModel.RDocSendEnabled)
                                    {
                                        viewModel.RDocSendVisible = Visibility.Visible;
                                        viewModel.RDocCreateVisible = Visibility.Collapsed;
                                        viewModel.SendRPDViaRDocVisible = Visibility.Collapsed;
                                    }
                                    else if (viewModel.RDocCreateEnabled)
                                    {
                                        viewModel.RDocSendVisible = Visibility.Collapsed;
                                        viewModel.RDocCreateVisible = Visibility.Visible;
                                        viewModel.SendRPDViaRDocVisible = Visibility.Collapsed;
                                    }

                                    // Separate files only apply when more than one file is loaded.
                                    // For example, with FileInfo.Count of 1 the option is grayed
                                    // and hidden, its text is cleared and Yes is forced,
                                    // overriding the choice made at the top of this case.
                                    if ((viewModel.FileInfo.Count > 1))
                                    {
                                        viewModel.ShowSeparateRdocFilesForegroundColor = Brushes.Black;
                                        viewModel.ShowSeparateRdocFilesTextPanel = true;
                                    }
                                    else
                                    {
                                        viewModel.RdocCommonFilesText = "";
                                        viewModel.ShowSeparateRdocFilesForegroundColor = Brushes.Gray;
                                        viewModel.ShowSeparateRdocFilesTextPanel = false;
                                        viewModel.RbnRDocNoChecked = false;
                                        viewModel.RbnRDocYesChecked = true;
                                        viewModel.SeparateRdocFilesText = Visibility.Collapsed;
                                    }
                                    viewModel.NextEnabled = true;
                                    break;
                                }
                        }
                    }
                }
                catch (Exception)
                {
                    // After any failure, such as a bad stored JSON value or a missing view model
                    // member, this still records which tab is current, so later steps know where
                    // the user is. The tracked mail tab has no case here, so CurrentTabItem stays
                    // at its earlier value if that branch fails before it sets CurrentTabItem.
                    switch (tab.Name)
                    {
                        case "rsignTabItem":
                            viewModel.CurrentTabItem = "rsignTabItem";
                            break;
                        case "rmailencryptTabItem":
                            viewModel.CurrentTabItem = "rmailencryptTabItem";
                            break;
                        case "rmailFileShareTabItem":
                            viewModel.CurrentTabItem = "rmailFileShareTabItem";
                            break;
                        case "rdocsTabItem":
                            viewModel.CurrentTabItem = "rdocsTabItem";
                            break;
                    }
                }
            }
        }
    }
}
