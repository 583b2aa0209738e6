/*
 * Dialog for editing a VideoProperty's field of view and dpi, where the pixel resolution shown is
 * derived from the dpi through GetResolution. FOV boxes are parsed into fovX and fovY on focus
 * loss and reach videoProperty only on Apply. Every dpi change goes through UpdateDpi, which
 * floors it, writes it straight into videoProperty, caches dpi and resolution in the temp fields
 * and refreshes the boxes. SetTemp restores the boxes from that cache after invalid input.
 * Whichever of the width and height boxes got the last keystroke decides which one drives a
 * resolution request.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;

namespace PelroLor
{
    /// <summary>
    /// WinFOV.xaml 的交互逻辑
    /// </summary>
    public partial class WinFOV : Window
    {
        /// <summary>
        /// Edited in place, so dpi changes take effect even if the dialog is not confirmed with OK.
        /// </summary>
        VideoProperty videoProperty;
        /// <summary>
        /// Last accepted resolution and dpi, used to refill the boxes on invalid input.
        /// </summary>
        double tempH;
        double tempW;
        double tempDpi;
        /// <summary>
        /// Pending FOV values, applied only when Apply is clicked.
        /// </summary>
        double fovX;
        double fovY;

        //If lastEdited=0, width changed, if lastEdited=1, height changed
        byte lastEdited;

        public WinFOV(VideoProperty prop)
        {
            InitializeComponent();
            videoProperty = prop;
            Size s = prop.GetResolution();

            textBoxX.Text = String.Format("{0:0.00}", prop.fov.Width);
            textBoxY.Text = String.Format("{0:0.00}", prop.fov.Height);
            textBoxDPI.Text = prop.dpi.ToString();
            textHeight.Text = String.Format("{0:0}", s.Height);
            textWidth.Text = String.Format("{0:0}", s.Width);
            tempW = s.Width;
            tempH = s.Height;
            tempDpi = prop.dpi;
            fovX = prop.fov.Width;
            fovY = prop.fov.Height;

            mainScale.ScaleX = App.uiScale;
            mainScale.ScaleY = App.uiScale;
        }

        private void textBoxX_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                fovX = Convert.ToDouble(textBoxX.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                textBoxX.Text = String.Format("{0:0.00}", fovX);
            }
        }

        private void textBoxY_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                fovY = Convert.ToDouble(textBoxY.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                textBoxY.Text = String.Format("{0:0.00}", fovY);
            }
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // The boxes are refilled from what videoProperty holds after SetFOV, then the
            // resolution is recomputed for the new FOV at the current dpi.
            videoProperty.SetFOV(fovX, fovY);
            fovX = videoProperty.fov.Width;
            fovY = videoProperty.fov.Height;
            textBoxY.Text = String.Format("{0:0.00}", fovY);
            textBoxX.Text = String.Format("{0:0.00}", fovX);
            this.UpdateDpi(videoProperty.dpi);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Returns dpi to videoProperty.srcDpi and refreshes the resolution from it.
            UpdateDpi(videoProperty.srcDpi);
        }

        /// <summary>
        /// Treating fov as centimetres, dpi = pixels / fov * 2.54. Example: width 1280 with fov
        /// width 21 gives about 154.8, which UpdateDpi floors to 154. The other dimension is
        /// computed from the source aspect ratio but only the dpi is applied. With no key pressed
        /// yet, lastEdited is 0, so width drives.
        /// </summary>
        private void btnSetRes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                double width, height, dpi;
                if (lastEdited == 0)
                {
                    width = Convert.ToDouble(textWidth.Text);
                    height = width * videoProperty.GetVideoSrcRatioHW();
                    dpi = width / (videoProperty.fov.Width) * 2.54;
                }
                else
                {
                    height = Convert.ToDouble(textHeight.Text);
                    width = height / videoProperty.GetVideoSrcRatioHW();
                    dpi = height / (videoProperty.fov.Height) * 2.54;
                }
                // Only 60 to 600 dpi inclusive is accepted; otherwise all boxes revert to the
                // cached values.
                if (dpi >= 60 && dpi <= 600)
                {
                    UpdateDpi(dpi);
                }
                else
                {
                    this.SetTemp();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                this.SetTemp();
            }
        }

        private void btnSetDpi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                double dpi = Convert.ToDouble(textBoxDPI.Text);
                if (dpi >= 60 && dpi <= 600)
                {
                    this.UpdateDpi(dpi);
                }
                else
                {
                    // Out of range, only the dpi box is restored, leaving the resolution boxes
                    // unchanged.
                    textBoxDPI.Text = tempDpi.ToString();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                this.SetTemp();
            }

        }

        /// <summary>
        /// Steps by 1 from the typed value; a result outside 60 to 600 is ignored and the box keeps
        /// its text.
        /// </summary>
        private void btnDpiIncrease_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                double dpi = Convert.ToDouble(textBoxDPI.Text);
                dpi++;
                if (dpi >= 60 && dpi <= 600)
                {
                    this.UpdateDpi(dpi);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                this.SetTemp();
            }

        }

        private void btnDpiDecrease_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                double dpi = Convert.ToDouble(textBoxDPI.Text);
                dpi--;
                if (dpi >= 60 && dpi <= 600)
                {
                    this.UpdateDpi(dpi);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                this.SetTemp();
            }

        }

        /// <summary>
        /// Flooring keeps dpi whole, so 150.7 becomes 150, and the resolution is then read back
        /// from videoProperty.
        /// </summary>
        private void UpdateDpi(double dpi)
        {
            videoProperty.dpi = Math.Floor(dpi);
            Size s = videoProperty.GetResolution();
            tempDpi = videoProperty.dpi;
            tempW = s.Width;
            tempH = s.Height;
            this.SetTemp();
        }

        private void SetTemp()
        {
            textHeight.Text = String.Format("{0:0}", tempH);
            textWidth.Text = String.Format("{0:0}", tempW);
            textBoxDPI.Text = String.Format("{0:0}", tempDpi);
        }

        private void textWidth_KeyDown(object sender, KeyEventArgs e)
        {
            lastEdited = 0;
        }

        private void textHeight_KeyDown(object sender, KeyEventArgs e)
        {
            lastEdited = 1;
        }

    }
}
