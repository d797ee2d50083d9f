using System.Windows.Controls;

namespace ObteTia.Views
{
    /// <summary>
    /// Interaction logic for ConfirmationWindow.xaml
    /// </summary>
    public partial class ConfirmationWindow : UserControl
    {
        public ConfirmationWindow()
        {
            InitializeComponent();
        }
    }
}
