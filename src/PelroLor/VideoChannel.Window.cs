/*
 * Moves camera settings between the native LightDXDLL handle hldxPtr, the per-camera config
 * dictionaries and the WPF controls, and manages the photo and video lists and the window's
 * lifecycle. SaveImageEnhance reads enhancement, filter, perspective and stretch values back from
 * the native handle, writes them as strings into camConfig and hands it to IniTool.SaveINI.
 * SetWinProperty goes the other way, loading App.ConfigCam[index] into controls, videoProperty and
 * Model. UpdateGallery and UpdateMovie rebuild their panels from the files in FolderPath; each
 * clears its list first and keeps its counter label current. Window_Closing saves state, stops
 * recording and preview, then releases the native handle, in that order. A separate WinForms
 * window, winForm, is parented into this window over borderHost and has to be moved whenever the
 * panel layout changes.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Drawing;
using System.IO;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Text;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Media.Effects;
using Microsoft.Win32;

namespace PelroLor {
    public partial class VideoChannel : Window {
        
        
        /// <summary>
        /// Copies the native library's current settings into camConfig and saves them to filename.
        /// It returns without writing anything when camConfig is null. Each local is given a
        /// default, then passed by ref to a native getter that overwrites it, so a default only
        /// survives if the getter leaves that value alone. Floats are written with the invariant
        /// culture and two decimals, so a gamma of 1.2 becomes "1.20" whatever the machine's
        /// decimal separator is.
        /// </summary>
        private void SaveImageEnhance(string filename) {
            if (camConfig == null)
                return;

            // The getter fills this array in place, and the loop below writes every one of its 256
            // entries.
            byte[] bLookupTable = new byte[256];

            //
            // Source Image Enhancement
            //

            bool bEnhanceEnable = false;
            int iHue = 0;
            int iSaturation = 64;
            float fContrast = 1;
            int iGain = 0;
            float fGamma = 1;
            int iSharp = 2;
            float fSharpScale = 0.25F;
            int iSmoothSource = 0;
            float fSigma = 0;

            LightDXDLL.AD_GetImageEnhance(hldxPtr,
                ref bEnhanceEnable, 
                ref iHue,
                ref iSaturation,
                ref fContrast,
                ref iGain, 
                ref fGamma, 
                ref iSharp, 
                ref fSharpScale,
                ref iSmoothSource,
                ref fSigma,
                bLookupTable);

            // Flags are stored as "0" or "1", the same form SetWinProperty tests with == "0".
            camConfig["Enhance"] = bEnhanceEnable == false ? "0" : "1";
            camConfig["Hue"] = iHue.ToString();
            camConfig["Saturation"] = iSaturation.ToString();
            camConfig["Contrast"] = String.Format(CultureInfo.InvariantCulture, "{0:0.00}", fContrast);
            camConfig["Gain"] = iGain.ToString();
            camConfig["Gamma"] = String.Format(CultureInfo.InvariantCulture, "{0:0.00}", fGamma);
            camConfig["Sharp"] = iSharp.ToString();
            camConfig["SharpScale"] = String.Format(CultureInfo.InvariantCulture, "{0:0.00}", fSharpScale);
            camConfig["Smooth"] = iSmoothSource.ToString();
            camConfig["SmoothSigma"] = String.Format(CultureInfo.InvariantCulture, "{0:0.00}", fSigma);

            // The table is written as comma-separated decimals with a comma after every entry,
            // including the last, so entries 0, 1 and 2 give "0,1,2,". Anything that reads the
            // value back has to accept an empty final field. A capacity of 2048 covers the longest
            // case: 256 three-digit values plus 256 commas is 1024 characters.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(2048);
            for (int i = 0; i < bLookupTable.Length; i++) {
                sb.Append(String.Format("{0},", bLookupTable[i]));
            }

            camConfig["LookupTable"] = sb.ToString();

            //
            // Still Image Enhancement
            //

            int iSharpStill = (int)Sharpen.SharpenParam.Percent200;
            float fSharpScaleStill = 0.25F;
            int iSmoothStill = 0;
            float fSigmaStill = 0;

            // Still-image settings are read separately from the live-source settings above, so
            // each one gets its own key with a Still suffix.
            LightDXDLL.AD_GetImageEnhanceStill(hldxPtr,
                ref iSharpStill,
                ref fSharpScaleStill,
                ref iSmoothStill,
                ref fSigmaStill);

            camConfig["SharpStill"] = iSharpStill.ToString();
            camConfig["SharpScaleStill"] = String.Format(CultureInfo.InvariantCulture, "{0:0.00}", fSharpScaleStill);
            camConfig["SmoothStill"] = iSmoothStill.ToString();
            camConfig["SmoothSigmaStill"] = String.Format(CultureInfo.InvariantCulture, "{0:0.00}", fSigmaStill);

            //
            // Bilateral and Median Filter
            //

            bool bBilateralEnable = false;
            bool bBilateralStillEnable = false;
            int iBilateral = 60;
            int iBilateralStill = 60;

            bool bMedianEnable = false;
            bool bMedianStillEnable = false;
            int iMedian = 3;
            int iMedianStill = 3;

            // The binarization method is fetched here but stored further down, next to the filter
            // keys.
            int iBinarizationMethod = LightDXDLL.GetBinarizationMethod(hldxPtr);

            // Each filter getter returns its enable flag and its strength together, replacing the
            // defaults of 60 and 3.
            LightDXDLL.AD_GetImageEnhanceBilateral(hldxPtr, ref bBilateralEnable, ref iBilateral);
            LightDXDLL.AD_GetImageEnhanceBilateralStill(hldxPtr, ref bBilateralStillEnable, ref iBilateralStill);
            LightDXDLL.AD_GetImageEnhanceMedian(hldxPtr, ref bMedianEnable, ref iMedian);
            LightDXDLL.AD_GetImageEnhanceMedianStill(hldxPtr, ref bMedianStillEnable, ref iMedianStill);

            camConfig["BilateralEnable"] = bBilateralEnable == false ? "0" : "1";
            camConfig["Bilateral"] = iBilateral.ToString();
            camConfig["BilateralStillEnable"] = bBilateralStillEnable == false ? "0" : "1";
            camConfig["BilateralStill"] = iBilateralStill.ToString();
            camConfig["MedianEnable"] = bMedianEnable == false ? "0" : "1";
            camConfig["Median"] = iMedian.ToString();
            camConfig["MedianStillEnable"] = bMedianStillEnable == false ? "0" : "1";
            camConfig["MedianStill"] = iMedianStill.ToString();
            camConfig["BinarizationMethod"] = iBinarizationMethod.ToString();

            bool bColorCorrection = LightDXDLL.AD_GetColorCorrectionEnabled(hldxPtr);
            camConfig["ColorCorrection"] = bColorCorrection == false ? "0" : "1";
            // DPI values are written with no decimals, so no decimal separator can appear. FOV
            // sizes may be fractional, so they use the invariant culture.
            camConfig["DPI"] = String.Format("{0:0}", videoProperty.srcDpi);
            camConfig["TargetDPI"] = String.Format("{0:0}", videoProperty.dpi);
            camConfig["DpiMode"] = videoProperty.dpiMode.ToString();
            camConfig["FOV_X"] = videoProperty.fov.Width.ToString(CultureInfo.InvariantCulture);
            camConfig["FOV_Y"] = videoProperty.fov.Height.ToString(CultureInfo.InvariantCulture);

            //
            // Binarization
            //

            camConfig["ThresholdL"] = String.Format("{0:0}", sliderThreshold.Value1);
            // The threshold range slider supplies both bounds: Value1 is saved as the low
            // threshold and Value2 as the high one, each rounded to a whole number.
            camConfig["ThresholdH"] = String.Format("{0:0}", sliderThreshold.Value2);
            camConfig["ShadowX"] = String.Format("{0:0}", sliderShadowX.Value);
            camConfig["ShadowY"] = String.Format("{0:0}", sliderShadowY.Value);
            // ClenRate is the only slider kept to two decimals, so it is the only one formatted
            // with the invariant culture.
            camConfig["ClenRate"] = String.Format(CultureInfo.InvariantCulture, "{0:0.00}", sliderClenRate.Value);

            //
            // JPEG Quality
            //

            camConfig["JpgQuality"] = videoProperty.JpgQuality.ToString();

            //
            // Perspective
            //

            float fPerspectiveA = 0.0F;
            float fPerspectiveB = 1.0F;

            // Which control holds the perspective toggle depends on the layout. Versions below
            // layoutVersion.Briefing use the btnPerspectiveI toggle button, later ones the
            // checkPerspective check box. IsChecked.Value expects the chosen control to have a
            // non-null state.
            if (App.Version < (byte)layoutVersion.Briefing) {
                camConfig["PerspectiveEnable"] = btnPerspectiveI.IsChecked.Value ? "1" : "0";
            } else {
                camConfig["PerspectiveEnable"] = checkPerspective.IsChecked.Value ? "1" : "0";
            }

            // Each of the four corners is saved as "X,Y" with three decimals in the invariant
            // culture, so (0.1, 0.25) becomes "0.100,0.250". pointsPerspective must hold at least
            // four points.
            camConfig["PerspectivePoint1"] = string.Format(CultureInfo.InvariantCulture, "{0:0.000},{1:0.000}", videoProperty.pointsPerspective[0].X, videoProperty.pointsPerspective[0].Y);
            camConfig["PerspectivePoint2"] = string.Format(CultureInfo.InvariantCulture, "{0:0.000},{1:0.000}", videoProperty.pointsPerspective[1].X, videoProperty.pointsPerspective[1].Y);
            camConfig["PerspectivePoint3"] = string.Format(CultureInfo.InvariantCulture, "{0:0.000},{1:0.000}", videoProperty.pointsPerspective[2].X, videoProperty.pointsPerspective[2].Y);
            camConfig["PerspectivePoint4"] = string.Format(CultureInfo.InvariantCulture, "{0:0.000},{1:0.000}", videoProperty.pointsPerspective[3].X, videoProperty.pointsPerspective[3].Y);
            LightDXDLL.AD_GetPostPerspectiveTransformParam(hldxPtr, ref fPerspectiveA, ref fPerspectiveB);
            // The native pair is stored in one key as "A,B"; the defaults would give "0.00,1.00".
            camConfig["PerspectiveLambda"] = string.Format(CultureInfo.InvariantCulture, "{0:0.00},{1:0.00}", fPerspectiveA, fPerspectiveB);

            //
            // Post Process Mode
            //

            camConfig["PostProcMode"] = LightDXDLL.AD_POST_GetStillPostProcMode(hldxPtr).ToString();

            //
            // Multi-Exposure
            //

            if (videoProperty.deviceType == VideoProperty.DeviceType.NICapUSB) { 
                // For NICapUSB devices LoadNICapParameter runs at this point, before the stretch
                // settings are read and the file is written.
                LoadNICapParameter();
            }

            //
            // AD Control
            //

            int iHisStretchMode = 0;
            double fStaticStretchLow = 0;
            double fStaticStretchHigh = 0;

            // Dynamic Stretch
            double fDynamicStretchLow = 0;
            double fDynamicStretchHigh = 0;

            LightDXDLL.AD_GetAdvancedCamCtrlMode08Param(hldxPtr, ref iHisStretchMode, ref fDynamicStretchLow, ref fDynamicStretchHigh, ref fStaticStretchLow, ref fStaticStretchHigh);

            // The enable flag is derived from the mode: any nonzero mode counts as enabled, so
            // mode 2 saves HisStretch_Enable "1" and HisStretch_Mode "2".
            camConfig["HisStretch_Enable"] = iHisStretchMode != 0 ? "1" : "0";
            camConfig["HisStretch_Mode"] = iHisStretchMode.ToString();
            // adMode is saved as its numeric enum value, not its name.
            camConfig["AdCtrlMode"] = ((int)videoProperty.adMode).ToString();

            // The file is written only after every key has been set, so an exception in any
            // earlier step stops the method before the file is touched.
            IniTool.SaveINI(videoProperty.camType, camConfig, filename);
        }

        /// <summary>
        /// Applies this channel's saved settings from App.ConfigCam[index] to the window's
        /// controls, videoProperty and Model. Each group of keys is read inside its own try block.
        /// A missing key or a bad number therefore shows a message box titled for that group, and
        /// the remaining groups still load. Values assigned before the failure in that group stay
        /// applied.
        /// </summary>
        public void SetWinProperty() {

            Dictionary<string, string> cfg = App.ConfigCam[index];

            folder = cfg["ClientImagePath"];
            textBoxFolder.Text = folder;

            // Any device type other than the two named strings, including an unexpected spelling,
            // falls back to DirectShow.
            string devType = cfg["DeviceType"];
            switch (devType) {
                case "NICapUSB":
                    videoProperty.deviceType = VideoProperty.DeviceType.NICapUSB;
                    break;
                case "SelectDirectShow":
                    videoProperty.deviceType = VideoProperty.DeviceType.SelectDirectShow;
                    break;
                default:
                    videoProperty.deviceType = VideoProperty.DeviceType.DirectShow;
                    break;
            }
            
            try {
                // Convert.ToInt16 throws on non-numeric text or on values outside -32768..32767.
                // The catch reports the error and leaves camIndex unchanged.
                videoProperty.camIndex = Convert.ToInt16(App.ConfigCam[index]["CamIndex"]);
            }
            catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, "CamIndex");
            }

            try {
                // Any value other than "0" counts as checked, so "1", "yes" or an empty string all
                // give true.
                radioVer.IsChecked = (cfg["MergingVertical"] == "0") ? false : true;
                checkPage.IsChecked = (cfg["MergeChecked"] == "0") ? false : true;
            }
            catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, "MergingVertical");
            }

            try {
                videoProperty.lightDX_DebugMode = Convert.ToInt16(cfg["DebugMode"]);
            }
            catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, "DebugMode");
            }

            layoutScale.ScaleX = App.uiScale;
            layoutScale.ScaleY = App.uiScale;

            try {
                textBoxFile.Text = cfg["SaveName"];

                // SaveDigital is clamped to 1..6 and converted to a zero-based index, so 0 becomes
                // index 0 and 9 becomes index 5. The combo box therefore needs at least six items.
                int grabFigure = Convert.ToInt16(cfg["SaveDigital"]);
                if (grabFigure < 1)
                    grabFigure = 1;
                else if (grabFigure > 6)
                    grabFigure = 6;
                comboFileNameFigure.SelectedIndex = grabFigure - 1;
            }
            catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, "JPG quality");
            }

            try {
                // All three keys are parsed before anything is applied, so a bad value in any of
                // them leaves every grab setting unchanged. Both intervals are kept in the radio
                // buttons' Tag, but only the timer interval becomes GrabInterval here. A GrabFunc
                // of 0 keeps the current radio selection; any other value selects smart grab.
                int intervalTimer = Convert.ToInt16(cfg["GrabIntervalTimer"]);
                int intervalSmart = Convert.ToInt16(cfg["GrabIntervalSmart"]);
                int grabFunc = Convert.ToInt16(cfg["GrabFunc"]);
                GrabInterval = intervalTimer;
                radioGrabTimer.Tag = intervalTimer;
                radioGrabSmart.Tag = intervalSmart;
                if (grabFunc != 0) {
                    radioGrabSmart.IsChecked = true;
                }
            }
            catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, "Grab Interval");
            }

            try {
                // SmartGrabPara holds at least nine space-separated integers in a fixed order.
                // With fewer than nine fields nothing is changed, and fields past the ninth are
                // ignored. A double space creates an empty field, which fails to parse and stops
                // the assignments that follow it.
                string str = cfg["SmartGrabPara"];
                if (!string.IsNullOrEmpty(str)) {
                    string[] strAry = str.Split(' ');
                    if (strAry.Length >= 9) {
                        videoProperty.ad02_CellsPerSide = Convert.ToInt16(strAry[0]);
                        videoProperty.ad02_ChangeLow = Convert.ToInt16(strAry[1]);
                        videoProperty.ad02_ChangeHigh = Convert.ToInt16(strAry[2]);
                        videoProperty.ad04_MinSitllRunLen = Convert.ToInt16(strAry[3]);
                        videoProperty.ad04_MiniMotionRunLen = Convert.ToInt16(strAry[4]);
                        videoProperty.ad04_TriggerHint = Convert.ToInt16(strAry[5]);
                        videoProperty.ad04_DiffMethod = Convert.ToInt16(strAry[6]);
                        videoProperty.ad04_UpperPercentMean = Convert.ToInt16(strAry[7]);
                        videoProperty.ad04_FirstStillExtra = Convert.ToInt16(strAry[8]);
                    }
                }
            }
            catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, "Smart Grab Para");
            }

            try {
                videoProperty.pipes = Convert.ToInt16(cfg["Pipes"]);
            }
            catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, "Grab Interval");
            }

            try {
                // A negative OCRLang leaves the combo selection as it is; any other value is used
                // directly as the index.
                short ocrLang = Convert.ToInt16(cfg["OCRLang"]);
                if (ocrLang >= 0)
                    comboOcrLang.SelectedIndex = ocrLang;
                Model.RecognitionType = Convert.ToInt16(cfg["Recognition"]);
            }
            catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, "OCR Language");
            }

            try {
                
                // watermark
                Model.IsWatermarkChecked = (cfg["MarkEnable"] == "0") ? false : true;
                Model.WMarkType = (cfg["WMarkType"] == "0") ? 0 : 1;
                if (!string.IsNullOrEmpty(cfg["WMarkFormatIndex"]))
                    Model.WMarkTxtSelectedFormat = Convert.ToInt16(cfg["WMarkFormatIndex"]);
                Model.WMarkTxtContent = cfg["WMarkTxtContent"];
                if (!string.IsNullOrEmpty(cfg["WMarkTxtOpacity"]))
                    Model.WMarkTxtOpacity = Convert.ToDouble(cfg["WMarkTxtOpacity"]);
                if (!string.IsNullOrEmpty(cfg["WMarkTxtSize"]))
                    Model.WMarkTxtSize = Convert.ToDouble(cfg["WMarkTxtSize"]);
                Model.WMarkTxtIsBold = (cfg["WMarkTxtBold"] == "0") ? false : true;
                Model.WMarkTxtIsItalic = (cfg["WMarkTxtItalic"] == "0") ? false : true;
                if (!string.IsNullOrEmpty(cfg["WMarkTxtColor"]))
                    Model.WMarkTxtFontColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(cfg["WMarkTxtColor"]);
                if (!string.IsNullOrEmpty(cfg["WMarkTxtFont"]))
                    Model.WMarkTxtFontFamily = new System.Windows.Media.FontFamily(cfg["WMarkTxtFont"]);
                if (!string.IsNullOrEmpty(cfg["WMarkImgOpacity"]))
                    Model.WMarkImgOpacity = Convert.ToDouble(cfg["WMarkImgOpacity"]);
                string path = cfg["WMarkImgPath"];
                // The image is applied only if the file still exists, so a moved or deleted file
                // leaves the previous watermark image in place.
                if (!string.IsNullOrEmpty(path) && File.Exists(path)) {
                    Model.WMarkImgPath = path;
                    Model.SetWMarkImage(path);
                }
                if (!string.IsNullOrEmpty(cfg["WMarkImgW"]))
                    Model.WMarkImgW = Convert.ToInt16(cfg["WMarkImgW"]);
                if (!string.IsNullOrEmpty(cfg["WMarkImgH"]))
                    Model.WMarkImgH = Convert.ToInt16(cfg["WMarkImgH"]);
                if (!string.IsNullOrEmpty(cfg["WMarkAlignment"]))
                    Model.WMarkAlignmentIndex = Convert.ToInt16(cfg["WMarkAlignment"]);
            }
            catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, "Watermark");
            }

            try {
                // The book group has no empty checks, so a missing or empty numeric entry stops
                // the rest of the group. BookDist is the only value here parsed with the invariant
                // culture.
                Model.MBook.IsPdfChecked = (cfg["BookPDFChecked"] == "0") ? false : true;
                Model.MBook.IsCorrectCurve = (cfg["BookCorrectCurve"] == "0") ? false : true;
                Model.MBook.IsRemoveFinger = (cfg["BookRemoveFinger"] == "0") ? false : true;
                Model.MBook.IsRemoveCLine = (cfg["BookRemoveLine"] == "0") ? false : true;
                Model.MBook.CLineWidth = Convert.ToInt16(cfg["BookLineWidth"]);
                Model.MBook.CCurveMode = Convert.ToInt16(cfg["BookCCurveMode"]);
                Model.MBook.FingerDist = Convert.ToDouble(cfg["BookDist"], CultureInfo.InvariantCulture);
                Model.MBook.FingerRed = Convert.ToInt16(cfg["BookRed"]);
                Model.MBook.FingerBlue = Convert.ToInt16(cfg["BookBlue"]);
                Model.MBook.FingerRange = Convert.ToInt16(cfg["BookRange"]);
                Model.MBook.Folder = cfg["BookFolder"];
            }
            catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, "BOOK");
            }

            try {
                checkFtpGrab.IsChecked = (App.ConfigCam[index]["FtpChecked"] == "0") ? false : true;
                
                // Any FtpUrlType other than "0" selects the IP radio button.
                radioFtpIp.IsChecked = (App.ConfigCam[index]["FtpUrlType"] != "0");
                textBoxHost.Text = App.ConfigCam[index]["FtpUrl"];
                textFtpFolder.Text = App.ConfigCam[index]["FtpDirectory"];
                SetFtpPath(App.ConfigCam[index]["FtpIp"]);
                textFtpAccount.Text = App.ConfigCam[index]["FtpAccount"];

                // The stored value is passed through App.DecryptPassword before it reaches the
                // password box.
                pwBoxFtp.Password = App.DecryptPassword(App.ConfigCam[index]["FtpWord"]);
            }
            catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, "FTP");
            }
        }

        /// <summary>
        /// Reloads the video list, and the photo gallery too when enableGallery is set, from
        /// FolderPath.
        /// </summary>
        public void RefreshPath() {
            UpdateMovie();
            if (enableGallery)
                UpdateGallery();
        }

        /// <summary>
        /// Rebuilds the gallery from the image files directly inside FolderPath. Files are read one
        /// extension pattern at a time, so they appear grouped by type in this order rather than
        /// sorted together. A missing folder leaves the gallery empty. Windows pattern matching
        /// lets a three-letter pattern such as *.tif also match longer extensions like .tiff, so
        /// those files are added as well.
        /// </summary>
        public void UpdateGallery() {

            ClearPhotoData();

            btnDelete.IsChecked = false;
            DirectoryInfo di = new DirectoryInfo(FolderPath);
            if (di.Exists) {
                foreach (FileInfo fi in di.GetFiles("*.jpg")) {
                    AddPhotoData(fi.FullName);
                }
                foreach (FileInfo fi in di.GetFiles("*.jpeg")) {
                    AddPhotoData(fi.FullName);
                }
                foreach (FileInfo fi in di.GetFiles("*.bmp")) {
                    AddPhotoData(fi.FullName);
                }
                foreach (FileInfo fi in di.GetFiles("*.png")) {
                    AddPhotoData(fi.FullName);
                }
                foreach (FileInfo fi in di.GetFiles("*.tif")) {
                    AddPhotoData(fi.FullName);
                }
                foreach (FileInfo fi in di.GetFiles("*.gif")) {
                    AddPhotoData(fi.FullName);
                }
            }
        }

        /// <summary>
        /// Drops the shared selection and all of this channel's thumbnails. The selection is
        /// cleared first, so the label refresh at the end shows "0/0". GC.Collect forces a full
        /// collection on the calling thread, so clearing a large gallery pauses the UI for its
        /// duration.
        /// </summary>
        public void ClearPhotoData() {
            PhotoData.currentSelection = null;
            PhotoData.ClearPhotoRender(index);
            listPhotoData.Clear();
            panelGallery.Children.Clear();
            panelGallery.UpdateLayout();
            RefreshLabelSelect();
            GC.Collect();
        }

        /// <summary>
        /// Adds a photo from an existing file. The overloads chain down to the three-argument form,
        /// passing a null image and then videoProperty.Depth.
        /// </summary>
        public PhotoData AddPhotoData(string path) {
            return AddPhotoData(path, null);
        }

        public PhotoData AddPhotoData(string path, BitmapSource image) {
            return AddPhotoData(path, image, videoProperty.Depth);
        }

        /// <summary>
        /// With no image, the PhotoData is built from the file at path. With an image, it also
        /// receives the save format, depth and JPEG quality. Either way the method returns null and
        /// adds nothing if path does not exist after construction. The new photo takes the list
        /// count before the add as its index, so indexes run 0, 1, 2 in insertion order.
        /// </summary>
        public PhotoData AddPhotoData(string path, BitmapSource image, int depth) {
            PhotoData photo;
            int tickCount = Environment.TickCount;
            if (image == null)
                photo = new PhotoData(path, 60, listPhotoData.Count, index);
            else
                photo = new PhotoData(path, image, saveFormat, 60, listPhotoData.Count, depth, videoProperty.JpgQuality, index);

            if (File.Exists(path) == false) {
                return null;
            }

            // The time since before construction is appended to the debug message as "/Save =
            // Nms".
            this.Model.MsgDebug += String.Format("/Save = {0}ms", Environment.TickCount - tickCount);
            listPhotoData.Add(photo);
            panelGallery.Children.Add(photo);
            RefreshLabelSelect();
            return photo;
        }

        public void RefreshLabelSelect() {
            // Shows the one-based position of the selection over the total, so the third of ten
            // photos gives "3/10", and no selection gives "0/10".
            int cur = PhotoData.currentSelection != null ? PhotoData.currentSelection.index + 1 : 0;
            labelSelect.Content = string.Format("{0}/{1}", cur, listPhotoData.Count);
        }

        /// <summary>
        /// Rebuilds the video list from the .wmv files in FolderPath. Unlike UpdateGallery it
        /// clears before checking the folder, and a missing folder still leaves an empty list.
        /// </summary>
        public void UpdateMovie() {
            DirectoryInfo di = new DirectoryInfo(FolderPath);
            ClearMovieData();
            if (di.Exists) {
                foreach (FileInfo fi in di.GetFiles("*.wmv")) {
                    AddMovieData(fi.FullName);
                }
            }
        }

        public void ClearMovieData() {
            MovieData.currentSelection = null;
            listVideoData.Clear();
            panelVideo.Children.Clear();
            panelVideo.UpdateLayout();
            RefreshLabelVideo();
        }

        public void RefreshLabelVideo() {
            int cur = MovieData.currentSelection != null ? MovieData.currentSelection.index + 1 : 0;
            labelVideo.Content = string.Format("{0}/{1}", cur, listVideoData.Count);
        }

        public void AddMovieData(string path) {
            // Each MovieData takes the current list count as its zero-based index, which
            // RefreshLabelVideo turns into a one-based position.
            MovieData video = new MovieData(path, listVideoData.Count);
            listVideoData.Add(video);
            panelVideo.Children.Add(video);
            RefreshLabelVideo();
        }
        
        /// <summary>
        /// Fills the snapshot key chooser with the digits 0 to 9 and the letters A to Z, selects P,
        /// and only then attaches the handler. Choosing the default therefore does not run
        /// cbSnapshotKey_SelectionChanged, and keySnapshot keeps whatever value it already had.
        /// </summary>
        private void InitializedHotkey() {
            cbSnapshotKey.Items.Add(Key.D0);
            cbSnapshotKey.Items.Add(Key.D1);
            cbSnapshotKey.Items.Add(Key.D2);
            cbSnapshotKey.Items.Add(Key.D3);
            cbSnapshotKey.Items.Add(Key.D4);
            cbSnapshotKey.Items.Add(Key.D5);
            cbSnapshotKey.Items.Add(Key.D6);
            cbSnapshotKey.Items.Add(Key.D7);
            cbSnapshotKey.Items.Add(Key.D8);
            cbSnapshotKey.Items.Add(Key.D9);
            cbSnapshotKey.Items.Add(Key.A);
            cbSnapshotKey.Items.Add(Key.B);
            cbSnapshotKey.Items.Add(Key.C);
            cbSnapshotKey.Items.Add(Key.D);
            cbSnapshotKey.Items.Add(Key.E);
            cbSnapshotKey.Items.Add(Key.F);
            cbSnapshotKey.Items.Add(Key.G);
            cbSnapshotKey.Items.Add(Key.H);
            cbSnapshotKey.Items.Add(Key.I);
            cbSnapshotKey.Items.Add(Key.J);
            cbSnapshotKey.Items.Add(Key.K);
            cbSnapshotKey.Items.Add(Key.L);
            cbSnapshotKey.Items.Add(Key.M);
            cbSnapshotKey.Items.Add(Key.N);
            cbSnapshotKey.Items.Add(Key.O);
            cbSnapshotKey.Items.Add(Key.P);
            cbSnapshotKey.Items.Add(Key.Q);
            cbSnapshotKey.Items.Add(Key.R);
            cbSnapshotKey.Items.Add(Key.S);
            cbSnapshotKey.Items.Add(Key.T);
            cbSnapshotKey.Items.Add(Key.U);
            cbSnapshotKey.Items.Add(Key.V);
            cbSnapshotKey.Items.Add(Key.W);
            cbSnapshotKey.Items.Add(Key.X);
            cbSnapshotKey.Items.Add(Key.Y);
            cbSnapshotKey.Items.Add(Key.Z);
            cbSnapshotKey.SelectedItem = Key.P;
            cbSnapshotKey.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(cbSnapshotKey_SelectionChanged);
        }

        void cbSnapshotKey_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            // Copies the chosen key into keySnapshot; the combo holds only Key values.
            keySnapshot = (Key)cbSnapshotKey.SelectedItem;
        }

        /// <summary>
        /// A close goes ahead only when allowClose is set or the model is in briefing mode;
        /// otherwise it is cancelled and the window stays open. An allowed close saves the scan
        /// book state and the INI settings, stops grabbing and playback, and releases the native
        /// handle. Exceptions while stopping preview or releasing the handle are swallowed, so the
        /// window still closes.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {

            if (allowClose || Model.IsBriefing) {

                winScanBook.SaveState();

                // release record resource, has to released before release LightDX
                if (recording) {
                    CatchScreen.StopCaptureScreen(csHandle);
                    CatchScreen.ReleaseCatchScreen(csHandle);
                    winTimer.Close();
                }

                if (btnGrabs.IsChecked.Value) {
                    btnGrabs.IsChecked = false;
                }

                SaveIni();
                // CancelAsync only sets a cancellation request that the playback worker has to
                // notice. It does not wait for the worker to finish.
                startPlayBackWorker.CancelAsync();

                try {
                    if (hasCam) {
                        LightDXDLL.StopPreview(hldxPtr);
                        if (videoProperty.deviceType == VideoProperty.DeviceType.NICapUSB) {
                            int iSettingStatus = 0;
                            int iTryNum = 0;
                            // For NICapUSB the grabber is polled for idle after preview stops: one
                            // query, then up to ten more at 500 ms intervals. The close can
                            // therefore wait about five seconds, and the handle is released
                            // whatever the final status is.
                            LightDXDLL.AD_VideoLoopCommand(hldxPtr, (int)EVideoLoopCommand.EGetGrabderIdle, out iSettingStatus);
                            while (iSettingStatus != (int)ECommandReturn.ECR_SUCCESS && iTryNum < 10) {
                                LightDXDLL.AD_VideoLoopCommand(hldxPtr, (int)EVideoLoopCommand.EGetGrabderIdle, out iSettingStatus);
                                System.Threading.Thread.Sleep(500);
                                iTryNum++;
                            }
                        }
                    }

                    // The handle is released even when there is no camera, as long as nothing
                    // earlier in this block threw.
                    LightDXDLL.RelaeseLightDX(hldxPtr);
                }
                catch {
                }

                e.Cancel = false;

                // When only briefing mode allowed this close, allowClose is set before CloseApp
                // runs. Any further Closing call then passes the first test without relying on
                // briefing mode.
                if (allowClose == false && Model.IsBriefing == true) {
                    allowClose = true;
                    CloseApp();
                }
            }
            else {
                e.Cancel = true;
            }
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            // Marking the press handled and starting DragMove lets a press on any unhandled area
            // move the whole window.
            e.Handled = true;
            this.DragMove();
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            // F5 reloads the gallery, when it is enabled, and the video list from disk. Other keys
            // are left unhandled.
            switch (e.Key) {
                case System.Windows.Input.Key.F5:
                    if (enableGallery)
                        UpdateGallery();
                    UpdateMovie();
                    e.Handled = true;
                    break;
            }
        }
        
        private void borderHost_SizeChanged(object sender, SizeChangedEventArgs e) {
            // This handler is attached in InitializedForm, so UpdateFormSize runs every time
            // borderHost is resized.
            UpdateFormSize();
        }
        
        private void borderMask_SizeChanged(object sender, SizeChangedEventArgs e) {
            // Keeps winCanvas the same size as borderMask.
            winCanvas.SetSize(e.NewSize);
        }
        
        private void Window_LocationChanged(object sender, EventArgs e) {
            // Moving the window calls UpdateMaskLocation so the mask can be repositioned.
            UpdateMaskLocation();
        }

        private void Window_StateChanged(object sender, EventArgs e) {
            // Maximising, restoring or minimising also calls UpdateMaskLocation.
            UpdateMaskLocation();
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // winCanvas is shown and hidden together with this window, and its location is
            // refreshed when it becomes visible.
            if (IsVisible == true) {
                winCanvas.Show();
                UpdateMaskLocation();
            }
            else {
                winCanvas.Hide();
            }
        }

        /// <summary>
        /// 設定視窗位置
        /// </summary>
        /// <param name="left">視窗左邊座標</param>
        /// <param name="top">視窗上緣座標</param>
        /// <param name="width">長度</param>
        /// <param name="shift">空格</param>
        public void SetPosition(double left, double top, double width, double shift) {
            // Places this window to the right of another area: Left becomes left + width + shift,
            // so 100, 640 and 10 give 750. Width and Height are not changed.
            this.Top = top;
            this.Left = left + width + shift;
        }

        /// <summary>
        /// 設定視窗位置、大小
        /// </summary>
        /// <param name="pos">Rect</param>
        public void SetPosition(Rect pos) {
            // Sets position and size together, replacing the current size.
            this.Top = pos.Top;
            this.Left = pos.Left;
            this.Width = pos.Width;
            this.Height = pos.Height;
        }

        private void btnFull_Click(object sender, RoutedEventArgs e) {
            // Toggles between maximised and normal; a minimised window goes to maximised.
            if (this.WindowState.Equals(System.Windows.WindowState.Maximized)) {
                this.WindowState = System.Windows.WindowState.Normal;
            }
            else {
                this.WindowState = System.Windows.WindowState.Maximized;
            }
        }

        private void btnEnd_Click(object sender, RoutedEventArgs e) {
            // Hides the window instead of closing it, so Window_Closing and its cleanup do not
            // run.
            this.Hide();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e) {
            // CloseApp is an optional callback; if none is set, the button does nothing.
            if (CloseApp != null) {
                CloseApp.Invoke();
            }
        }
        
        /// <summary>
        /// 面板方向
        /// </summary>
        public void ChangeFlowDirection(bool leftToRight) {
            // The control grid and the tab control always get opposite flow directions.
            if (leftToRight) {
                this.gridCtrl.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                this.tabControl.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }
            else {
                this.gridCtrl.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                this.tabControl.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            // 面板換邊後, 影像視窗與遮罩跟著 borderHost 的新位置
            if (winForm != null) {
                // UpdateLayout applies the new arrangement first, so TranslatePoint reads
                // borderHost's new position and not the old one.
                this.UpdateLayout();
                System.Windows.Point borderHostLoc = borderHost.TranslatePoint(new System.Windows.Point(), this);
                winForm.Location = new System.Drawing.Point((int)borderHostLoc.X, (int)borderHostLoc.Y);
                UpdateMaskLocation();
            }
        }

        private void btnMaskA4_Click(object sender, RoutedEventArgs e) {
            // The rectangle is given as left, top, width and height, so A4 spans x from 0.01 to
            // 0.99 and y from 0.0375 to 0.9625.
            ZoomBack();
            SetRoi(new Rect(0.01, 0.0375, 0.98, 0.925));
        }

        private void btnMaskA5_Click(object sender, RoutedEventArgs e) {
            ZoomBack();
            // A5 uses the same vertical span but x from 0.255 to 0.745, centred on 0.5.
            SetRoi(new Rect(0.255, 0.0375, 0.49, 0.925));
        }

        /// <summary>
        /// Creates the WinForms window that sits over borderHost and makes it a child of this WPF
        /// window through SetParent, using the handle from WindowInteropHelper. Its starting size
        /// is borderHost's render size scaled by sDPI_x and sDPI_y, and later resizes come through
        /// borderHost_SizeChanged, which is attached here. It has to run after layout and after
        /// this window has a handle, so that borderHost has a real size and position.
        /// </summary>
        private void InitializedForm() {

            System.Windows.Interop.WindowInteropHelper helper = new WindowInteropHelper(this);
            System.Windows.Point borderHostLoc = borderHost.TranslatePoint(new System.Windows.Point(), this);

            winForm = new WinForm();
            winForm.Location = new System.Drawing.Point((int)borderHostLoc.X, (int)borderHostLoc.Y);
            winForm.Width = (int)(borderHost.RenderSize.Width * sDPI_x);
            winForm.Height = (int)(borderHost.RenderSize.Height * sDPI_y);
            winForm.KeyDown += winForm_KeyDown;
            winForm.Show();
            borderHost.SizeChanged += new SizeChangedEventHandler(borderHost_SizeChanged);
            SetParent(winForm.Handle, helper.Handle);
        }

        void winForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            // Converts WinForms virtual-key codes to WPF keys and passes them, with the Control,
            // Alt and Shift flags, to DFormKeyDown.
            System.Windows.Input.Key key = System.Windows.Input.KeyInterop.KeyFromVirtualKey(e.KeyValue);
            DFormKeyDown(this, key, e.Control, e.Alt, e.Shift);
        }
    }
}
