/*
 * Holds one camera's image settings as public mutable fields plus a few derived values. Depth
 * comes from colorMode, nRotateIndex from rotateAngle and mirror, and GetResolution from the field
 * of view in centimetres and dpi. SetFOV and SetVideoSize both recompute srcDpi, so the result is
 * the same whichever is called last. The control-mode helpers only combine the values they are
 * given and do not read or write adMode.
 */
using System;
using System.Windows;

namespace PelroLor
{
    /// <summary>
    /// 一台攝影機的影像設定: 視野 (fov, 公分), 來源大小, dpi, 旋轉/鏡像, 遮罩與 LightDX 參數
    /// </summary>
    public class VideoProperty
    {
        /// <summary>
        /// videoTrigger spans two bits, 0x02 and 0x04. Enabling it sets both, and
        /// GetAdCamCtrlModeEnable reports it only when both are set.
        /// </summary>
        [Flags]
        public enum AdCamCtrlMode
        {
            agc = 0x01,             // AD_SetAdvancedCamCtrlMode01TargetRange
            videoTrigger = 0x06,    // AD_SetAdvancedCamCtrlMode02Param, AD_SetAdvancedCamCtrlMode04Param
            dynamicStretch = 0x08   // AD_SetAdvancedCamCtrlMode08Param
        }

        public enum DeviceType
        {
            NICap,
            NICapUSB,
            DirectShow,
            SelectDirectShow,
            Native
        }

        /// <summary>
        /// mirror 的位元: 1 水平, 2 垂直
        /// </summary>
        public static class FlipMode
        {
            public const int None = 0;
            public const int Horizontal = 1;
            public const int Vertical = 2;
            public const int Both = 3;
        }

        /// <summary>
        /// A zero or negative size means no field of view is set, and GetResolution then falls back
        /// to the source size.
        /// </summary>
        public Size fov = new Size(0, 0);
        public Point[] pointsPerspective = { new Point(0, 0), new Point(1, 0), new Point(1, 1), new Point(0, 1) };
        public AdCamCtrlMode adMode;
        public DeviceType deviceType = DeviceType.DirectShow;
        public int colorMode = 0;
        public double rotateAngle = 0;
        public double dpi = 0;
        public double srcDpi = 0;
        public double Scale = 1;
        public string pID = string.Empty;
        public string vID = string.Empty;
        public string camType = string.Empty;
        public int mirror = FlipMode.None;
        public int JpgQuality = 90;
        public int resIndex = 0;
        public int camIndex = 0;
        public int pipes = 1;
        public int dpiMode = 0;
        public int fitMode = 0;
        public Rect Mask = new Rect(0, 0, 1, 1);
        public Rect VideoSrc = new Rect(0, 0, 0, 0);
        public byte[] lookupTable = new byte[256];

        public short lightDX_DebugMode = 0;
        public short ad01_lowVal = 150;
        public short ad01_HighVal = 230;
        public short ad02_CellsPerSide;
        public short ad02_ChangeLow;
        public short ad02_ChangeHigh;
        public short ad04_MinSitllRunLen;
        public short ad04_MiniMotionRunLen;
        public short ad04_TriggerHint;
        public short ad04_DiffMethod;
        public short ad04_UpperPercentMean;
        public short ad04_FirstStillExtra;

        /// <summary>
        /// 存檔的位元深度, 依 colorMode: 0 彩色 24, 1 灰階 8, 2 黑白 1
        /// </summary>
        public int Depth
        {
            get { return (colorMode == 2) ? 1 : (colorMode == 1) ? 8 : 24; }
        }

        /// <summary>
        /// rotateAngle 與 mirror 的旋轉翻轉編號 (同 System.Drawing.RotateFlipType): 0-3 旋轉 0/90/180/270, 4-7 旋轉後水平翻轉;
        /// 垂直翻轉 = 多轉 180 再水平翻轉, 兩向翻轉 = 轉 180
        /// </summary>
        public int nRotateIndex
        {
            get
            {
                // rotateAngle is truncated to an int and divided by 90, so 45 counts as 0.
                // Example: 90 degrees with Vertical gives turn 1 + 2 = 3 and flip 4, so the result
                // is 7. With Both, turn is 3 and flip 0, so the result is 3.
                int turn = (int)rotateAngle / 90 + (((mirror & FlipMode.Vertical) != 0) ? 2 : 0);
                int flip = (mirror == FlipMode.Horizontal || mirror == FlipMode.Vertical) ? 4 : 0;
                return turn % 4 + flip;
            }
        }

        /// <summary>
        /// 影像在目前 dpi 下的大小; 未設視野時為來源大小
        /// </summary>
        public Size GetResolution()
        {
            // If any of the three is not positive, the source size is returned unchanged.
            if (fov.Width <= 0 || fov.Height <= 0 || dpi <= 0)
            {
                return VideoSrc.Size;
            }
            // Centimetres to inches, then times dpi, without rounding. Example: 21 cm at 300 dpi
            // gives 21 / 2.54 * 300 ≈ 2480.3.
            return new Size(fov.Width / 2.54 * dpi, fov.Height / 2.54 * dpi);
        }

        public double GetVideoSrcRatioHW()
        {
            // Height over width. It falls back to 1 while no source width is set, which avoids
            // dividing by zero.
            return (VideoSrc.Width > 0) ? VideoSrc.Height / VideoSrc.Width : 1;
        }

        /// <summary>
        /// 設定視野 (公分), 並由來源寬度算出來源 dpi
        /// </summary>
        public void SetFOV(double width, double height)
        {
            fov.Width = width;
            fov.Height = height;
            UpdateSrcDpi();
        }

        public void SetVideoSize(double width, double height)
        {
            VideoSrc = new Rect(0, 0, width, height);
            UpdateSrcDpi();
        }

        /// <summary>
        /// 來源 dpi = 來源寬度 / 視野寬度 (公分) * 2.54
        /// </summary>
        private void UpdateSrcDpi()
        {
            if (fov.Width > 0)
            {
                // Example: a source 1920 wide with a 32 cm field gives 1920 / 32 * 2.54 = 152.4,
                // floored to 152. With no field width, srcDpi keeps its previous value.
                srcDpi = Math.Floor(VideoSrc.Width / fov.Width * 2.54);
            }
        }

        public AdCamCtrlMode SetAdCamCtrlMode(AdCamCtrlMode current, AdCamCtrlMode flag, bool on)
        {
            return on ? (current | flag) : (current & ~flag);
        }

        public bool GetAdCamCtrlModeEnable(AdCamCtrlMode current, AdCamCtrlMode flag)
        {
            // True only when every bit of flag is set.
            return (current & flag) == flag;
        }
    }
}
