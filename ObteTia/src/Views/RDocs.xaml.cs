/*
 * Code-behind for a user control with two footer toggle buttons, one for tracking readers and one
 * for limiting readers. Each toggle restyles its button and sets visibility flags on a DataContext
 * reached through dynamic, so that object must expose every named property at run time. The
 * toggles are coupled: switching tracking off also switches limiting off, and switching limiting
 * on also switches tracking on. Three info icons each open a modal tooltip window with one panel
 * shown, and Cancel sends the app to the tray through the hosting MainWindow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Web;
using System.ServiceProcess;
using System.Windows.Input;
using System.Windows.Automation.Peers;

namespace ObteTia.Views
{
    /// <summary>
    /// Interaction logic for RDocs.xaml
    /// </summary>
    public partial class RDocs : UserControl
    {
        public RDocs()
        {
            // Loads the XAML and binds the named elements such as btnTrackReaders and
            // chkLimitReaders, which the handlers below use directly.
            InitializeComponent();
           
        }
             
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // The as-cast gives null when the control is not hosted in a MainWindow, and the next
            // call then throws.
            MainWindow mw = System.Windows.Window.GetWindow(this) as MainWindow;
            mw.MinimizeToTray();
        }
               
        /// <summary>
        /// Flips tracking by toggling the CheckBox that is the button's content, then styles the
        /// footer from the resulting state.
        /// </summary>
        private void btnTrackReaders_Checked(object sender, RoutedEventArgs e)
        {
            // This starting value only decides the outcome when the button's content is not a
            // CheckBox.
            dynamic bChkStatus = ((dynamic)this.DataContext).IsTrackReadersChecked;

            // Expects the sender to be a Button; any other sender makes the cast null and the
            // Content access throws.
            if ((sender as Button).Content is System.Windows.Controls.CheckBox chk)
            {
                if (chk.IsChecked == true)
                {
                    chk.IsChecked = false;
                    // This assigns only the local variable, so the DataContext property keeps the
                    // value read above.
                    bChkStatus = false;
                }
                else
                {
                    chk.IsChecked = true;
                    bChkStatus = true;
                }
            }

            // The dynamic value is converted to bool at run time, so a non-boolean property would
            // fail here.
            if (bChkStatus)
            {
                btnTrackReaders.Style = this.FindResource("OrangeButton") as Style;
                chkTrackReaders.Foreground = Brushes.White;

                ((dynamic)this.DataContext).IsTrackReadersYellowVisible = Visibility.Visible;
                ((dynamic)this.DataContext).IsTrackReadersMinusVisible = Visibility.Hidden;
            }
            else
            {
                btnTrackReaders.Style = this.FindResource("footerDefaultOrangeButton") as Style;
                chkTrackReaders.Foreground = this.FindResource("colorOrange") as System.Windows.Media.Brush;

                ((dynamic)this.DataContext).IsTrackReadersMinusVisible = Visibility.Visible;
                ((dynamic)this.DataContext).IsTrackReadersYellowVisible = Visibility.Hidden;

                // Turning tracking off also resets the limit button, hides the authorized readers
                // and unchecks the limit box, because limiting is not left active on its own.
                btnLimitReaders.Style = this.FindResource("footerDefaultBrownButton") as Style;
                chkLimitReaders.Foreground = this.FindResource("colorBrown") as System.Windows.Media.Brush;

                ((dynamic)this.DataContext).IsLimitMinusVisible = Visibility.Visible;
                ((dynamic)this.DataContext).IsLimitBrownVisible = Visibility.Hidden;

                ((dynamic)this.DataContext).IsAuthorizedReadersVisible = Visibility.Hidden;

                chkLimitReaders.IsChecked = false;
            }

        }

        /// <summary>
        /// Flips limiting the same way as the tracking toggle, but switching it on also switches
        /// tracking on.
        /// </summary>
        private void btnLimitReaders_Checked(object sender, RoutedEventArgs e)
        {
            dynamic bChkStatus = ((dynamic)this.DataContext).IsLimitReadersChecked;

            if ((sender as Button).Content is System.Windows.Controls.CheckBox chk)
            {
                if (chk.IsChecked == true)
                {
                    chk.IsChecked = false;
                    bChkStatus = false;
                }
                else
                {
                    chk.IsChecked = true;
                    bChkStatus = true;
                }
            }

            if (bChkStatus)
            {
                btnLimitReaders.Style = this.FindResource("BrownButton") as Style;
                chkLimitReaders.Foreground = Brushes.White;

                ((dynamic)this.DataContext).IsLimitBrownVisible = Visibility.Visible;
                ((dynamic)this.DataContext).IsLimitMinusVisible = Visibility.Hidden;

                // The authorized readers area only appears when the DataContext also reports
                // RDocCreateEnabled; otherwise limiting turns on with it hidden.
                if (((dynamic)this.DataContext).RDocCreateEnabled)
                {
                    ((dynamic)this.DataContext).IsAuthorizedReadersVisible = Visibility.Visible;
                }
                else
                {
                    ((dynamic)this.DataContext).IsAuthorizedReadersVisible = Visibility.Hidden;
                    
                }

                // The tracking state is read from the DataContext. Because the forced check below sets the
                // CheckBox directly rather than through the DataContext, this check can still see
                // false after tracking was forced on here.
                if (!((dynamic)this.DataContext).IsTrackReadersChecked)
                {
                    // Applies the same styling and flags as the tracking-on branch, so the two
                    // buttons stay consistent.
                    btnTrackReaders.Style = this.FindResource("OrangeButton") as Style;
                    chkTrackReaders.Foreground = Brushes.White;

                    ((dynamic)this.DataContext).IsTrackReadersYellowVisible = Visibility.Visible;
                    ((dynamic)this.DataContext).IsTrackReadersMinusVisible = Visibility.Hidden;

                    chkTrackReaders.IsChecked = true;
                }

            }
            else
            {
                // Turning limiting off leaves tracking unchanged.
                btnLimitReaders.Style = this.FindResource("footerDefaultBrownButton") as Style;
                chkLimitReaders.Foreground = this.FindResource("colorBrown") as System.Windows.Media.Brush;

                ((dynamic)this.DataContext).IsLimitMinusVisible = Visibility.Visible;
                ((dynamic)this.DataContext).IsLimitBrownVisible = Visibility.Hidden;

                ((dynamic)this.DataContext).IsAuthorizedReadersVisible = Visibility.Hidden;

            }

        }


        /// <summary>
        /// Only a left press opens the tooltip; other buttons do nothing.
        /// </summary>
        private void imgTrackViews_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The position is relative to the application's main window, e.g. a main window at
                // Top 100, Left 50 gives 252 and 180; Height is sized for the single visible
                // panel.
                ToolTipWindow tooltipWindow = new ToolTipWindow
                {
                    Height = 200,
                    Top = System.Windows.Application.Current.MainWindow.Top + 152,
                    Left = System.Windows.Application.Current.MainWindow.Left + 130,                    
                    spTrackViews = { Visibility = Visibility.Visible },
                    spTrackReaders = { Visibility = Visibility.Hidden },
                    spLimitReaders = { Visibility = Visibility.Hidden },

                };
                // ShowDialog blocks until the tooltip closes, so this handler returns only
                // afterwards.
                tooltipWindow.ShowDialog();
            }
        }

        private void imgTrackReaders_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Same placement as the other tooltips, but 305 high so the larger
                // tracking-readers panel fits.
                ToolTipWindow tooltipWindow = new ToolTipWindow
                {
                    Height = 305,
                    Top = System.Windows.Application.Current.MainWindow.Top + 152,
                    Left = System.Windows.Application.Current.MainWindow.Left + 130,                    
                    spTrackViews = { Visibility = Visibility.Hidden },
                    spLimitReaders = { Visibility = Visibility.Hidden },
                    spTrackReaders = { Visibility = Visibility.Visible },

                };
                tooltipWindow.ShowDialog();
            }
        }
        private void imgLimitReaders_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The smallest height, 60, fits the short limit-readers panel.
                ToolTipWindow tooltipWindow = new ToolTipWindow
                {
                    Height = 60,
                    Top = System.Windows.Application.Current.MainWindow.Top + 152,
                    Left = System.Windows.Application.Current.MainWindow.Left + 130,
                    spTrackViews = { Visibility = Visibility.Hidden },
                    spTrackReaders = { Visibility = Visibility.Hidden },
                    spLimitReaders = { Visibility = Visibility.Visible },

                };
                tooltipWindow.ShowDialog();
            }
        }

      
    }
}
