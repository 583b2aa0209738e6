/*
 * Shows a modal message box with an optional Cancel button and icon. ShowMessage builds the window
 * through the private constructor, which sets which controls are visible and the text, then blocks
 * until OK or Cancel sets DialogResult; only OK runs the stored callback.
 */
using PelroLor;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace PelroLor
{
    /// <summary>
    /// WinMessage.xaml
    /// </summary>
    public partial class WinMessage : Window
    {
        Action _OnDialogResult;
        /// <summary>
        /// ShowDialog is modal, so the caller waits here until the window closes.
        /// </summary>
        public static void ShowMessage(bool cancel, bool icon, string text, Action action = null)
        {
            WinMessage message = new WinMessage(cancel, icon, text, action);
            message.ShowDialog();
        }
        
        private bool HasCancel
        {
            get { return btnCancel.Visibility == Visibility.Visible; }
            set { btnCancel.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
        private bool HasIcon
        {
            // IsVisible reflects actual rendering, so this can read false before the window is
            // shown even after the setter made the icon Visible.
            get { return imgIcon.IsVisible; }
            set { imgIcon.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
        private String DisplayText
        {
            get { return textContent.Text; }
            set { textContent.Text = value; }
        }

        private WinMessage(bool cancel = false, bool icon = false, string text = "", Action action = null)
        {
            // Must run first, because the property setters below use controls created by the XAML.
            InitializeComponent();
            HasCancel = cancel;
            HasIcon = icon;
            DisplayText = text;
            _OnDialogResult = action;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The callback runs while the dialog is still open; if it throws, the next line is not
            // reached and the window stays open.
            if (_OnDialogResult != null)
                _OnDialogResult();
            
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to false closes the dialog without invoking the callback.
            DialogResult = false;
        }

        private void CreatePDFWorker()
        {

        }
	}
}
