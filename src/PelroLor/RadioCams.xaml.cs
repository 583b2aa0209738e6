/*
 * A user control with one radio button per camera, whose tag and camIndex hold the camera's index.
 * Checking it stores that index in the static currentIndex. Unchecking it saves the attached video
 * window's position, size and window state into static fields that every instance shares, then
 * hides and silences that window and closes its winScanBook. SetSubState keeps a second saved
 * rectangle, but only for a window in the normal state.
 */
using System.Windows;
using System.Windows.Controls;

namespace PelroLor
{
    /// <summary>
    /// Interaction logic for RadioCams.xaml
    /// </summary>
    public partial class RadioCams : UserControl
    {
        /// <summary>
        /// These fields are static, so every instance shares one value; currentIndex stays -1 until
        /// some button is checked.
        /// </summary>
        public static int currentIndex=-1;
        public static int subIndex=-1;
        public static Rect winPos = new Rect(0, 0, 0, 0);
        public static Rect subPos = new Rect(0, 0, 0, 0);
        public static WindowState winState=WindowState.Normal;
        public static bool recordState=false;
        public static bool recordSubState = false;

        /// <summary>
        /// This must be assigned before the button is unchecked, because the Unchecked handler
        /// reads it.
        /// </summary>
        public VideoChannel videoChannel;
        public int camIndex;
        public RadioCams(string name, int index, string deviceName)
        {
            InitializeComponent();
            radioButton.Content = name;
            radioButton.Tag = index;
            this.ToolTip = deviceName;
            camIndex = index;
        }

        private void radioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // Geometry and state are read before Hide, so they describe the window as it was
            // shown.
            winPos.X = videoChannel.Left;
            winPos.Y = videoChannel.Top;
            winPos.Width = videoChannel.ActualWidth;
            winPos.Height = videoChannel.ActualHeight;
            winState = videoChannel.WindowState;
            recordState = true;
            videoChannel.Hide();
            videoChannel.Silence = true;
            videoChannel.winScanBook.Close();
        }

        private void radioButton_Checked(object sender, RoutedEventArgs e)
        {
            currentIndex = camIndex;
        }

        public static void SetSubState(VideoChannel video)
        {
            // A maximized or minimized window leaves subPos unchanged and clears recordSubState.
            if (video.WindowState == WindowState.Normal)
            {
                subPos.X = video.Left;
                subPos.Y = video.Top;
                subPos.Width = video.ActualWidth;
                subPos.Height = video.ActualHeight;
                recordSubState = true;
            }
            else
            {
                recordSubState = false;
            }
        }
    }
}
