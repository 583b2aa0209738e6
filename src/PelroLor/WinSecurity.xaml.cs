/*
 * Collects image or IMC file lists, an output folder and a password, and hands each to the
 * ModelViewer in DataContext, which does the encryption and decryption. While the owner is
 * visible, a close request is cancelled and the window is only hidden, so the same instance can be
 * shown again. Without a visible owner, it closes normally.
 */
using System.ComponentModel;
using System.Windows;

namespace PelroLor
{
    /// <summary>
    /// 影像加密與解密 (DataContext 為 ModelViewer); 關閉時只隱藏, 以便再次開啟
    /// </summary>
    public partial class WinSecurity : Window
    {
        public WinSecurity()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when DataContext is not a ModelViewer. The handlers dereference it directly, so
        /// DataContext must be set before any button is used.
        /// </summary>
        private ModelViewer Model
        {
            get { return DataContext as ModelViewer; }
        }

        /// <summary>
        /// Returns null on cancel, so the callers keep the previously chosen list.
        /// </summary>
        private static string[] OpenFiles(string filter)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Filter = filter;
            return (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) ? dialog.FileNames : null;
        }

        private void btnImages_Click(object sender, RoutedEventArgs e)
        {
            string[] files = OpenFiles("Image|*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.tif;*.tiff");
            if (files != null)
            {
                Model.ImageFiles = files;
            }
        }

        private void btnImcs_Click(object sender, RoutedEventArgs e)
        {
            string[] files = OpenFiles("IMC|*.imc");
            if (files != null)
            {
                Model.ImcFiles = files;
            }
        }

        private void btnFolder_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            // Opens at the current output folder.
            dialog.SelectedPath = Model.FolderOut;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Model.FolderOut = dialog.SelectedPath;
            }
        }

        private void btnEncrypt_Click(object sender, RoutedEventArgs e)
        {
            // The password is read from the PasswordBox as a plain string and passed on.
            Model.Encryption(pwBox.Password);
        }

        private void btnDecrypt_Click(object sender, RoutedEventArgs e)
        {
            Model.Decryption(pwBox.Password);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Without this check, the window would be destroyed and could not be shown again.
            if (Owner != null && Owner.IsVisible)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
