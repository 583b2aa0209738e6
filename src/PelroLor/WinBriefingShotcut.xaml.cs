/*
 * A window that cancels close requests unless allowclose is set, passes main-button clicks to the
 * MainClick callback, and plays show and hide animations from storyboards in its resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media.Animation;

namespace PelroLor
{
    /// <summary>
    /// Interaction logic for WinBriefingShotcut.xaml
    /// </summary>
    public partial class WinBriefingShotcut : Window
    {
        public delegate void DelOnClick();
        public DelOnClick MainClick;

        public bool allowclose = false;


        public WinBriefingShotcut()
        {
            InitializeComponent();
        }


        #region Public Methods
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Callers must set allowclose to true before calling Close, or the window stays open.
            if (!allowclose)
            {
                e.Cancel = true;
            }
        }
        private void btnMain_Click(object sender, RoutedEventArgs e)
        {
            if (MainClick != null)
            {
                MainClick();
            }
        }

        public void ShowAnimation()
        {
            // Both animation methods expect their key to hold a Storyboard in the window's
            // resources.
            Storyboard story = this.Resources["storyShow"] as Storyboard;
            story.Begin();
        }

        public void HideAnimation()
        {
            Storyboard story = this.Resources["storyHide"] as Storyboard;
            story.Begin();
        }
        #endregion

    }
}
