/*
 * Watermark settings window bound to a ModelChannel, where WMarkType 0 means text and any other
 * value means image. The radio buttons are synced from the model whenever DataContext or
 * visibility changes, so a reopened or rebound window shows the current type. Checking a radio
 * button writes the type back, OK only hides, and a close while the owner is visible also just
 * hides.
 */
using System.ComponentModel;
using System.Windows;

namespace PelroLor
{
    /// <summary>
    /// 浮水印設定 (DataContext 為 ModelChannel); 關閉時只隱藏, 以便再次開啟
    /// </summary>
    public partial class WinWatermark : Window
    {
        public WinWatermark()
        {
            InitializeComponent();
            DataContextChanged += (s, e) => UpdateType();
            IsVisibleChanged += (s, e) => UpdateType();
        }

        private ModelChannel Model
        {
            get { return DataContext as ModelChannel; }
        }

        private void UpdateType()
        {
            // Skips syncing while no ModelChannel is bound, for example before DataContext is set.
            if (Model == null)
            {
                return;
            }
            radioText.IsChecked = Model.WMarkType == 0;
            // Any nonzero type shows as image.
            radioImage.IsChecked = Model.WMarkType != 0;
        }

        private void radioText_Checked(object sender, RoutedEventArgs e)
        {
            Model.WMarkType = 0;
        }

        private void radioImage_Checked(object sender, RoutedEventArgs e)
        {
            // Always writes 1, whatever nonzero value the model held before.
            Model.WMarkType = 1;
        }

        private void btnOpenImage_Click(object sender, RoutedEventArgs e)
        {
            // Image mode is selected only if an image is loaded after the open call.
            Model.OpenWMarkImage();
            if (Model.WMarkImg != null)
            {
                radioImage.IsChecked = true;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (Owner != null && Owner.IsVisible)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
