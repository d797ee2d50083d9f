// Stand-in for Xceed.Wpf.Toolkit.WatermarkPasswordBox (Extended WPF Toolkit package).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A WatermarkTextBox that shows PasswordChar for each typed character and keeps the typed text in Password.
    /// </summary>
    public class WatermarkPasswordBox : WatermarkTextBox
    {
        /// <summary>
        /// The PasswordChanged routed event
        /// </summary>
        public static readonly RoutedEvent PasswordChangedEvent = EventManager.RegisterRoutedEvent(
            "PasswordChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WatermarkPasswordBox));

        private string password = string.Empty;

        /// <summary>
        /// Raised after each change of Password
        /// </summary>
        public event RoutedEventHandler PasswordChanged
        {
            add { AddHandler(PasswordChangedEvent, value); }
            remove { RemoveHandler(PasswordChangedEvent, value); }
        }

        /// <summary>
        /// Gets or sets the character shown for each character of the password
        /// </summary>
        public char PasswordChar { get; set; } = '●';

        /// <summary>
        /// Gets or sets the typed text; setting it shows the mask and raises PasswordChanged
        /// </summary>
        public string Password
        {
            get { return password; }
            set
            {
                password = value ?? string.Empty;
                Text = new string(PasswordChar, password.Length);
                RaiseEvent(new RoutedEventArgs(PasswordChangedEvent, this));
            }
        }

        /// <summary>
        /// Typed characters go into Password in place of the selection
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = true;
            Replace(e.Text);
        }

        /// <summary>
        /// Backspace and Delete remove from Password; paste is not taken
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
                Replace(" ");
            }
            else if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                e.Handled = true;
                if (SelectionLength == 0 && e.Key == Key.Back && SelectionStart > 0)
                {
                    Select(SelectionStart - 1, 1);
                }
                else if (SelectionLength == 0 && e.Key == Key.Delete)
                {
                    Select(SelectionStart, 1);
                }
                Replace(string.Empty);
            }
            else if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control)
            {
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Emptying the text (e.g. through a binding) empties Password too
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (Text.Length == 0 && password.Length > 0)
            {
                Password = string.Empty;
            }
        }

        private void Replace(string text)
        {
            // The caret and selection index the shown text, which has one character per password
            // character in either mode.
            int start = System.Math.Min(SelectionStart, password.Length);
            int length = System.Math.Min(SelectionLength, password.Length - start);
            Password = password.Remove(start, length).Insert(start, text);
            Select(start + text.Length, 0);
        }
    }
}
