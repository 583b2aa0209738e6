/*
 * Dialog that shows the shared MSG text, returns true when OK is clicked and can be dragged by its
 * body.
 */
using System.Windows;
using System.Windows.Input;

namespace PelroLor
{
    /// <summary>
    /// Interaction logic for WinSnapshot.xaml
    /// </summary>
    public partial class WinSnapshot : Window
    {
        /// <summary>
        /// Read only at construction, so changes affect later windows only.
        /// </summary>
        public static string MSG = "Please Turn To The Next Page";

        public WinSnapshot()
        {
            this.InitializeComponent();
            msg.Text = MSG;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting this closes a window shown with ShowDialog.
            DialogResult = true;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            this.DragMove();
        }
    }
}
