namespace ObteTia.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TemplateRuleOptions.xaml
    /// </summary>
    public partial class TemplateRuleOptions : UserControl
    {
        /// <summary>
        /// Cancel minimises to the tray instead of closing the app.
        /// </summary>
        public TemplateRuleOptions()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Handles the Click event of the Cancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Window.GetWindow returns the window hosting this control; the cast assumes it is
            // always a MainWindow, so hosting the control elsewhere throws InvalidCastException.
            MainWindow mainWindow = (MainWindow)Window.GetWindow(this);
            mainWindow.MinimizeToTray();
        }
    }
}
