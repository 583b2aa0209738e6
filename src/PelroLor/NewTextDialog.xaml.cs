/*
 * Dialog for the text tool, keeping the last text and font in static fields for the next opening.
 * The font is picked as a System.Drawing.Font through the Windows Forms FontDialog. ShowFont maps
 * it onto the WPF preview box, and on OK a new TextBlock takes its family, style and weight from
 * that preview.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PelroLor
{
    /// <summary>
    /// 文字工具: 輸入文字並選字型
    /// </summary>
    public partial class NewTextDialog : Window
    {
        public static string word = string.Empty;
        public static System.Drawing.Font font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 24);
        public static TextBlock textBlock = new TextBlock();

        public NewTextDialog()
        {
            InitializeComponent();
            textWord.Text = word;
            ShowFont();
            textWord.Focus();
        }

        private void ShowFont()
        {
            textFont.Text = font.Name;
            // Only the name, italic and bold are mapped onto the preview.
            textFont.FontFamily = new FontFamily(font.Name);
            textFont.FontStyle = font.Italic ? FontStyles.Italic : FontStyles.Normal;
            textFont.FontWeight = font.Bold ? FontWeights.Bold : FontWeights.Normal;
        }

        private void btnFont_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FontDialog dialog = new System.Windows.Forms.FontDialog();
            // Starts the picker on the current font.
            dialog.Font = font;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                font = dialog.Font;
                ShowFont();
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            word = textWord.Text;
            // A fresh TextBlock is created on each OK, so a block the caller took earlier is left
            // unchanged.
            textBlock = new TextBlock();
            textBlock.FontFamily = textFont.FontFamily;
            textBlock.FontStyle = textFont.FontStyle;
            textBlock.FontWeight = textFont.FontWeight;
            DialogResult = true;
        }
    }
}
