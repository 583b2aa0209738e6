/*
 * Runs one camera channel window. The constructor builds a ModelChannel from the operating mode
 * and the App.FuncEnable flags and binds it as the DataContext. It also loads localized strings,
 * reads per-camera settings from App.ConfigCam[index], and prepares the grab timer, the background
 * workers, the brushes and the drawing canvas. OnSourceInitialized hooks window messages, and
 * Window_Loaded then creates the lists, dialogs and the watermark and book windows and reads the
 * screen DPI. SaveIni writes control and model state back into the same App.ConfigCam[index]
 * entry; the hasCam flag gates the camera-only parts of saving and the Silence setter.
 */
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Interop;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace PelroLor
{
    public partial class VideoChannel : Window
    {
        /// <summary>
        /// Win32 SetParent: reparents the window whose handle is childPtr under parentPtr and
        /// returns the previous parent handle.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetParent")]
        public static extern IntPtr SetParent(IntPtr childPtr, IntPtr parentPtr);
        private const double shiftDegree = 0.05;
        private const double zoomDegree = 0.2;

        public ModelChannel Model;
        public Action CloseApp;
        public ToViewer GrabToViewer;
        public ListImage ViewImages;
        public GrabAllImage DSnapshot;
        public DeleteGallery DeleteViewerPhoto;
        public DelFormKeyDown DFormKeyDown;
        public DelViewerLocation GetViewerLocation;
        private BackgroundWorker startPlayBackWorker;
        private BackgroundWorker sleepWorker;
        private int nicapIndex;
        /// <summary>
        /// These English defaults are replaced in the constructor by FindResource lookups; a
        /// missing resource makes "as string" yield null, so the default is not kept.
        /// </summary>
        private string tipMaskMode = "Change to drag mode.";
        private string tipDragMode = "Change to mask mode.";
        private string msgRotate = "Rotate";
        private string msgMaskMode = "Mask mode";
        private string msgDragMode = "Drag mode";
        private string msgMoveMode = "Select mode";
        private string msgSmartGrab = "Smart grab";
        private string msgTimerGrab = "Timer grab";
        private string msgFtpUploadOk = "Uploaded successfully";
        private string msgUploading = "Uploading...";
        private string camName;
        private string folder;
        public Action<string> DoOcrFromFile;
        public Action<PhotoData, string> DoBarcodeFromFile;
        public Action<string> DoIdRecognize;
        public int index;
        public VideoProperty videoProperty;
        public bool allowClose;
        private Dictionary<string, string> camConfig;
        private bool isGrabBook;
        private LinearGradientBrush lightBackBrush;
        private DoubleAnimation camLoadAnimation;

        private Rect pHost = new Rect();
        /// <summary>
        /// Stays false unless set elsewhere; while false, Silence ignores writes and SaveIni skips
        /// the PID/VID, resolution and image-enhancement settings.
        /// </summary>
        private bool hasCam = false;
        public bool grabAndView = false;
        private double sDPI_x = 1.0, sDPI_y = 1.0;        //螢幕DPI放大倍率
        public string FolderPath
        {
            // With no folder set this returns App.MainFolder; otherwise the folder is combined
            // under it, e.g. "Cam1" gives MainFolder\Cam1, while a rooted folder replaces
            // MainFolder entirely per Path.Combine.
            get => (folder != null) ? Path.Combine(App.MainFolder, folder) : App.MainFolder;
            set => folder = value;
        }
        public bool Silence
        {
            get => silence;
            // Without a camera the write is dropped and silence keeps its old value; the native
            // call is made only when the value actually changes, and the field is updated
            // afterwards.
            set {
                if (!hasCam)
                    return;
                if (silence != value)
                    LightDXDLL.AD_SetEnableVideoSilence(hldxPtr, value);
                silence = value;
            }
        }

        public List<PhotoData> listPhotoData;
        public bool enableGallery = false;
        public string saveFormat = ".jpg";
        private IntPtr csHandle;
        public IntPtr hldxPtr;
        private bool recording = false;
        private string recordPath;
        private List<MovieData> listVideoData;
        private bool silence = false;

        private SolidColorBrush brush1 = new SolidColorBrush(Colors.Chartreuse);
        private SolidColorBrush brush2 = new SolidColorBrush(Colors.Transparent);
        private System.Windows.Threading.DispatcherTimer grabTimer;
        public WinCanvas winCanvas;
        public WinScanBook winScanBook;
        public WinWatermark winWater;
        private WinForm winForm;
        private WinTimer winTimer;
        private System.Windows.Forms.ColorDialog colorDialog;
        private System.Windows.Forms.OpenFileDialog openDialog;
        private int GrabInterval
        {
            // Parses textBoxTime as a 16-bit integer; empty or non-numeric text, or text above
            // 32767 such as "40000", throws and falls back to 1. Text like "0" or "-5" parses and
            // is returned as is.
            get
            {
                try
                {
                    int interval = System.Convert.ToInt16(this.textBoxTime.Text);
                    return interval;
                }
                catch
                {

                }
                return 1;
            }
            // The setter writes "1" for any value of zero or below, so a set of 0 reads back as 1.
            set => this.textBoxTime.Text = (value > 0) ? value.ToString() : "1";
        }

        /// <summary>
        /// mode becomes Model.OpMode; each Fun* flag is copied from a fixed App.FuncEnable slot,
        /// and FunCAB additionally requires Model.IsDocument.
        /// </summary>
        public VideoChannel(int index, byte mode)
        {
            Model = new ModelChannel();
            Model.OpMode = mode;
            Model.FunDoubleSnapshot = App.FuncEnable[2];
            Model.FunCAB = Model.IsDocument && App.FuncEnable[6];
            Model.FunResolution = App.FuncEnable[7];
            Model.FunCustomView = App.FuncEnable[9];
	        Model.FunCustomHotkey = App.FuncEnable[11];
            Model.FunAppendMac = App.FuncEnable[13];
            Model.FunPerspective = App.FuncEnable[14];
            this.DataContext = Model;
            this.tipMaskMode  = this.FindResource("v_tipMaskMode") as string;
            this.tipDragMode = this.FindResource("v_tipDragMode") as string;
            this.msgRotate = this.FindResource("v_headerRotate") as string;
            this.msgMaskMode = this.FindResource("d_tipMask") as string;
            this.msgDragMode = this.FindResource("d_tipDrag") as string;
            this.msgMoveMode = this.FindResource("d_tipMove") as string;
            this.msgSmartGrab = this.FindResource("v_textSmartGrab") as string;
            this.msgTimerGrab = this.FindResource("v_textTimeGrab") as string;
            this.msgFtpUploadOk = this.FindResource("i_textUploadOk") as string;
            this.msgUploading = this.FindResource("i_textUploading") as string;
            this.videoProperty = new VideoProperty();
            this.index = index;
            // Convert.ToByte throws FormatException for non-numeric text and OverflowException
            // above 255, so a bad FitMode entry aborts construction here.
            videoProperty.fitMode = Convert.ToByte(App.ConfigCam[index]["FitMode"]);
            // Created with no interval set here; only the Tick handler is attached.
            grabTimer = new System.Windows.Threading.DispatcherTimer();
            grabTimer.Tick += grabTimerImage_Tick;
            // Controls used below, such as comboOcrLang and lightBorder, exist only after
            // InitializeComponent has run.
            InitializeComponent();
            // Only modes 0 to 2 enable the gallery and fill the OCR language list; the gallery
            // list itself is created in Window_Loaded.
            if (mode < 3)
            {
                this.enableGallery = true;
                ModiTool.CreateOcrLanguage(this.comboOcrLang);
            }
            // camName is one-based, so index 0 gives "Cam1", while the title comes from the
            // configured Name.
            this.camName = string.Format("Cam{0}", (index + 1));
            this.Title = string.Format("{0}", App.ConfigCam[index]["Name"]);
            InitializedHotkey();
            SetWinProperty();
            // Only the playback worker accepts cancellation; sleepWorker has no cancellation
            // support.
            startPlayBackWorker = new BackgroundWorker();
            startPlayBackWorker.WorkerSupportsCancellation = true;
            this.startPlayBackWorker.DoWork += playInBack_DoWork;
            this.startPlayBackWorker.RunWorkerCompleted += startPlayBackWorker_RunWorkerCompleted;
            sleepWorker = new BackgroundWorker();
            this.sleepWorker.DoWork += sleepWorker_DoWork;
            this.sleepWorker.RunWorkerCompleted += sleepWorker_RunWorkerCompleted;
            // Horizontal silver-white-silver gradient running right to left; the stops are
            // symmetric, so the direction does not change its look.
            this.lightBackBrush = new LinearGradientBrush();
            this.lightBackBrush.StartPoint = new Point(1.0, 0.5);
            this.lightBackBrush.EndPoint = new Point(0, 0.5);
            this.lightBackBrush.GradientStops.Add(new GradientStop(Colors.Silver, 0.0));
            this.lightBackBrush.GradientStops.Add(new GradientStop(Colors.White, 0.5));
            this.lightBackBrush.GradientStops.Add(new GradientStop(Colors.Silver, 1));
            this.lightBorder.Background = lightBackBrush;
            // Fades from 0 to 1 over 2 seconds and back again, forever, a 4-second cycle; it is
            // only built here, not started.
            this.camLoadAnimation = new DoubleAnimation(0.0, 1.0, new Duration(new TimeSpan(0, 0, 0, 2, 0)));
            this.camLoadAnimation.RepeatBehavior = RepeatBehavior.Forever;
            this.camLoadAnimation.AutoReverse = true;
            this.winCanvas = new WinCanvas();
            // Builds older than layoutVersion.Briefing start the canvas in object mode 0; others
            // start in drag mode.
            this.winCanvas.ObjMode = (App.Version < (byte)layoutVersion.Briefing) ? 0 : (int)DrawingMode.Drag;
            this.winCanvas.DataContext = this.Model; 
        }

        /// <summary>
        /// The window handle exists from this point on, so the HwndSource message hook can be added
        /// here and not in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            (PresentationSource.FromVisual(this) as HwndSource).AddHook(HandleMessages);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.btnCamMode.ToolTip = tipMaskMode;
            if (enableGallery)
            {
                this.listPhotoData = new List<PhotoData>();
                this.UpdateGallery();
            }
            this.listVideoData = new List<MovieData>();
            // MovieDataClick is set through the type name, so it is shared by all channels and the
            // last window loaded receives the clicks.
            MovieData.MovieDataClick = new MovieData.DataClick(RefreshLabelVideo);
            this.UpdateMovie();
            this.recording = false;
            this.btnGrabToViewer.IsChecked = true;
            // All shape strokes use brush1 (chartreuse) and all fills use brush2 (transparent);
            // btnColor1 and btnColor2 show those two brushes.
            this.objLine.Stroke = brush1;
            this.objRect.Stroke = brush1;
            this.objEllipse.Stroke = brush1;
            this.objTriangle.Stroke = brush1;
            this.objPolygon.Stroke = brush1;
            this.btnColor1.Background = brush1;
            this.objRect.Fill = brush2;
            this.objEllipse.Fill = brush2;
            this.objTriangle.Fill = brush2;
            this.objPolygon.Fill = brush2;
            this.btnColor2.Background = brush2;
            this.colorDialog = new System.Windows.Forms.ColorDialog();
            this.openDialog = new System.Windows.Forms.OpenFileDialog();
            // Filter entries come in name|pattern pairs; the final "Picture Files" entry joins
            // every pattern, and "*.tif*" also covers ".tiff".
            this.openDialog.Filter = $"JPG|*.jpg;*.jpeg|PNG|*.png|BMP|*.bmp;*.dib|GIF|*.gif|TIFF|*.tif;*.tiff|{"Picture Files"}|*.jpg;*.jpeg;*.png;*.bmp;*.dib;*.gif;*.tif*;*.tiff";
            
            this.winWater = new WinWatermark();
            this.winWater.DataContext = this.Model; 
            this.winWater.Owner = this;
            // A default font is assigned only when the model has none, so an existing choice is
            // kept.
            if(this.Model.WMarkTxtFontFamily== null)
                this.Model.WMarkTxtFontFamily = new FontFamily(NewTextDialog.font.Name);

            // GrabBook is passed for two of the callback slots.
            this.winScanBook = new WinScanBook(GrabBook, ShowBook, GrabStart, GrabStop, GrabBook, index);
            this.winScanBook.DataContext = this.Model.MBook;
            this.winScanBook.Owner = this;
            this.winScanBook.Closing += winScanBook_Closing;

            this.textBoxFile.LostKeyboardFocus += textBoxFile_LostKeyboardFocus;
            // Read in Loaded because the PresentationSource and its composition target are
            // available by then; at 150% display scaling M11 and M22 are both 1.5.
            PresentationSource presentationSource = PresentationSource.FromVisual(this);
            Matrix m = presentationSource.CompositionTarget.TransformToDevice;
            sDPI_x = m.M11;
            sDPI_y = m.M22;
        }
        /// <summary>
        /// Copies control and model state into this channel's config entry; the (bool) casts on
        /// IsChecked throw if a checkbox or radio button is in its null state.
        /// </summary>
        public void SaveIni ()
        {
            var config =  App.ConfigCam[index];
            config["RotateAngle"] = videoProperty.rotateAngle.ToString();
            config["Mirror"] = videoProperty.mirror.ToString();
            config["ClientImagePath"] = folder;
            config["ColorMode"] = videoProperty.colorMode.ToString();
            // Stored inverted: "0" when the horizontal radio is checked, "1" otherwise.
            config["MergingVertical"] = (bool)radioHor.IsChecked ? "0" : "1";
            config["MergeChecked"] = (bool)checkPage.IsChecked ? "1" : "0";
            config["FitMode"] = videoProperty.fitMode.ToString();
            config["SaveName"] = textBoxFile.Text;
            // Stored one-based, so selected index 2 saves "3" and no selection (-1) saves "0".
            config["SaveDigital"] = (comboFileNameFigure.SelectedIndex + 1).ToString();
            config["Deskew"] = (bool)checkDeskew.IsChecked ? "1" : "0";
            // A missing selection is saved as "0", unlike OCRLang below, which stores the raw
            // index including -1.
            config["DeskewMethod"] = (cbDeskew.SelectedIndex < 0) ? "0" : cbDeskew.SelectedIndex.ToString();
            config["MultiDeskew"] = (bool)checkMultiDeskew.IsChecked ? "1" : "0";
            config["MultiDeskewMethod"] = (cbMultiDeskew.SelectedIndex < 0) ? "0" : cbMultiDeskew.SelectedIndex.ToString();
            config["Negative"] = (bool)btnInvert.IsChecked ? "1" : "0";
            config["OCRLang"] = comboOcrLang.SelectedIndex.ToString();
            config["Recognition"] = this.Model.RecognitionType.ToString();
            config["FtpChecked"] = (bool)checkFtpGrab.IsChecked ? "1" : "0";
            config["FtpUrlType"] = (bool)radioFtpIp.IsChecked ? "1" : "0";
            config["FtpUrl"] = textBoxHost.Text;
            config["FtpDirectory"] = textFtpFolder.Text;
            // The FTP password goes through App.EncryptPassword before it is stored.
            config["FtpWord"] = App.EncryptPassword(pwBoxFtp.Password);
            config["FtpAccount"] = textFtpAccount.Text;
            config["FtpIp"] = $"{textIP24.Text}.{textIP16.Text}.{textIP8.Text}.{textIP0.Text}:{textFtpPort.Text}";
            // The current text goes under the active grab mode's key, and the other key takes its
            // radio button's Tag. With timer grab and text "5", GrabIntervalTimer is "5" and
            // GrabIntervalSmart is radioGrabSmart.Tag.
            bool timerGrab = (bool)this.radioGrabTimer.IsChecked;
            config["GrabIntervalTimer"] = (timerGrab) ? this.textBoxTime.Text : this.radioGrabTimer.Tag.ToString();
            config["GrabIntervalSmart"] = (!timerGrab) ? this.textBoxTime.Text : this.radioGrabSmart.Tag.ToString();
            config["GrabFunc"] = (timerGrab) ? "0" : "1";
            config["BookPDFChecked"] = this.Model.MBook.IsPdfChecked?"1":"0";
            config["BookRemoveFinger"] = this.Model.MBook.IsRemoveFinger ? "1" : "0";
            config["BookCorrectCurve"] = this.Model.MBook.IsCorrectCurve ? "1" : "0";
            config["BookRemoveLine"] = this.Model.MBook.IsRemoveCLine ? "1" : "0";
            config["BookLineWidth"] = this.Model.MBook.CLineWidth.ToString();
            config["BookCCurveMode"] = this.Model.MBook.CCurveMode.ToString();
            // Invariant culture with two decimals, so 1.5 saves as "1.50" on every locale; the
            // other numbers use the current culture.
            config["BookDist"] = this.Model.MBook.FingerDist.ToString("0.00", CultureInfo.InvariantCulture);
            config["BookRed"] = this.Model.MBook.FingerRed.ToString();
            config["BookBlue"] = this.Model.MBook.FingerBlue.ToString();
            config["BookRange"] = this.Model.MBook.FingerRange.ToString();
            config["BookFolder"] = this.Model.MBook.Folder;
            // .jpg and any format not listed map to "0"; .tif and .tiff share "3".
            string s = "0";
            switch (saveFormat)
            {
                case ".bmp": s = "1"; break;
                case ".png": s = "2"; break;
                case ".tif":
                case ".tiff": s = "3"; break;
                case ".gif": s = "4"; break;
            }
            config["ImageFormat"] = s;
            // A failure here shows a message box titled "Watermark" and skips the remaining
            // watermark keys, but keys already written stay and saving continues; for example, a
            // null WMarkTxtFontFamily fails at the font line.
            try
            {
                config["MarkEnable"] = this.Model.IsWatermarkChecked ? "1" : "0";
                config["WMarkType"] = this.Model.WMarkType.ToString();
                config["WMarkFormatIndex"] = this.Model.WMarkTxtSelectedFormat.ToString();
                config["WMarkTxtContent"] = this.Model.WMarkTxtContent;
                config["WMarkTxtOpacity"] = this.Model.WMarkTxtOpacity.ToString();
                config["WMarkTxtSize"] = this.Model.WMarkTxtSize.ToString();
                config["WMarkTxtBold"] = this.Model.WMarkTxtIsBold ? "1" : "0";
                config["WMarkTxtItalic"] = this.Model.WMarkTxtIsItalic ? "1" : "0";
                config["WMarkTxtColor"] = this.Model.WMarkTxtFontColor.ToString();
                config["WMarkTxtFont"] = this.Model.WMarkTxtFontFamily.ToString();
                config["WMarkImgOpacity"] = this.Model.WMarkImgOpacity.ToString();
                config["WMarkImgPath"] = this.Model.WMarkImgPath;
                config["WMarkImgW"] = this.Model.WMarkImgW.ToString();
                config["WMarkImgH"] = this.Model.WMarkImgH.ToString();
                config["WMarkAlignment"] = this.Model.WMarkAlignmentIndex.ToString();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Watermark");
            }
            // Size is recorded only in the normal state, so maximized or minimized dimensions
            // never overwrite the saved size.
            if (WindowState == WindowState.Normal)
            {
                config["Height"] = this.ActualHeight.ToString();
                config["Width"] = this.ActualWidth.ToString();
            }
            if (this.hasCam)
            {
                config["PID"] = videoProperty.pID;
                config["VID"] = videoProperty.vID;
                // A missing resolution selection is saved as "0".
                config["ResolutionIndex"] = (this.comboSrc.SelectedIndex >= 0) ? this.comboSrc.SelectedIndex.ToString() : "0";
                SaveImageEnhance();
            }
        }

        /// <summary>
        /// First saves the colour parameters for the current colour mode, then writes the
        /// enhancement settings to the CAM_INI file inside App.iniFolder through the path overload.
        /// </summary>
        private void SaveImageEnhance()
        {
            this.SaveColorParameter(videoProperty.colorMode);
            this.SaveImageEnhance(Path.Combine(App.iniFolder, VideoChannel.CAM_INI));
        }
    }
}
