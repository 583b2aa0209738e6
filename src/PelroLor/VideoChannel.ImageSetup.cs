/*
 * Handles the viewer window's controls for the drawing tool's fill and opacity, continuous and
 * book capture, camera image-enhancement settings, perspective correction, save format and file
 * naming. Most handlers turn a control change into a LightDXDLL call on the shared native handle
 * hldxPtr, and keep the value in videoProperty, camConfig or winCanvas so other code sees the same
 * setting. Continuous capture is driven either by grabTimer ticks or by the camera's own
 * video-trigger mode, chosen by radioGrabTimer. GrabStart records isGrabBook, so each trigger
 * either saves a gallery photo or asks winScanBook for its next page. Saved files are named by
 * GetNewFileName from FolderPath, the file-name box and saveFormat.
 */
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Windows.Threading;


namespace PelroLor
{
    /// <summary>
    /// VideoChannel.xaml 的互動邏輯
    /// </summary>
    public partial class VideoChannel : Window
    {
        private void btnColor2_Click(object sender, RoutedEventArgs e)
        {
            // Only an OK result changes anything; cancelling leaves both the preview brush and the
            // tool color as they were.
            if (colorDialog.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
            {
                // Checking the box raises checkFill_Checked when it was unchecked, and that
                // handler loads winCanvas.ColorTemp into brush2. The dialog color is assigned
                // after it, so the picked color wins.
                checkFill.IsChecked = true;
                // The box was just checked, so transValue is 255 here and the tool gets an opaque
                // fill.
                int transValue = ((bool)checkFill.IsChecked) ? 255 : 0;
                // The dialog's alpha is dropped; transparency is carried only by transValue in the
                // tool color below.
                brush2.Color = System.Windows.Media.Color.FromRgb(colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
                //copy to tool
                winCanvas.BrushColor2 = System.Windows.Media.Color.FromArgb((byte)transValue, brush2.Color.R, brush2.Color.G, brush2.Color.B);
            }
        }

        private void sliderOpacity1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The null check skips the update when textBoxOpacity1 is not yet set, so the slider
            // can raise this event without a text box to write to.
            if (textBoxOpacity1 != null)
            {
                // The text shows one decimal place, so 0.75 is shown as "0.8", while drawOpacity
                // gets the unrounded slider value.
                textBoxOpacity1.Text = string.Format("{0:0.0}", sliderOpacity1.Value);
                winCanvas.drawOpacity = sliderOpacity1.Value;
            }
        }

        private void textBoxOpacity1_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                // Setting the slider raises sliderOpacity1_ValueChanged, which rewrites the text
                // in one-decimal form and updates drawOpacity. The slider keeps the value within
                // its own Minimum and Maximum. Parsing uses the current culture, and only format
                // errors are caught here.
                sliderOpacity1.Value = Convert.ToDouble(textBoxOpacity1.Text);
            }
            catch (FormatException)
            {
                System.Windows.MessageBox.Show("不正確的數字");
            }
        }

        private void checkFrame_Checked(object sender, RoutedEventArgs e)
        {
            if (winCanvas != null)
            {
                // The canvas null check lets this handler run safely when winCanvas is not yet
                // set.
                winCanvas.hasStroke = true; ;
            }
        }

        private void checkFrame_Unchecked(object sender, RoutedEventArgs e)
        {
            if (winCanvas != null)
            {
                winCanvas.hasStroke = false;
            }
        }

        private void checkFill_Checked(object sender, RoutedEventArgs e)
        {
            if (winCanvas != null)
            {
                // Fill is turned back on by restoring winCanvas.ColorTemp, so the canvas color
                // comes back rather than the transparent color that unchecking set.
                winCanvas.isFill = true;
                brush2.Color = winCanvas.ColorTemp;
                winCanvas.BrushColor2 = brush2.Color;
            }
        }

        private void checkFill_Unchecked(object sender, RoutedEventArgs e)
        {
            if (winCanvas != null)
            {
                winCanvas.isFill = false;
                // Turning fill off makes both the preview brush and the tool color fully
                // transparent instead of keeping a flag alone.
                brush2.Color = Colors.Transparent;
                winCanvas.BrushColor2 = brush2.Color;
            }
        }

        #region Scan Book
        private void btnGrabBook_Click(object sender, RoutedEventArgs e)
        {
            //set ScanBook's size and pos by parent. Especially for dual screen app.
            Rect wrect = GetViewerLocation();
            // An empty rectangle leaves the scan window at its own size and position.
            if (!wrect.IsEmpty)
            {
                winScanBook.Left = wrect.Left;
                winScanBook.Top = wrect.Top;
                winScanBook.Width = wrect.Width;
                winScanBook.Height = wrect.Height;
            }

            //Enable/Disable buttons
            btnGrabBook.IsEnabled = false;
            // All three grab buttons stay disabled while the book window is open;
            // winScanBook_Closing enables them again.
            btnGrab.IsEnabled = false;
            btnGrabs.IsEnabled = false;

            // A new book folder is made under FolderPath before the window is shown, so pages
            // captured from it have a place to go.
            this.Model.MBook.NewFolder(FolderPath);
            winScanBook.Show();
        }

        private void winScanBook_Closing(object sender, CancelEventArgs e)
        {
            //Enable/Disable buttons
            btnGrabBook.IsEnabled = true;
            // This runs on every close of the book window and re-enables what btnGrabBook_Click
            // disabled.
            btnGrab.IsEnabled = true;
            btnGrabs.IsEnabled = true;
        }

        //for scan book
        //grab single page from camera. If no Deskew, do finger remove after saving. The version support AD commands.
        private bool GrabBook(string fileName, bool rotate, out string outName)
        {
            // Takes one frame, honouring the invert button. On failure outName is fileName without
            // an extension and false is returned. On success the path is fileName plus saveFormat,
            // and later steps work on that file in place.
            BitmapSource targetBitmap = LightDXDLL.TakePictureH(hldxPtr, (bool)btnInvert.IsChecked);

            if (targetBitmap == null)
            {
                outName = fileName;
                return false;
            }

            string fn = fileName + saveFormat;
            outName = fn;

            if (rotate)
            {
                // A 180-degree turn is applied when asked. The result is frozen so it can no
                // longer be changed.
                var trans = new TransformedBitmap(targetBitmap, new RotateTransform(180));
                targetBitmap = trans;
                trans.Freeze();
            }

            // A watermark is added only when the user checked it and a watermark is set up.
            if (Model.IsWatermarkChecked && Model.HasWatermark)
            {
                targetBitmap = AddWatermark(targetBitmap);
            }

            // The image is written first, because BookScanning and AD_AppendMac work on the file
            // on disk, not on the bitmap.
            ImageTool.SaveImage(targetBitmap, fn, saveFormat, videoProperty.Depth, videoProperty.JpgQuality);

            if (Model.MBook.IsRemoveFinger || Model.MBook.IsCorrectCurve)
            {
                // A feature that is turned off is passed as zero: center is 0 without curve
                // correction and finger is 0 without finger removal. Center-line width is always 0
                // in this single-page path.
                int center = Model.MBook.IsCorrectCurve ? Model.MBook.CCurveMode : 0;
                double finger = Model.MBook.IsRemoveFinger ? Model.MBook.FingerDist : 0;
                // Input and output are the same path, since outName equals fn here, so the
                // processed image replaces the saved one.
                ImageTool.BookScanning(fn, outName, 0, Model.MBook.FingerBlue, Model.MBook.FingerRed, Model.MBook.FingerRange, finger, center);
            }

            if (Model.FunAppendMac)
            {
                // This runs last so it works on the file after any book processing.
                LightDXDLL.AD_AppendMac(hldxPtr, fn);
            }

            return true;
        }

        private bool GrabBook(string fileName, string fileName2, out string outName, out string outName2)
        {
            // This variant makes two pages from one frame. The first half ends up in fileName and
            // the second half in fileName2, each with saveFormat appended.
            BitmapSource targetBitmap = LightDXDLL.TakePictureH(hldxPtr, btnInvert.IsChecked.Value); // SplitImage 為每一頁加浮水印

            if (targetBitmap == null)
            {
                outName = fileName;
                outName2 = fileName2;
                return false;
            }

            string fnNormal = fileName + saveFormat;
            string fnSplit = fileName2 + saveFormat;
            outName = fnNormal;
            outName2 = fnSplit;
            // Processing runs on the whole frame before it is split, so finger removal, curve
            // correction and center-line removal see both pages together.
            if (Model.MBook.IsRemoveFinger || Model.MBook.IsCorrectCurve || Model.MBook.IsRemoveCLine)
            {
                // Each turned-off feature is passed as zero, as in the single-page overload. Here
                // the center-line width cw is also used.
                int cw = Model.MBook.IsRemoveCLine ? Model.MBook.CLineWidth : 0;
                int center = Model.MBook.IsCorrectCurve ? Model.MBook.CCurveMode : 0;
                double finger = Model.MBook.IsRemoveFinger ? Model.MBook.FingerDist : 0;
                ImageTool.SaveImage(targetBitmap, fnNormal, saveFormat, videoProperty.Depth, videoProperty.JpgQuality);
                ImageTool.BookScanning(fnNormal, outName, cw, Model.MBook.FingerBlue, Model.MBook.FingerRed, Model.MBook.FingerRange, finger, center);

                // The processed file is read back so the split below uses the cleaned image rather
                // than the raw frame.
                var newSource = new BitmapImage();
                newSource.BeginInit();
                // new Uri throws for a relative path, so fnNormal must be absolute here.
                newSource.UriSource = new Uri(fnNormal);
                // With OnLoad the whole file is read in EndInit and the file is released, so
                // fnNormal can be overwritten by the first half below. IgnoreImageCache makes sure
                // the freshly processed contents are read, not an earlier decode of the same path.
                newSource.CacheOption = BitmapCacheOption.OnLoad;    // It may be too big to cache OnLoad
                newSource.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                newSource.EndInit();
                newSource.Freeze();
                targetBitmap = newSource;
            }

            // SplitImage returns at least two images here: index 0 is written over fnNormal and
            // index 1 goes to fnSplit.
            BitmapSource[] bmpsrcs = SplitImage(targetBitmap, true);
            ImageTool.SaveImage(bmpsrcs[0], fnNormal, saveFormat, videoProperty.Depth, videoProperty.JpgQuality);
            ImageTool.SaveImage(bmpsrcs[1], fnSplit, saveFormat, videoProperty.Depth, videoProperty.JpgQuality);

            if (Model.FunAppendMac)
            {
                // Both page files get the append step when it is turned on.
                LightDXDLL.AD_AppendMac(hldxPtr, fnNormal);
                LightDXDLL.AD_AppendMac(hldxPtr, fnSplit);
            }

            return true;
        }


        private void ShowBook(string[] filelist)
        {
            ViewImages(filelist);
        }
        //for book
        private void DoFingerRemove(string filename)
        {
            // A missing file is skipped. Otherwise finger removal rewrites the file in place,
            // because the input and output paths are the same.
            if (!File.Exists(filename))
                return;

            ImageTool.RemoveFinger(filename, filename, 0.01f, 0.01f, 0.98f, 0.98f, 0xffffff, 85, 10000, false, 0.7f);
        }
        #endregion

        private void btnGrabs_Checked(object sender, RoutedEventArgs e)
        {
            // These controls stay disabled for the whole run so the file name, interval and
            // single-shot capture can't change until btnGrabs_Unchecked.
            panelGrabFunc.IsEnabled = false;
            btnDelete.IsEnabled = false;
            btnGrab.IsEnabled = false;
            btnGrabBook.IsEnabled = false;
            textBoxTime.IsEnabled = false;
            // Always a non-book run, since isBook takes its default of false here.
            GrabStart(radioGrabTimer.IsChecked.Value);
            btnGrabs.Content = btnGrabs.Resources["grabStop"];
        }

        private void btnGrabs_Unchecked(object sender, RoutedEventArgs e)
        {
            // GrabStop reads radioGrabTimer again, so it stops the matching mode only if that
            // radio has the same state as when the run started.
            GrabStop(radioGrabTimer.IsChecked.Value);
            panelGrabFunc.IsEnabled = true;
            btnDelete.IsEnabled = true;
            btnGrab.IsEnabled = true;
            btnGrabBook.IsEnabled = true;
            textBoxTime.IsEnabled = true;
            // The button text switches between the "grabStop" and "grabStart" resources on the
            // button.
            btnGrabs.Content = btnGrabs.Resources["grabStart"];
        }

        private void radioGrabFunc_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The chosen radio's Tag becomes GrabInterval in seconds. A Tag that is not a
                // number, or is too large for Int16, leaves GrabInterval unchanged.
                GrabInterval = Convert.ToInt16(((System.Windows.Controls.RadioButton)sender).Tag);
            }
            catch { }
        }

        private void radioGrabFunc_Unchecked(object sender, RoutedEventArgs e)
        {
            // The current GrabInterval is written back into the Tag of the radio being unchecked.
            // A value changed while it was selected, such as the 3-second floor in TimerGrabStart,
            // is what the radio gives when checked again.
            try
            {
                ((System.Windows.Controls.RadioButton)sender).Tag = GrabInterval;
            }
            catch { }
        }

        private void textBoxTime_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Text that is not a number, or is too large for Int16, goes to the catch; values
                // below 1 are set to "1". This handler checks the text only and does not set
                // GrabInterval.
                int time = Convert.ToInt16(textBoxTime.Text);
                if (time < 1)
                {
                    textBoxTime.Text = "1";
                }
            }
            catch (Exception fe)
            {
                System.Windows.MessageBox.Show(fe.Message);
                textBoxTime.Text = "1";
            }
        }

        void GrabStart(bool isTimer, bool isBook = false)
        {
            // isGrabBook is set before either mode starts, because grabTimerImage_Tick and
            // DoIntGrabs read it on every trigger.
            isGrabBook = isBook;
            if (isTimer)
            {

                TimerGrabStart();
                return;
            }

            SmartGrabStart();
        }

        void GrabStop(bool isTimer)
        {
            if (isTimer)
            {
                TimerGrabStop();
                return;
            }
            SmartGrabStop();
        }

        private void TimerGrabStart()
        {
            int sec = 0;
            int min = 0;
            int hour = 0;

            sec = GrabInterval;
            // The timer never fires faster than every 3 seconds, and the raised value is stored
            // back into GrabInterval.
            if (sec < 3)
            {
                GrabInterval = sec = 3;
            }
            // Splits seconds into hours, minutes and seconds. For 3725: min = 62 and sec = 3725 -
            // 3720 = 5, then hour = 1 and min = 62 - 60 = 2, giving 1:02:05.
            min = sec / 60;
            if (min != 0)
            {
                sec -= min * 60;
                hour = min / 60;
                if (hour != 0)
                {
                    min -= hour * 60;
                }
            }
            grabTimer.Interval = new TimeSpan(hour, min, sec);

            grabTimer.Start();
        }

        private void TimerGrabStop()
        {
            grabTimer.Stop();
        }

        private void grabTimerImage_Tick(object sender, EventArgs e)
        {
            // The message is shown before the capture, and on every tick, including book mode.
            winCanvas.ShowMessage(msgTimerGrab);

            if (!isGrabBook)
            {
                try
                {
                    // Normal mode takes one frame each tick. With the gallery on it is saved under
                    // a fresh name; with it off it only goes to the viewer.
                    BitmapSource targetBitmap = TakePicture();
                    if (enableGallery)
                    {
                        string str = GetNewFileName();
                        PhotoData pd = AddPhotoData(str, targetBitmap);
                        // A null PhotoData ends the run. Unchecking btnGrabs raises
                        // btnGrabs_Unchecked, which stops the timer and enables the controls
                        // again.
                        if (pd == null)
                        {
                            btnGrabs.IsChecked = false;
                            return;
                        }
                        if (grabAndView)
                        {
                            GrabToViewer(targetBitmap, true, str);
                            if (Model.IsBarcodeChecked)
                            {
                                // Barcode reading runs only when the frame is also sent to the
                                // viewer.
                                DoBarcodeFromFile(pd, str);
                            }
                        }
                    }
                    else
                    {
                        // With no gallery the viewer gets an empty file name, so nothing is named
                        // or barcode-read.
                        GrabToViewer(targetBitmap, true, string.Empty);
                    }
                }
                catch (Exception ee)
                {
                    System.Windows.MessageBox.Show(ee.Message);
                    // Any capture or save error is shown and also ends continuous grabbing through
                    // the same uncheck path.
                    btnGrabs.IsChecked = false;
                }
            }
            else
            {
                // In book mode the scan window takes the page itself.
                winScanBook.GrabNextPage();
            }
        }

        private void SmartGrabStart()
        {
            double fps = LightDXDLL.GetCurrentFrameRate(hldxPtr);
            int sec = GrabInterval;
            int frame = (int)Math.Round(fps) * sec;
            if (frame < 1) frame = 1; //if video lost set to 1.

            // The window handle is given to the native library so it can send its notifications to
            // this window.
            IntPtr thisWindowHandle = (new WindowInteropHelper(this)).Handle;
            LightDXDLL.AD_NOTIFY_SetUpNotifyWindow(hldxPtr, thisWindowHandle);

            // Only the videoTrigger bit is turned on; other bits already in adMode are kept by
            // SetAdCamCtrlMode.
            videoProperty.adMode = videoProperty.SetAdCamCtrlMode(videoProperty.adMode, VideoProperty.AdCamCtrlMode.videoTrigger, true);

            //ADCamCtrlMode need to Set before initial
            LightDXDLL.AD_SetAdvancedCamCtrlMode(hldxPtr, (int)videoProperty.adMode, 1); //參數: 1=More, 2=Less, 3=None

            // The mode 02 and mode 04 parameters are sent after the mode itself, from the values
            // held in videoProperty.
            LightDXDLL.AD_SetAdvancedCamCtrlMode02Param(hldxPtr, videoProperty.ad02_CellsPerSide, videoProperty.ad02_ChangeLow, videoProperty.ad02_ChangeHigh);
            LightDXDLL.AD_SetAdvancedCamCtrlMode04Param(hldxPtr, videoProperty.ad04_MinSitllRunLen, videoProperty.ad04_MiniMotionRunLen, videoProperty.ad04_TriggerHint, videoProperty.ad04_DiffMethod, videoProperty.ad04_UpperPercentMean, videoProperty.ad04_FirstStillExtra);
            LightDXDLL.SetDeskewHint(hldxPtr, 2);
        }

        private void SmartGrabStop()
        {
            // Stopping clears only the videoTrigger bit and sends the new mask, so DAEC bits set
            // by checkDAEC_Checked stay on.
            videoProperty.adMode = videoProperty.SetAdCamCtrlMode(videoProperty.adMode, VideoProperty.AdCamCtrlMode.videoTrigger, false);
            LightDXDLL.AD_SetAdvancedCamCtrlMode(hldxPtr, (int)videoProperty.adMode, 1); //參數: 1=More, 2=Less, 3=None
        }

        /// <summary>
        /// Takes one capture the same way as a timer tick, minus the on-screen message. When
        /// FunAppendMac is on, it also runs AD_AppendMac on the saved gallery file before the
        /// viewer is updated.
        /// </summary>
        private void DoIntGrabs()
        {
            if (!isGrabBook)
            {
                try
                {
                    BitmapSource targetBitmap = TakePicture();
                    if (enableGallery)
                    {
                        string str = GetNewFileName();
                        PhotoData pd = AddPhotoData(str, targetBitmap);
                        if (pd == null)
                        {
                            // As on a timer tick, a failed gallery add ends continuous grabbing
                            // through btnGrabs_Unchecked.
                            btnGrabs.IsChecked = false;
                            return;
                        }
                        //append jpeg_application 1 blank
                        if (Model.FunAppendMac)
                        {
                            LightDXDLL.AD_AppendMac(hldxPtr, str);
                        }
                        if (grabAndView)
                        {
                            GrabToViewer(targetBitmap, true, str);
                            if (Model.IsBarcodeChecked)
                            {
                                DoBarcodeFromFile(pd, str);
                            }
                        }
                    }
                    else
                    {
                        GrabToViewer(targetBitmap, true, string.Empty);
                    }
                }
                catch (Exception ee)
                {
                    System.Windows.MessageBox.Show(ee.Message);
                    btnGrabs.IsChecked = false;
                }
            }
            else
            {
                winScanBook.GrabNextPage();
            }
        }

        #region Image Enhance Setup
        private void btnParameter_Click(object sender, RoutedEventArgs e)
        {
            // Opens the native property page for the source filter; any changes made there are
            // applied by the native library.
            LightDXDLL.ShowSrcFilterPropertyPage(hldxPtr);
        }

        private void btnEnhance_Click(object sender, RoutedEventArgs e)
        {
            LightDXDLL.AD_ShowImageEnhancePropertyPage(hldxPtr);
        }

        private void btnDefaultEnhance_Click(object sender, RoutedEventArgs e)
        {
            // ResetCamConfig puts the camera settings back to their defaults.
            ResetCamConfig();
        }

        private void btnSaveParameter_Click(object sender, RoutedEventArgs e)
        {
            var sfd = new System.Windows.Forms.SaveFileDialog();
            // Only .ini files are offered; the file is written by SaveImageEnhance.
            sfd.Filter = "CONFIG|*.ini";
            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SaveImageEnhance(sfd.FileName);
            }
        }

        private void btnLoadParameter_Click(object sender, RoutedEventArgs e)
        {
            var ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = "CONFIG|*.ini";
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The .ini is read into camConfig for the current camera type. LoadCamConfig then
                // applies it, and the sections below push the remaining keys one group at a time.
                IniTool.LoadIni(videoProperty.camType, camConfig, ofd.FileName);
                LoadCamConfig();

                // NICap USB devices get their own parameter step after the general load.
                if (videoProperty.deviceType == VideoProperty.DeviceType.NICapUSB)
                {
                    SetNICapParameter();
                }

                // Each group has its own try block, so a bad or missing value in one group shows a
                // message and the later groups still load.
                try
                {
                    // Thresholds and shadow windows are read as Int16; the clean rate is a float
                    // parsed with the invariant culture, so "0.5" reads the same in every locale.
                    // The key is spelled "ClenRate".
                    int thresholdL = Convert.ToInt16(camConfig["ThresholdL"]);
                    int thresholdH = Convert.ToInt16(camConfig["ThresholdH"]);
                    int shadowX = Convert.ToInt16(camConfig["ShadowX"]);
                    int shadowY = Convert.ToInt16(camConfig["ShadowY"]);
                    float cleanRate = Convert.ToSingle(camConfig["ClenRate"], CultureInfo.InvariantCulture);

                    // The sliders are updated for display, and the same values are then sent to
                    // the device directly below.
                    sliderThreshold.Value1 = thresholdL;
                    sliderThreshold.Value2 = thresholdH;
                    sliderShadowY.Value = shadowY;
                    sliderShadowX.Value = shadowX;
                    sliderClenRate.Value = cleanRate;

                    LightDXDLL.SetThresholdHigh(hldxPtr, thresholdH);
                    LightDXDLL.SetThresholdLow(hldxPtr, thresholdL);
                    LightDXDLL.SetShadeRemovalWindowX(hldxPtr, shadowX);
                    LightDXDLL.SetShadeRemovalWindowY(hldxPtr, shadowY);
                    LightDXDLL.SetCopierClean(hldxPtr, cleanRate);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }

                //FOV_X="400.0"
                //FOV_Y="400.0"
                try
                {
                    // DpiMode comes from the main application config, not from the loaded .ini.
                    videoProperty.dpiMode = Convert.ToInt16(App.ConfigMain["DpiMode"]);
                    LightDXDLL.AD_SetDPIMode(hldxPtr, videoProperty.dpiMode);
                    videoProperty.fov.Width = Convert.ToDouble(camConfig["FOV_X"], CultureInfo.InvariantCulture);
                    videoProperty.fov.Height = Convert.ToDouble(camConfig["FOV_Y"], CultureInfo.InvariantCulture);
                    // The field of view is applied only when both sizes are nonzero. A zero value
                    // in either one is stored in videoProperty.fov but not sent to the camera.
                    if (videoProperty.fov.Height != 0 && videoProperty.fov.Width != 0)
                    {
                        videoProperty.SetFOV(videoProperty.fov.Width, videoProperty.fov.Height);
                        LightDXDLL.SetCameraFOV(hldxPtr, (float)videoProperty.fov.Width, (float)videoProperty.fov.Height);
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message, "FOV");
                }

                //TargetDPI="200.0"
                try
                {
                    // An empty TargetDPI keeps the current dpi, and that value is still shown and
                    // sent to the device.
                    if (camConfig["TargetDPI"] != string.Empty)
                    {
                        videoProperty.dpi = Convert.ToDouble(camConfig["TargetDPI"], CultureInfo.InvariantCulture);
                    }
                    textDPI.Text = videoProperty.dpi.ToString();
                    LightDXDLL.SetTargetDPI(hldxPtr, (float)videoProperty.dpi);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message, "DPI");
                }

                // The resolution shown is computed after the DPI and field-of-view updates above.
                Size v = videoProperty.GetResolution();
                textResolution.Text = string.Format("{0:0} ╳ {1:0}", v.Width, v.Height);

                //PerspectivePoint1="0.0,0.0"
                try
                {
                    for (int i = 0; i < 4; i++)
                    {
                        // Keys PerspectivePoint1 to PerspectivePoint4 each hold "x,y". For example
                        // "12.5,40" gives X = 12.5 and Y = 40. A value with fewer than two parts
                        // keeps the earlier point.
                        string[] splits = camConfig[string.Format("PerspectivePoint{0}", i + 1)].Split(',');
                        if (splits.Length >= 2)
                        {
                            videoProperty.pointsPerspective[i].X = Convert.ToDouble(splits[0], CultureInfo.InvariantCulture);
                            videoProperty.pointsPerspective[i].Y = Convert.ToDouble(splits[1], CultureInfo.InvariantCulture);
                        }
                    }
                    // All four corners are always sent together, including any that were not
                    // changed.
                    LightDXDLL.AD_SetPerspectiveTransformParam(hldxPtr, (float)videoProperty.pointsPerspective[0].X, (float)videoProperty.pointsPerspective[0].Y, (float)videoProperty.pointsPerspective[1].X, (float)videoProperty.pointsPerspective[1].Y, (float)videoProperty.pointsPerspective[2].X, (float)videoProperty.pointsPerspective[2].Y, (float)videoProperty.pointsPerspective[3].X, (float)videoProperty.pointsPerspective[3].Y);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message, "PerspectivePoint");
                }

                try
                {
                    // Setting sliderJpgQ raises its PropertyChanged handler, which writes the same
                    // value to videoProperty.JpgQuality again.
                    videoProperty.JpgQuality = Convert.ToInt16(camConfig["JpgQuality"]);
                    sliderJpgQ.Value = videoProperty.JpgQuality;
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message, "JPG quality");
                }
            }
        }
        #endregion

        #region File Name and Path  
        private void btnOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            // The folder is created first, because opening a folder that does not exist would
            // fail.
            if (!Directory.Exists(FolderPath))
            {
                Directory.CreateDirectory(FolderPath);
            }
            // The path is passed to the shell so it opens in the system file browser.
            System.Diagnostics.Process.Start(FolderPath);
        }

        private void textBoxFolder_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            bool isInvalid = false;
            // Checking against invalid file-name characters, not path characters, also rejects '\'
            // and '/', so textBoxFolder can hold only a single folder name.
            foreach (var charItem in Path.GetInvalidFileNameChars())
            {
                if (textBoxFolder.Text.Contains(charItem))
                {
                    isInvalid = true;
                    System.Windows.MessageBox.Show(FindResource("v_msgFileName") as string);
                    break;
                }
            }
            if (isInvalid)
            {
                // On bad input the box goes back to the last accepted name in folder, and the path
                // is not rebuilt.
                textBoxFolder.Text = folder;
                return;
            }
            // Only accepted text is stored; RefreshPath then rebuilds the path from it.
            folder = textBoxFolder.Text;
            RefreshPath();
        }
        #endregion

        #region Image Style

        private void checkFit_Checked(object sender, RoutedEventArgs e)
        {
            // fitMode 1 maps to FIT and 0 to FIT_TO_CANAVS. In both handlers scale and shift go
            // back to 1 and (0, 0) before SetScaling runs.
            videoProperty.fitMode = 1;
            videoProperty.Scale = 1d;
            winCanvas.fitMode = videoProperty.fitMode == 1 ? LightDXDLL.fitMode.FIT : LightDXDLL.fitMode.FIT_TO_CANAVS;
            //zoom reset since 2017/3/21
            winCanvas.Shift = new Point(0, 0);
            SetScaling();
        }

        private void checkFit_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking uses the same reset as checking, with the other fit mode.
            videoProperty.fitMode = 0;
            videoProperty.Scale = 1d;
            winCanvas.fitMode = videoProperty.fitMode == 1 ? LightDXDLL.fitMode.FIT : LightDXDLL.fitMode.FIT_TO_CANAVS;
            //zoom reset since 2017/3/21
            winCanvas.Shift = new Point(0, 0);
            SetScaling();
        }

        private void checkFPS_Checked(object sender, RoutedEventArgs e)
        {
            LightDXDLL.SetShowFps(hldxPtr, true);
        }

        private void checkFPS_Unchecked(object sender, RoutedEventArgs e)
        {
            LightDXDLL.SetShowFps(hldxPtr, false);
        }

        #endregion

        #region Perspective Transform

        private void checkPerspective_Unchecked(object sender, RoutedEventArgs e)
        {
            LightDXDLL.AD_SetPerspectiveTransform(hldxPtr, false);
        }

        private void checkPerspective_Checked(object sender, RoutedEventArgs e)
        {
            LightDXDLL.AD_SetPerspectiveTransform(hldxPtr, true);
        }

        private void btnPerspective_Click(object sender, RoutedEventArgs e)
        {
            PerspectiveEnter();
        }

        private void PerspectiveEnter()
        {
            // Fit is forced off and locked while points are picked. The canvas's current ObjMode
            // is saved in the Tag of whichever perspective button this layout version uses, so
            // PerspectiveResult can restore it.
            checkFit.IsChecked = false;
            checkFit.IsEnabled = false;
            if (App.Version < (byte)layoutVersion.Briefing)
            {
                btnPerspectiveI.IsEnabled = false;
                btnPerspectiveI.Tag = winCanvas.ObjMode;
            }
            else
            {
                checkPerspective.IsEnabled = false;
                btnPerspective.Tag = winCanvas.ObjMode;
            }

            // The transform is turned off so the raw frame is shown while picking corners.
            // Unchecking checkPerspective raises checkPerspective_Unchecked, which calls
            // AD_SetPerspectiveTransform(false).
            if ((bool)checkPerspective.IsChecked)
            {
                checkPerspective.IsChecked = false;
            }
            if (btnPerspectiveI.IsChecked == true)
            {
                btnPerspectiveI.IsChecked = false;
            }
            btnZoomIn.IsEnabled = false;
            btnZoomOut.IsEnabled = false;
            btnZoomOG.IsEnabled = false;
            btnZoomBack.IsEnabled = false;
            btnRotateLeft.IsEnabled = false;
            btnRotateRight.IsEnabled = false;
            comboSrc.IsEnabled = false;
            // The drawn rectangle is cleared and the ROI is set to the whole frame, given as (0,
            // 0, 1, 1), so the corners are picked on the full image.
            winCanvas.rectangle.Width = 0;
            winCanvas.rectangle.Height = 0;
            UpdateRoi(new Rect(0, 0, 1, 1));
            // The canvas starts from the stored corners, and its mode is set only after
            // EnterPerspective.
            winCanvas.EnterPerspective(videoProperty.pointsPerspective);
            winCanvas.ObjMode = 101;
        }

        private void PerspectiveLeave()
        {
            // Enables again what PerspectiveEnter locked. Fit is enabled but not checked again.
            checkFit.IsEnabled = true;
            if (App.Version < (byte)layoutVersion.Briefing)
            {
                btnPerspectiveI.IsEnabled = true;
            }
            else
            {
                checkPerspective.IsEnabled = true;
            }
            btnZoomIn.IsEnabled = true;
            btnZoomOut.IsEnabled = true;
            btnZoomOG.IsEnabled = true;
            btnZoomBack.IsEnabled = true;
            btnRotateLeft.IsEnabled = true;
            btnRotateRight.IsEnabled = true;
            comboSrc.IsEnabled = true;
        }

        private void PerspectiveResult(bool value, bool isCancel, System.Windows.Point[] values)
        {
            // The saved ObjMode is restored only when not cancelled; a cancel leaves the canvas in
            // its editing mode. A null Tag leaves ObjMode as it is.
            if (!isCancel)
            {
                object mode = (App.Version < (byte)layoutVersion.Briefing) ? btnPerspectiveI.Tag : btnPerspective.Tag;
                if (mode != null)
                    winCanvas.ObjMode = (int)mode;
            }
            PerspectiveLeave();
            // New corners are taken only when value is true, and values may hold at most as many
            // points as pointsPerspective or the copy throws.
            if (value)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    videoProperty.pointsPerspective[i] = values[i];
                }
                // The corners are sent in the order 0 to 3 as (x, y) pairs, the same order as in
                // btnLoadParameter_Click.
                LightDXDLL.AD_SetPerspectiveTransformParam(hldxPtr, (float)videoProperty.pointsPerspective[0].X, (float)videoProperty.pointsPerspective[0].Y, (float)videoProperty.pointsPerspective[1].X, (float)videoProperty.pointsPerspective[1].Y, (float)videoProperty.pointsPerspective[2].X, (float)videoProperty.pointsPerspective[2].Y, (float)videoProperty.pointsPerspective[3].X, (float)videoProperty.pointsPerspective[3].Y);
                if (App.Version < (byte)layoutVersion.Briefing)
                {
                    btnPerspectiveI.IsChecked = true;
                }
                else
                {
                    // Checking checkPerspective raises checkPerspective_Checked, which turns the
                    // transform back on with the new corners.
                    checkPerspective.IsChecked = true;
                }
            }
        }
        #endregion

        #region DAEC
        private void checkDAEC_Checked(object sender, RoutedEventArgs e)
        {
            //ADCamCtrlMode need to Set before initial
            videoProperty.adMode = videoProperty.SetAdCamCtrlMode(videoProperty.adMode, VideoProperty.AdCamCtrlMode.dynamicStretch, true);
            // DAEC sets both the dynamicStretch and agc bits. The mask is sent before the mode
            // parameters, following the ordering comment above.
            videoProperty.adMode = videoProperty.SetAdCamCtrlMode(videoProperty.adMode, VideoProperty.AdCamCtrlMode.agc, true);
            LightDXDLL.AD_SetAdvancedCamCtrlMode(hldxPtr, (int)videoProperty.adMode, 1); //參數: 1=More, 2=Less, 3=None
            LightDXDLL.AD_SetAdvancedCamCtrlMode01TargetRange(hldxPtr, videoProperty.ad01_lowVal, videoProperty.ad01_HighVal); //150,230 為預設值
            // The first argument is 1 here and 0 in checkDAEC_Unchecked; the other numbers are the
            // same in both handlers.
            LightDXDLL.AD_SetAdvancedCamCtrlMode08Param(hldxPtr, 1, 0.003, 0.005, 0, 255);
        }

        private void checkDAEC_Unchecked(object sender, RoutedEventArgs e)
        {
            // Clears the same two bits that checkDAEC_Checked set and leaves the rest of adMode,
            // such as videoTrigger, untouched.
            videoProperty.adMode = videoProperty.SetAdCamCtrlMode(videoProperty.adMode, VideoProperty.AdCamCtrlMode.dynamicStretch, false);
            videoProperty.adMode = videoProperty.SetAdCamCtrlMode(videoProperty.adMode, VideoProperty.AdCamCtrlMode.agc, false);
            LightDXDLL.AD_SetAdvancedCamCtrlMode(hldxPtr, (int)videoProperty.adMode, 1); //參數: 1=More, 2=Less, 3=None
            LightDXDLL.AD_SetAdvancedCamCtrlMode08Param(hldxPtr, 0, 0.003, 0.005, 0, 255);
        }
        #endregion

        #region Save Image Property

        private void btnFJpeg_Checked(object sender, RoutedEventArgs e)
        {
            // saveFormat includes the leading dot, because GetNewFileName and GrabBook add it
            // straight to a name. A change affects only files named afterwards.
            saveFormat = ".jpg";
        }

        private void btnFTiff_Checked(object sender, RoutedEventArgs e)
        {
            saveFormat = ".tif";
        }

        private void btnFBmp_Checked(object sender, RoutedEventArgs e)
        {
            saveFormat = ".bmp";
        }

        private void btnFPng_Checked(object sender, RoutedEventArgs e)
        {
            saveFormat = ".png";
        }

        private void btnFGif_Checked(object sender, RoutedEventArgs e)
        {
            saveFormat = ".gif";
        }

        private void btnJpgQulity_Click(object sender, RoutedEventArgs e)
        {
            ((System.Windows.Controls.Button)sender).ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Only changes to "Value" matter. The double is cut down to an int, so 85.7 is stored as
        /// 85.
        /// </summary>
        private void sliderJpgQ_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    videoProperty.JpgQuality = (int)((SliderEllipse)sender).Value;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Image Format Mode
        private void radioBinary_Checked(object sender, RoutedEventArgs e)
        {
            if (hasCam)
            {
                // Each color-mode switch first saves the enhance settings of the current mode,
                // then switches, then loads the settings of the new mode, so each mode keeps its
                // own values. Nothing happens without a camera.
                SaveColorParameter(videoProperty.colorMode);
                videoProperty.colorMode = 2;
                LightDXDLL.SetVideoColorMode(hldxPtr, videoProperty.colorMode);
                LoadColorParameter(videoProperty.colorMode);
            }
        }

        private void radioGray_Checked(object sender, RoutedEventArgs e)
        {
            if (hasCam)
            {
                SaveColorParameter(videoProperty.colorMode);
                // Mode 1 is the gray mode and is selected by radioGray.
                videoProperty.colorMode = 1;
                LightDXDLL.SetVideoColorMode(hldxPtr, videoProperty.colorMode);
                LoadColorParameter(videoProperty.colorMode);
            }
        }

        private void radioColor_Checked(object sender, RoutedEventArgs e)
        {
            if (hasCam)
            {
                SaveColorParameter(videoProperty.colorMode);
                // Mode 0 is the color mode and is selected by radioColor.
                videoProperty.colorMode = 0;
                LightDXDLL.SetVideoColorMode(hldxPtr, videoProperty.colorMode);
                LoadColorParameter(videoProperty.colorMode);
            }
        }
        #endregion

        #region Real Time Image Enhance

        private void sliderThreshold_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Value1 is the low threshold and Value2 the high one; both are cut down to int before
            // being sent.
            SliderTwoEllipse s = (sender as SliderTwoEllipse);
            switch (e.PropertyName)
            {
                case "Value1":
                    LightDXDLL.SetThresholdLow(hldxPtr, (int)s.Value1);
                    break;
                case "Value2":
                    LightDXDLL.SetThresholdHigh(hldxPtr, (int)s.Value2);
                    break;
                default:
                    break;
            }
        }

        private void sliderShadowX_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    // Slider changes are applied to the device at once. Each of these handlers
                    // ignores property names other than "Value".
                    LightDXDLL.SetShadeRemovalWindowX(hldxPtr, (int)((SliderEllipse)sender).Value);
                    break;
                default:
                    break;
            }
        }

        private void sliderShadowY_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    LightDXDLL.SetShadeRemovalWindowY(hldxPtr, (int)((SliderEllipse)sender).Value);
                    break;
                default:
                    break;
            }
        }

        private void sliderClenRate_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    LightDXDLL.SetCopierClean(hldxPtr, (float)((SliderEllipse)sender).Value);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region File Name
        private void textBoxFile_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Same check as for the folder name, except bad input resets the box to "Image"
            // instead of the last accepted name.
            bool isAllValid = true;
            foreach (var charItem in Path.GetInvalidFileNameChars())
            {
                if (textBoxFile.Text.Contains(charItem))
                {
                    isAllValid = false;
                    System.Windows.MessageBox.Show(FindResource("v_msgFileName") as string);
                    break;
                }
            }
            if (!isAllValid)
            {
                textBoxFile.Text = "Image";
            }
        }

        public string GetNewFileName()
        {
            // Uses the current saveFormat, which already includes its dot.
            return GetNewFileName(saveFormat);
        }

        public string GetNewFileName(string formatExt)
        {
            string fn = System.IO.Path.Combine(FolderPath, textBoxFile.Text);
            string filename = string.Empty;
            // Numbering starts after the current gallery count; docPage is raised before first
            // use. With 7 photos the first try is 8, and with the gallery off it is 2.
            int docPage = enableGallery ? listPhotoData.Count : 1;
            // The selected item's Tag sets loopNumber; a null Tag gives 0, which turns the
            // fallback below off.
            int loopNumber = Convert.ToInt32(((TextBlock)comboFileNameFigure.SelectedItem).Tag);
            int selectIndex = comboFileNameFigure.SelectedIndex;
            do
            {
                docPage++;
                // Once the number goes past a nonzero loopNumber, padding is dropped. With
                // loopNumber 99 and index 1, page 100 gives "Image100" instead of a padded form.
                if (loopNumber != 0 && docPage > loopNumber)
                    selectIndex = 0;
                switch (selectIndex)
                {
                    case 0:
                    default:
                        // Index 0 to 5 pads the number to at least 1 to 6 digits. For example,
                        // with index 2, page 8 and ".jpg", the name is "Image008.jpg". Larger
                        // numbers print all their digits.
                        filename = string.Format("{0}{1}{2}", fn, docPage, formatExt);
                        break;
                    case 1:
                        filename = string.Format("{0}{1:00}{2}", fn, docPage, formatExt);
                        break;
                    case 2:
                        filename = string.Format("{0}{1:000}{2}", fn, docPage, formatExt);
                        break;
                    case 3:
                        filename = string.Format("{0}{1:0000}{2}", fn, docPage, formatExt);
                        break;
                    case 4:
                        filename = string.Format("{0}{1:00000}{2}", fn, docPage, formatExt);
                        break;
                    case 5:
                        filename = string.Format("{0}{1:000000}{2}", fn, docPage, formatExt);
                        break;
                }
            }
            while (File.Exists(filename));
            return filename;
        }        
        #endregion


    }
}
