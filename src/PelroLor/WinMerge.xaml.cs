/*
 * Dialog that picks the merge direction and the fill colour used between images of different
 * sizes. Both choices are static, so they survive between openings. GetBrush reads the saved index
 * rather than the combo box, so it works without an open dialog.
 */
using System.Windows;
using System.Windows.Media;

namespace PelroLor
{
    /// <summary>
    /// 合併設定: 方向與不同大小圖片之間的填色
    /// </summary>
    public partial class WinMerge : Window
    {
        public static bool isVertical = false;
        private static int fillIndex = 0;

        public WinMerge()
        {
            InitializeComponent();
            radioHor.IsChecked = !isVertical;
            radioVer.IsChecked = isVertical;
            comboFill.SelectedIndex = fillIndex;
        }

        public static Brush GetBrush()
        {
            // Index 0 and any other value, such as -1 when nothing was selected, give white.
            switch (fillIndex)
            {
                case 1: return Brushes.Black;
                case 2: return Brushes.Gray;
                default: return Brushes.White;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            isVertical = radioVer.IsChecked == true;
            fillIndex = comboFill.SelectedIndex;
            DialogResult = true;
        }
    }
}
