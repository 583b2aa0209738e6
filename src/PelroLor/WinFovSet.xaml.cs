/*
 * Dialog that measures a camera's field of view. It takes a snapshot from the capture handle,
 * saves it as a temporary JPEG, measures it with ImageTool.CalcFovF and shows the result in
 * centimetres. Accept passes width and height to VideoProperty.SetFOV, swapping them when
 * rotateAngle is 90 or 270; Cancel closes with a false DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;

namespace PelroLor
{
    /// <summary>
    /// Interaction logic for WinFovSet.xaml
    /// </summary>
    public partial class WinFovSet : Window
    {
        /// <summary>
        /// These static label texts are copied into the controls in the constructor. Changing them
        /// only affects dialogs created afterwards.
        /// </summary>
        public static string msg1 = "Put down the calibration plate and click";
        public static string msg2 = "to calculate view.";
        public static string textAccept = "Accept";
        public static string textCancel = "Cancel";
        public static string textHeightValue = "Height";
        public static string textWidthValue = "Width";
        private IntPtr hldPtr;
        private VideoProperty videoProperty;
        private double fovWidth;
        private double FovWidth
        {
            get { return fovWidth; }
            set { fovWidth = value; textFovWidth.Text = string.Format("{0:0.00}", value); }
        }
        private double fovHeight;
        private double FovHeight
        {
            get { return fovHeight; }
            set { fovHeight = value; textFovHeight.Text = string.Format("{0:0.00}", value); }
        }

        public WinFovSet(VideoProperty property, IntPtr handle)
        {
            InitializeComponent();
            btnAccept.Content = textAccept;
            btnCancel.Content = textCancel;
            textMsg1.Text = msg1;
            textMsg2.Text = msg2;
            textHeight.Text = textHeightValue + "=";
            textWidth.Text = textWidthValue + "=";
            videoProperty = property;
            hldPtr = handle;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
            e.Handled = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            if (videoProperty.rotateAngle == 90 || videoProperty.rotateAngle == 270
                )
            {
                // At a quarter-turn rotation the measured width and height lie on the other axes,
                // so they are passed in swapped order.
                videoProperty.SetFOV(FovHeight, FovWidth);
            }
            else
            {
                videoProperty.SetFOV(FovWidth, FovHeight);
            }
            DialogResult = true;
        }

        private void btnSnapshot_Click(object sender, RoutedEventArgs e)
        {
            stdole.IPictureDisp pic;
            try
            {
                // A failed capture is reported in a message box, and a null picture ends the
                // handler without feedback. In both cases no result is shown.
                pic = LightDXDLL.TakePictureDisp(hldPtr);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            if (pic == null)
            {
                return;
            }
            System.Drawing.Image img = AxHostConverter.PictureDispToImage(pic);
            if (videoProperty.rotateAngle == 90 || videoProperty.rotateAngle == 270
                )
            {
                // The snapshot is turned a quarter turn for 90 and 270 so the measured image
                // matches the rotated view.
                img.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
            }
            string path = System.IO.Path.GetTempPath();
            path = System.IO.Path.Combine(path, "ictempFile.jpg");
            // The image is written to a fixed name in the temp folder, overwriting any earlier
            // snapshot, and is deleted after measurement.
            img.Save(path);
            img.Dispose();
            if (!File.Exists(path))
            {
                return;
            }
            float horInch, verInch;
            ImageTool.CalcFovF(path, out horInch, out verInch, false, 0.7f);
            // CalcFovF returns inches; multiplying by 2.54 gives centimetres, so 4 inches becomes
            // 10.16.
            this.FovWidth = horInch * 2.54;
            this.FovHeight = verInch * 2.54;
            File.Delete(path);
            panelResult.Visibility = Visibility.Visible;
            // Accept is enabled here, once a measurement has filled FovWidth and FovHeight.
            btnAccept.IsEnabled = true;
        }
    }
}
