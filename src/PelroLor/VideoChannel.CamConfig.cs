/*
 * Reads camera settings from the string-keyed camConfig store, converts them to numbers and sends
 * them to the imaging library through LightDXDLL calls that all take hldxPtr. The same store can
 * be rebuilt from defaults, with camera-type overrides, and NICap device settings can be copied
 * into it and back out. ResetCamConfig first writes default strings, then SetColorCorrectionMatrix
 * sends a matrix straight to the library, SetCamParameter overwrites some keys for the camera
 * type, and LoadCamConfig reads everything back and applies it. The rest keeps the winCanvas
 * overlay aligned with borderHost and turns a normalized region of interest into a mirrored,
 * clamped rectangle for the library.
 */
using System;
using System.Globalization;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace PelroLor
{
    public partial class VideoChannel : Window
    {
        /// <summary>
        /// Applies the stored settings in a fixed order: the lookup table first, then live and
        /// still enhancement, filters, advanced control, histogram stretch, and the perspective
        /// transform. Any conversion that throws jumps to the catch, so settings sent before the
        /// failing key stay in effect and those after it are not sent.
        /// </summary>
        private void LoadCamConfig()
        {
            try
            {
                // Flags are stored as numbers and only exactly 1 turns one on, so "2" or "-1"
                // counts as off. Convert.ToInt16 throws on text outside -32768..32767, such as
                // "70000", which ends the method.
                bool Enhance = Convert.ToInt16(camConfig["Enhance"]) == 1;
                int Hue = Convert.ToInt16(camConfig["Hue"]);
                int Saturation =
                    Convert.ToInt16(camConfig["Saturation"]);
                // Fractional values are parsed with the invariant culture, so "0.5" always uses a
                // dot whatever the system locale. The integer keys use the current culture.
                float Contrast =
                    Convert.ToSingle(camConfig["Contrast"], CultureInfo.InvariantCulture);
                int Gain = Convert.ToInt16(camConfig["Gain"]);
                float Gamma =
                    Convert.ToSingle(camConfig["Gamma"], CultureInfo.InvariantCulture);
                int Sharp =
                    Convert.ToInt16(camConfig["Sharp"]);
                float SharpScale =
                    Convert.ToSingle(camConfig["SharpScale"], CultureInfo.InvariantCulture);
                int SharpStill =
                    Convert.ToInt16(camConfig["SharpStill"]);
                float SharpScaleStill =
                    Convert.ToSingle(camConfig["SharpScaleStill"], CultureInfo.InvariantCulture);
                int Smooth =
                    Convert.ToInt16(camConfig["Smooth"]);
                float SmoothSigma =
                    Convert.ToSingle(camConfig["SmoothSigma"], CultureInfo.InvariantCulture);
                int SmoothStill =
                    Convert.ToInt16(camConfig["SmoothStill"]);
                float SmoothSigmaStill =
                    Convert.ToSingle(camConfig["SmoothSigmaStill"], CultureInfo.InvariantCulture);
                bool ColorCorrection =
                    Convert.ToInt16(camConfig["ColorCorrection"]) == 1;
                // The table is a comma-separated list of byte values. Empty entries are skipped,
                // so "10,,20" writes 10 to slot 0 and 20 to slot 1. At most 256 values are
                // written, and slots past the last value keep their old contents. A value outside
                // 0..255 makes Convert.ToByte throw.
                string lookupTable = camConfig["LookupTable"];
                if (!string.IsNullOrEmpty(lookupTable))
                {
                    string[] strArray = lookupTable.Split(',');
                    int tableIndex = 0;
                    for (int i = 0; i < strArray.Length && tableIndex < 256; ++i)
                    {
                        if (!string.IsNullOrEmpty(strArray[i]))
                        {
                            this.videoProperty.lookupTable[tableIndex] = Convert.ToByte(strArray[i]);
                            ++tableIndex;
                        }
                    }
                }
                // Runs after the table is filled because SetImageEnhance passes
                // videoProperty.lookupTable to the library along with these values.
                this.SetImageEnhance(Enhance, Hue,
                    Saturation, Contrast, Gain, Gamma,
                    Sharp, SharpScale, Smooth, SmoothSigma);
                // Still captures get their own sharpen and smooth settings from the *Still keys,
                // separate from the live ones passed just above.
                LightDXDLL.AD_SetImageEnhanceStill(this.hldxPtr, SharpStill, SharpScaleStill, SmoothStill,
                    SmoothSigmaStill);
                LightDXDLL.AD_SetColorCorrectionEnabled(this.hldxPtr, ColorCorrection);
                bool BilateralEnable =
                    Convert.ToInt16(camConfig["BilateralEnable"]) == 1;
                bool BilateralStillEnable =
                    Convert.ToInt16(camConfig["BilateralStillEnable"]) == 1;
                int Bilateral =
                    Convert.ToInt16(camConfig["Bilateral"]);
                int BilateralStill =
                    Convert.ToInt16(camConfig["BilateralStill"]);
                bool MedianEnable =
                    Convert.ToInt16(camConfig["MedianEnable"]) == 1;
                bool MedianStillEnable =
                    Convert.ToInt16(camConfig["MedianStillEnable"]) == 1;
                int Median =
                    Convert.ToInt16(camConfig["Median"]);
                int MedianStill =
                    Convert.ToInt16(camConfig["MedianStill"]);
                int BinarizationMethod =
                    Convert.ToInt16(camConfig["BinarizationMethod"]);
                // Each median and bilateral filter gets its enable flag and its strength together,
                // for live and still images separately.
                LightDXDLL.AD_SetImageEnhanceMedian(this.hldxPtr, MedianEnable, Median);
                LightDXDLL.AD_SetImageEnhanceMedianStill(this.hldxPtr, MedianStillEnable, MedianStill);
                LightDXDLL.AD_SetImageEnhanceBilateral(this.hldxPtr, BilateralEnable, Bilateral);
                LightDXDLL.AD_SetImageEnhanceBilateralStill(this.hldxPtr, BilateralStillEnable, BilateralStill);
                LightDXDLL.SetBinarizationMethod(this.hldxPtr, BinarizationMethod);
                // Advanced control is switched on before its mode and mode parameters are set
                // below.
                LightDXDLL.AD_SetEnableAdvancedCamCtrl(this.hldxPtr, true);
                // The mode number is cast straight to the enum with no range check and kept in
                // videoProperty, which the call further down reads.
                this.videoProperty.adMode = (VideoProperty.AdCamCtrlMode)Convert.ToInt16(camConfig["AdCtrlMode"]);
                bool HisStretch_Enable =
                    Convert.ToInt16(camConfig["HisStretch_Enable"]) == 1;
                int HisStretch_Mode =
                    Convert.ToInt16(camConfig["HisStretch_Mode"]);
                double HisStretch_StaticLow =
                    Convert.ToDouble(camConfig["HisStretch_StaticLow"], CultureInfo.InvariantCulture);
                double HisStretch_StaticHigh =
                    Convert.ToDouble(camConfig["HisStretch_StaticHigh"], CultureInfo.InvariantCulture);
                double HisStretch_DynamicLow =
                    Convert.ToDouble(camConfig["HisStretch_DynamicLow"], CultureInfo.InvariantCulture);
                double HisStretch_DynamicHigh =
                    Convert.ToDouble(camConfig["HisStretch_DynamicHigh"], CultureInfo.InvariantCulture);
                LightDXDLL.AD_SetAdvancedCamCtrlMode(this.hldxPtr, (int)this.videoProperty.adMode, 1);
                // When stretching is disabled, mode 0 is passed in place of HisStretch_Mode. For
                // example, Enable "0" with Mode "1" sends 0. The dynamic pair comes before the
                // static pair, unlike the order the keys are read above.
                LightDXDLL.AD_SetAdvancedCamCtrlMode08Param(this.hldxPtr, !HisStretch_Enable ? 0 : HisStretch_Mode,
                    HisStretch_DynamicLow,
                    HisStretch_DynamicHigh, HisStretch_StaticLow, HisStretch_StaticHigh);
                // Low and high targets are kept in videoProperty as well as being sent to the
                // library.
                this.videoProperty.ad01_lowVal = Convert.ToInt16(camConfig["AdMode01_LowValue"]);
                this.videoProperty.ad01_HighVal = Convert.ToInt16(camConfig["AdMode01_HighValue"]);
                LightDXDLL.AD_SetAdvancedCamCtrlMode01TargetRange(this.hldxPtr, this.videoProperty.ad01_lowVal,
                    this.videoProperty.ad01_HighVal);
                LightDXDLL.AD_SetAdvancedCamCtrlMode01StopAfterGrab(this.hldxPtr, false);
                LightDXDLL.AD_SetEnableAsyncStillImageProcessing(this.hldxPtr, true);
                // Reads PerspectivePoint1 through PerspectivePoint4 as "x,y" pairs, for example
                // "0.9,0.1" gives (0.9, 0.1). A value with fewer than two parts leaves that point
                // unchanged, and parts after the second are ignored.
                for (int index = 0; index < 4; ++index)
                {
                    string[] strArray =
                        this.camConfig[string.Format("PerspectivePoint{0}", index + 1)].Split(',');
                    if (strArray.Length >= 2)
                    {
                        this.videoProperty.pointsPerspective[index].X =
                            Convert.ToDouble(strArray[0], CultureInfo.InvariantCulture);
                        this.videoProperty.pointsPerspective[index].Y =
                            Convert.ToDouble(strArray[1], CultureInfo.InvariantCulture);
                    }
                }

                // All four points go to the library as floats in order 1 to 4, whatever
                // PerspectiveEnable holds, because this method does not read that key.
                LightDXDLL.AD_SetPerspectiveTransformParam(this.hldxPtr,
                    (float)this.videoProperty.pointsPerspective[0].X,
                    (float)this.videoProperty.pointsPerspective[0].Y,
                    (float)this.videoProperty.pointsPerspective[1].X,
                    (float)this.videoProperty.pointsPerspective[1].Y,
                    (float)this.videoProperty.pointsPerspective[2].X,
                    (float)this.videoProperty.pointsPerspective[2].Y,
                    (float)this.videoProperty.pointsPerspective[3].X,
                    (float)this.videoProperty.pointsPerspective[3].Y);
                // Point.Parse accepts "x,y" with invariant formatting and throws on other text,
                // which leaves this last call unsent.
                Point lambda = Point.Parse(this.camConfig["PerspectiveLambda"]);
                LightDXDLL.AD_SetPostPerspectiveTransformParam(this.hldxPtr, (float)lambda.X, (float)lambda.Y);
            }
            catch (Exception ex)
            {
                // Errors are only shown to the user and not rethrown, so callers continue with
                // whatever settings were applied.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Writes a generic default string to every key, then applies camera-type overrides, then
        /// reapplies everything with LoadCamConfig. Several keys written here, such as DpiMode,
        /// FOV_X, JpgQuality and the _Color/_Gray/_Binary variants, are not read by LoadCamConfig.
        /// </summary>
        private void ResetCamConfig()
        {
            try
            {
                this.camConfig["DpiMode"] = "2";
                this.camConfig["FOV_X"] = "30.40";
                this.camConfig["FOV_Y"] = "22.80";
                this.camConfig["DPI"] = "216";
                this.camConfig["TargetDPI"] = "";
                this.camConfig["Enhance"] = "0";
                this.camConfig["Hue"] = "0";
                this.camConfig["Saturation"] = "64";
                // Values are stored as invariant-format text, because LoadCamConfig parses the
                // fractional ones with the invariant culture.
                this.camConfig["Contrast"] = "1";
                this.camConfig["Gain"] = "0";
                this.camConfig["Gamma"] = "0.8";
                this.camConfig["Sharp"] = "1";
                this.camConfig["SharpScale"] = "0.5";
                this.camConfig["SharpStill"] = "2";
                this.camConfig["SharpStill_Color"] = "0";
                this.camConfig["SharpStill_Gray"] = "0";
                this.camConfig["SharpStill_Binary"] = "2";
                this.camConfig["SharpScaleStill"] = "0.5";
                this.camConfig["SharpScaleStill_Color"] = "0.5";
                this.camConfig["SharpScaleStill_Gray"] = "0.5";
                this.camConfig["SharpScaleStill_Binary"] = "0.5";
                this.camConfig["Smooth"] = "0";
                this.camConfig["SmoothSigma"] = "0";
                this.camConfig["SmoothStill"] = "0";
                this.camConfig["SmoothSigmaStill"] = "0";
                this.camConfig["ColorCorrection"] = "0";
                this.camConfig["BinarizationMethod"] = "1";
                this.camConfig["BilateralEnable"] = "0";
                this.camConfig["Bilateral"] = "1";
                this.camConfig["BilateralStillEnable"] = "0";
                this.camConfig["BilateralStill"] = "60";
                this.camConfig["MedianEnable"] = "0";
                this.camConfig["Median"] = "3";
                this.camConfig["MedianStillEnable"] = "0";
                this.camConfig["MedianStill"] = "3";
                this.camConfig["ThresholdL"] = "50";
                this.camConfig["ThresholdH"] = "200";
                this.camConfig["ShadowX"] = "25";
                this.camConfig["ShadowY"] = "25";
                this.camConfig["ClenRate"] = "0.7";
                this.camConfig["PerspectiveEnable"] = "0";
                this.camConfig["PerspectivePoint1"] = "0.1,0.1";
                this.camConfig["PerspectivePoint2"] = "0.9,0.1";
                this.camConfig["PerspectivePoint3"] = "0.9,0.9";
                this.camConfig["PerspectivePoint4"] = "0.1,0.9";
                this.camConfig["JpgQuality"] = "70";
                this.camConfig["HisStretch_Enable_Color"] = "0";
                this.camConfig["HisStretch_Enable_Gray"] = "0";
                this.camConfig["HisStretch_Enable_Binary"] = "0";
                this.camConfig["HisStretch_Enable"] = "0";
                this.camConfig["HisStretch_Mode_Color"] = "0";
                this.camConfig["HisStretch_Mode_Gray"] = "0";
                this.camConfig["HisStretch_Mode_Binary"] = "0";
                this.camConfig["HisStretch_Mode"] = "0";
                this.camConfig["HisStretch_StaticLow"] = "0";
                this.camConfig["HisStretch_StaticHigh"] = "255";
                this.camConfig["HisStretch_DynamicLow"] = "0";
                this.camConfig["HisStretch_DynamicHigh"] = "0";
                // Clearing every NICAP_ key to empty makes SetNICapParameter skip each one, so
                // device values are left as they are.
                this.camConfig["NICAP_Contrast"] = string.Empty;
                this.camConfig["NICAP_AECLevel"] = string.Empty;
                this.camConfig["NICAP_Sharpness"] = string.Empty;
                this.camConfig["NICAP_Denoise"] = string.Empty;
                this.camConfig["NICAP_Brightness"] = string.Empty;
                this.camConfig["NICAP_Saturation"] = string.Empty;
                this.camConfig["NICAP_AEC"] = string.Empty;
                this.camConfig["NICAP_AGC"] = string.Empty;
                this.camConfig["NICAP_Exposure"] = string.Empty;
                this.camConfig["NICAP_Gain"] = string.Empty;
                // The matrix call reaches the library at once, while SetCamParameter only edits
                // the store. Its values take effect through the LoadCamConfig call below.
                this.SetColorCorrectionMatrix(this.videoProperty.camType);
                this.SetCamParameter(this.videoProperty.camType);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            // Outside the try, so it runs even when the reset stopped part way, and it applies
            // whatever the store then holds.
            this.LoadCamConfig();
        }

        /// <summary>
        /// Overwrites a subset of keys for known camera types. Any other string matches no case and
        /// leaves the defaults unchanged. Nothing here reaches the device until LoadCamConfig runs.
        /// </summary>
        private void SetCamParameter(string camType)
        {
            switch (camType)
            {
                // Both types share one block. Binary still mode gets histogram stretch with mode
                // 1, while the general HisStretch_Enable stays "0".
                case "1a3c:2330":
                case "1a3c:233a":
                    this.camConfig["Enhance"] = "1";
                    this.camConfig["ThresholdL"] = "50";
                    this.camConfig["ThresholdH"] = "200";
                    this.camConfig["ShadowX"] = "13";
                    this.camConfig["ShadowY"] = "13";
                    this.camConfig["ClenRate"] = "0.9";
                    this.camConfig["Saturation"] = "83";
                    this.camConfig["Gamma"] = "1.10";
                    this.camConfig["ColorCorrection"] = "0";
                    this.camConfig["Sharp"] = "0";
                    this.camConfig["SharpScale"] = "0.33";
                    this.camConfig["SharpStill"] = "0";
                    this.camConfig["SharpStill_Color"] = "0";
                    this.camConfig["SharpStill_Gray"] = "2";
                    this.camConfig["SharpStill_Binary"] = "2";
                    this.camConfig["SharpScaleStill"] = "0.33";
                    this.camConfig["SharpScaleStill_Color"] = "0.33";
                    this.camConfig["SharpScaleStill_Gray"] = "0.33";
                    this.camConfig["SharpScaleStill_Binary"] = "1";
                    this.camConfig["HisStretch_Enable_Color"] = "0";
                    this.camConfig["HisStretch_Enable_Gray"] = "0";
                    this.camConfig["HisStretch_Enable_Binary"] = "1";
                    this.camConfig["HisStretch_Enable"] = "0";
                    this.camConfig["HisStretch_Mode_Color"] = "0";
                    this.camConfig["HisStretch_Mode_Gray"] = "0";
                    this.camConfig["HisStretch_Mode_Binary"] = "1";
                    this.camConfig["HisStretch_Mode"] = "0";
                    this.camConfig["HisStretch_StaticLow"] = "0";
                    this.camConfig["HisStretch_StaticHigh"] = "255";
                    this.camConfig["HisStretch_DynamicLow"] = "0.003";
                    this.camConfig["HisStretch_DynamicHigh"] = "0";
                    break;
                // Only the perspective keys change for this type, so all other defaults are kept.
                case "1a3c:8300":
                    this.camConfig["PerspectiveEnable"] = "1";
                    this.camConfig["PerspectivePoint1"] = "0.215,0.005";
                    this.camConfig["PerspectivePoint2"] = "0.904,0.187";
                    this.camConfig["PerspectivePoint3"] = "0.902,0.869";
                    this.camConfig["PerspectivePoint4"] = "0.197,1.00";
                    break;
                case "2c01":
                    this.camConfig["Enhance"] = "1";
                    this.camConfig["Hue"] = "0";
                    this.camConfig["Saturation"] = "83";
                    this.camConfig["Contrast"] = "1.20";
                    this.camConfig["Gamma"] = "1.00";
                    this.camConfig["Sharp"] = "2";
                    this.camConfig["SharpScale"] = "0.15";
                    this.camConfig["SharpStill"] = "2";
                    this.camConfig["SharpStill_Color"] = "2";
                    this.camConfig["SharpStill_Gray"] = "3";
                    this.camConfig["SharpStill_Binary"] = "3";
                    this.camConfig["SharpScaleStill"] = "0.16";
                    this.camConfig["SharpScaleStill_Color"] = "0.16";
                    this.camConfig["SharpScaleStill_Gray"] = "0.1";
                    this.camConfig["SharpScaleStill_Binary"] = "0.1";
                    this.camConfig["Smooth"] = "0";
                    this.camConfig["SmoothSigma"] = "0.00";
                    this.camConfig["SmoothStill"] = "1";
                    this.camConfig["SmoothSigmaStill"] = "0.25";
                    this.camConfig["Median"] = "1";
                    this.camConfig["MedianStillEnable"] = "0";
                    this.camConfig["MedianStill"] = "1";
                    this.camConfig["ThresholdL"] = "50";
                    this.camConfig["ThresholdH"] = "200";
                    this.camConfig["ShadowX"] = "25";
                    this.camConfig["ShadowY"] = "25";
                    this.camConfig["ClenRate"] = "0.90";
                    break;
                // Same as the 1a3c:010d block below except SharpScaleStill_Color, which is "0.5"
                // here and "0.15" there.
                case "1a3c:0140":
                    this.camConfig["Enhance"] = "1";
                    this.camConfig["Saturation"] = "84";
                    this.camConfig["Contrast"] = "1.23";
                    this.camConfig["Gamma"] = "1.00";
                    this.camConfig["Sharp"] = "2";
                    this.camConfig["SharpScale"] = "0.15";
                    this.camConfig["SharpStill"] = "2";
                    this.camConfig["SharpStill_Color"] = "2";
                    this.camConfig["SharpStill_Gray"] = "0";
                    this.camConfig["SharpStill_Binary"] = "2";
                    this.camConfig["SharpScaleStill"] = "0.5";
                    this.camConfig["SharpScaleStill_Color"] = "0.5";
                    this.camConfig["SharpScaleStill_Gray"] = "0.5";
                    this.camConfig["SharpScaleStill_Binary"] = "0.5";
                    this.camConfig["SmoothStill"] = "1";
                    this.camConfig["ClenRate"] = "0.90";
                    break;
                case "1a3c:010d":
                    this.camConfig["Enhance"] = "1";
                    this.camConfig["Saturation"] = "84";
                    this.camConfig["Contrast"] = "1.23";
                    this.camConfig["Gamma"] = "1.00";
                    this.camConfig["Sharp"] = "2";
                    this.camConfig["SharpScale"] = "0.15";
                    this.camConfig["SharpStill"] = "2";
                    this.camConfig["SharpStill_Color"] = "2";
                    this.camConfig["SharpStill_Gray"] = "0";
                    this.camConfig["SharpStill_Binary"] = "2";
                    this.camConfig["SharpScaleStill"] = "0.5";
                    this.camConfig["SharpScaleStill_Color"] = "0.15";
                    this.camConfig["SharpScaleStill_Gray"] = "0.5";
                    this.camConfig["SharpScaleStill_Binary"] = "0.5";
                    this.camConfig["SmoothStill"] = "1";
                    this.camConfig["ClenRate"] = "0.90";
                    break;
                // ColorCorrection "1" makes LoadCamConfig enable correction with the matrix that
                // SetColorCorrectionMatrix sends for this same type.
                case "5642":
                    this.camConfig["Enhance"] = "1";
                    this.camConfig["ColorCorrection"] = "1";
                    this.camConfig["SharpScale"] = "0.1";
                    this.camConfig["SharpScaleStill"] = "0.1";
                    this.camConfig["Contrast"] = "1.17";
                    this.camConfig["ClenRate"] = "0.83";
                    break;
            }
        }

        /// <summary>
        /// Builds a 12-value matrix for the camera type and always sends it. In every case entries
        /// 3, 7 and 11 are zero. For types without a case, such as 1a3c:8300 or 1a3c:0140, the
        /// array keeps its default zeros and those are sent. The 1a3c:2330 and 1a3c:233a blocks
        /// hold identical numbers.
        /// </summary>
        private void SetColorCorrectionMatrix(string camType)
        {
            float[] matrixCC = new float[12];
            switch (camType)
            {
                case "1a3c:2330":
                    matrixCC[0] = 1.884f;
                    matrixCC[1] = -1.143f;
                    matrixCC[2] = 0.261f;
                    matrixCC[3] = 0.0f;
                    matrixCC[4] = 0.142f;
                    matrixCC[5] = 1.016f;
                    matrixCC[6] = -0.104f;
                    matrixCC[7] = 0.0f;
                    matrixCC[8] = 0.03f;
                    matrixCC[9] = -0.783f;
                    matrixCC[10] = 1.868f;
                    matrixCC[11] = 0.0f;
                    break;
                case "1a3c:233a":
                    matrixCC[0] = 1.884f;
                    matrixCC[1] = -1.143f;
                    matrixCC[2] = 0.261f;
                    matrixCC[3] = 0.0f;
                    matrixCC[4] = 0.142f;
                    matrixCC[5] = 1.016f;
                    matrixCC[6] = -0.104f;
                    matrixCC[7] = 0.0f;
                    matrixCC[8] = 0.03f;
                    matrixCC[9] = -0.783f;
                    matrixCC[10] = 1.868f;
                    matrixCC[11] = 0.0f;
                    break;
                case "2c01":
                    matrixCC[0] = 1.891f;
                    matrixCC[1] = -1.018f;
                    matrixCC[2] = 0.267f;
                    matrixCC[3] = 0.0f;
                    matrixCC[4] = -0.205f;
                    matrixCC[5] = 1.251f;
                    matrixCC[6] = 0.084f;
                    matrixCC[7] = 0.0f;
                    matrixCC[8] = 0.165f;
                    matrixCC[9] = -1.002f;
                    matrixCC[10] = 1.939f;
                    matrixCC[11] = 0.0f;
                    break;
                case "5642":
                    matrixCC[0] = 1.153f;
                    matrixCC[1] = -0.49f;
                    matrixCC[2] = 0.171f;
                    matrixCC[3] = 0.0f;
                    matrixCC[4] = 0.097f;
                    matrixCC[5] = 0.746f;
                    matrixCC[6] = 0.034f;
                    matrixCC[7] = 0.0f;
                    matrixCC[8] = -0.013f;
                    matrixCC[9] = -0.385f;
                    matrixCC[10] = 1.328f;
                    matrixCC[11] = 0.0f;
                    break;
            }

            LightDXDLL.AD_SetColorCorrectionMatrix(this.hldxPtr, matrixCC);
        }

        /// <summary>
        /// Does nothing unless the device is NICapUSB. All ten values are read before any key is
        /// written, so a throw while reading leaves the store unchanged. The empty catch hides any
        /// failure.
        /// </summary>
        private void LoadNICapParameter()
        {
            if (this.videoProperty.deviceType != VideoProperty.DeviceType.NICapUSB)
                return;
            try
            {
                int contrast = LightDXDLL.GetContrast(this.hldxPtr);
                int aecLevel = LightDXDLL.GetAECLevel(this.hldxPtr);
                int sharpness = LightDXDLL.GetSharpnessLevel(this.hldxPtr);
                int denoise = LightDXDLL.GetDeNoiseLevel(this.hldxPtr);
                int brightness = LightDXDLL.GetBrightness(this.hldxPtr);
                int saturation = LightDXDLL.GetSaturation(this.hldxPtr);
                bool aec = LightDXDLL.GetAEC(this.hldxPtr);
                bool agc = LightDXDLL.GetAGC(this.hldxPtr);
                int exposure = LightDXDLL.GetExposure(this.hldxPtr);
                double gain = LightDXDLL.GetGain(this.hldxPtr);
                this.camConfig["NICAP_Contrast"] = contrast.ToString();
                this.camConfig["NICAP_AECLevel"] = aecLevel.ToString();
                this.camConfig["NICAP_Sharpness"] = sharpness.ToString();
                this.camConfig["NICAP_Denoise"] = denoise.ToString();
                this.camConfig["NICAP_Brightness"] = brightness.ToString();
                this.camConfig["NICAP_Saturation"] = saturation.ToString();
                // Flags are stored as "1" or "0", which SetNICapParameter reads back as anything
                // other than "0" meaning on.
                this.camConfig["NICAP_AEC"] = aec ? "1" : "0";
                this.camConfig["NICAP_AGC"] = agc ? "1" : "0";
                this.camConfig["NICAP_Exposure"] = exposure.ToString();
                // Gain keeps two decimals in invariant format, for example 3.456 becomes "3.46",
                // which SetNICapParameter parses with the invariant culture.
                this.camConfig["NICAP_Gain"] = gain.ToString("0.00", CultureInfo.InvariantCulture);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes each non-empty NICAP_ key to the device, with no device-type check. Empty keys
        /// leave that device setting alone. The first failing conversion or call silently stops
        /// every write after it.
        /// </summary>
        private void SetNICapParameter()
        {
            try
            {
                if (!string.IsNullOrEmpty(this.camConfig["NICAP_Contrast"]))
                {
                    int num = Convert.ToInt16(this.camConfig["NICAP_Contrast"]);
                    LightDXDLL.SetContrast(this.hldxPtr, num);
                }

                if (!string.IsNullOrEmpty(this.camConfig["NICAP_Sharpness"]))
                {
                    int num = Convert.ToInt16(this.camConfig["NICAP_Sharpness"]);
                    LightDXDLL.SetSharpnessLevel(this.hldxPtr, num);
                }

                if (!string.IsNullOrEmpty(this.camConfig["NICAP_Denoise"]))
                {
                    int num = Convert.ToInt16(this.camConfig["NICAP_Denoise"]);
                    LightDXDLL.SetDeNoiseLevel(this.hldxPtr, num);
                }

                if (!string.IsNullOrEmpty(this.camConfig["NICAP_Brightness"]))
                {
                    int num = Convert.ToInt16(this.camConfig["NICAP_Brightness"]);
                    LightDXDLL.SetBrightness(this.hldxPtr, num);
                }

                if (!string.IsNullOrEmpty(this.camConfig["NICAP_Saturation"]))
                {
                    int num = Convert.ToInt16(this.camConfig["NICAP_Saturation"]);
                    LightDXDLL.SetSaturation(this.hldxPtr, num);
                }

                // AEC and AGC are set before exposure and gain because the branches below ask the
                // device for its current AEC and AGC state.
                if (!string.IsNullOrEmpty(this.camConfig["NICAP_AEC"]))
                {
                    // Any non-empty value other than "0" turns the feature on, so "1" and "true"
                    // both enable it.
                    bool flag = this.camConfig["NICAP_AEC"] != "0";
                    LightDXDLL.SetAEC(this.hldxPtr, flag);
                }

                if (!string.IsNullOrEmpty(this.camConfig["NICAP_AGC"]))
                {
                    bool flag = this.camConfig["NICAP_AGC"] != "0";
                    LightDXDLL.SetAGC(this.hldxPtr, flag);
                }

                // With auto exposure off, the stored manual exposure is applied. With it on, the
                // stored AEC level is applied instead and NICAP_Exposure is ignored.
                if (!LightDXDLL.GetAEC(this.hldxPtr))
                {
                    if (!string.IsNullOrEmpty(this.camConfig["NICAP_Exposure"]))
                    {
                        int num = Convert.ToInt16(this.camConfig["NICAP_Exposure"]);
                        LightDXDLL.SetExposure(this.hldxPtr, num);
                    }
                }
                else if (!string.IsNullOrEmpty(this.camConfig["NICAP_AECLevel"]))
                {
                    int num = Convert.ToInt16(this.camConfig["NICAP_AECLevel"]);
                    LightDXDLL.SetAECLevel(this.hldxPtr, num);
                }

                // Gain is written only when the device reports AGC off, so a stored gain is
                // skipped while automatic gain is active.
                if (!string.IsNullOrEmpty(this.camConfig["NICAP_Gain"]) && !LightDXDLL.GetAGC(this.hldxPtr))
                {
                    double num = Convert.ToDouble(this.camConfig["NICAP_Gain"], CultureInfo.InvariantCulture);
                    LightDXDLL.SetGain(this.hldxPtr, num);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sends live enhancement values together with the current lookup table. Color-space
        /// enhancement is switched on or off with the same enhance flag.
        /// </summary>
        private void SetImageEnhance(bool enhance, int hue, int saturation, float contrast, int gain, float gamma,
            int sharp, float sharpScale, int smooth, float smoothSigma)
        {
            LightDXDLL.AD_SetImageEnhance(this.hldxPtr, enhance, hue, saturation, contrast, gain, gamma, sharp,
                sharpScale, smooth, smoothSigma, this.videoProperty.lookupTable);
            LightDXDLL.AD_SetEnableColorSpaceEnhancement(this.hldxPtr, enhance, 2);
        }

        /// <summary>
        /// Sets up the overlay window: fitMode 1 selects FIT and any other value selects
        /// FIT_TO_CANAVS. Region changes made on the canvas are routed to UpdateRoi. The canvas is
        /// sized from borderHost and positioned by UpdateMaskLocation. It is shown, and winScanBook
        /// given it as owner, only when this window is already visible.
        /// </summary>
        private void InitialWinCanvas()
        {
            winCanvas.fitMode = this.videoProperty.fitMode == 1 ? LightDXDLL.fitMode.FIT : LightDXDLL.fitMode.FIT_TO_CANAVS;
            // Installs UpdateRoi as the callback the canvas uses to report a new mask rectangle.
            winCanvas.UpdateMask = new WinCanvas.UpdateRoi(this.UpdateRoi);
            // Later size changes of the host border are handled by borderMask_SizeChanged. The
            // size copied below is ActualWidth/ActualHeight, which WPF leaves at 0 until the first
            // layout pass.
            this.borderHost.SizeChanged += new SizeChangedEventHandler(this.borderMask_SizeChanged);
            winCanvas.Width = this.borderHost.ActualWidth;
            winCanvas.Height = this.borderHost.ActualHeight;
            this.UpdateMaskLocation();
            // Window state, move and visibility handlers are attached so the separate canvas
            // window can follow this one.
            this.StateChanged += new EventHandler(this.Window_StateChanged);
            this.LocationChanged += new EventHandler(this.Window_LocationChanged);
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.Window_IsVisibleChanged);
            winCanvas.SetHandle(this.hldxPtr);
            winCanvas.Owner = this;
            if (this.IsVisible)
            {
                winCanvas.Show();
                this.winScanBook.Owner = winCanvas;
            }

            winCanvas.BrushColor1 = this.brush1.Color;
            winCanvas.BrushColor2 = this.brush2.Color;
            winCanvas.DrawLength = 3.0;
        }

        /// <summary>
        /// Moves the canvas over borderHost. PointToScreen gives device pixels, and dividing by
        /// sDPI_x and sDPI_y converts them back. For example, 300 with a factor of 1.5 gives 200.
        /// The early return skips PointToScreen while the window is hidden, since WPF needs the
        /// element to be shown for it.
        /// </summary>
        public void UpdateMaskLocation()
        {
            if (!this.IsVisible)
                return;
            this.pHost.Location = this.borderHost.PointToScreen(new Point());
            this.pHost.X /= this.sDPI_x;
            this.pHost.Y /= this.sDPI_y;
            winCanvas.SetPosition(this.pHost.Location);
        }

        /// <summary>
        /// Uses the opposite conversion to UpdateMaskLocation, multiplying by the sDPI factors and
        /// truncating. For example, 401.7 × 1.25 = 502.125 gives 502. UpdateLayout runs first so
        /// RenderSize includes any pending layout change.
        /// </summary>
        private void UpdateFormSize()
        {
            this.borderHost.UpdateLayout();
            this.winForm.Width = (int)(this.borderHost.RenderSize.Width * this.sDPI_x);
            this.winForm.Height = (int)(this.borderHost.RenderSize.Height * this.sDPI_y);
        }

        /// <summary>
        /// Receives a rectangle in 0..1 frame units and stores it unchanged in videoProperty.Mask.
        /// Rect is a value type, so the mirroring below changes only the local copy that is sent to
        /// the library.
        /// </summary>
        private void UpdateRoi(Rect rectRoi)
        {
            this.videoProperty.Mask = rectRoi;
            Rect Mask = this.videoProperty.Mask;
            switch (this.videoProperty.mirror)
            {
                case VideoProperty.FlipMode.None:
                    break;
                // With an even rotation index, a horizontal flip mirrors X: X 0.1 and Width 0.3
                // become 1 − 0.1 − 0.3 = 0.6. With an odd index the image axes are swapped, so the
                // same flip mirrors Y instead.
                case VideoProperty.FlipMode.Horizontal:
                    if (this.videoProperty.nRotateIndex % 2 == 0)
                    {
                        Mask.X = 1.0 - Mask.X - Mask.Width;
                        break;
                    }

                    Mask.Y = 1.0 - Mask.Y - Mask.Height;
                    break;
                case VideoProperty.FlipMode.Vertical:
                    if (this.videoProperty.nRotateIndex % 2 == 0)
                    {
                        Mask.Y = 1.0 - Mask.Y - Mask.Height;
                        break;
                    }

                    Mask.X = 1.0 - Mask.X - Mask.Width;
                    break;
                // Flipping both ways mirrors both axes, whatever the rotation index.
                case VideoProperty.FlipMode.Both:
                    Mask.X = 1.0 - Mask.X - Mask.Width;
                    Mask.Y = 1.0 - Mask.Y - Mask.Height;
                    break;
            }

            // Clamps the rectangle to the frame. X −0.2 with Width 0.5 becomes X 0 with Width 0.3.
            // A rectangle entirely outside the frame is replaced by the whole frame.
            if (Mask.IntersectsWith(new Rect(0.0, 0.0, 1.0, 1.0)))
            {
                Mask.Intersect(new Rect(0.0, 0.0, 1.0, 1.0));
            }
            else
            {
                Mask = new Rect(0.0, 0.0, 1.0, 1.0);
            }

            // The Briefing layout sends the region as an annotation ROI. Other layouts send it as
            // a mask rectangle with fixed extra arguments.
            if (App.Version == (byte)layoutVersion.Briefing)
                LightDXDLL.AD_ANNOTATE_SetROIFloat(this.hldxPtr, (float)Mask.Left,
                    (float)Mask.Top,
                    (float)Mask.Right,
                    (float)Mask.Bottom, 0.0f);
            else
                LightDXDLL.AD_SetMaskRect(this.hldxPtr, Mask.Left, Mask.Top, Mask.Right, Mask.Bottom,
                    6566400, 0.8);
        }

        /// <summary>
        /// Updates the canvas's own mask first, then applies the same ratio rectangle through
        /// UpdateRoi, so the canvas and the library agree.
        /// </summary>
        private void SetRoi(Rect roi)
        {
            winCanvas.SetMaskRatio(roi);
            this.UpdateRoi(roi);
        }

        /// <summary>
        /// A scale of 1 or less keeps the configured fit mode, and any larger scale sets fit mode
        /// 0. The canvas is then given the scale and resized.
        /// </summary>
        private void SetScaling()
        {
            LightDXDLL.AD_ANNOTATE_SetScaling(this.hldxPtr, this.videoProperty.Scale, this.videoProperty.Scale);
            if (this.videoProperty.Scale <= 1.0)
            {
                LightDXDLL.AD_ANNOTATE_SetFitMode(this.hldxPtr, this.videoProperty.fitMode == 1 ? LightDXDLL.fitMode.FIT : LightDXDLL.fitMode.FIT_TO_CANAVS);
            }
            else
            {
                LightDXDLL.AD_ANNOTATE_SetFitMode(this.hldxPtr, 0);
            }

            winCanvas.Scaling = this.videoProperty.Scale;
            winCanvas.UpdateSize();
        }

        /// <summary>
        /// Differs from SetScaling in two ways: only a scale of exactly 1.0 keeps the configured
        /// fit mode, so 0.5 gets fit mode 0 here, and the canvas is resized through UpdateSizeMask.
        /// </summary>
        private void SetScalingMask()
        {
            LightDXDLL.AD_ANNOTATE_SetScaling(this.hldxPtr, this.videoProperty.Scale, this.videoProperty.Scale);
            if (this.videoProperty.Scale == 1.0)
            {
                LightDXDLL.AD_ANNOTATE_SetFitMode(this.hldxPtr, this.videoProperty.fitMode == 1 ? LightDXDLL.fitMode.FIT : LightDXDLL.fitMode.FIT_TO_CANAVS);
            }
            else
            {
                LightDXDLL.AD_ANNOTATE_SetFitMode(this.hldxPtr, 0);
            }

            winCanvas.Scaling = this.videoProperty.Scale;
            winCanvas.UpdateSizeMask();
        }

        /// <summary>
        /// Does nothing without a camera. For 0° or 180° the video size is passed as it is. For
        /// other angles width and height are swapped, so 1920×1080 at 90° gives (1080, 1920).
        /// </summary>
        public void UpdateSrcRect()
        {
            if (!this.hasCam)
                return;
            winCanvas.SetSrcRect(this.videoProperty.VideoSrc.Size);
            if (this.videoProperty.rotateAngle == 0.0 || this.videoProperty.rotateAngle == 180.0)
            {
                winCanvas.SetSrcRect(this.videoProperty.VideoSrc.Size);
            }
            else
            {
                winCanvas.SetSrcRect(this.videoProperty.VideoSrc.Height, this.videoProperty.VideoSrc.Width);
            }
        }
    }
}
