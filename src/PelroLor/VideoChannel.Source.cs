/*
 * Handles the video-source and image-processing controls of the capture window, mostly by passing
 * settings to the native LightDXDLL library through hldxPtr. Changing the source stops the
 * preview, opens the new device, waits for the library to report a frame size and then reapplies
 * FOV, DPI, color parameters, ROI, annotation, deskew and perspective state before re-enabling the
 * controls. Color-mode sharpening and histogram-stretch values move between the library and
 * camConfig through a Save/Load pair keyed by mode. The remaining handlers manage recorded movie
 * files, settings panels that take the place of panelImgPro, FTP address fields and watermark
 * rendering onto a grabbed bitmap.
 */
using MODI;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Printing;

using System.Linq.Expressions;
using System.Resources;
using System.Drawing;


namespace PelroLor
{
    public partial class VideoChannel : Window
    {
        #region /* Video Source */

        /// <summary>
        /// Rebuilds the whole capture pipeline for the newly selected entry. Controls are disabled
        /// first and re-enabled only at the end, so a source that fails to open (hasCam false)
        /// leaves them disabled. The steps after the source opens depend on the frame size that the
        /// polling loop reads back, so they must stay after it.
        /// </summary>
        private void comboSrc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Debug.WriteLine("***** Video Source Changed *****");
            // disable all buttons
            btnGrab.IsEnabled = false;
            btnGrabs.IsEnabled = false;
            btnGrabs.IsChecked = false;
            colorModeBox.IsEnabled = false;
            btnParameter.IsEnabled = false;
            btnEnhance.IsEnabled = false;
            btnGrabBook.IsEnabled = false;
            btnResolution.IsEnabled = false;
            btnPerspective.IsEnabled = false;
            checkPerspective.IsEnabled = false;
            btnAdjustFov.IsEnabled = false;
            checkDAEC.IsEnabled = false;
            btnMirrorHor.IsEnabled = false;
            btnMirrorVer.IsEnabled = false;

            // The combo index is stored as the resolution index and passed to every setup call
            // below.
            videoProperty.resIndex = comboSrc.SelectedIndex;
            // Preview is stopped before any setup call so that the library is not streaming while
            // the device is switched.
            LightDXDLL.StopPreview(hldxPtr);

            // For NICap USB devices the code waits for the grabber to report idle: one check, then
            // up to 10 more, each followed by a 500 ms sleep, so this can block the UI thread for
            // about five seconds before setup goes ahead.
            if (videoProperty.deviceType == VideoProperty.DeviceType.NICapUSB)
            {
                // Test if video is available
                int resultIdle = 0;
                int testCount = 0;
                LightDXDLL.AD_VideoLoopCommand(hldxPtr, (int)EVideoLoopCommand.EGetGrabderIdle, out resultIdle);
                while (resultIdle != (int)ECommandReturn.ECR_SUCCESS && testCount < 10)
                {
                    Debug.WriteLine(string.Format("{0} Check #{1}: idle", DateTime.Now.ToString("HH:mm:ss"), testCount));
                    LightDXDLL.AD_VideoLoopCommand(hldxPtr, (int)EVideoLoopCommand.EGetGrabderIdle, out resultIdle);
                    Thread.Sleep(500);
                    testCount++;
                }
            }

            // Allow custom video size
            if (App.FuncEnable[(int)Functions.CustomVideoSize])
            {
                // Only these four device names use the camera-list search below. With custom video
                // size enabled, the NICap branch further down is never reached because it is an
                // else-if.
                if (App.ConfigCam[index]["DeviceName"].Equals("AlnoNia DocCam") ||
                    App.ConfigCam[index]["DeviceName"].Equals("AlnoNia DocCam11M") ||
                    App.ConfigCam[index]["DeviceName"].Equals("AlnoNia DocCam15M") ||
                    App.ConfigCam[index]["DeviceName"].Equals("AlnoNia DocCam16M"))
                {
                    // Check DocCam list
                    videoProperty.camIndex = -1;
                    // A 2048-character buffer is given to the native call; length reports how many
                    // characters it filled, and only that many are read back.
                    StringBuilder stringbuilder = new StringBuilder(2048);
                    LightDXDLL.ListAllCamerasByOrderW(hldxPtr, stringbuilder, out int length);
                    string camList = stringbuilder.ToString(0, length);

                    // Find DocCam
                    int index = 0;
                    // Splitting on both '\r' and '\n' leaves empty entries between the pair, which
                    // are skipped and not counted. For a list "CamA\r\nCamB\r\n" the parts are
                    // "CamA", "", "CamB", "", "", so CamB gets index 1. If several names match,
                    // the last match wins.
                    foreach (var str in camList.Split(new[] { '\r', '\n' }))
                    {
                        if (!string.IsNullOrEmpty(str))
                        {
                            if (str.Equals("AlnoNia DocCam") ||
                                str.Equals("AlnoNia DocCam11M") ||
                                str.Equals("AlnoNia DocCam15M") ||
                                str.Equals("AlnoNia DocCam16M"))
                            {
                                videoProperty.camIndex = index;
                            }
                            index++;
                        }
                    }

                    // Setup source
                    if (videoProperty.camIndex < 0)
                    {
                        hasCam = false;
                    }
                    else if (LightDXDLL.AD_SetupDShowVideo(hldxPtr, videoProperty.camIndex, videoProperty.resIndex, videoProperty.pipes) != 0)
                    {
                        hasCam = true;
                    }
                    else
                    {
                        hasCam = false;
                    }

                    // Preview starts only after a successful setup.
                    if (hasCam) LightDXDLL.StartPreview(hldxPtr);
                }
            }
            else if (videoProperty.deviceType == VideoProperty.DeviceType.NICapUSB)
            {
                Debug.WriteLine("NICap");
                // Selects the NICap source with the shared pipes, nicapIndex and resolution index;
                // hasCam comes from the connection query that follows.
                LightDXDLL.AD_SelectNICapSrc(hldxPtr, 0x1A3C, 0x100, videoProperty.pipes, nicapIndex, videoProperty.resIndex);
                LightDXDLL.AD_VideoLoopCommand(hldxPtr, 4, nicapIndex, 0);
                int resultConnected = 0;
                LightDXDLL.AD_VideoLoopCommand(hldxPtr, 10, out resultConnected);
                hasCam = (resultConnected != 0);
                if (hasCam)
                {
                    // This loop command is issued only when the device reports connected.
                    LightDXDLL.AD_VideoLoopCommand(hldxPtr, 0, 0, 0);
                }
            }
            else
            {
                // When either vendor or product ID is empty, the device is opened by its list
                // position camIndex; otherwise it is looked up by the ID strings. In this branch
                // preview starts whether or not setup succeeded.
                if (videoProperty.pID == string.Empty || videoProperty.vID == string.Empty)
                {
                    hasCam = (LightDXDLL.AD_SetupDShowVideo(hldxPtr, videoProperty.camIndex, videoProperty.resIndex, videoProperty.pipes) != 0);
                }
                else
                {
                    hasCam = (LightDXDLL.AD_SelectDShowSrc(hldxPtr, videoProperty.vID, videoProperty.pID, videoProperty.pipes, 0, videoProperty.resIndex) != 0);
                }
                LightDXDLL.StartPreview(hldxPtr);
            }

            // The canvas gets the library handle before the hasCam check, so it is attached even
            // when no source opened.
            winCanvas.SetHandle(hldxPtr);
            if (!hasCam)
                return; // no source: its size never comes, the buttons stay disabled

            int x0 = 0;
            int y0 = 0;
            int x1 = 0;
            int y1 = 0;
            // Polls the source rectangle until both y values are nonzero, pumping Windows messages
            // so the window keeps painting meanwhile. There is no timeout, so it keeps looping
            // until the library reports a size.
            while (y1 == 0 || y0 == 0)
            {
                LightDXDLL.AD_GetRcSrc(hldxPtr, ref x1, ref x0, ref y1, ref y0);
                System.Windows.Forms.Application.DoEvents();
            }
            // The size is taken as the differences of the out values. For example x1 = 0, x0 = 0,
            // y1 = 1080, y0 = 1920 gives SetVideoSize(1920, 1080).
            videoProperty.SetVideoSize((y0 - x0), (y1 - x1));

            // Set video rotation
            RotateCam();

            // Alter video source rc
            UpdateSrcRect();

            // Rotation and the source rectangle are set first, so the DPI mode and the FOV below
            // apply to the updated frame.
            LightDXDLL.AD_SetDPIMode(hldxPtr, videoProperty.dpiMode);

            // Set initial fov
            if (videoProperty.fov.Height != 0 && videoProperty.fov.Width != 0)
            {
                // A stored FOV is reapplied only when both dimensions are nonzero; a zero side
                // would leave the DPI calculation without a field of view.
                videoProperty.SetFOV(videoProperty.fov.Width, videoProperty.fov.Height);
                LightDXDLL.SetCameraFOV(hldxPtr, (float)videoProperty.fov.Width, (float)videoProperty.fov.Height);
            }

            // Set initial dpi
            videoProperty.dpi = videoProperty.srcDpi;
            this.textDPI.Text = videoProperty.dpi.ToString();
            LightDXDLL.SetTargetDPI(hldxPtr, (float)videoProperty.dpi);

            // Set initial resolution
            System.Windows.Size res = videoProperty.GetResolution();
            // Resolution is shown rounded to whole numbers, for example 2480 × 3508.
            this.textResolution.Text = string.Format("{0:0} ╳ {1:0}", res.Width, res.Height);

            LightDXDLL.SetVideoColorMode(hldxPtr, videoProperty.colorMode);
            // Loads the sharpening and stretch settings stored for the current color mode; this
            // also sets or clears the dynamicStretch bit in adMode, which the checkDAEC test
            // further down reads.
            LoadColorParameter(videoProperty.colorMode);

            ResetCamConfig();

            // Zoom, ROI and pan are reset; the ROI rectangle is normalized, so (0,0,1,1) covers
            // the whole frame.
            videoProperty.Scale = 1;
            SetRoi(new Rect(0, 0, 1, 1));
            this.winCanvas.Shift = new System.Windows.Point(0, 0);

            SetScaling();

            // Annotation
            LightDXDLL.AD_ANNOTATE_SetEnableGrabWithAnnotation(hldxPtr, App.Version == (byte)layoutVersion.Briefing);
            // Annotation and grabbing with annotation are enabled only in the Briefing layout;
            // mouse interaction with annotations is turned off in every layout.
            LightDXDLL.AD_ANNOTATE_SetEnableAnnotate(hldxPtr, App.Version == (byte)layoutVersion.Briefing);

            LightDXDLL.AD_ANNOTATE_SetDisableMouseInteraction(hldxPtr, true);

            // Deskew is only switched on here; an unchecked box does not switch it off in the
            // library.
            if (checkDeskew.IsChecked.Value == true)
            {
                LightDXDLL.SetDeskewEnable(hldxPtr, true);
            }
            // The deskew method number comes from the Tag of the selected cbDeskew item.
            int deskewMethod = System.Convert.ToInt16(((cbDeskew.SelectedItem as ComboBoxItem).Tag));
            LightDXDLL.AD_SetDeskewMethod(hldxPtr, deskewMethod);            

            // Either perspective control being checked turns the transform on for the new source.
            if ((btnPerspectiveI.IsChecked.Value || checkPerspective.IsChecked.Value))
            {
                LightDXDLL.AD_SetPerspectiveTransform(hldxPtr, true);
            }

            // The checkbox mirrors the dynamicStretch bit that LoadColorParameter just set.
            if ((videoProperty.adMode & VideoProperty.AdCamCtrlMode.dynamicStretch) == VideoProperty.AdCamCtrlMode.dynamicStretch) {
                checkDAEC.IsChecked = true;
            }

            // enable buttons
            btnGrab.IsEnabled = true;
            btnGrabs.IsEnabled = true;
            colorModeBox.IsEnabled = true;
            btnParameter.IsEnabled = true;
            btnEnhance.IsEnabled = true;
            btnGrabBook.IsEnabled = true;
            btnResolution.IsEnabled = true;
            btnPerspective.IsEnabled = true;
            checkPerspective.IsEnabled = true;
            btnAdjustFov.IsEnabled = true;
            checkDAEC.IsEnabled = true;
            btnMirrorHor.IsEnabled = true;
            btnMirrorVer.IsEnabled = true;
        }
        #endregion

        /// <summary>
        /// Opens the FOV adjustment dialog, which is given videoProperty and the library handle.
        /// Camera FOV, target DPI and the labels are pushed only when the dialog returns true and
        /// both FOV sides are nonzero.
        /// </summary>
        private void btnAdjustFov_Click(object sender, RoutedEventArgs e)
        {
            WinFovSet winFOV = new WinFovSet(videoProperty, hldxPtr);

            // Hide ROI
            winCanvas.rectangle.Width = 0;
            winCanvas.rectangle.Height = 0;
            UpdateRoi(new Rect(0, 0, 1, 1));

            if (winFOV.ShowDialog().Value)
            {
                if (videoProperty.fov.Height != 0 && videoProperty.fov.Width != 0)
                {
                    LightDXDLL.SetCameraFOV(hldxPtr, (float)videoProperty.fov.Width, (float)videoProperty.fov.Height);
                    LightDXDLL.SetTargetDPI(hldxPtr, (float)videoProperty.dpi);
                    System.Windows.Size res = videoProperty.GetResolution();
                    this.textDPI.Text = videoProperty.dpi.ToString();
                    this.textResolution.Text = string.Format("{0:0} ╳ {1:0}", res.Width, res.Height);
                }
            }
        }

        /// <summary>
        /// Opens the resolution dialog on videoProperty. On OK it pushes the FOV and target DPI to
        /// the library and refreshes both labels; unlike the FOV dialog it does not test for zero
        /// FOV sides.
        /// </summary>
        private void btnResolution_Click(object sender, RoutedEventArgs e)
        {
            WinFOV winFOV = new WinFOV(videoProperty);

            if (winFOV.ShowDialog().Value)
            {
                LightDXDLL.SetCameraFOV(hldxPtr, (float)videoProperty.fov.Width, (float)videoProperty.fov.Height);
                LightDXDLL.SetTargetDPI(hldxPtr, (float)videoProperty.dpi);
                System.Windows.Size res = videoProperty.GetResolution();
                this.textDPI.Text = videoProperty.dpi.ToString();
                this.textResolution.Text = string.Format("{0:0} ╳ {1:0}", res.Width, res.Height);
            }
        }

        #region /* Color Mode Parameters */

        /// <summary>
        /// Reads the library's current still-sharpening and stretch parameters and writes them into
        /// camConfig under the keys of the given mode. Modes other than 1 and 2 fall to the color
        /// keys. The four stretch bounds are shared by all modes. LoadColorParameter reads these
        /// same keys.
        /// </summary>
        private void SaveColorParameter(int mode)
        {
            int sharp_val = 0;
            float sharp_scale = 0f;
            int smooth_val = 0;
            float smooth_sigma = 0f;
            int hisAdv_mode = 0;
            double hisAdvB_static_low = 0;
            double hisAdvB_static_high = 0;
            double hisAdv_dyn_low = 0;
            double hisAdv_dyn_high = 0;

            // The smoothing values are read but not stored; only sharpening is kept per mode.
            LightDXDLL.AD_GetImageEnhanceStill(hldxPtr, ref sharp_val, ref sharp_scale, ref smooth_val, ref smooth_sigma);
            LightDXDLL.AD_GetAdvancedCamCtrlMode08Param(hldxPtr,
                ref hisAdv_mode, ref hisAdv_dyn_low, ref hisAdv_dyn_high, ref hisAdvB_static_low, ref hisAdvB_static_high);

            switch (mode)
            {
                case 0: // Color
                default:
                    camConfig["SharpStill_Color"] = string.Format("{0:0}", sharp_val);
                    // Floating values use the invariant culture so that a scale of 0.5 is saved as
                    // "0.50" whatever the locale, which is how LoadColorParameter parses it back.
                    camConfig["SharpScaleStill_Color"] = string.Format(CultureInfo.InvariantCulture, "{0:0.00}", sharp_scale);
                    // Stretch is recorded as enabled whenever the stretch mode is nonzero.
                    camConfig["HisStretch_Enable_Color"] = hisAdv_mode == 0 ? "0" : "1";
                    camConfig["HisStretch_Mode_Color"] = hisAdv_mode.ToString();
                    break;
                case 1: // Gray
                    camConfig["SharpStill_Gray"] = string.Format("{0:0}", sharp_val);
                    camConfig["SharpScaleStill_Gray"] = string.Format(CultureInfo.InvariantCulture, "{0:0.00}", sharp_scale);
                    camConfig["HisStretch_Enable_Gray"] = hisAdv_mode == 0 ? "0" : "1";
                    camConfig["HisStretch_Mode_Gray"] = hisAdv_mode.ToString();
                    break;
                case 2: // Binary
                    camConfig["SharpStill_Binary"] = string.Format("{0:0}", sharp_val);
                    camConfig["SharpScaleStill_Binary"] = string.Format(CultureInfo.InvariantCulture, "{0:0.00}", sharp_scale);
                    camConfig["HisStretch_Enable_Binary"] = hisAdv_mode == 0 ? "0" : "1";
                    camConfig["HisStretch_Mode_Binary"] = hisAdv_mode.ToString();
                    break;
            }
            camConfig["HisStretch_StaticLow"] = hisAdvB_static_low.ToString(CultureInfo.InvariantCulture);
            camConfig["HisStretch_StaticHigh"] = hisAdvB_static_high.ToString(CultureInfo.InvariantCulture);
            camConfig["HisStretch_DynamicLow"] = hisAdv_dyn_low.ToString(CultureInfo.InvariantCulture);
            camConfig["HisStretch_DynamicHigh"] = hisAdv_dyn_high.ToString(CultureInfo.InvariantCulture);            
        }

        /// <summary>
        /// Sends the stored settings of the given mode back to the library. Unknown modes use the
        /// color keys, the same as in SaveColorParameter.
        /// </summary>
        private void LoadColorParameter(int mode)
        {
            string sharp_str, scale_str, enable_str, mode_str;
            switch (mode)
            {
                case 0: // Color
                default:
                    sharp_str = "SharpStill_Color";
                    scale_str = "SharpScaleStill_Color";
                    enable_str = "HisStretch_Enable_Color";
                    mode_str = "HisStretch_Mode_Color";
                    break;
                case 1: // Gray
                    sharp_str = "SharpStill_Gray";
                    scale_str = "SharpScaleStill_Gray";
                    enable_str = "HisStretch_Enable_Gray";
                    mode_str = "HisStretch_Mode_Gray";
                    break;
                case 2: // Binary
                    sharp_str = "SharpStill_Binary";
                    scale_str = "SharpScaleStill_Binary";
                    enable_str = "HisStretch_Enable_Binary";
                    mode_str = "HisStretch_Mode_Binary";
                    break;
            }

            int sharp_val = 0;
            float sharp_scale = 0f;
            int smooth_val = 0;
            float smooth_sigma = 0f;

            // The current values are read first so that the library's smoothing settings pass
            // through unchanged; only sharpness and scale are replaced from camConfig.
            LightDXDLL.AD_GetImageEnhanceStill(hldxPtr, ref sharp_val, ref sharp_scale, ref smooth_val, ref smooth_sigma);
            sharp_val = System.Convert.ToInt16(camConfig[sharp_str]);
            sharp_scale = System.Convert.ToSingle(camConfig[scale_str], CultureInfo.InvariantCulture);
            LightDXDLL.AD_SetImageEnhanceStill(hldxPtr, sharp_val, sharp_scale, smooth_val, smooth_sigma);

            // The enable flag is the string "1"; any other number counts as disabled.
            bool isDAEC = Convert.ToInt16(camConfig[enable_str]) == 1;
            int hisAdv_mode = Convert.ToInt16(camConfig[mode_str]);
            double hisAdvB_static_low = Convert.ToDouble(camConfig["HisStretch_StaticLow"], CultureInfo.InvariantCulture);
            double hisAdvB_static_high = Convert.ToDouble(camConfig["HisStretch_StaticHigh"], CultureInfo.InvariantCulture);
            double hisAdv_dyn_low = Convert.ToDouble(camConfig["HisStretch_DynamicLow"], CultureInfo.InvariantCulture);
            double hisAdv_dyn_high = Convert.ToDouble(camConfig["HisStretch_DynamicHigh"], CultureInfo.InvariantCulture);

            // Sets or clears the dynamicStretch bit in adMode, then sends the whole mode word to
            // the library.
            videoProperty.adMode = videoProperty.SetAdCamCtrlMode(videoProperty.adMode, VideoProperty.AdCamCtrlMode.dynamicStretch, isDAEC);
            LightDXDLL.AD_SetAdvancedCamCtrlMode(hldxPtr, (int)videoProperty.adMode, 1);
            // With stretch disabled, mode 0 is sent and the stored mode number stays in camConfig,
            // so re-enabling restores it.
            LightDXDLL.AD_SetAdvancedCamCtrlMode08Param(hldxPtr, isDAEC ? hisAdv_mode : 0,
                hisAdv_dyn_low, hisAdv_dyn_high, hisAdvB_static_low, hisAdvB_static_high);            
        }
        #endregion

        #region /* Image Process */        

        /// <summary>
        /// mirror holds two flags: 1 is horizontal and 2 is vertical. Checking ORs in the flag, so
        /// 2 becomes 3. Each toggle then resends the rotate/flip index and resets the ROI to the
        /// full frame.
        /// </summary>
        private void btnMirrorHor_Checked(object sender, RoutedEventArgs e)
        {
            videoProperty.mirror = videoProperty.mirror | 1;

            LightDXDLL.AD_ANNOTATE_SetRotateFlipType(hldxPtr, videoProperty.nRotateIndex);

            // Hide ROI
            winCanvas.rectangle.Width = 0;
            winCanvas.rectangle.Height = 0;
            UpdateRoi(new Rect(0, 0, 1, 1));
        }

        private void btnMirrorHor_Unchecked(object sender, RoutedEventArgs e)
        {
            // Masking with 2 keeps only the vertical flag, so 3 becomes 2 and 1 becomes 0.
            videoProperty.mirror = videoProperty.mirror & 2;

            LightDXDLL.AD_ANNOTATE_SetRotateFlipType(hldxPtr, videoProperty.nRotateIndex);

            // Hide ROI
            winCanvas.rectangle.Width = 0;
            winCanvas.rectangle.Height = 0;
            UpdateRoi(new Rect(0, 0, 1, 1));
        }

        private void btnMirrorVer_Checked(object sender, RoutedEventArgs e)
        {
            videoProperty.mirror = videoProperty.mirror | 2;

            LightDXDLL.AD_ANNOTATE_SetRotateFlipType(hldxPtr, videoProperty.nRotateIndex);

            // Hide ROI
            winCanvas.rectangle.Width = 0;
            winCanvas.rectangle.Height = 0;
            UpdateRoi(new Rect(0, 0, 1, 1));
        }

        private void btnMirrorVer_Unchecked(object sender, RoutedEventArgs e)
        {
            // Masking with 1 keeps only the horizontal flag, so 3 becomes 1.
            videoProperty.mirror = videoProperty.mirror & 1;

            LightDXDLL.AD_ANNOTATE_SetRotateFlipType(hldxPtr, videoProperty.nRotateIndex);

            // Hide ROI
            winCanvas.rectangle.Width = 0;
            winCanvas.rectangle.Height = 0;
            UpdateRoi(new Rect(0, 0, 1, 1));
        }

        #endregion


        #region /* Video */
        /// <summary>
        /// Works in two ways. In selection mode (btnDelete_v checked) it deletes only the checked
        /// movies' files, leaves selection mode, clears the current selection and reloads the list.
        /// Otherwise it asks for confirmation and then deletes every movie file and clears the
        /// movie data.
        /// </summary>
        private void btnDeleteAll_v_Click(object sender, RoutedEventArgs e)
        {
            if (btnDelete_v.IsChecked.Value)
            {
                foreach (MovieData data in listVideoData)
                {
                    if (data.IsChecked)
                    {
                        // The File.Exists test skips files that have already been removed, so
                        // File.Delete is only called on existing paths.
                        if (File.Exists(data.filePath)) File.Delete(data.filePath);
                    }
                }

                // Unchecking raises btnDelete_v_Unchecked, which takes every item out of choice
                // mode before the list reloads.
                btnDelete_v.IsChecked = false;
                MovieData.currentSelection = null;

                UpdateMovie();

            }
            else
            {
                // The deletion runs inside the callback, so nothing is removed unless the message
                // is confirmed.
                WinMessage.ShowMessage(true, true, (FindResource("v_msgAllClear") as string), () =>
                {
                    foreach (MovieData data in listVideoData)
                    {
                        if (File.Exists(data.filePath))
                        {
                            File.Delete(data.filePath);
                        }
                    }
                    ClearMovieData();
                });
            }
        }

        /// <summary>
        /// Puts each listed movie into choice mode so that it can be checked for deletion.
        /// </summary>
        private void btnDelete_v_Checked(object sender, RoutedEventArgs e)
        {
            foreach (MovieData data in listVideoData)
            {
                data.ChoiceMode(true);
            }
        }

        private void btnDelete_v_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (MovieData data in listVideoData)
            {
                data.ChoiceMode(false);
            }
        }

        #endregion

        /// <summary>
        /// Deletes one movie's file if it exists, clears the current selection and reloads the
        /// list.
        /// </summary>
        public void DeleteMovie(MovieData data)
        {
            if (File.Exists(data.filePath))
            {
                File.Delete(data.filePath);
            }

            MovieData.currentSelection = null;
            UpdateMovie();
        }

        /// <summary>
        /// True when a watermark is both enabled and configured, or when inversion is checked.
        /// </summary>
        private bool HasImageProcessing
        {
            get
            {
                bool hasProc = false;
                if (Model.IsWatermarkChecked == true && Model.HasWatermark == true)  hasProc = true;

                hasProc = hasProc || btnInvert.IsChecked.Value;
                
                return hasProc;
            }
        }

        #region /* Image Processing */
        /* 2.1.0.9 beta advanced version */
        private void checkDeskew_Checked(object sender, RoutedEventArgs e)
        {
            // Single and multi deskew exclude each other: checking one unchecks the other.
            // Unchecking checkMultiDeskew does not call into the library here.
            if (checkMultiDeskew.IsChecked.Value) checkMultiDeskew.IsChecked = false;
            LightDXDLL.SetDeskewEnable(hldxPtr, true);
        }

        private void checkDeskew_Unchecked(object sender, RoutedEventArgs e)
        {
            LightDXDLL.SetDeskewEnable(hldxPtr, false);
        }

        private void checkDeskewFill_Checked(object sender, RoutedEventArgs e)
        {
            // The fill parameters are set before filling is enabled so that it starts with them.
            LightDXDLL.SetDeskewBorderFillingParams(hldxPtr, 0, 1, 50, 128, 3, 80);
            LightDXDLL.SetDeskewBorderFillingEnable(hldxPtr, true);
        }

        private void checkDeskewFill_Unchecked(object sender, RoutedEventArgs e)
        {
            LightDXDLL.SetDeskewBorderFillingEnable(hldxPtr, false);
        }

        /// <summary>
        /// Finds the language enum value whose name equals the selected item's Tag. If none
        /// matches, ModiTool.mLang keeps its earlier value.
        /// </summary>
        private void comboOcrLang_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem item = comboOcrLang.SelectedItem as ListBoxItem;
            string lang = item.Tag.ToString();
            foreach (MiLANGUAGES l in Enum.GetValues(typeof(MiLANGUAGES)))
            {
                if (lang == l.ToString()) ModiTool.mLang = l;
            }
        }

        #region /* deskew */
        /// <summary>
        /// Each settings group takes the place of panelImgPro while its toggle is checked, and
        /// unchecking brings the panel back.
        /// </summary>
        private void btnSetDeskew_Checked(object sender, RoutedEventArgs e)
        {
            groupDeskew.Visibility = Visibility.Visible;
            panelImgPro.Visibility = Visibility.Collapsed;
        }

        private void btnSetDeskew_Unchecked(object sender, RoutedEventArgs e)
        {
            groupDeskew.Visibility = Visibility.Collapsed;
            panelImgPro.Visibility = Visibility.Visible;
        }

        private void btnSetWatermark_Click(object sender, RoutedEventArgs e)
        {
            // The watermark window is shown modally.
            winWater.ShowDialog();
        }
        #endregion

        #region /* merge */
        private void btnSetMerge_Checked(object sender, RoutedEventArgs e)
        {
            groupMerge.Visibility = Visibility.Visible;
            panelImgPro.Visibility = Visibility.Collapsed;
        }

        private void btnSetMerge_Unchecked(object sender, RoutedEventArgs e)
        {
            groupMerge.Visibility = Visibility.Collapsed;
            panelImgPro.Visibility = Visibility.Visible;
        }
        #endregion

        #region /* recognition */
        private void btnSetRecognition_Checked(object sender, RoutedEventArgs e)
        {
            groupRecognition.Visibility = Visibility.Visible;
            panelImgPro.Visibility = Visibility.Collapsed;
        }

        private void btnSetRecognition_Unchecked(object sender, RoutedEventArgs e)
        {
            groupRecognition.Visibility = Visibility.Collapsed;
            panelImgPro.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Unchecking the toggle raises its Unchecked handler, which hides the merge group and
        /// shows panelImgPro again; the other OK buttons work the same way.
        /// </summary>
        private void btnMergeOk_Click(object sender, RoutedEventArgs e)
        {
            btnSetMerge.IsChecked = false;
        }

        private void btnRecognitionOk_Click(object sender, RoutedEventArgs e)
        {
            btnSetRecognition.IsChecked = false;
        }

        private void btnDeskewOk_Click(object sender, RoutedEventArgs e)
        {
            btnSetDeskew.IsChecked = false;
        }
        #endregion

        #region /* FTP */
        private void btnSetFtp_Checked(object sender, RoutedEventArgs e)
        {
            groupFtp.Visibility = Visibility.Visible;
            panelImgPro.Visibility = Visibility.Collapsed;
        }

        private void btnSetFtp_Unchecked(object sender, RoutedEventArgs e)
        {
            groupFtp.Visibility = Visibility.Collapsed;
            panelImgPro.Visibility = Visibility.Visible;
        }

        private void btnFtpOk_Click(object sender, RoutedEventArgs e)
        {
            btnSetFtp.IsChecked = false;
        }

        /// <summary>
        /// Return moves to the next octet box and selects its first three characters, which is the
        /// whole of any octet up to 255.
        /// </summary>
        private void textIP24_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return: textIP16.Focus();
                    textIP16.Select(0, 3); // select all of text
                    break;
            }
        }

        private void textIP16_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return: textIP8.Focus();
                    textIP8.Select(0, 3); // select all of text
                    break;
            }
        }

        private void textIP8_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return: textIP0.Focus();
                    textIP0.Select(0, 3); // select all of text
                    break;
            }
        }

        private void textIP0_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Shared by the octet boxes. Values from 256 to 65535 are clamped to 255, while empty,
        /// non-numeric, negative or larger input makes the conversion throw and the box is reset to
        /// "0".
        /// </summary>
        private void textIP_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                ushort ip = Convert.ToUInt16((sender as TextBox).Text);
                if (ip > 255) (sender as TextBox).Text = "255";
                if (ip < 0) (sender as TextBox).Text = "0";
            }
            catch
            {
                (sender as TextBox).Text = "0";
            }
        }

        /// <summary>
        /// Only checks that the port parses as a 16-bit unsigned number; anything else resets it to
        /// "21". The parsed value is discarded.
        /// </summary>
        private void textFtpPort_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                ushort port = Convert.ToUInt16(textFtpPort.Text);
            }
            catch
            {
                textFtpPort.Text = "21";
            }
        }

        /// <summary>
        /// In host mode the host text is used as entered; otherwise the address is built from the
        /// octet and port boxes without the folder. A "Success" reply is replaced by the localized
        /// message, and any other returned text is shown as it is.
        /// </summary>
        private void btnTestFtp_Click(object sender, RoutedEventArgs e)
        {
            string isSuccess = string.Empty;
            if (radioFtpHost.IsChecked.Value)
            {
                isSuccess = FtpTool.CheckConnection(textBoxHost.Text, textFtpAccount.Text, pwBoxFtp.Password);
            }
            else
            {
                string fullPath = GetFullFtpPath(false);
                isSuccess = FtpTool.CheckConnection(fullPath, textFtpAccount.Text, pwBoxFtp.Password);
            }

            if (isSuccess.Equals("Success")) isSuccess = FindResource("i_msgSuccess") as string;

            MessageBox.Show(isSuccess);
        }

        string GetFullFtpPath(bool includeFolder)
        {
            StringBuilder path = new StringBuilder();
            path.Append("ftp://");
            path.Append(string.Format("{0}.{1}.{2}.{3}:{4}", textIP24.Text, textIP16.Text, textIP8.Text, textIP0.Text, textFtpPort.Text));

            if (includeFolder) path.Append(string.Format("/{0}", textFtpFolder.Text));

            return path.ToString();
        }

        /// <summary>
        /// The reverse of the address part of GetFullFtpPath: "a.b.c.d:p" splits on '.' and ':'
        /// into five parts. Values with fewer than five parts leave the boxes unchanged, and parts
        /// beyond the fifth are ignored.
        /// </summary>
        void SetFtpPath(string value)
        {
            if (string.IsNullOrEmpty(value)) return;

            string[] result = value.Split(new char[] { '.', ':' });

            if (result.Length < 5) return;

            textIP24.Text = result[0];
            textIP16.Text = result[1];
            textIP8.Text = result[2];
            textIP0.Text = result[3];
            textFtpPort.Text = result[4];
        }
        #endregion

        #region /* GrabToViewer */
        private void btnGrabToViewer_Checked(object sender, RoutedEventArgs e)
        {
            grabAndView = true;
        }

        private void btnGrabToViewer_Unchecked(object sender, RoutedEventArgs e)
        {
            grabAndView = false;
        }

        #endregion

        #region /* V3 PerspectiveTransform */

        /// <summary>
        /// Turns the library's perspective transform on or off. The source-change handler also
        /// turns it on when this button or checkPerspective is checked.
        /// </summary>
        private void btnPerspectiveI_Checked(object sender, RoutedEventArgs e)
        {
            LightDXDLL.AD_SetPerspectiveTransform(hldxPtr, true);
        }

        private void btnPerspectiveI_Unchecked(object sender, RoutedEventArgs e)
        {
            LightDXDLL.AD_SetPerspectiveTransform(hldxPtr, false);
        }

        private void btnSetPerspective_Click(object sender, RoutedEventArgs e)
        {            
            PerspectiveEnter();
        }
        #endregion

        private void btnMultiDeskewOk_Click(object sender, RoutedEventArgs e)
        {
            btnSetMultiDeskew.IsChecked = false;
        }

        private void btnSetMultiDeskew_Checked(object sender, RoutedEventArgs e)
        {
            groupMultiDeskew.Visibility = Visibility.Visible;
            panelImgPro.Visibility = Visibility.Collapsed;
        }

        private void btnSetMultiDeskew_Unchecked(object sender, RoutedEventArgs e)
        {
            groupMultiDeskew.Visibility = Visibility.Collapsed;
            panelImgPro.Visibility = Visibility.Visible;
        }

        private void checkMultiDeskew_Checked(object sender, RoutedEventArgs e)
        {
            // Checking multi deskew unchecks checkDeskew, which raises its Unchecked handler and
            // so turns single deskew off in the library.
            if (checkDeskew.IsChecked.Value) checkDeskew.IsChecked = false;
        }

        #endregion
        /* 2.1.0.9 */
        private void cbDeskewMehod_Selected(object sender, RoutedEventArgs e)
        {
            try
            {
                // The method number comes from the item's Tag. Parse failures are swallowed, so an
                // item with a bad Tag leaves the current method in place.
                int mode = System.Convert.ToInt16(((sender as ComboBoxItem).Tag));
                LightDXDLL.AD_SetDeskewMethod(hldxPtr, mode);
            }
            catch { }

        }

        /// <summary>
        /// Returns a new frozen bitmap with the watermark drawn over the source. The drawing is
        /// done in 96-DPI units and rendered back at the source's pixel size and DPI.
        /// </summary>
        private BitmapSource AddWatermark(BitmapSource bs)
        {
            DrawingVisual visual = new DrawingVisual();

            using (DrawingContext dc = visual.RenderOpen())
            {
                Rect rect = new Rect(0, 0, bs.PixelWidth, bs.PixelHeight);
                // Scaling to 96/DPI makes the image fill the render target exactly. A
                // 1920-pixel-wide source at 192 DPI is drawn 960 units wide, and rendering 960
                // units at 192 DPI gives 1920 pixels again.
                rect.Scale(96 / bs.DpiX, 96 / bs.DpiY);
                dc.DrawImage(bs, rect);

                if (Model.WMarkType == 0) // text
                {
                    FormattedText formattedText = new FormattedText(Model.ParseContent,
                                        CultureInfo.GetCultureInfo(App.lang),
                                        FlowDirection.LeftToRight,
                                        new Typeface(Model.WMarkTxtFontFamily.Source), 32,
                                        new SolidColorBrush(Model.WMarkTxtFontColorWithOpacity));
                    // The constructor's size of 32 is replaced by the configured size times
                    // sDPI_x.
                    formattedText.SetFontSize(Model.WMarkTxtSize * sDPI_x);

                    if (Model.WMarkTxtIsBold) formattedText.SetFontWeight(FontWeights.Bold);

                    if (Model.WMarkTxtIsItalic) formattedText.SetFontStyle(FontStyles.Italic);


                    Rect vRect = new Rect();
                    vRect.Width = formattedText.Width;
                    vRect.Height = formattedText.Height;
                    // Left alignment and unlisted values use the left margin. Center ignores the
                    // margins. Right places the text against the right edge minus the right
                    // margin: a 960-unit image with 200-unit text and a 20 margin gives X = 740.
                    switch (Model.WMarkHorAlignment)
                    {
                        default:
                        case HorizontalAlignment.Left: vRect.X = Model.WMarkMarginLeft;
                            break;
                        case HorizontalAlignment.Center:
                            vRect.X = rect.Width / 2 - vRect.Width / 2;
                            break;
                        case HorizontalAlignment.Right:
                            vRect.X = rect.Width - vRect.Width - Model.WMarkMarginRight;
                            break;
                    }
                    // Vertical placement follows the same pattern with the top and bottom margins.
                    switch (Model.WMarkVerAlignment)
                    {
                        default:
                        case VerticalAlignment.Top: vRect.Y = Model.WMarkMarginTop;
                            break;
                        case VerticalAlignment.Center:
                            vRect.Y = rect.Height / 2 - vRect.Height / 2;
                            break;
                        case VerticalAlignment.Bottom:
                            vRect.Y = rect.Height - vRect.Height - Model.WMarkMarginDown;
                            break;
                    }

                    dc.DrawText(formattedText, vRect.Location);
                }
                else // image
                {
                    DrawingVisual drawingVisual = new DrawingVisual();
                    using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                    {
                        // The watermark image is drawn at its own pixel size; the VisualBrush then
                        // stretches it into the configured WMarkImgW by WMarkImgH rectangle.
                        drawingContext.DrawImage(Model.WMarkImg, new Rect(new System.Windows.Size(Model.WMarkImg.PixelWidth, Model.WMarkImg.PixelHeight)));
                    }

                    VisualBrush visualBrush = new VisualBrush(drawingVisual);
                    // Opacity is stored as a percentage, so 40 becomes 0.4.
                    visualBrush.Opacity = Model.WMarkImgOpacity / 100.0;

                    Rect vRect = new Rect();
                    vRect.Width = Model.WMarkImgW;
                    vRect.Height = Model.WMarkImgH;
                    switch (Model.WMarkHorAlignment)
                    {
                        default:
                        case HorizontalAlignment.Left: vRect.X = Model.WMarkMarginLeft;
                            break;
                        case HorizontalAlignment.Center:
                            vRect.X = rect.Width / 2 - vRect.Width / 2;
                            break;
                        case HorizontalAlignment.Right:
                            vRect.X = rect.Width - vRect.Width - Model.WMarkMarginRight;
                            break;
                    }
                    switch (Model.WMarkVerAlignment)
                    {
                        default:
                        case VerticalAlignment.Top: vRect.Y = Model.WMarkMarginTop;
                            break;
                        case VerticalAlignment.Center:
                            vRect.Y = rect.Height / 2 - vRect.Height / 2;
                            break;
                        case VerticalAlignment.Bottom:
                            vRect.Y = rect.Height - vRect.Height - Model.WMarkMarginDown;
                            break;
                    }

                    dc.DrawRectangle(visualBrush, null, vRect);
                }
            }


            // Freezing makes the result immutable, which lets it be used from other threads.
            RenderTargetBitmap rtb = new RenderTargetBitmap(bs.PixelWidth, bs.PixelHeight, bs.DpiX, bs.DpiY, PixelFormats.Default);
            rtb.Render(visual);
            rtb.Freeze();

            return rtb;
        }
    }
}
