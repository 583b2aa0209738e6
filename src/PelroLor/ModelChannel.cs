/*
 * Holds the settings one capture channel exposes to a bound view: capture and color modes,
 * recognition type, feature switches, per-color-mode processing parameters, watermark text and
 * image options, and a book-mode sub-model. Each setter stores its field and then calls
 * OnPropertyChanged for itself and for the computed properties that read the same field, so
 * bindings re-read them. Several int fields each back a group of bool wrappers, which lets a view
 * bind radio-style checks to one shared index. A watermark image comes from a file picker or a
 * path, is loaded into a frozen bitmap, and its pixel size becomes the watermark size.
 */
using System;
using System.Windows.Media;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Diagnostics;
using HorizontalAlignment = System.Windows.HorizontalAlignment;

namespace PelroLor {

   /// <summary>
   /// Change notifications go through the inherited OnPropertyChanged, and each setter assigns its
   /// field first, so a listener always reads the new value.
   /// </summary>
   public class ModelChannel : ViewModelBase {

        // 打开水印图片的Dialog
        private OpenFileDialog openImgDialog;

        /// <summary>
        /// The picker is created once and reused for every watermark pick. All seven CmProp entries
        /// are filled and MBook is created, so neither starts out null.
        /// </summary>
        public ModelChannel() {
            openImgDialog = new OpenFileDialog();
            openImgDialog.Filter = "Image|*.bmp;*.jpg;*.jpeg;*.png;*.gif;*.tif;*.tiff";

            // A new array of a class type starts with every element null, so the loop below
            // creates an object for each slot.
            CmProp = new ColorModeProperty[7];
            for (int i = 0; i < CmProp.Length; i++) {
                CmProp[i] = new ColorModeProperty();
            }

            // 初始化书本模式下图片边处理 模式对象
            MBook = new ModelBook();
        }

        #region 通用属性

        /// <summary>
        /// UI界面是否能被操作.
        /// </summary>
        private bool isEnableUI = true;
        public bool IsEnableUI {
            get { return isEnableUI; }
            set {
                isEnableUI = value;
                OnPropertyChanged("IsEnableUI");
            }
        }

        /// <summary>
        /// UI界面是否能被打开.
        /// </summary>
        private bool isOpenUI = true;
        public bool IsOpenUI {
            get { return isOpenUI; }
            set {
                isOpenUI = value;
                OnPropertyChanged("IsOpenUI");
            }
        }

        /// <summary>
        /// 镜头是否能被打开.
        /// </summary>
        private bool isOpenCtrl = true;
        public bool IsOpenCtrl {
            get { return isOpenCtrl; }
            set {
                isOpenCtrl = value;
                OnPropertyChanged("IsOpenCtrl");
            }
        }

        /// <summary>
        /// 使用的采集模式. { Document=0,Briefing=3 }
        /// </summary>
        public int OpMode {
            // IsBriefing, IsDocument and IsBriefingAndPerspective are all computed from this
            // field, so each of their names is raised along with OpMode.
            get { return opMode; }
            set {
                opMode = value;
                OnPropertyChanged("OpMode");
                OnPropertyChanged("IsBriefing");
                OnPropertyChanged("IsDocument");
                OnPropertyChanged("IsBriefingAndPerspective");
            }
        }
        /// <summary>
        /// Starts at 0, so a new model reads as Document.
        /// </summary>
        private int opMode = 0;

        /// <summary>
        /// Setting false writes 0 rather than keeping any other mode. For example, with OpMode 3,
        /// IsBriefing = false gives OpMode 0, and IsDocument then reads true.
        /// </summary>
        public Boolean IsBriefing {
            get { return OpMode == 3; }
            set { OpMode = value ? 3 : 0; }
        }

        /// <summary>
        /// Mirror of IsBriefing: true writes 0 and false writes 3. Any OpMode other than 3, even 1
        /// or 2, reads as Document.
        /// </summary>
        public Boolean IsDocument {
            get { return OpMode != 3; }
            set { OpMode = value ? 0 : 3; }
        }

        /// <summary>
        /// 色彩模式 第一模式 (0='彩色',1='灰階',2='B/W文字')
        /// </summary>
        private int colorMode = 0;

        /// <summary>
        /// Each assignment resets ColorModeSub to a default for the new mode, so a custom sub value
        /// must be set after ColorMode, not before. The mapping is: 0 gives 1, 1 gives 5, and 2 or
        /// any other value (including the -1 the bool wrappers write) gives 0.
        /// </summary>
        public int ColorMode {
            get { return colorMode; }
            set {
                colorMode = value;
                switch (colorMode) {
                    case 2:
                    default:
                        ColorModeSub = 0;
                        break;
                    case 1:
                        ColorModeSub = 5;
                        break;
                    case 0:
                        ColorModeSub = 1;
                        break;
                }
                // The three IsColorModeN flags read colorMode directly, so they are raised here to
                // keep radio-style bindings in step.
                OnPropertyChanged("ColorMode");
                OnPropertyChanged("IsColorMode0");
                OnPropertyChanged("IsColorMode1");
                OnPropertyChanged("IsColorMode2");
            }
        }
        /// <summary>
        /// Unchecking writes -1, which none of the three flags match, so all of them read false and
        /// ColorModeSub falls to 0 through the default case.
        /// </summary>
        public Boolean IsColorMode0 {
            get { return colorMode == 0; }
            set { ColorMode = value ? 0 : -1; }
        }

        /// <summary>
        /// For example, true gives ColorMode 1, and the ColorMode setter then sets ColorModeSub to
        /// 5.
        /// </summary>
        public Boolean IsColorMode1 {
            get { return colorMode == 1; }
            set { ColorMode = value ? 1 : -1; }
        }

        public Boolean IsColorMode2 {
            get { return colorMode == 2; }
            set { ColorMode = value ? 2 : -1; }
        }

        private int colorModeSub = 0;   //  色彩模式 第二模式 b/w 的 threshold 値 0~255. 或 dynamic threshold 模式 (0~15).
        public int ColorModeSub {
            get { return colorModeSub; }
            set { colorModeSub = value; OnPropertyChanged("ColorModeSub"); }
        }
        // 对应 各色彩模式 的参数属性(功能：亮度、色度、饱和度、色相、锐利化、平滑化)
        public ColorModeProperty[] CmProp { get; set; }

        /// <summary>
        /// 是否多張歪斜檢測   Ture开启.
        /// </summary>
        private Boolean isMultiDeskewCheck;
        public Boolean IsMultiDeskewCheck {
            get { return isMultiDeskewCheck; }
            set { isMultiDeskewCheck = value; OnPropertyChanged("IsMultiDeskewCheck"); }
        }

        /// <summary>
        /// 是否合併  Ture开启.
        /// </summary>
        private Boolean isMergeCheck;
        public Boolean IsMergeCheck {
            get { return isMergeCheck; }
            set { isMergeCheck = value; OnPropertyChanged("IsMergeCheck"); }
        }

        /// <summary>
        /// 识别模式.   {None=0,Ocr=1,Barcode=2,Id=3}.
        /// </summary>
        private int recognitionType;
        /// <summary>
        /// The three checked flags are computed from this single field, so at most one of them
        /// reads true. They are raised together with it.
        /// </summary>
        public int RecognitionType {
            get { return recognitionType; }
            set {
                recognitionType = value;
                OnPropertyChanged("RecognitionType");
                OnPropertyChanged("IsOcrChecked");
                OnPropertyChanged("IsBarcodeChecked");
                OnPropertyChanged("IsIdChecked");
            }
        }

        /// <summary>
        /// Clearing any of these flags writes 0 whichever kind is current. For example, with
        /// RecognitionType 2, IsOcrChecked = false still resets it to 0, and IsBarcodeChecked then
        /// reads false.
        /// </summary>
        public Boolean IsOcrChecked {
            get { return recognitionType == 1; }
            set { RecognitionType = value ? 1 : 0; }
        }

        public Boolean IsBarcodeChecked {
            get { return recognitionType == 2; }
            set { RecognitionType = value ? 2 : 0; }
        }

        public Boolean IsIdChecked {
            get { return recognitionType == 3; }
            set { RecognitionType = value ? 3 : 0; }
        }

        // 355
        public Boolean FunResolution {
            get { return funResolution; }
            set {
                funResolution = value;
                OnPropertyChanged("FunResolution");
            }
        }
        /// <summary>
        /// Starts true, like funPerspective, while the other Fun fields start false.
        /// </summary>
        private bool funResolution = true;

        // 357
        public Boolean FunDoubleSnapshot {
            get { return funDoubleSnapshot; }
            set {
                funDoubleSnapshot = value;
                OnPropertyChanged("FunDoubleSnapshot");
            }
        }
        private Boolean funDoubleSnapshot;

        // 357
        public Boolean IsFunDsEnable {
            get { return isFunDsEnable; }
            set {
                isFunDsEnable = value;
                // Disabling also clears the check, so a switched-off option never stays checked.
                // Enabling leaves IsFunDsCheck as it was.
                if (!isFunDsEnable) {
                    IsFunDsCheck = false;       // default is false.
                }
                OnPropertyChanged("IsFunDsEnable");
            }
        }
        private Boolean isFunDsEnable;

        // 357
        public Boolean IsFunDsCheck {
            get { return isFunDsCheck; }
            set {
                isFunDsCheck = value;
                OnPropertyChanged("IsFunDsCheck");
            }
        }
        private Boolean isFunDsCheck;

        // 494
        public Boolean FunCAB {
            get { return funCAB; }
            set {
                funCAB = value;
                OnPropertyChanged("FunCAB");
            }
        }
        private Boolean funCAB;

        // 494
        public Boolean IsFunCabCheck {
            get { return isFunCabCheck; }
            set {
                isFunCabCheck = value;
                OnPropertyChanged("IsFunCabCheck");
            }
        }
        private Boolean isFunCabCheck;

        // 云馈预视 478
        public Boolean FunCustomView {
            get { return funCustomView; }
            set {
                funCustomView = value;
                OnPropertyChanged("FunCustomView");
            }
        }
        private Boolean funCustomView;

        // 云馈热键 478
        public Boolean FunCustomHotkey {
            get { return funCustomHotkey; }
            set {
                funCustomHotkey = value;
                OnPropertyChanged("FunCustomHotkey");
            }
        }
        private Boolean funCustomHotkey;

        // 480
        public Boolean FunAppendMac {
            get { return funAppendMac; }
            set {
                funAppendMac = value;
                OnPropertyChanged("FunAppendMac");
            }
        }
        private Boolean funAppendMac;

        // 487
        public Boolean FunPerspective {
            get { return funPerspective; }
            set {
                funPerspective = value;
                OnPropertyChanged("FunPerspective");
                // IsBriefingAndPerspective reads this field, so it is refreshed whenever the
                // switch changes.
                OnPropertyChanged("IsBriefingAndPerspective");
            }
        }
        private bool funPerspective = true;

        // 487 Help
        public Boolean IsBriefingAndPerspective {
            // Has no field and no setter and is recomputed on every read, which is why both OpMode
            // and FunPerspective raise its name. It is true only when the switch is on and OpMode
            // is 3.
            get {
                return funPerspective && IsBriefing;
            }
        }

        #endregion 通用属性



        #region 水印属性

        /// <summary>
        /// Date and time format strings offered for the watermark text. WMarkTxtSelectedFormat is
        /// an index into this array.
        /// </summary>
        private string[] wMarkTxtTimeFormatList = new String[] { "yyyy/MM/dd", "yyyy/MM/dd/ HH:mm", "yyyy/MM/dd/ hh:mm tt", "yyyy-MMM-dd" };
        public String[] WMarkTxtTimeFormatList {
            get { return wMarkTxtTimeFormatList; }
            set { wMarkTxtTimeFormatList = value; OnPropertyChanged("WMarkTxtTimeFormatList"); }
        }
        private int wMarkTxtSelectedFormat = 0;
        public int WMarkTxtSelectedFormat {
            get { return wMarkTxtSelectedFormat; }
            set {
                // WMarkTxtTimeFormat is derived from this index, so it is raised too. The index
                // must stay within the list, because the derived getter indexes the array
                // directly.
                wMarkTxtSelectedFormat = value;
                OnPropertyChanged("WMarkTxtSelectedFormat");
                OnPropertyChanged("WMarkTxtTimeFormat");
            }
        }

        /// <summary>
        /// The token ParseContent searches for. Its setter is private, so only this class can
        /// change the token.
        /// </summary>
        private string wMarkTimeMark = "@DateTimeNow";
        public string WMarkTimeMark {
            get { return wMarkTimeMark; }
            private set { wMarkTimeMark = value; OnPropertyChanged("WMarkTimeMark"); }
        }

        /// <summary>
        /// Watermark image size in pixels. 300 is only the default; SetWMarkImage overwrites both
        /// width and height with the loaded image's pixel size.
        /// </summary>
        private int wMarkImgW = 300;
        public int WMarkImgW {
            get { return wMarkImgW; }
            set { wMarkImgW = value; OnPropertyChanged("WMarkImgW"); }
        }

        private int wMarkImgH = 300;
        public int WMarkImgH {
            get { return wMarkImgH; }
            set { wMarkImgH = value; OnPropertyChanged("WMarkImgH"); }
        }

        /// <summary>
        /// A percentage from 0 to 100. Out-of-range input is clamped rather than rejected, e.g. 150
        /// stores 100 and -5 stores 0.
        /// </summary>
        private double wMarkImgOpacity = 50;
        public double WMarkImgOpacity {
            get { return wMarkImgOpacity; }
            set {
                if (value > 100)
                    wMarkImgOpacity = 100;
                else if (value < 0)
                    wMarkImgOpacity = 0;
                else wMarkImgOpacity = value;
                OnPropertyChanged("WMarkImgOpacity");
            }
        }

        private BitmapSource wMarkImg;
        /// <summary>
        /// Null until an image is loaded. For any non-text watermark type, HasWatermark treats null
        /// as having no watermark.
        /// </summary>
        public BitmapSource WMarkImg {
            get { return wMarkImg; }
            set { wMarkImg = value; OnPropertyChanged("WMarkImg"); }
        }

        private String wMarkImgPath;
        public String WMarkImgPath {
            get { return wMarkImgPath; }
            set { wMarkImgPath = value; OnPropertyChanged("WMarkImgPath"); }
        }

        /// <summary>
        /// The selected entry of the format list; for example, index 0 gives yyyy/MM/dd.
        /// </summary>
        public String WMarkTxtTimeFormat {
            get { return wMarkTxtTimeFormatList[wMarkTxtSelectedFormat]; }
        }

        /// <summary>
        /// The default text is the bare time token, so ParseContent of an untouched watermark
        /// yields only the formatted current time.
        /// </summary>
        private String wMarkTxtContent = "@DateTimeNow";
        public String WMarkTxtContent {
            get { return wMarkTxtContent; }
            set { wMarkTxtContent = value; OnPropertyChanged("WMarkTxtContent"); }
        }

        /// <summary>
        /// Uses the same 0 to 100 clamp as the image opacity. WMarkTxtFontColorWithOpacity depends
        /// on this value, so its name is raised as well.
        /// </summary>
        private double wMarkTxtOpacity = 50;
        public double WMarkTxtOpacity {
            get { return wMarkTxtOpacity; }
            set {
                if (value > 100)
                    wMarkTxtOpacity = 100;
                else if (value < 0)
                    wMarkTxtOpacity = 0;
                else
                    wMarkTxtOpacity = value;
                OnPropertyChanged("WMarkTxtOpacity");
                OnPropertyChanged("WMarkTxtFontColorWithOpacity");
            }
        }

        private double wMarkTxtSize = 50;
        public double WMarkTxtSize {
            get { return wMarkTxtSize; }
            set { wMarkTxtSize = value; OnPropertyChanged("WMarkTxtSize"); }
        }

        private bool wMarkTxtIsBold = false;
        /// <summary>
        /// WMarkFontWeight maps true to Bold and false to Normal and is computed from this flag,
        /// hence the second notification. The italic flag below pairs with WMarkFontStyle in the
        /// same way.
        /// </summary>
        public bool WMarkTxtIsBold {
            get { return wMarkTxtIsBold; }
            set { wMarkTxtIsBold = value; OnPropertyChanged("WMarkTxtIsBold"); OnPropertyChanged("WMarkFontWeight"); }
        }

        private Boolean wMarkTxtIsItalic = false;
        public Boolean WMarkTxtIsItalic {
            get { return wMarkTxtIsItalic; }
            set { wMarkTxtIsItalic = value; OnPropertyChanged("WMarkTxtIsItalic"); OnPropertyChanged("WMarkFontStyle"); }
        }

        public FontWeight WMarkFontWeight {
            get { return wMarkTxtIsBold ? FontWeights.Bold : FontWeights.Normal; }
        }

        public FontStyle WMarkFontStyle {
            get { return wMarkTxtIsItalic ? FontStyles.Italic : FontStyles.Normal; }
        }

        /// <summary>
        /// Base text color. Its own alpha is ignored, because WMarkTxtFontColorWithOpacity replaces
        /// it using the opacity percentage.
        /// </summary>
        private Color wMarkTxtFontColor = Colors.Black;
        public Color WMarkTxtFontColor {
            get { return wMarkTxtFontColor; }
            set { wMarkTxtFontColor = value; OnPropertyChanged("WMarkTxtFontColor"); OnPropertyChanged("WMarkTxtFontColorWithOpacity"); }
        }

        public Color WMarkTxtFontColorWithOpacity {
            get {
                Color fontC = wMarkTxtFontColor;
                // Converts the percentage to a byte alpha; the cast truncates. For example, 50
                // gives 255 * 50 / 100.0 = 127.5, so alpha is 127; 100 gives 255 and 0 gives 0.
                // Color is a struct, so only the local copy changes, not the stored color.
                fontC.A = (byte)(255 * wMarkTxtOpacity / 100.0);
                return fontC;
            }
        }

        /// <summary>
        /// Null until a font family is assigned; no default is set here.
        /// </summary>
        private FontFamily wMarkTxtFontFamily;
        public FontFamily WMarkTxtFontFamily {
            get { return wMarkTxtFontFamily; }
            set { wMarkTxtFontFamily = value; OnPropertyChanged("WMarkTxtFontFamily"); }
        }

        /// <summary>
        /// Watermark position in a 3 by 3 grid read row by row: the column is index % 3 (Left,
        /// Center, Right) and the row is index / 3 (Top, Center, Bottom). Every flag and alignment
        /// derived from it is raised on each change.
        /// </summary>
        private int wMarkAlignmentIndex;
        public int WMarkAlignmentIndex {
            get { return wMarkAlignmentIndex; }
            set {
                wMarkAlignmentIndex = value;
                OnPropertyChanged("WMarkAlignmentIndex");
                OnPropertyChanged("WMarkIsAlign0");
                OnPropertyChanged("WMarkIsAlign1");
                OnPropertyChanged("WMarkIsAlign2");
                OnPropertyChanged("WMarkIsAlign3");
                OnPropertyChanged("WMarkIsAlign4");
                OnPropertyChanged("WMarkIsAlign5");
                OnPropertyChanged("WMarkIsAlign6");
                OnPropertyChanged("WMarkIsAlign7");
                OnPropertyChanged("WMarkIsAlign8");
                OnPropertyChanged("WMarkHorAlignment");
                OnPropertyChanged("WMarkVerAlignment");
                OnPropertyChanged("WMarkIsAlignTop");
                OnPropertyChanged("WMarkIsAlignBottom");
                OnPropertyChanged("WMarkIsAlignLeft");
                OnPropertyChanged("WMarkIsAlignRight");
            }
        }
        /// <summary>
        /// Radio-style wrappers. Unchecking writes -1, which matches no flag, so all nine read
        /// false, while both alignments fall back to Left and Top through their default cases.
        /// </summary>
        public Boolean WMarkIsAlign0 {
            get { return wMarkAlignmentIndex == 0; }
            set { WMarkAlignmentIndex = value ? 0 : -1; }
        }
        public Boolean WMarkIsAlign1 {
            get { return wMarkAlignmentIndex == 1; }
            set { WMarkAlignmentIndex = value ? 1 : -1; }
        }
        public Boolean WMarkIsAlign2 {
            get { return wMarkAlignmentIndex == 2; }
            set { WMarkAlignmentIndex = value ? 2 : -1; }
        }
        public Boolean WMarkIsAlign3 {
            get { return wMarkAlignmentIndex == 3; }
            set { WMarkAlignmentIndex = value ? 3 : -1; }
        }
        public Boolean WMarkIsAlign4 {
            get { return wMarkAlignmentIndex == 4; }
            set { WMarkAlignmentIndex = value ? 4 : -1; }
        }
        public Boolean WMarkIsAlign5 {
            get { return wMarkAlignmentIndex == 5; }
            set { WMarkAlignmentIndex = value ? 5 : -1; }
        }
        public Boolean WMarkIsAlign6 {
            get { return wMarkAlignmentIndex == 6; }
            set { WMarkAlignmentIndex = value ? 6 : -1; }
        }
        public Boolean WMarkIsAlign7 {
            get { return wMarkAlignmentIndex == 7; }
            set { WMarkAlignmentIndex = value ? 7 : -1; }
        }
        public Boolean WMarkIsAlign8 {
            get { return wMarkAlignmentIndex == 8; }
            set { WMarkAlignmentIndex = value ? 8 : -1; }
        }

        /// <summary>
        /// For example, index 5 gives Right here and Center in WMarkVerAlignment. Index 0, -1 and
        /// any value outside 1 to 8 give Left.
        /// </summary>
        public HorizontalAlignment WMarkHorAlignment {
            get {
                switch (wMarkAlignmentIndex) {
                    default: return HorizontalAlignment.Left;
                    case 1: return HorizontalAlignment.Center;
                    case 2: return HorizontalAlignment.Right;
                    case 3: return HorizontalAlignment.Left;
                    case 4: return HorizontalAlignment.Center;
                    case 5: return HorizontalAlignment.Right;
                    case 6: return HorizontalAlignment.Left;
                    case 7: return HorizontalAlignment.Center;
                    case 8: return HorizontalAlignment.Right;
                }
            }
        }
        /// <summary>
        /// For example, index 7 gives Bottom. Indexes 0 to 2 and any unlisted value give Top.
        /// </summary>
        public VerticalAlignment WMarkVerAlignment {
            get {
                switch (wMarkAlignmentIndex) {
                    default: return VerticalAlignment.Top;
                    case 1: return VerticalAlignment.Top;
                    case 2: return VerticalAlignment.Top;
                    case 3: return VerticalAlignment.Center;
                    case 4: return VerticalAlignment.Center;
                    case 5: return VerticalAlignment.Center;
                    case 6: return VerticalAlignment.Bottom;
                    case 7: return VerticalAlignment.Bottom;
                    case 8: return VerticalAlignment.Bottom;
                }
            }
        }
        /// <summary>
        /// Edge flags computed from the two alignments. For example, index 8 makes
        /// WMarkIsAlignBottom and WMarkIsAlignRight true, while a centered axis leaves both flags
        /// for that axis false.
        /// </summary>
        public Boolean WMarkIsAlignTop {
            get { return WMarkVerAlignment == VerticalAlignment.Top; }
        }
        public Boolean WMarkIsAlignBottom {
            get { return WMarkVerAlignment == VerticalAlignment.Bottom; }
        }
        public Boolean WMarkIsAlignLeft {
            get { return WMarkHorAlignment == HorizontalAlignment.Left; }
        }
        public Boolean WMarkIsAlignRight {
            get { return WMarkHorAlignment == HorizontalAlignment.Right; }
        }

        /// <summary>
        /// Thickness is a struct kept in a field, so each side setter below can change one side in
        /// place. Each setter then raises WMarkMargin so bindings re-read the whole value.
        /// </summary>
        private Thickness wMarkMargin = new Thickness(20, 20, 20, 20);
        public Thickness WMarkMargin {
            get { return wMarkMargin; }
            private set { wMarkMargin = value; OnPropertyChanged("WMarkMargin"); }
        }
        public double WMarkMarginTop {
            get { return wMarkMargin.Top; }
            set {
                // Assigning to a member works only because wMarkMargin is a field. Through a
                // property getter this would not compile, since the getter returns a copy of the
                // struct.
                wMarkMargin.Top = value;
                OnPropertyChanged("WMarkMargin");
                OnPropertyChanged("WMarkMarginTop");
            }
        }
        public double WMarkMarginLeft {
            get { return wMarkMargin.Left; }
            set {
                wMarkMargin.Left = value;
                OnPropertyChanged("WMarkMargin");
                OnPropertyChanged("WMarkMarginLeft");
            }
        }
        public double WMarkMarginRight {
            get { return wMarkMargin.Right; }
            set {
                wMarkMargin.Right = value;
                OnPropertyChanged("WMarkMargin");
                OnPropertyChanged("WMarkMarginRight");
            }
        }
        public double WMarkMarginDown {
            get { return wMarkMargin.Bottom; }
            set {
                wMarkMargin.Bottom = value;
                OnPropertyChanged("WMarkMargin");
                OnPropertyChanged("WMarkMarginDown");
            }
        }

        /// <summary>
        /// Builds the final watermark text. If the content holds the time token, a composite format
        /// such as {0:yyyy/MM/dd} is built from the selected format, DateTime.Now is formatted with
        /// it, and every occurrence of the token is replaced. Text without the token is returned
        /// unchanged. The value is recomputed on each read, so the time is current when read.
        /// </summary>
        public String ParseContent {
            get {
                string content = wMarkTxtContent;
                if (content.Contains(wMarkTimeMark)) {
                    string newformat = "{0:" + WMarkTxtTimeFormat + "}";
                    string newTime = String.Format(newformat, DateTime.Now);
                    content = content.Replace(wMarkTimeMark, newTime);
                }
                return content;
            }
        }

        /// <summary>
        /// 0 selects the text watermark. HasWatermark treats any other value as the image
        /// watermark.
        /// </summary>
        private int wMarkType;
        public int WMarkType {
            get { return wMarkType; }
            set {
                wMarkType = value;
                OnPropertyChanged("WMarkType");
            }
        }

        /// <summary>
        /// The text type needs non-empty content. Any other type needs a loaded image, whatever the
        /// text holds.
        /// </summary>
        public Boolean HasWatermark {
            get {
                if (wMarkType == 0)
                    return !String.IsNullOrEmpty(wMarkTxtContent);
                else {
                    if (WMarkImg == null) return false;
                    return true;
                }
            }
        }

        private Boolean isWatermarkChecked = false;
        public Boolean IsWatermarkChecked {
            get { return isWatermarkChecked; }
            set {
                isWatermarkChecked = value;
                OnPropertyChanged("IsWatermarkChecked");
            }
        }

        //打开图片按钮
        public void OpenWMarkImage() {
            // Nothing changes if the dialog is cancelled. On OK the path is stored first, and the
            // image is then loaded from it.
            if (openImgDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                WMarkImgPath = openImgDialog.FileName;
                SetWMarkImage(WMarkImgPath);
            }
        }

        /// <summary>
        /// set new watermark image with full-path.
        /// </summary>
        public void SetWMarkImage(String filename) {
            // This Uri constructor needs an absolute path or URI. OnLoad caches the entire image
            // in memory when it is loaded.
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(filename);
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.CreateOptions = BitmapCreateOptions.DelayCreation;
            image.EndInit();
            // Freezing makes the bitmap read-only, so it can be used from threads other than the
            // one that created it.
            image.Freeze();

            // The pixel size is copied before WMarkImg is set, so a listener reacting to the new
            // image already sees the matching width and height.
            WMarkImgW = image.PixelWidth;
            WMarkImgH = image.PixelHeight;

            WMarkImg = image;
        }

        #endregion 水印属性



        /// <summary>
        /// 书本模式 图片边处理 模式.
        /// </summary>
        public ModelBook MBook { get; set; }



        /// <summary>
        /// Plain settings holder, one per CmProp slot. It uses auto-properties without
        /// notifications, so changing a member raises no PropertyChanged on the model.
        /// </summary>
        public class ColorModeProperty {
            public int SharpStill { get; set; }
            public float SharpScaleStill { get; set; }
            public int Smooth { get; set; }
            public float SmoothSigma { get; set; }

            public double HS_StaticLow { get; set; }
            public double HS_StaticHi { get; set; }
            public double HS_DynamicLow { get; set; }
            public double HS_DynamicHi { get; set; }
            public Boolean HS_Enabled { get; set; }
            public int HS_Mode { get; set; }
        }



        #region Debug MSG.
        /// <summary>
        /// Debug text exposed for binding. Its setter notifies like every other property.
        /// </summary>
        private string msgDebug;
        public string MsgDebug {
            get { return msgDebug; }
            set { msgDebug = value; OnPropertyChanged("MsgDebug"); }
        }
        #endregion Debug MSG.
    }
}
