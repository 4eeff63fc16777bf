/*
 * Shows a coloured message in a modal window: Show builds the box through the private constructor
 * and waits until the close button shuts it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace testInterface
{
    /// <summary>
    /// Interaction logic for MessageBoxEx.xaml
    /// </summary>
    public partial class MessageBoxEx : Window
    {
        public MessageBoxEx()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The label and button are set only after InitializeComponent creates them; the
        /// parameterless constructor leaves the button as the markup sets it.
        /// </summary>
        private MessageBoxEx(string msg, SolidColorBrush clr)
        {
            InitializeComponent();
            this.lblMsg.Foreground = clr;
            this.lblMsg.Content = msg;
            this.btnClose.Visibility = Visibility.Visible;
        }
        public static System.Windows.Forms.DialogResult Show(string msg, SolidColorBrush clr)
        {
            MessageBoxEx box = new MessageBoxEx(msg, clr);
            // Blocks until btnClose_Click closes the window.
            box.ShowDialog();
            return new System.Windows.Forms.DialogResult();

        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
