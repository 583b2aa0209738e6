/*
 * Loads and saves the program's INI settings and keeps them in static fields for the rest of the
 * program. OnStartup calls LoadINI. LoadINI fills ConfigMain with defaults, lets IniTool.LoadIni
 * read the [Main] section, and derives Version, CustomVersion, FuncEnable, VersionName and
 * MainFolder from it. It then builds one ScanConfig per device with AddCam and reads that device's
 * camera section into it. SaveINI writes the same sections back from the current static state. FTP
 * passwords are stored as Base64 text of DPAPI data for the current Windows user.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;

namespace PelroLor
{
    public enum customVersion : byte
    {
        Standard = 0,
        ACE = 1,
        brivevo = 2
    }

    public enum layoutVersion : byte
    {
        Layout1 = 0,
        Layout2 = 1,
        Layout3 = 2,
        Briefing = 3
    }

    /// <summary>
    /// 一台攝影機的設定 (INI 的一節)
    /// </summary>
    public class ScanConfig : Dictionary<string, string>
    {
    }

    /// <summary>
    /// App.xaml: 程式的起點, 主 INI 的設定
    /// </summary>
    public partial class App : Application
    {
        private const string SECTION_MAIN = "Main";
        /// <summary>
        /// Camera sections are numbered from zero, so the first camera is read from and written to
        /// [Cam0] even though AddCam names it Cam1.
        /// </summary>
        private const string SECTION_CAM = "Cam{0}";

        public static Dictionary<string, string> ConfigMain = new Dictionary<string, string>();
        public static List<ScanConfig> ConfigCam = new List<ScanConfig>();

        public static byte Version = 0;
        public static string VersionName = "PelroLor";
        public static byte CustomVersion = 0;
        public static bool[] FuncEnable = new bool[15];
        public static string lang = CultureInfo.CurrentUICulture.Name;
        public static double uiScale = 1;
        public static string startupPath = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// The INI is kept under the user's local application data folder in a PelroLor subfolder,
        /// not beside the program.
        /// </summary>
        public static string iniFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PelroLor");
        public static string iniPath = "PelroLor.ini";

        public static string MainFolder { get; set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Settings are loaded before base.OnStartup raises the Startup event, so handlers of
            // that event already see them.
            LoadINI();
            base.OnStartup(e);
        }

        private static void LoadINI()
        {
            string file = Path.Combine(iniFolder, iniPath);

            // Defaults go in before IniTool.LoadIni gets the dictionary, because the indexer
            // lookups below need each key present. The default Path is a Snapshot folder at the
            // root of the program's drive, for example C:\Snapshot for a program under C:\Program
            // Files.
            ConfigMain = new Dictionary<string, string>
            {
                { "NumOfDevice", "0" }, { "UiScale", "1" }, { "StartCam", "0" },
                { "Path", Path.Combine(Path.GetPathRoot(startupPath), "Snapshot") }, { "LayoutMode", "0" },
                { "Top", "0" }, { "Left", "0" }, { "NICapUsbName", "" }, { "ViewerHeight", "0" }, { "ViewerWidth", "0" },
                { "DpiMode", "0" }, { "Version", "0" }, { "CustomVersion", "0" }, { "FuncEnable", "111111111111101" }
            };
            IniTool.LoadIni(SECTION_MAIN, ConfigMain, file);

            Version = Convert.ToByte(ConfigMain["Version"]);
            CustomVersion = Convert.ToByte(ConfigMain["CustomVersion"]);
            string func = ConfigMain["FuncEnable"];
            for (int i = 0; i < FuncEnable.Length; i++)
            {
                // A missing character or any character other than '1' turns the flag off. For
                // example, "101" gives true, false, true and leaves the other twelve flags false.
                // Characters past the fifteenth are ignored.
                FuncEnable[i] = i < func.Length && func[i] == '1';
            }
            VersionName = (Version == (byte)layoutVersion.Briefing) ? "PelroLor Briefing" : "PelroLor";
            MainFolder = ConfigMain["Path"];

            ConfigCam = new List<ScanConfig>();
            // A count of zero or less leaves ConfigCam empty.
            int count = Convert.ToInt16(ConfigMain["NumOfDevice"]);
            for (int i = 0; i < count; i++)
            {
                // AddCam appends to the list reset just above, so ConfigCam[i] is the entry it has
                // just created, and section i is then loaded into it.
                AddCam();
                IniTool.LoadIni(string.Format(SECTION_CAM, i), ConfigCam[i], file);
            }
        }

        public static void SaveINI()
        {
            string file = Path.Combine(iniFolder, iniPath);
            IniTool.SaveINI(SECTION_MAIN, ConfigMain, file);
            // Each camera is written under its list index, so the order of ConfigCam decides which
            // section holds which camera.
            for (int i = 0; i < ConfigCam.Count; i++)
            {
                IniTool.SaveINI(string.Format(SECTION_CAM, i), ConfigCam[i], file);
            }
        }

        public static void AddCam()
        {
            ScanConfig config = new ScanConfig();
            foreach (string key in new[] { "DeviceName", "PID", "VID", "SmartGrabPara", "FtpUrl", "FtpDirectory",
                "FtpWord", "FtpAccount", "FtpIp", "BookFolder", "WMarkTxtContent", "WMarkTxtColor", "WMarkTxtFont", "WMarkImgPath",
                "WMarkFormatIndex", "WMarkTxtOpacity", "WMarkTxtSize", "WMarkImgOpacity", "WMarkImgW", "WMarkImgH", "WMarkAlignment" })
            {
                config[key] = string.Empty;
            }
            foreach (string key in new[] { "CamIndex", "DebugMode", "FitMode", "RotateAngle", "Mirror", "ColorMode", "MergingVertical",
                "MergeChecked", "Deskew", "DeskewMethod", "MultiDeskew", "MultiDeskewMethod", "Negative", "Recognition",
                "FtpChecked", "FtpUrlType", "GrabFunc", "BookPDFChecked", "BookCorrectCurve", "BookMode", "BookPage", "ImageFormat",
                "MarkEnable", "WMarkType", "WMarkTxtBold", "WMarkTxtItalic", "ResolutionIndex", "Height", "Width" })
            {
                config[key] = "0";
            }
            // Count is read before the Add below, so the first camera is named Cam1, the second
            // Cam2.
            config["Name"] = string.Format("Cam{0}", ConfigCam.Count + 1);
            config["DeviceType"] = "DirectShow";
            config["OCRLang"] = "-1";
            config["Pipes"] = "1";
            config["ClientImagePath"] = config["Name"];
            config["SaveName"] = "IMG";
            config["SaveDigital"] = "4";
            config["GrabIntervalTimer"] = "5";
            config["GrabIntervalSmart"] = "3";
            config["BookRemoveFinger"] = "1";
            config["BookRemoveLine"] = "1";
            config["BookLineWidth"] = "20";
            config["BookCCurveMode"] = "3";
            config["BookDist"] = "0.50";
            config["BookRed"] = "160";
            config["BookBlue"] = "110";
            config["BookRange"] = "30";
            ConfigCam.Add(config);
        }

        public static void RestartApp()
        {
            // A new instance of the entry program is started first, and then Environment.Exit ends
            // this one at once with code 0.
            System.Diagnostics.Process.Start(System.Reflection.Assembly.GetEntryAssembly().Location);
            Environment.Exit(0);
        }

        /// <summary>
        /// FTP 密碼: 以 Windows 使用者的資料保護 (DPAPI) 加密, 程式裡沒有金鑰
        /// </summary>
        public static string EncryptPassword(string text)
        {
            // Null is encrypted as an empty string. Only the same Windows user can decrypt the
            // result, and Base64 lets the bytes be stored as INI text.
            byte[] plain = Encoding.UTF8.GetBytes(text ?? string.Empty);
            return Convert.ToBase64String(ProtectedData.Protect(plain, null, DataProtectionScope.CurrentUser));
        }

        public static string DecryptPassword(string text)
        {
            // Empty or null text returns an empty password without calling DPAPI.
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            byte[] cipher = Convert.FromBase64String(text);
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(cipher, null, DataProtectionScope.CurrentUser));
        }
    }
}
