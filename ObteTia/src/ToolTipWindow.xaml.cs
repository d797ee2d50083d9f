using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Security.Policy;

namespace ObteTia
{
    /// <summary>
    /// Interaction logic for ToolTipWindow.xaml
    /// </summary>
    public partial class ToolTipWindow : Window
    {
        public ToolTipWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// dismiss this window
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event arguments</param>
        private void Dismiss_Click(object sender, RoutedEventArgs e)
        {
            // All three Dismiss buttons share this handler; keyboard activation still reaches it.
            this.Close();
        }

        /// <summary>
        /// If the user presses a mouse button on the tool tip window, we should ALWAYS close -
        /// the tooltip window
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event arguments</param>
        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The tunnelling preview event reaches the window before any child, so a press on a
            // Dismiss button closes the window here, before that button's Click (raised on
            // release).
            this.Close();
        }
    }
}
