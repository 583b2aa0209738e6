/*
 * Declares delegate types nested in the VideoChannel window class, for callbacks that carry key
 * presses, file lists, a grabbed bitmap, a rectangle, or a bitmap with a path.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MessageBox = System.Windows.MessageBox;
using Size = System.Windows.Size;

namespace PelroLor
{
    public partial class VideoChannel : Window
    {
        #region DELEGATE

        /// <summary>
        /// Passes the raising window along with the key, and the Ctrl, Alt and Shift states as
        /// separate flags.
        /// </summary>
        public delegate void DelFormKeyDown(VideoChannel channel, System.Windows.Input.Key e, bool ctrl, bool alt, bool shift);

        public delegate void DeleteGallery(string[] fileList);

        public delegate BitmapSource GrabAllImage(bool isVertical);

        public delegate void ListImage(string[] filelist);

        public delegate Rect DelViewerLocation();

        public delegate void ToViewer(BitmapSource image, bool serial, string path);

        #endregion

    }
}
