/*
 * A dialog that renames a picture while keeping its folder. The caller reads the new full path
 * from the static Result once DialogResult is true. The constructor resets Result to empty, so a
 * cancelled dialog never returns an earlier name.
 */
using System.IO;
using System.Windows;

namespace PelroLor
{
    /// <summary>
    /// 更改檔名; 新的完整路徑放在 Result
    /// </summary>
    public partial class WinRename : Window
    {
        public static string ok = "OK";
        public static string cancel = "Cancel";
        public static string title = "Rename";
        public static string illegal = "Illegal file name";
        public static string hasFile = "The file already exists";
        public static string Result = string.Empty;

        private readonly string folder;
        private readonly string original;

        public WinRename(string fullname)
        {
            InitializeComponent();
            Title = title;
            btnOK.Content = ok;
            btnCancel.Content = cancel;
            original = fullname;
            folder = Path.GetDirectoryName(fullname);
            textName.Text = Path.GetFileNameWithoutExtension(fullname);
            textExt.Text = Path.GetExtension(fullname);
            Result = string.Empty;
            textName.SelectAll();
            textName.Focus();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            string name = textName.Text.Trim();
            // Blank names and names containing characters invalid in file names are refused. The
            // text in textExt is appended unchanged.
            if (name.Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                MessageBox.Show(illegal);
                return;
            }
            string newName = Path.Combine(folder, name + textExt.Text);
            // An existing file blocks the name unless it is the original path compared without
            // case, so C:\a\IMG1.jpg may become C:\a\img1.jpg.
            if (File.Exists(newName) && !string.Equals(newName, original, System.StringComparison.OrdinalIgnoreCase))
            {
                MessageBox.Show(hasFile);
                return;
            }
            Result = newName;
            DialogResult = true;
        }
    }
}
