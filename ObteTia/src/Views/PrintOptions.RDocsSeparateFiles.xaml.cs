/*
 * Handles the yes/no radio buttons: "yes" clears the common-files box and collapses
 * SeparateRdocFilesText, "no" shows it and clears the box when FileInfo has at most one entry.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ObteTia.Views
{
    /// <summary>
    /// Interaction logic for PrintOptions.xaml
    /// </summary>
    public partial class PrintOptions : UserControl
    {
        #region RdocFilesAddRemove

        private void RbnRDocSeparateFiles_Checked(object sender, RoutedEventArgs e)
        {
           
            // Content is lowercased before comparing, so "Yes" matches; any other or empty content
            // changes nothing.
            var _RadioBtnYesNo = Convert.ToString(((RadioButton)sender).Content);
            if (!string.IsNullOrEmpty(_RadioBtnYesNo) && _RadioBtnYesNo.ToLower() == "yes")
            {
                this.InputRdocCommonFilesText.Text = "";
                ((dynamic)this.DataContext).SeparateRdocFilesText = Visibility.Collapsed;
            }
            else if (!string.IsNullOrEmpty(_RadioBtnYesNo) && _RadioBtnYesNo.ToLower() == "no")
            {
                ((dynamic)this.DataContext).SeparateRdocFilesText = Visibility.Visible;
                // The DataContext must expose FileInfo with Count, resolved at runtime through
                // dynamic.
                if (((dynamic)this.DataContext).FileInfo.Count <= 1)
                {
                    this.InputRdocCommonFilesText.Text = "";
                }
            }
        }

        #endregion
    }
}
