/*
 * Starts a camera through the LightDXDLL native handle and shuts it down again for the
 * VideoChannel window. ActivateCam creates the handle and chooses a DirectShow or NICap source
 * from App.ConfigCam and the live device list. It then always starts startPlayBackWorker:
 * playInBack_DoWork finishes NICap activation and sets hasCam, and
 * startPlayBackWorker_RunWorkerCompleted either calls OnActivateCam or reports a missing driver.
 * OnActivateCam calls InitialCamConfig to build camConfig from defaults plus the ini file, pushes
 * those settings into the native library and the controls, and only then attaches the control
 * handlers. hldxPtr, hasCam, videoProperty and camConfig are shared by all these steps, and
 * DeactivateCam stops preview and releases hldxPtr.
 */
namespace PelroLor
{
    using System;
    using System.Globalization;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Runtime.ExceptionServices;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Security;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using System.Drawing;
    using System.Windows.Forms;
    using Size = System.Windows.Size;
    using System.Windows.Interop;
    using static LightDXDLL;

    public partial class VideoChannel : Window
    {
        /// <summary>
        /// Opens the native handle and selects a video source. Which camera is found is reported
        /// through hasCam, and the rest of the setup happens after startPlayBackWorker completes.
        /// </summary>
        public void ActivateCam()
        {
            // These stay disabled until startPlayBackWorker_RunWorkerCompleted sets them back from
            // enableSubCam, so a second activation cannot start while this one is running.
            btnAddCam.IsEnabled = false;
            btnChangeCam.IsEnabled = false;
            // The loading animation keeps running until the completion handler removes it.
            lightBackBrush.GradientStops[1].BeginAnimation(GradientStop.OffsetProperty, camLoadAnimation);
            // The handle must exist before any AD_ call, and InitializedForm runs before
            // winForm.UseHandle is read to give the native preview its parent window.
            hldxPtr = InitLightDX();
            AD_DEBUG_SetDebugLevel(hldxPtr, videoProperty.lightDX_DebugMode);
            InitializedForm();
            AD_SetupParentWindow(hldxPtr, winForm.UseHandle);
            try
            {
                // If the stored value is missing or does not parse, the empty catch keeps the
                // previous resIndex.
                videoProperty.resIndex = Convert.ToInt16(App.ConfigCam[index]["ResolutionIndex"]);
            }
            catch
            { }
            // When App.FuncEnable[12] is set and the configured device is one of the four listed
            // names, the camera is found by name in the live device list, and the deviceType
            // switch below is skipped.
            if(App.FuncEnable[12])
            {
                if (App.ConfigCam[index]["DeviceName"].Equals("AlnoNia DocCam") || App.ConfigCam[index]["DeviceName"].Equals("AlnoNia DocCam11M") || App.ConfigCam[index]["DeviceName"].Equals("AlnoNia DocCam15M") || App.ConfigCam[index]["DeviceName"].Equals("AlnoNia DocCam16M"))
                {
                    // -1 marks "not found" and stays that way unless a listed name appears in the
                    // device list.
                    videoProperty.camIndex = -1;
                    StringBuilder sb = new StringBuilder(2048);
                    int numberOfDevice;
                    // The out value is used as the character length of the returned text, not as a
                    // count of names.
                    ListAllCamerasByOrderW(hldxPtr, sb, out numberOfDevice);
                    string cams = sb.ToString(0, numberOfDevice);
                    int index = 0;
                    // Names are split on CR and LF with empty entries dropped, so a CRLF list
                    // gives one entry per device. There is no break, so the last match wins: for
                    // "Webcam\r\nAlnoNia DocCam11M", camIndex ends as 1.
                    foreach (string devName in cams.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (devName.Equals("AlnoNia DocCam") || devName.Equals("AlnoNia DocCam11M") || devName.Equals("AlnoNia DocCam15M") || devName.Equals("AlnoNia DocCam16M"))
                        {
                            videoProperty.camIndex = index;
                        }
                        index++;
                    }

                    try
                    {
                        // With no match, setup is not attempted and hasCam is false. Otherwise a
                        // nonzero return from AD_SetupDShowVideo means success.
                        if (videoProperty.camIndex < 0)
                            hasCam = false;
                        else
                            hasCam = !(AD_SetupDShowVideo(hldxPtr, videoProperty.camIndex, videoProperty.resIndex, videoProperty.pipes) == 0);
                        if (hasCam)
                        {
                            // IDs are written as lowercase hex padded to four digits. For example,
                            // vID 0x1a3c and pID 0x600 give camType "1a3c:0600".
                            uint vID, pID;
                            AD_GetCurrentVIDPID(hldxPtr, out vID, out pID);
                            videoProperty.pID = Convert.ToString(pID, 16);
                            videoProperty.vID = Convert.ToString(vID, 16);
                            videoProperty.pID = videoProperty.pID.PadLeft(4, '0');
                            videoProperty.vID = videoProperty.vID.PadLeft(4, '0');
                            videoProperty.camType = String.Format("{0}:{1}", videoProperty.vID, videoProperty.pID);

                            // Preview starts only when a device was set up.
                            StartPreview(hldxPtr);
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message);
                    }
                    // The worker is started even without a camera so the completion handler can
                    // report it. The return skips the deviceType switch.
                    startPlayBackWorker.RunWorkerAsync();
                    return;
                }
            }
            // DirectShow is the only case handled explicitly. Every other deviceType takes the
            // NICap path in default.
            switch (videoProperty.deviceType)
            {
                default:
                    AD_SelectNICapSrc(hldxPtr, 0x1a3c, 0x100, videoProperty.pipes, NICAP_INDEX, videoProperty.resIndex);
                    // This keeps the index used for this selection, because playInBack_DoWork
                    // increments NICAP_INDEX afterwards. hasCam is not set here; on this path the
                    // worker sets it.
                    nicapIndex = NICAP_INDEX;
                    break;
                case VideoProperty.DeviceType.DirectShow:
                    try
                    {
                        // If either stored ID is empty, the device is opened by camIndex.
                        // Otherwise it is selected by the VID and PID strings with index 0. A
                        // nonzero return counts as success in both cases.
                        if (App.ConfigCam[index]["VID"] == string.Empty || App.ConfigCam[index]["PID"] == string.Empty)
                            hasCam = !(AD_SetupDShowVideo(hldxPtr, videoProperty.camIndex, videoProperty.resIndex, videoProperty.pipes) == 0);
                        else
                        {
                            string pID = App.ConfigCam[index]["PID"];
                            string vID = App.ConfigCam[index]["VID"];

                            hasCam = !(AD_SelectDShowSrc(hldxPtr, vID, pID, videoProperty.pipes, 0, videoProperty.resIndex) == 0);

                        }
                        if (hasCam)
                        {
                            uint vID, pID;
                            AD_GetCurrentVIDPID(hldxPtr, out vID, out pID);
                            videoProperty.pID = Convert.ToString(pID, 16);
                            videoProperty.vID = Convert.ToString(vID, 16);
                            videoProperty.pID = videoProperty.pID.PadLeft(4, '0');
                            videoProperty.vID = videoProperty.vID.PadLeft(4, '0');
                            videoProperty.camType = String.Format("{0}:{1}", videoProperty.vID, videoProperty.pID);
                            // These comparisons depend on the lowercase, zero-padded hex built
                            // just above.
                            if ((videoProperty.vID == "1a3c" && videoProperty.pID == "0820") || (videoProperty.vID == "0ac8" && videoProperty.pID == "3460"))
                            {
                                StringBuilder sb = new StringBuilder(2048);
                                int x;

                                // The source formats arrive as one space-separated string.
                                // resIndex becomes the position of the first entry containing
                                // "320x240"; for "640x480 320x240", resIndex is 1.
                                LightDXDLL.ListAllSourceFormatByOrderW(hldxPtr, 0, sb, out x);
                                string formatList = sb.ToString(0, x).Trim();
                                string[] formats = formatList.Split(new char[] { ' ' });
                                for (int i = 0; i < formats.Length; i++)
                                {
                                    if (formats[i].Contains("320x240"))
                                    {
                                        videoProperty.resIndex = i;
                                        hasCam = false;
                                        hasCam = !(LightDXDLL.AD_SetupDShowVideo(hldxPtr, videoProperty.camIndex, videoProperty.resIndex, videoProperty.pipes) == 0);
                                        // On success the loop ends and preview starts. On failure
                                        // the worker is started and the method returns without
                                        // preview. If no entry contains 320x240, the resolution
                                        // stays as it was and preview starts.
                                        if (hasCam)
                                            break;


                                        startPlayBackWorker.RunWorkerAsync();
                                        return;
                                    }
                                }
                            }

                            LightDXDLL.StartPreview(hldxPtr);
                        }
                    }
                    catch (Exception ex)
                    {
                        // After an exception, execution continues to the worker start with
                        // whatever hasCam already holds.
                        System.Windows.MessageBox.Show(ex.Message);
                    }
                    break;
            }
            startPlayBackWorker.RunWorkerAsync();
        }
        /// <summary>
        /// Runs from the completion handler once hasCam is true, applying the stored settings to
        /// the native library and to the controls.
        /// </summary>
        private void OnActivateCam()
        {
            // camConfig has to be rebuilt before any of the camConfig reads below.
            InitialCamConfig();
            try
            {
                // fitMode 1 selects FIT and any other value selects FIT_TO_CANAVS. A failure here
                // clears hasCam and abandons the rest of setup, so the controls enabled at the end
                // stay disabled.
                AD_ANNOTATE_SetFitMode(hldxPtr, videoProperty.fitMode == 1 ? fitMode.FIT : fitMode.FIT_TO_CANAVS);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                hasCam = false;
                return;
            }

            StringBuilder sb = new StringBuilder(2048);
            int x;
            // The combo box lists the source formats in the same order that resIndex indexes.
            ListAllSourceFormatByOrderW(hldxPtr, 0, sb, out x);
            string formatList = sb.ToString(0, x).Trim();
            string[] formats = formatList.Split(new char[] { ' ' });

            comboSrc.Items.Clear();
            foreach (string format in formats)
                comboSrc.Items.Add(format);
            comboSrc.SelectedIndex = videoProperty.resIndex;
            // The handler is attached after SelectedIndex is set, so the initial selection does
            // not run it.
            comboSrc.SelectionChanged += comboSrc_SelectionChanged;

            try
            {
                int left = 0, right = 0, top = 0, bottom = 0;
                // AD_GetRcSrc takes top, left, bottom, right. It is polled until bottom and right
                // are both nonzero, with WinForms messages pumped between calls. For example,
                // 0,0,1080,1920 gives a 1920 by 1080 video size.
                while (bottom == 0 || right == 0)
                {
                    LightDXDLL.AD_GetRcSrc(hldxPtr, ref top, ref left, ref bottom, ref right);
                    System.Windows.Forms.Application.DoEvents();
                }
                videoProperty.SetVideoSize(right - left, bottom - top);
            }
            catch { }

            try
            {
                // Rotation and mirror are read together, so a bad value in either skips RotateCam
                // and UpdateSrcRect.
                videoProperty.rotateAngle = Convert.ToDouble(App.ConfigCam[index]["RotateAngle"]);
                videoProperty.mirror = Convert.ToInt16(App.ConfigCam[index]["Mirror"]);
                RotateCam();
                UpdateSrcRect();
                // Mirror is a bit mask: bit 1 is horizontal and bit 2 is vertical, so 3 checks
                // both buttons.
                if ((videoProperty.mirror & 1) != 0)
                    btnMirrorHor.IsChecked = true;
                if ((videoProperty.mirror & 2) != 0)
                    btnMirrorVer.IsChecked = true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Rotate");
            }
            // LoadCamConfig runs after rotation and the source rectangle are applied.
            LoadCamConfig();

            if(videoProperty.deviceType == VideoProperty.DeviceType.NICapUSB)
                SetNICapParameter();
            // Any value other than "0" turns the option on.
            if (App.ConfigCam[index]["Deskew"] != "0")
                checkDeskew.IsChecked = true;
            try
            {
                int method = Convert.ToInt16(App.ConfigCam[index]["DeskewMethod"]);
                // A stored method index past the end of the list falls back to 0. A value that
                // does not parse leaves the current selection unchanged.
                cbDeskew.SelectedIndex = method < cbDeskew.Items.Count ? method : 0;
            }
            catch { }
            if (App.ConfigCam[index]["MultiDeskew"] != "0")
                checkMultiDeskew.IsChecked = true;
            try
            {
                int method = Convert.ToInt16(App.ConfigCam[index]["MultiDeskewMethod"]);
                cbMultiDeskew.SelectedIndex = method < cbMultiDeskew.Items.Count ? method : 0;
            }
            catch { }
            if (App.ConfigCam[index]["Negative"] != "0")
                btnInvert.IsChecked = true;
            try
            {
                // All five values are parsed before anything is assigned, so one bad entry leaves
                // every slider and native setting untouched.
                var tmpThresholdL = Convert.ToInt16(camConfig["ThresholdL"]);
                var tmpThresholdH = Convert.ToInt16(camConfig["ThresholdH"]);
                var tmpShadowX = Convert.ToInt16(camConfig["ShadowX"]);
                var tmpShadowY = Convert.ToInt16(camConfig["ShadowY"]);
                // InvariantCulture makes "0.9" parse the same under locales that use a comma as
                // the decimal separator.
                var tmpClenRate = Convert.ToSingle(camConfig["ClenRate"], CultureInfo.InvariantCulture);
                sliderThreshold.Value1 = tmpThresholdL;
                sliderThreshold.Value2 = tmpThresholdH;
                sliderShadowY.Value = tmpShadowY;
                sliderShadowX.Value = tmpShadowX;
                sliderClenRate.Value = tmpClenRate;
                LightDXDLL.SetThresholdHigh(hldxPtr, tmpThresholdH);
                LightDXDLL.SetThresholdLow(hldxPtr, tmpThresholdL);
                LightDXDLL.SetShadeRemovalWindowX(hldxPtr, tmpShadowX);
                LightDXDLL.SetShadeRemovalWindowY(hldxPtr, tmpShadowY);
                LightDXDLL.SetCopierClean(hldxPtr, tmpClenRate);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            try
            {
                // DPI mode is read from App.ConfigMain, not from camConfig.
                videoProperty.dpiMode = Convert.ToInt16(App.ConfigMain["DpiMode"]);
                AD_SetDPIMode(hldxPtr, videoProperty.dpiMode);
                videoProperty.fov.Width = Convert.ToDouble(camConfig["FOV_X"], CultureInfo.InvariantCulture);
                videoProperty.fov.Height = Convert.ToDouble(camConfig["FOV_Y"], CultureInfo.InvariantCulture);
                // The FOV is applied only when both sides are nonzero. The defaults are 30.40 by
                // 22.80.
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
            try
            {
                // An empty TargetDPI, which is the default, falls back to the source DPI.
                if (camConfig["TargetDPI"] != string.Empty)
                    videoProperty.dpi = Convert.ToDouble(camConfig["TargetDPI"], CultureInfo.InvariantCulture);
                else
                    videoProperty.dpi = videoProperty.srcDpi;
                textDPI.Text = videoProperty.dpi.ToString();
                LightDXDLL.SetTargetDPI(hldxPtr, (float)videoProperty.dpi);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "DPI");
            }
            // The resolution is read after DPI and FOV have been applied.
            Size rSize = videoProperty.GetResolution();
            textResolution.Text = String.Format("{0:0} ╳ {1:0}", rSize.Width, rSize.Height);
            try
            {
                short colorModeIndex = Convert.ToInt16(App.ConfigCam[index]["ColorMode"]);
                videoProperty.colorMode = colorModeIndex;
                LightDXDLL.SetVideoColorMode(hldxPtr, videoProperty.colorMode);
                LoadColorParameter(videoProperty.colorMode);
                // 1 selects gray, 2 selects binary, and any other value selects color.
                switch (Convert.ToInt16(colorModeIndex))
                {
                    default:
                        radioColor.IsChecked = true;
                        break;
                    case 1:
                        radioGray.IsChecked = true;
                        break;
                    case 2:
                        radioBinary.IsChecked = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "ColorMode");
            }
            try
            {
                videoProperty.JpgQuality = Convert.ToInt16(camConfig["JpgQuality"]);
                sliderJpgQ.Value = videoProperty.JpgQuality;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "JPG quality");
            }
            try
            {
                // Only the exact string "1" enables the perspective transform.
                bool flag = (camConfig["PerspectiveEnable"] == "1");
                LightDXDLL.AD_SetPerspectiveTransform(hldxPtr, flag);

                // Layouts older than Briefing show btnPerspectiveI, and the others show
                // checkPerspective.
                if (App.Version < (byte)layoutVersion.Briefing)
                    btnPerspectiveI.IsChecked = flag;
                else
                    checkPerspective.IsChecked = flag;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "PerspectivePoint");
            }
            try
            {
                int imageFormat = Convert.ToInt16(App.ConfigCam[index]["ImageFormat"]);
                // Values 0 to 4 map to JPEG, BMP, PNG, TIFF and GIF. Any other value selects JPEG.
                switch (imageFormat)
                {
                    case 0:
                        btnFJpeg.IsChecked = true;
                        break;
                    case 1:
                        btnFBmp.IsChecked = true;
                        break;
                    case 2:
                        btnFPng.IsChecked = true;
                        break;
                    case 3:
                        btnFTiff.IsChecked = true;
                        break;
                    case 4:
                        btnFGif.IsChecked = true;
                        break;
                    default:
                        btnFJpeg.IsChecked = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Image Format");
            }

            // Annotation and grabbing with annotation are enabled only for the Briefing layout.
            // Mouse interaction with annotation is always turned off.
            AD_ANNOTATE_SetEnableGrabWithAnnotation(hldxPtr, App.Version == (byte)layoutVersion.Briefing);
            AD_ANNOTATE_SetEnableAnnotate(hldxPtr, App.Version == (byte)layoutVersion.Briefing);
            AD_ANNOTATE_SetDisableMouseInteraction(hldxPtr, true);

            if (videoProperty.GetAdCamCtrlModeEnable(videoProperty.adMode, VideoProperty.AdCamCtrlMode.dynamicStretch))
                checkDAEC.IsChecked = true;
            // The controls are enabled only after every setting above has been applied.
            btnGrab.IsEnabled = true;
            btnGrabs.IsEnabled = true;
            colorModeBox.IsEnabled = true;
            btnParameter.IsEnabled = true;
            btnEnhance.IsEnabled = true;
            btnGrabBook.IsEnabled = true;
            btnResolution.IsEnabled = true;
            btnAdjustFov.IsEnabled = true;
            checkDAEC.IsEnabled = true;
            btnMirrorHor.IsEnabled = true;
            btnMirrorVer.IsEnabled = true;
            btnPerspective.IsEnabled = true;
            btnPerspectiveI.IsEnabled = true;
            checkPerspective.IsEnabled = true;
            // IsChecked is set before the handlers below are attached. The earlier IsChecked and
            // slider assignments also come before them, so the handlers added here do not run for
            // the initial values.
            checkFit.IsChecked = videoProperty.fitMode == 1;
            checkFit.Checked += checkFit_Checked;
            checkFit.Unchecked += checkFit_Unchecked;
            radioColor.Checked += radioColor_Checked;
            radioGray.Checked += radioGray_Checked;
            radioBinary.Checked += radioBinary_Checked;
            checkDAEC.Checked += checkDAEC_Checked;
            checkDAEC.Unchecked += checkDAEC_Unchecked;
            btnMirrorHor.Checked += btnMirrorHor_Checked;
            btnMirrorHor.Unchecked += btnMirrorHor_Unchecked;
            btnMirrorVer.Checked += btnMirrorVer_Checked;
            btnMirrorVer.Unchecked += btnMirrorVer_Unchecked;
            checkPerspective.Checked += checkPerspective_Checked;
            checkPerspective.Unchecked += checkPerspective_Unchecked;

            // The canvas calls PerspectiveResult when it leaves perspective editing.
            winCanvas.LeavePerspective = PerspectiveResult;
            sliderThreshold.PropertyChanged += sliderThreshold_PropertyChanged;
            sliderShadowX.PropertyChanged += sliderShadowX_PropertyChanged;
            sliderShadowY.PropertyChanged += sliderShadowY_PropertyChanged;
            sliderClenRate.PropertyChanged += sliderClenRate_PropertyChanged;
            sliderJpgQ.PropertyChanged += sliderJpgQ_PropertyChanged;

            // The canvas is initialized last, after the source size, FOV and DPI are known.
            InitialWinCanvas();
        }
        /// <summary>
        /// Rebuilds camConfig from built-in defaults and the camera's ini section, then copies the
        /// still-image settings into every Model.CmProp entry.
        /// </summary>
        private void InitialCamConfig()
        {
            // A new dictionary is created on each call, so the Add calls below never meet a
            // duplicate key.
            camConfig = new Dictionary<string, string>();
            #region Default Parameters
            camConfig.Add("DpiMode", "2");
            camConfig.Add("FOV_X", "30.40");
            camConfig.Add("FOV_Y", "22.80");
            camConfig.Add("DPI", "216");
            camConfig.Add("TargetDPI", "");
            camConfig.Add("Enhance", "0");
            camConfig.Add("Hue", "0");
            camConfig.Add("Saturation", "64");
            camConfig.Add("Contrast", "1");
            camConfig.Add("Gain", "0");
            camConfig.Add("Gamma", "0.8");
            camConfig.Add("Sharp", "1");
            camConfig.Add("SharpScale", "0.5");
            camConfig.Add("SharpStill", "2");
            camConfig.Add("SharpStill_Color", "0");
            camConfig.Add("SharpStill_Gray", "0");
            camConfig.Add("SharpStill_Binary", "2");
            camConfig.Add("SharpScaleStill", "0.5");
            camConfig.Add("SharpScaleStill_Color", "0.5");
            camConfig.Add("SharpScaleStill_Gray", "0.5");
            camConfig.Add("SharpScaleStill_Binary", "0.5");
            camConfig.Add("Smooth", "0");
            camConfig.Add("SmoothSigma", "0");
            camConfig.Add("SmoothStill", "0");
            camConfig.Add("SmoothSigmaStill", "0");
            camConfig.Add("ColorCorrection", "0");
            camConfig.Add("BinarizationMethod", "1");
            camConfig.Add("BilateralEnable", "0");
            camConfig.Add("Bilateral", "1");
            camConfig.Add("BilateralStillEnable", "0");
            camConfig.Add("BilateralStill", "60");
            camConfig.Add("MedianEnable", "0");
            camConfig.Add("Median", "3");
            camConfig.Add("MedianStillEnable", "0");
            camConfig.Add("MedianStill", "3");
            camConfig.Add("ThresholdL", "50");
            camConfig.Add("ThresholdH", "200");
            camConfig.Add("ShadowX", "25");
            camConfig.Add("ShadowY", "25");
            camConfig.Add("ClenRate", "0.9");
            camConfig.Add("PerspectiveEnable", "0");
            camConfig.Add("PerspectivePoint1", "0.1,0.1");
            camConfig.Add("PerspectivePoint2", "0.9,0.1");
            camConfig.Add("PerspectivePoint3", "0.9,0.9");
            camConfig.Add("PerspectivePoint4", "0.1,0.9");
            camConfig.Add("PerspectiveLambda", "0.5,0.8");
            camConfig.Add("PostProcMode", "0");
            camConfig.Add("JpgQuality", "70");
            camConfig.Add("AdCtrlMode", "0");
            camConfig.Add("AdMode01_LowValue", "180");
            camConfig.Add("AdMode01_HighValue", "240");
            camConfig.Add("HisStretch_Enable_Color", "0");
            camConfig.Add("HisStretch_Enable_Gray", "0");
            camConfig.Add("HisStretch_Enable_Binary", "0");
            camConfig.Add("HisStretch_Enable", "0");
            camConfig.Add("HisStretch_Mode_Color", "0");
            camConfig.Add("HisStretch_Mode_Gray", "0");
            camConfig.Add("HisStretch_Mode_Binary", "0");
            camConfig.Add("HisStretch_Mode", "0");
            camConfig.Add("HisStretch_StaticLow", "0");
            camConfig.Add("HisStretch_StaticHigh", "255");
            camConfig.Add("HisStretch_DynamicLow", "0");
            camConfig.Add("HisStretch_DynamicHigh", "0");

            // The NICAP values default to empty.
            camConfig.Add("NICAP_Contrast", string.Empty);
            camConfig.Add("NICAP_AECLevel", string.Empty);
            camConfig.Add("NICAP_Sharpness", string.Empty);
            camConfig.Add("NICAP_Denoise", string.Empty);
            camConfig.Add("NICAP_Brightness", string.Empty);
            camConfig.Add("NICAP_Saturation", string.Empty);
            camConfig.Add("NICAP_AEC", string.Empty);
            camConfig.Add("NICAP_AGC", string.Empty);
            camConfig.Add("NICAP_Exposure", string.Empty);
            camConfig.Add("NICAP_Gain", string.Empty);

            StringBuilder sb = new StringBuilder(2048);
            // Builds "0,1,2,...,255," as the default LookupTable, including a trailing comma.
            for (int i = 0; i < 256; i++)
            {
                sb.Append(string.Format("{0},", i));
            }
            camConfig.Add("LookupTable", sb.ToString());

            // These camType-specific helpers run after the defaults are in place and before the
            // ini load.
            SetColorCorrectionMatrix(videoProperty.camType);
            SetCamParameter(videoProperty.camType);
            #endregion
            string filePath = Path.Combine(App.iniFolder, CAM_INI);
            // camType and the file path are passed along with camConfig, so any key the load does
            // not set keeps its default.
            IniTool.LoadIni(videoProperty.camType, camConfig, filePath);
            try
            {
                // Every entry first gets the shared values.
                foreach (ModelChannel.ColorModeProperty cm in Model.CmProp)
                {
                    cm.HS_Enabled = !camConfig["HisStretch_Enable"].Equals("0");
                    cm.HS_Mode = Convert.ToInt16(camConfig["HisStretch_Mode"]);
                    cm.SharpScaleStill = Convert.ToSingle(camConfig["SharpScaleStill"], CultureInfo.InvariantCulture);
                    cm.SharpStill = Convert.ToInt16(camConfig["SharpStill"]);
                    cm.Smooth = Convert.ToInt16(camConfig["SmoothStill"]);
                    cm.SmoothSigma = Convert.ToSingle(camConfig["SmoothSigmaStill"], CultureInfo.InvariantCulture);
                    cm.HS_StaticLow = Convert.ToSingle(camConfig["HisStretch_StaticLow"], CultureInfo.InvariantCulture);
                    cm.HS_StaticHi = Convert.ToSingle(camConfig["HisStretch_StaticHigh"], CultureInfo.InvariantCulture);
                    cm.HS_DynamicLow = Convert.ToSingle(camConfig["HisStretch_DynamicLow"], CultureInfo.InvariantCulture);
                    cm.HS_DynamicHi = Convert.ToSingle(camConfig["HisStretch_DynamicHigh"], CultureInfo.InvariantCulture);
                }
                // Entries 0, 1 and 5 then take the binary, color and gray specific values. A parse
                // failure stops the remaining assignments and is shown in a message box.
                Model.CmProp[0].HS_Enabled = !camConfig["HisStretch_Enable_Binary"].Equals("0");
                Model.CmProp[0].HS_Mode = Convert.ToInt16(camConfig["HisStretch_Mode_Binary"]);
                Model.CmProp[0].SharpScaleStill = Convert.ToSingle(camConfig["SharpScaleStill_Binary"], CultureInfo.InvariantCulture);
                Model.CmProp[0].SharpStill = Convert.ToInt16(camConfig["SharpStill_Binary"]);
                Model.CmProp[1].HS_Enabled = !camConfig["HisStretch_Enable_Color"].Equals("0");
                Model.CmProp[1].HS_Mode = Convert.ToInt16(camConfig["HisStretch_Mode_Color"]);
                Model.CmProp[1].SharpScaleStill = Convert.ToSingle(camConfig["SharpScaleStill_Color"], CultureInfo.InvariantCulture);
                Model.CmProp[1].SharpStill = Convert.ToInt16(camConfig["SharpStill_Color"]);
                Model.CmProp[5].HS_Enabled = !camConfig["HisStretch_Enable_Gray"].Equals("0");
                Model.CmProp[5].HS_Mode = Convert.ToInt16(camConfig["HisStretch_Mode_Gray"]);
                Model.CmProp[5].SharpScaleStill = Convert.ToSingle(camConfig["SharpScaleStill_Gray"], CultureInfo.InvariantCulture);
                Model.CmProp[5].SharpStill = Convert.ToInt16(camConfig["SharpStill_Gray"]);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs as the worker's DoWork and finishes activation only for NICap devices.
        /// </summary>
        private void playInBack_DoWork(object sender, DoWorkEventArgs e)
        {
            // For other device types, hasCam keeps the value ActivateCam set.
            if (videoProperty.deviceType != VideoProperty.DeviceType.NICapUSB)
                return;

            try
            {
                int flag = 0;

                // Command 4 is sent with the current NICAP_INDEX, and the out flag of command 10
                // decides hasCam. NICAP_INDEX is then advanced, so the next activation uses the
                // following index.
                AD_VideoLoopCommand(hldxPtr, 4, NICAP_INDEX, 0);
                AD_VideoLoopCommand(hldxPtr, 10, out flag);

                hasCam = flag != 0;
                NICAP_INDEX++;
            }
            catch
            {
                System.Windows.MessageBox.Show("Activate NICapUSB error.");
            }

            if (hasCam)
            {
                uint vID, pID;
                AD_GetCurrentVIDPID(hldxPtr, out vID, out pID);
                int deviceType = AD_NICAP_GetDeviceType(hldxPtr);
                videoProperty.pID = Convert.ToString(pID, 16);
                videoProperty.vID = Convert.ToString(vID, 16);
                videoProperty.pID = videoProperty.pID.PadLeft(4, '0');
                videoProperty.vID = videoProperty.vID.PadLeft(4, '0');
                // On this path camType is the device type in hex, not the "vid:pid" form used by
                // DirectShow.
                videoProperty.camType = Convert.ToString(deviceType, 16);
                switch (App.CustomVersion)
                {
                    // For CustomVersion 0x01, only VID 0x1a3c with PID 0x600 is accepted. Any
                    // other device clears hasCam.
                    case 0x01:
                        {
                            if (vID == 0x1a3c && pID == 0x600)
                                hasCam = true;
                            else
                                hasCam = false;
                        }
                        break;
                    default:
                        if (videoProperty.deviceType == VideoProperty.DeviceType.NICapUSB)
                        {
                            videoProperty.camType = Convert.ToString(deviceType, 16);
                            // In the default case, command 0 is sent to the loop after the device
                            // is accepted.
                            AD_VideoLoopCommand(hldxPtr, 0, 0, 0);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Runs after DoWork has finished and decides between full setup and the missing-driver
        /// message.
        /// </summary>
        private void startPlayBackWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (hasCam)
            {
                OnActivateCam();
                // The worker handlers are removed only after success, so a later RunWorkerAsync
                // does not repeat this activation. After a failure they stay attached for a retry.
                startPlayBackWorker.DoWork -= playInBack_DoWork;
                startPlayBackWorker.RunWorkerCompleted -= startPlayBackWorker_RunWorkerCompleted;
            }
            else
                System.Windows.MessageBox.Show(this.FindResource("c_messageDriver") as string);

            // These buttons are re-enabled whether or not a camera was found.
            btnAddCam.IsEnabled = enableSubCam;
            btnChangeCam.IsEnabled = enableSubCam;
            // Passing null removes the animation, and the offset is then set to 0.5.
            lightBackBrush.GradientStops[1].BeginAnimation(GradientStop.OffsetProperty, null);
            lightBackBrush.GradientStops[1].Offset = 0.5;
        }
        /// <summary>
        /// Stops the preview if a camera is active and always releases the native handle.
        /// </summary>
        private void DeactivateCam()
        {
            // Without a camera there is no preview to stop, so only the handle is released.
            if (!hasCam)
            {
                RelaeseLightDX(hldxPtr);
                return;
            }

            StopPreview(hldxPtr);

            if (videoProperty.deviceType == VideoProperty.DeviceType.NICapUSB)
            {
                int deviceStatus = 0;
                int countDown = 0;
                // Polls the grabber's idle status: one query, then up to ten more with 500 ms
                // sleeps, which is about five seconds in all.
                AD_VideoLoopCommand(hldxPtr, (int)EVideoLoopCommand.EGetGrabderIdle, out deviceStatus);
                while (deviceStatus != (int)ECommandReturn.ECR_SUCCESS && countDown < 10)
                {
                    AD_VideoLoopCommand(hldxPtr, (int)EVideoLoopCommand.EGetGrabderIdle, out deviceStatus);
                    Thread.Sleep(500);
                    countDown++;
                }
            }
            // The handle is released even if the grabber never reported idle.
            RelaeseLightDX(hldxPtr);
        }
    }
}
