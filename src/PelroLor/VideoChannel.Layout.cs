/*
 * Builds the camera window's whole visual tree in code rather than markup. InitializeComponent
 * creates each control, attaches its event handlers, then uses local helper functions to caption,
 * bind and arrange the controls. The result is a frameless window whose DockPanel stacks a title
 * bar, a thin strip and a body grid with the video host beside a tabbed control panel. The two
 * title-bar toolbars, the Format and Advanced tabs and many options show or hide through bindings
 * to boolean properties on the window's DataContext. The fields keep the controls reachable from
 * the rest of the partial class.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Windows.Shapes;
using PelroLor;
using System.Drawing.Text;
using System.Printing;
using System.Drawing.Imaging;
using System.Drawing;
using System.Windows.Ink;
using System.Net.Sockets;

namespace PelroLor
{
    public partial class VideoChannel : System.Windows.Window
    {
		public static string CAM_INI = "Parameter.ini";
		public static bool enableSubCam = true;
        public static Key keySnapshot = Key.P;
        private static int NICAP_INDEX = 0;

        /// <summary>
        /// Black host for the video. Its FlowDirection is pinned to LeftToRight so the picture is
        /// not mirrored when the body grid flips.
        /// </summary>
        internal Border borderHost;
        internal Border lightBorder;
        /// <summary>
        /// Holds the tab control. Its FlowDirection feeds the body grid through a binding, so
        /// RightToLeft here moves the panel to the left of the video. Visibility follows IsOpenUI
        /// and IsEnabled follows IsEnableUI.
        /// </summary>
        internal Grid gridCtrl;
        /// <summary>
        /// Used as gridCtrl's LayoutTransform, so scaling it also changes the space the panel takes
        /// in layout, not just how it is drawn.
        /// </summary>
        internal ScaleTransform layoutScale;
        internal TabControl tabControl;
        internal TabItem tabMark;
        internal Grid gridTab;
        internal StackPanel panelGeneral;
        internal RadioButton btnDrag;
        internal RadioButton btnCursor;
        internal RadioButton btnMove;
        internal RadioButton btnPen1;
        internal RadioButton btnPen2;
        /// <summary>
        /// Items in the context menu of the local "Shapes" button, which is opened by
        /// btnMenuOpen_Click. This item shares btnText_Click with the btnText radio button.
        /// </summary>
        internal MenuItem btnText2;
        internal MenuItem btnPolygon2;
        internal MenuItem btnTriangle2;
        internal MenuItem btnEllipse2;
        internal MenuItem btnRectange2;
        internal MenuItem btnLine2;
        internal System.Windows.Controls.Button btnClear;
        internal RadioButton btnLine;
        /// <summary>
        /// The shape fields are 16x12 icons with stroke thickness 2, used as the content of the
        /// matching radio buttons.
        /// </summary>
        internal Polyline objLine;
        internal RadioButton btnRect;
        internal System.Windows.Shapes.Rectangle objRect;
        internal RadioButton btnEllipse;
        internal Ellipse objEllipse;
        internal RadioButton btnTriangle;
        internal Polygon objTriangle;
        internal RadioButton btnPolygon;
        internal Polygon objPolygon;
        internal RadioButton btnText;
        /// <summary>
        /// Its context menu holds four items that all call MenuThick_Click. Each item's Header and
        /// Tag hold one of "2", "3", "5" or "8".
        /// </summary>
        internal System.Windows.Controls.Button btnThick;
        internal Grid panelColor2;
        internal System.Windows.Controls.Button btnColor1;
        internal System.Windows.Controls.Button btnColor2;
        internal System.Windows.Controls.CheckBox checkFrame;
        internal System.Windows.Controls.CheckBox checkFill;
        internal StackPanel panelOpacity;
        /// <summary>
        /// Runs from the default minimum 0 to 1 and starts at 1, matching the "1" first put in
        /// textBoxOpacity1.
        /// </summary>
        internal Slider sliderOpacity1;
        internal System.Windows.Controls.TextBox textBoxOpacity1;
        internal TabItem tabGallery;
        internal ToggleButton btnDelete;
        internal System.Windows.Controls.Button btnDeleteAll;
        internal System.Windows.Controls.Label labelSelect;
        internal ScrollViewer scrollGallery;
        internal StackPanel panelGallery;
        internal ToggleButton btnDelete_v;
        internal System.Windows.Controls.Button btnDeleteAll_v;
        internal System.Windows.Controls.Label labelVideo;
        internal StackPanel panelVideo;
        internal TabItem tabFormat;
        internal System.Windows.Controls.GroupBox colorModeBox;
        internal RadioButton radioBinary;
        internal RadioButton radioGray;
        internal RadioButton radioColor;
        internal ToggleButton btnBinarySet;
        /// <summary>
        /// The threshold and shadow sliders run 0 to 255 in steps of 1, and the clean-rate slider
        /// runs 0 to 1 in steps of 0.01. Their panel is visible only while btnBinarySet is checked.
        /// </summary>
        internal SliderTwoEllipse sliderThreshold;
        internal SliderEllipse sliderShadowX;
        internal SliderEllipse sliderShadowY;
        internal SliderEllipse sliderClenRate;
        internal RadioButton btnFJpeg;
        internal RadioButton btnFTiff;
        internal RadioButton btnFBmp;
        internal RadioButton btnFPng;
        internal RadioButton btnFGif;
        internal System.Windows.Controls.Button btnJpgQulity;
        /// <summary>
        /// Sits inside btnJpgQulity's context menu, with a range of 1 to 100.
        /// </summary>
        internal SliderEllipse sliderJpgQ;
        internal System.Windows.Controls.CheckBox btnMirrorHor;
        internal System.Windows.Controls.CheckBox btnMirrorVer;
        internal System.Windows.Controls.GroupBox groupVideo;
        internal System.Windows.Controls.ComboBox comboSrc;
        internal System.Windows.Controls.Button btnResolution;
        internal System.Windows.Controls.Button btnAdjustFov;
        internal TextBlock textDPI;
        internal TextBlock textResolution;
        internal TabItem tabAdvanced;
        internal StackPanel panelGrabFunc;
        /// <summary>
        /// Shares the "grabFunc" group and its Checked/Unchecked handlers with radioGrabSmart. The
        /// Tags are 5 here and 3 there. It is checked after the handler is attached, so
        /// radioGrabFunc_Checked already runs during InitializeComponent.
        /// </summary>
        internal RadioButton radioGrabTimer;
        internal RadioButton radioGrabSmart;
        internal System.Windows.Controls.TextBox textBoxTime;
        internal ToggleButton btnGrabs;
        internal System.Windows.Controls.Button btnGrabBook;
        internal System.Windows.Controls.TextBox textBoxFolder;
        internal System.Windows.Controls.TextBox textBoxFile;
        internal System.Windows.Controls.Button btnBrowse;
        internal System.Windows.Controls.Button btnOpenFolder;
        /// <summary>
        /// Each item is a TextBlock whose Tag is a limit. For example, the third item "001" carries
        /// 999, and the first item "1" carries 0.
        /// </summary>
        internal System.Windows.Controls.ComboBox comboFileNameFigure;
        internal System.Windows.Controls.CheckBox checkPerspective;
        internal System.Windows.Controls.Button btnPerspective;
        internal System.Windows.Controls.Button btnParameter;
        internal System.Windows.Controls.Button btnEnhance;
        internal System.Windows.Controls.Button btnDevice;
        internal System.Windows.Controls.Button btnDefaultEnhance;
        internal System.Windows.Controls.Button btnSaveParameter;
        internal System.Windows.Controls.Button btnLoadParameter;
        internal System.Windows.Controls.CheckBox checkFit;
        internal System.Windows.Controls.CheckBox checkFPS;
        internal System.Windows.Controls.CheckBox checkDAEC;
        internal System.Windows.Controls.CheckBox checkActivateViewer;
        internal System.Windows.Shapes.Rectangle btnDebug;
        /// <summary>
        /// Gray fill of the 12x12 btnDebug square. Its "Touch" storyboard fades the square's
        /// opacity from 0.2 to 1 over 500 ms.
        /// </summary>
        internal SolidColorBrush btnDebug_Fill;
        internal System.Windows.Controls.Label labelDebug;
        internal System.Windows.Controls.ComboBox cbSnapshotKey;
        internal Grid panelImgPro;
        internal ToggleButton btnPerspectiveI;
        internal ToggleButton btnDeskew;
        internal Grid panelMultiDeskew;
        internal ToggleButton btnMultiDeskew;
        internal ToggleButton btnSetMultiDeskew;
        internal ToggleButton btnInvert;
        internal ToggleButton btnMerge;
        internal ToggleButton btnFtp;
        internal ToggleButton btnGrabToViewer;
        internal System.Windows.Controls.Button btnSetPerspective;
        internal ToggleButton btnSetDeskew;
        internal System.Windows.Controls.Button btnSetWatermark;
        internal ToggleButton btnSetMerge;
        internal ToggleButton btnSetRecognition;
        internal ToggleButton btnSetFtp;
        /// <summary>
        /// This group and the merge, recognition, FTP and multi-deskew groups start collapsed. A
        /// two-way binding keeps btnDeskew and checkDeskew in step, and btnFtp and checkFtpGrab are
        /// linked the same way.
        /// </summary>
        internal System.Windows.Controls.GroupBox groupDeskew;
        internal System.Windows.Controls.CheckBox checkDeskew;
        internal System.Windows.Controls.CheckBox checkDeskewFill;
        internal System.Windows.Controls.ComboBox cbDeskew;
        internal System.Windows.Controls.Button btnDeskewOk;
        internal System.Windows.Controls.GroupBox groupMerge;
        internal System.Windows.Controls.CheckBox checkPage;
        internal RadioButton radioHor;
        internal RadioButton radioVer;
        internal System.Windows.Controls.Button btnMergeOk;
        internal System.Windows.Controls.GroupBox groupRecognition;
        internal System.Windows.Controls.ComboBox comboOcrLang;
        internal System.Windows.Controls.Button btnRecognitionOk;
        internal System.Windows.Controls.GroupBox groupFtp;
        internal RadioButton radioFtpHost;
        internal RadioButton radioFtpIp;
        internal System.Windows.Controls.TextBox textBoxHost;
        /// <summary>
        /// The four octet boxes and the port box are 34 wide. Each octet box has its own KeyDown
        /// handler, but all four share textIP_LostKeyboardFocus.
        /// </summary>
        internal System.Windows.Controls.TextBox textIP24;
        internal System.Windows.Controls.TextBox textIP16;
        internal System.Windows.Controls.TextBox textIP8;
        internal System.Windows.Controls.TextBox textIP0;
        internal System.Windows.Controls.TextBox textFtpPort;
        internal System.Windows.Controls.TextBox textFtpFolder;
        internal System.Windows.Controls.TextBox textFtpAccount;
        internal PasswordBox pwBoxFtp;
        internal System.Windows.Controls.CheckBox checkFtpGrab;
        internal System.Windows.Controls.Button btnTestFtp;
        internal System.Windows.Controls.Button btnFtpOk;
        internal System.Windows.Controls.GroupBox groupMultiDeskew;
        internal System.Windows.Controls.CheckBox checkMultiDeskew;
        internal System.Windows.Controls.ComboBox cbMultiDeskew;
        internal System.Windows.Controls.Button btnMultiDeskewOk;
        /// <summary>
        /// This button and the other capture and adjustment controls start disabled.
        /// </summary>
        internal System.Windows.Controls.Button btnGrab;
        internal ToggleButton btnRecord;
        internal ToggleButton btnAddCam;
        internal System.Windows.Controls.Button btnChangeCam;
        /// <summary>
        /// Acts as a button: icon1 is shown at first and icon2 is kept in Resources. The window
        /// resources "toMode1" and "toMode2" animate the Offset of GradientStops[0] in its
        /// background to 0 or 1 over 300 ms.
        /// </summary>
        internal Border btnCamMode;
        /// <summary>
        /// Added first to the brush, so it is the GradientStops[0] that the mode storyboards move.
        /// It is SteelBlue against a white stop at offset 1.
        /// </summary>
        internal GradientStop modeStop1;
        internal System.Windows.Controls.Button btnRotateRight;
        internal System.Windows.Controls.Button btnRotateLeft;
        internal System.Windows.Controls.Button btnZoomIn;
        internal System.Windows.Controls.Button btnZoomBack;
        internal System.Windows.Controls.Button btnZoomOut;
        internal System.Windows.Controls.Button btnZoomOG;
        internal System.Windows.Controls.Button btnZoomBack2;
        internal System.Windows.Controls.Button btnGrabII;
        /// <summary>
        /// The II buttons reuse the record and grab handlers of the document toolbar, so both
        /// toolbars drive the same actions.
        /// </summary>
        internal ToggleButton btnRecordII;
        internal ToggleButton btnAddCamII;
        internal System.Windows.Controls.Button btnChangeCamII;
        internal System.Windows.Controls.Button btnMaskA5;
        internal System.Windows.Controls.Button btnMaskA4;
        internal System.Windows.Controls.Button btnToViewer;
        internal System.Windows.Controls.Button btnFlowChange;
        internal System.Windows.Controls.Button btnMin;
        internal System.Windows.Controls.Button btnEnd;
        internal System.Windows.Controls.Button btnClose;

        /// <summary>
        /// Bindings built by Bind have no Source and resolve against DataContext. BindTo uses an
        /// explicit source and TwoWay mode. Caption always sets a margin of 2 and replaces the
        /// tooltip, even with null. A second call would attach the window's Closing, KeyDown,
        /// Loaded and mouse handlers again and rebuild every control.
        /// </summary>
        public void InitializeComponent()
        {
            Closing += Window_Closing;
            KeyDown += Window_KeyDown;
            Loaded += Window_Loaded;
            MouseLeftButtonDown += Window_MouseLeftButtonDown;

            borderHost = new Border();
            lightBorder = new Border();
            gridCtrl = new Grid();
            layoutScale = new ScaleTransform();
            gridCtrl.LayoutTransform = layoutScale;

            tabControl = new TabControl();
            tabControl.SelectionChanged += TabControl_SelectionChanged;
            tabMark = new TabItem();
            tabGallery = new TabItem();
            tabFormat = new TabItem();
            tabAdvanced = new TabItem();
            tabControl.Items.Add(tabMark);
            tabControl.Items.Add(tabGallery);
            tabControl.Items.Add(tabFormat);
            tabControl.Items.Add(tabAdvanced);
            gridTab = new Grid();
            panelGeneral = new StackPanel();

            btnDrag = new RadioButton();
            btnDrag.Checked += btnDrag_Checked;
            btnCursor = new RadioButton();
            btnCursor.Checked += btnCursor_Checked;
            btnMove = new RadioButton();
            btnMove.Checked += btnMove_Checked;
            btnPen1 = new RadioButton();
            btnPen1.Checked += btnPen1_Checked;
            btnPen2 = new RadioButton();
            btnPen2.Checked += btnPen2_Checked;

            System.Windows.Controls.Button btnShapeMenu = new System.Windows.Controls.Button();
            btnShapeMenu.Click += btnMenuOpen_Click;
            btnShapeMenu.ContextMenu = new System.Windows.Controls.ContextMenu();
            btnText2 = new MenuItem();
            btnText2.Click += btnText_Click;
            btnPolygon2 = new MenuItem();
            btnPolygon2.Click += btnPolygon2_Click;
            btnTriangle2 = new MenuItem();
            btnTriangle2.Click += btnTriangle2_Click;
            btnEllipse2 = new MenuItem();
            btnEllipse2.Click += btnEllipse2_Click;
            btnRectange2 = new MenuItem();
            btnRectange2.Click += btnRectange2_Click;
            btnLine2 = new MenuItem();
            btnLine2.Click += btnLine2_Click;
            btnShapeMenu.ContextMenu.Items.Add(btnText2);
            btnShapeMenu.ContextMenu.Items.Add(btnPolygon2);
            btnShapeMenu.ContextMenu.Items.Add(btnTriangle2);
            btnShapeMenu.ContextMenu.Items.Add(btnEllipse2);
            btnShapeMenu.ContextMenu.Items.Add(btnRectange2);
            btnShapeMenu.ContextMenu.Items.Add(btnLine2);

            btnClear = new System.Windows.Controls.Button();
            btnClear.Click += btnClear_Click;
            btnLine = new RadioButton();
            btnLine.Checked += btnLine_Checked;
            objLine = new Polyline();
            btnLine.Content = objLine;
            btnRect = new RadioButton();
            btnRect.Checked += btnRect_Checked;
            objRect = new System.Windows.Shapes.Rectangle();
            btnRect.Content = objRect;
            btnEllipse = new RadioButton();
            btnEllipse.Checked += btnEllipse_Checked;
            objEllipse = new Ellipse();
            btnEllipse.Content = objEllipse;
            btnTriangle = new RadioButton();
            btnTriangle.Checked += btnTriangle_Checked;
            objTriangle = new Polygon();
            btnTriangle.Content = objTriangle;
            btnPolygon = new RadioButton();
            btnPolygon.Checked += btnPolygon_Checked;
            objPolygon = new Polygon();
            btnPolygon.Content = objPolygon;
            btnText = new RadioButton();
            btnText.Click += btnText_Click;

            btnThick = new System.Windows.Controls.Button();
            btnThick.Click += btnMenuOpen_Click;
            btnThick.ContextMenu = new System.Windows.Controls.ContextMenu();
            for (int i = 0; i < 4; i++)
            {
                MenuItem menuThick = new MenuItem();
                menuThick.Click += MenuThick_Click;
                btnThick.ContextMenu.Items.Add(menuThick);
            }

            panelColor2 = new Grid();
            btnColor1 = new System.Windows.Controls.Button();
            btnColor1.Click += btnColor1_Click;
            btnColor2 = new System.Windows.Controls.Button();
            btnColor2.Click += btnColor2_Click;
            checkFrame = new System.Windows.Controls.CheckBox();
            checkFrame.Checked += checkFrame_Checked;
            checkFrame.Unchecked += checkFrame_Unchecked;
            checkFill = new System.Windows.Controls.CheckBox();
            checkFill.Checked += checkFill_Checked;
            checkFill.Unchecked += checkFill_Unchecked;
            panelOpacity = new StackPanel();
            sliderOpacity1 = new Slider();
            sliderOpacity1.Maximum = 1;
            sliderOpacity1.Value = 1;
            sliderOpacity1.ValueChanged += sliderOpacity1_ValueChanged;
            textBoxOpacity1 = new System.Windows.Controls.TextBox();
            textBoxOpacity1.LostKeyboardFocus += textBoxOpacity1_LostKeyboardFocus;

            btnDelete = new ToggleButton();
            btnDelete.Checked += btnDelete_Checked;
            btnDelete.Unchecked += btnDelete_Unchecked;
            btnDeleteAll = new System.Windows.Controls.Button();
            btnDeleteAll.Click += btnDeleteAll_Click;
            labelSelect = new System.Windows.Controls.Label();
            scrollGallery = new ScrollViewer();
            panelGallery = new StackPanel();
            btnDelete_v = new ToggleButton();
            btnDelete_v.Checked += btnDelete_v_Checked;
            btnDelete_v.Unchecked += btnDelete_v_Unchecked;
            btnDeleteAll_v = new System.Windows.Controls.Button();
            btnDeleteAll_v.Click += btnDeleteAll_v_Click;
            labelVideo = new System.Windows.Controls.Label();
            panelVideo = new StackPanel();

            colorModeBox = new System.Windows.Controls.GroupBox();
            radioBinary = new RadioButton();
            radioGray = new RadioButton();
            radioColor = new RadioButton();
            btnBinarySet = new ToggleButton();
            sliderThreshold = new SliderTwoEllipse();
            sliderShadowX = new SliderEllipse();
            sliderShadowY = new SliderEllipse();
            sliderClenRate = new SliderEllipse();
            btnFJpeg = new RadioButton();
            btnFJpeg.Checked += btnFJpeg_Checked;
            btnFTiff = new RadioButton();
            btnFTiff.Checked += btnFTiff_Checked;
            btnFBmp = new RadioButton();
            btnFBmp.Checked += btnFBmp_Checked;
            btnFPng = new RadioButton();
            btnFPng.Checked += btnFPng_Checked;
            btnFGif = new RadioButton();
            btnFGif.Checked += btnFGif_Checked;
            btnJpgQulity = new System.Windows.Controls.Button();
            btnJpgQulity.Click += btnJpgQulity_Click;
            sliderJpgQ = new SliderEllipse();
            btnMirrorHor = new System.Windows.Controls.CheckBox();
            btnMirrorVer = new System.Windows.Controls.CheckBox();
            groupVideo = new System.Windows.Controls.GroupBox();
            comboSrc = new System.Windows.Controls.ComboBox();
            btnResolution = new System.Windows.Controls.Button();
            btnResolution.Click += btnResolution_Click;
            btnAdjustFov = new System.Windows.Controls.Button();
            btnAdjustFov.Click += btnAdjustFov_Click;
            textDPI = new TextBlock();
            textResolution = new TextBlock();

            panelGrabFunc = new StackPanel();
            radioGrabTimer = new RadioButton();
            radioGrabTimer.Checked += radioGrabFunc_Checked;
            radioGrabTimer.Unchecked += radioGrabFunc_Unchecked;
            radioGrabSmart = new RadioButton();
            radioGrabSmart.Checked += radioGrabFunc_Checked;
            radioGrabSmart.Unchecked += radioGrabFunc_Unchecked;
            textBoxTime = new System.Windows.Controls.TextBox();
            textBoxTime.LostFocus += textBoxTime_LostFocus;
            btnGrabs = new ToggleButton();
            btnGrabs.Checked += btnGrabs_Checked;
            btnGrabs.Unchecked += btnGrabs_Unchecked;
            btnGrabBook = new System.Windows.Controls.Button();
            btnGrabBook.Click += btnGrabBook_Click;
            textBoxFolder = new System.Windows.Controls.TextBox();
            textBoxFolder.LostKeyboardFocus += textBoxFolder_LostKeyboardFocus;
            textBoxFile = new System.Windows.Controls.TextBox();
            btnBrowse = new System.Windows.Controls.Button();
            btnOpenFolder = new System.Windows.Controls.Button();
            btnOpenFolder.Click += btnOpenFolder_Click;
            comboFileNameFigure = new System.Windows.Controls.ComboBox();
            checkPerspective = new System.Windows.Controls.CheckBox();
            btnPerspective = new System.Windows.Controls.Button();
            btnPerspective.Click += btnPerspective_Click;
            btnParameter = new System.Windows.Controls.Button();
            btnParameter.Click += btnParameter_Click;
            btnEnhance = new System.Windows.Controls.Button();
            btnEnhance.Click += btnEnhance_Click;
            btnDevice = new System.Windows.Controls.Button();
            btnDefaultEnhance = new System.Windows.Controls.Button();
            btnDefaultEnhance.Click += btnDefaultEnhance_Click;
            btnSaveParameter = new System.Windows.Controls.Button();
            btnSaveParameter.Click += btnSaveParameter_Click;
            btnLoadParameter = new System.Windows.Controls.Button();
            btnLoadParameter.Click += btnLoadParameter_Click;
            checkFit = new System.Windows.Controls.CheckBox();
            checkFPS = new System.Windows.Controls.CheckBox();
            checkFPS.Checked += checkFPS_Checked;
            checkFPS.Unchecked += checkFPS_Unchecked;
            checkDAEC = new System.Windows.Controls.CheckBox();
            checkActivateViewer = new System.Windows.Controls.CheckBox();
            btnDebug = new System.Windows.Shapes.Rectangle();
            btnDebug.MouseLeftButtonDown += btnDebug_MouseLeftButtonDown;
            btnDebug.MouseLeftButtonUp += btnDebug_MouseLeftButtonUp;
            btnDebug_Fill = new SolidColorBrush();
            btnDebug.Fill = btnDebug_Fill;
            labelDebug = new System.Windows.Controls.Label();
            cbSnapshotKey = new System.Windows.Controls.ComboBox();

            panelImgPro = new Grid();
            btnPerspectiveI = new ToggleButton();
            btnPerspectiveI.Checked += btnPerspectiveI_Checked;
            btnPerspectiveI.Unchecked += btnPerspectiveI_Unchecked;
            btnDeskew = new ToggleButton();
            panelMultiDeskew = new Grid();
            btnMultiDeskew = new ToggleButton();
            btnSetMultiDeskew = new ToggleButton();
            btnSetMultiDeskew.Checked += btnSetMultiDeskew_Checked;
            btnSetMultiDeskew.Unchecked += btnSetMultiDeskew_Unchecked;
            btnInvert = new ToggleButton();
            btnMerge = new ToggleButton();
            btnFtp = new ToggleButton();
            btnGrabToViewer = new ToggleButton();
            btnGrabToViewer.Checked += btnGrabToViewer_Checked;
            btnGrabToViewer.Unchecked += btnGrabToViewer_Unchecked;
            btnSetPerspective = new System.Windows.Controls.Button();
            btnSetPerspective.Click += btnSetPerspective_Click;
            btnSetDeskew = new ToggleButton();
            btnSetDeskew.Checked += btnSetDeskew_Checked;
            btnSetDeskew.Unchecked += btnSetDeskew_Unchecked;
            btnSetWatermark = new System.Windows.Controls.Button();
            btnSetWatermark.Click += btnSetWatermark_Click;
            btnSetMerge = new ToggleButton();
            btnSetMerge.Checked += btnSetMerge_Checked;
            btnSetMerge.Unchecked += btnSetMerge_Unchecked;
            btnSetRecognition = new ToggleButton();
            btnSetRecognition.Checked += btnSetRecognition_Checked;
            btnSetRecognition.Unchecked += btnSetRecognition_Unchecked;
            btnSetFtp = new ToggleButton();
            btnSetFtp.Checked += btnSetFtp_Checked;
            btnSetFtp.Unchecked += btnSetFtp_Unchecked;

            groupDeskew = new System.Windows.Controls.GroupBox();
            checkDeskew = new System.Windows.Controls.CheckBox();
            checkDeskew.Checked += checkDeskew_Checked;
            checkDeskew.Unchecked += checkDeskew_Unchecked;
            checkDeskewFill = new System.Windows.Controls.CheckBox();
            checkDeskewFill.Checked += checkDeskewFill_Checked;
            checkDeskewFill.Unchecked += checkDeskewFill_Unchecked;
            cbDeskew = new System.Windows.Controls.ComboBox();
            for (int i = 0; i < 2; i++)
            {
                ComboBoxItem deskewMethod = new ComboBoxItem();
                deskewMethod.IsSelected = i == 0;
                deskewMethod.Selected += cbDeskewMehod_Selected;
                cbDeskew.Items.Add(deskewMethod);
            }
            btnDeskewOk = new System.Windows.Controls.Button();
            btnDeskewOk.Click += btnDeskewOk_Click;

            groupMerge = new System.Windows.Controls.GroupBox();
            checkPage = new System.Windows.Controls.CheckBox();
            radioHor = new RadioButton();
            radioVer = new RadioButton();
            btnMergeOk = new System.Windows.Controls.Button();
            btnMergeOk.Click += btnMergeOk_Click;

            groupRecognition = new System.Windows.Controls.GroupBox();
            comboOcrLang = new System.Windows.Controls.ComboBox();
            comboOcrLang.SelectionChanged += comboOcrLang_SelectionChanged;
            btnRecognitionOk = new System.Windows.Controls.Button();
            btnRecognitionOk.Click += btnRecognitionOk_Click;

            groupFtp = new System.Windows.Controls.GroupBox();
            radioFtpHost = new RadioButton();
            radioFtpIp = new RadioButton();
            textBoxHost = new System.Windows.Controls.TextBox();
            textIP24 = new System.Windows.Controls.TextBox();
            textIP24.KeyDown += textIP24_KeyDown;
            textIP24.LostKeyboardFocus += textIP_LostKeyboardFocus;
            textIP16 = new System.Windows.Controls.TextBox();
            textIP16.KeyDown += textIP16_KeyDown;
            textIP16.LostKeyboardFocus += textIP_LostKeyboardFocus;
            textIP8 = new System.Windows.Controls.TextBox();
            textIP8.KeyDown += textIP8_KeyDown;
            textIP8.LostKeyboardFocus += textIP_LostKeyboardFocus;
            textIP0 = new System.Windows.Controls.TextBox();
            textIP0.KeyDown += textIP0_KeyDown;
            textIP0.LostKeyboardFocus += textIP_LostKeyboardFocus;
            textFtpPort = new System.Windows.Controls.TextBox();
            textFtpPort.LostKeyboardFocus += textFtpPort_LostKeyboardFocus;
            textFtpFolder = new System.Windows.Controls.TextBox();
            textFtpAccount = new System.Windows.Controls.TextBox();
            pwBoxFtp = new PasswordBox();
            checkFtpGrab = new System.Windows.Controls.CheckBox();
            btnTestFtp = new System.Windows.Controls.Button();
            btnTestFtp.Click += btnTestFtp_Click;
            btnFtpOk = new System.Windows.Controls.Button();
            btnFtpOk.Click += btnFtpOk_Click;

            groupMultiDeskew = new System.Windows.Controls.GroupBox();
            checkMultiDeskew = new System.Windows.Controls.CheckBox();
            checkMultiDeskew.Checked += checkMultiDeskew_Checked;
            cbMultiDeskew = new System.Windows.Controls.ComboBox();
            btnMultiDeskewOk = new System.Windows.Controls.Button();
            btnMultiDeskewOk.Click += btnMultiDeskewOk_Click;

            Border titleBar = new Border();
            titleBar.MouseLeftButtonDown += Window_MouseLeftButtonDown;

            btnGrab = new System.Windows.Controls.Button();
            btnGrab.Click += btnGrabImage_Click;
            btnRecord = new ToggleButton();
            btnRecord.Checked += btnRecord_Checked;
            btnRecord.Unchecked += btnRecord_Unchecked;
            btnAddCam = new ToggleButton();
            btnAddCam.Checked += btnAddCam_Checked;
            btnAddCam.Unchecked += btnAddCam_Unchecked;
            btnChangeCam = new System.Windows.Controls.Button();
            btnCamMode = new Border();
            btnCamMode.MouseLeftButtonDown += btnCamMode_MouseLeftButtonDown;
            btnCamMode.MouseLeftButtonUp += btnCamMode_MouseLeftButtonUp;
            modeStop1 = new GradientStop();
            btnRotateRight = new System.Windows.Controls.Button();
            btnRotateRight.Click += btnRotateRight_Click;
            btnRotateLeft = new System.Windows.Controls.Button();
            btnRotateLeft.Click += btnRotateLeft_Click;
            btnZoomIn = new System.Windows.Controls.Button();
            btnZoomIn.Click += btnZoomIn_Click;
            btnZoomBack = new System.Windows.Controls.Button();
            btnZoomBack.Click += btnZoomBack_Click;
            btnZoomOut = new System.Windows.Controls.Button();
            btnZoomOut.Click += btnZoomOut_Click;

            System.Windows.Controls.Button btnZoomIn2 = new System.Windows.Controls.Button();
            btnZoomIn2.Click += btnZoomIn_Click;
            btnZoomOG = new System.Windows.Controls.Button();
            btnZoomOG.Click += btnZoomOG_Click;
            btnZoomBack2 = new System.Windows.Controls.Button();
            btnZoomBack2.Click += btnZoomBack_Click;
            System.Windows.Controls.Button btnZoomOut2 = new System.Windows.Controls.Button();
            btnZoomOut2.Click += btnZoomOut_Click;

            btnGrabII = new System.Windows.Controls.Button();
            btnGrabII.Click += btnGrabImage_Click;
            btnRecordII = new ToggleButton();
            btnRecordII.Checked += btnRecord_Checked;
            btnRecordII.Unchecked += btnRecord_Unchecked;
            btnAddCamII = new ToggleButton();
            btnChangeCamII = new System.Windows.Controls.Button();
            System.Windows.Controls.Button btnRotateRight2 = new System.Windows.Controls.Button();
            btnRotateRight2.Click += btnRotateRight_Click;
            System.Windows.Controls.Button btnRotateLeft2 = new System.Windows.Controls.Button();
            btnRotateLeft2.Click += btnRotateLeft_Click;
            btnMaskA5 = new System.Windows.Controls.Button();
            btnMaskA5.Click += btnMaskA5_Click;
            btnMaskA4 = new System.Windows.Controls.Button();
            btnMaskA4.Click += btnMaskA4_Click;
            btnToViewer = new System.Windows.Controls.Button();
            btnFlowChange = new System.Windows.Controls.Button();
            btnMin = new System.Windows.Controls.Button();
            btnEnd = new System.Windows.Controls.Button();
            btnEnd.Click += btnEnd_Click;
            btnClose = new System.Windows.Controls.Button();
            btnClose.Click += btnClose_Click;

            // ===== 版面: 標題列與工具鈕, 影像區 borderHost, 控制面板 gridCtrl =====
            BooleanToVisibilityConverter toVisibility = new BooleanToVisibilityConverter();
            void Bind(FrameworkElement element, DependencyProperty property, string path, IValueConverter converter = null)
            {
                element.SetBinding(property, new Binding(path) { Converter = converter });
            }
            void BindTo(FrameworkElement element, DependencyProperty property, object source, string path, IValueConverter converter = null)
            {
                element.SetBinding(property, new Binding(path) { Source = source, Mode = BindingMode.TwoWay, Converter = converter });
            }
            T Caption<T>(T control, object content, string tip) where T : ContentControl
            {
                control.Content = content;
                control.ToolTip = tip;
                control.Margin = new Thickness(2);
                return control;
            }
            T Tip<T>(T control, string tip) where T : FrameworkElement
            {
                control.ToolTip = tip;
                control.Margin = new Thickness(2);
                return control;
            }
            TextBlock Text(string text)
            {
                return new TextBlock { Text = text, Margin = new Thickness(2), VerticalAlignment = VerticalAlignment.Center };
            }
            WrapPanel Row(params UIElement[] items)
            {
                WrapPanel row = new WrapPanel();
                foreach (UIElement item in items)
                    row.Children.Add(item);
                return row;
            }
            StackPanel Stack(params UIElement[] items)
            {
                StackPanel stack = new StackPanel();
                foreach (UIElement item in items)
                    stack.Children.Add(item);
                return stack;
            }
            GroupBox Group(GroupBox group, string header, params UIElement[] items)
            {
                group.Header = header;
                group.Content = Stack(items);
                return group;
            }
            System.Windows.Controls.CheckBox Check(string content, string path)
            {
                System.Windows.Controls.CheckBox check = Caption(new System.Windows.Controls.CheckBox(), content, null);
                Bind(check, ToggleButton.IsCheckedProperty, path);
                return check;
            }

            // 按鈕的內容與資源
            btnRecord.Resources["start"] = "Record";
            btnRecord.Resources["stop"] = "Stop";
            btnGrabs.Resources["grabStart"] = "Start";
            btnGrabs.Resources["grabStop"] = "Stop";
            btnCamMode.Resources["icon1"] = new System.Windows.Controls.Image { Width = 24, Height = 24 };
            btnCamMode.Resources["icon2"] = new System.Windows.Controls.Image { Width = 24, Height = 24 };
            btnCamMode.Child = btnCamMode.Resources["icon1"] as System.Windows.Controls.Image;
            btnCamMode.BorderThickness = new Thickness(2);
            btnCamMode.BorderBrush = System.Windows.Media.Brushes.Gray;
            btnCamMode.Margin = new Thickness(2);
            LinearGradientBrush modeBrush = new LinearGradientBrush();
            modeStop1.Color = System.Windows.Media.Colors.SteelBlue;
            modeBrush.GradientStops.Add(modeStop1);
            modeBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.White, 1));
            btnCamMode.Background = modeBrush;
            for (int i = 0; i < 2; i++)
            {
                DoubleAnimation toMode = new DoubleAnimation(i, new Duration(System.TimeSpan.FromMilliseconds(300)));
                Storyboard.SetTarget(toMode, btnCamMode);
                Storyboard.SetTargetProperty(toMode, new PropertyPath("(0).(1)[0].(2)", Border.BackgroundProperty, GradientBrush.GradientStopsProperty, GradientStop.OffsetProperty));
                Storyboard storyMode = new Storyboard();
                storyMode.Children.Add(toMode);
                Resources[i == 0 ? "toMode1" : "toMode2"] = storyMode;
            }
            DoubleAnimation touch = new DoubleAnimation(0.2, 1, new Duration(System.TimeSpan.FromMilliseconds(500)));
            Storyboard.SetTarget(touch, btnDebug);
            Storyboard.SetTargetProperty(touch, new PropertyPath(UIElement.OpacityProperty));
            Storyboard storyTouch = new Storyboard();
            storyTouch.Children.Add(touch);
            btnDebug.Resources["Touch"] = storyTouch;
            btnDebug.Width = 12;
            btnDebug.Height = 12;
            btnDebug_Fill.Color = System.Windows.Media.Colors.Gray;

            objLine.Points = new PointCollection { new System.Windows.Point(0, 12), new System.Windows.Point(16, 0) };
            objRect.Width = 16; objRect.Height = 12;
            objEllipse.Width = 16; objEllipse.Height = 12;
            objTriangle.Points = new PointCollection { new System.Windows.Point(8, 0), new System.Windows.Point(16, 12), new System.Windows.Point(0, 12) };
            objPolygon.Points = new PointCollection { new System.Windows.Point(4, 0), new System.Windows.Point(16, 2), new System.Windows.Point(12, 12), new System.Windows.Point(0, 8) };
            foreach (Shape shape in new Shape[] { objLine, objRect, objEllipse, objTriangle, objPolygon })
                shape.StrokeThickness = 2;

            // 清單
            string[] thickness = { "2", "3", "5", "8" };
            for (int i = 0; i < btnThick.ContextMenu.Items.Count; i++)
            {
                ((MenuItem)btnThick.ContextMenu.Items[i]).Header = thickness[i];
                ((MenuItem)btnThick.ContextMenu.Items[i]).Tag = thickness[i];
            }
            btnText2.Header = "Text";
            btnPolygon2.Header = "Polygon";
            btnTriangle2.Header = "Triangle";
            btnEllipse2.Header = "Ellipse";
            btnRectange2.Header = "Rectangle";
            btnLine2.Header = "Line";
            string[] figures = { "1", "01", "001", "0001", "00001", "000001" };
            int[] figureLimits = { 0, 99, 999, 9999, 99999, 999999 };
            for (int i = 0; i < figures.Length; i++)
                comboFileNameFigure.Items.Add(new TextBlock { Text = figures[i], Tag = figureLimits[i] });
            comboFileNameFigure.SelectedIndex = 0;
            ((ComboBoxItem)cbDeskew.Items[0]).Content = "Original";
            ((ComboBoxItem)cbDeskew.Items[0]).Tag = 0;
            ((ComboBoxItem)cbDeskew.Items[1]).Content = "Binary";
            ((ComboBoxItem)cbDeskew.Items[1]).Tag = 1;
            cbMultiDeskew.Items.Add("Original");
            cbMultiDeskew.Items.Add("Binary");
            cbMultiDeskew.SelectedIndex = 0;
            radioGrabTimer.Tag = 5;
            radioGrabSmart.Tag = 3;
            radioGrabTimer.GroupName = "grabFunc";
            radioGrabSmart.GroupName = "grabFunc";
            radioGrabTimer.IsChecked = true;
            btnJpgQulity.ContextMenu = new System.Windows.Controls.ContextMenu();
            btnJpgQulity.ContextMenu.Items.Add(sliderJpgQ);
            sliderJpgQ.MinValue = 1; sliderJpgQ.MaxValue = 100; sliderJpgQ.Step = 1; sliderJpgQ.Width = 160;
            sliderThreshold.MinValue = 0; sliderThreshold.MaxValue = 255; sliderThreshold.Step = 1;
            sliderShadowX.MinValue = 0; sliderShadowX.MaxValue = 255; sliderShadowX.Step = 1;
            sliderShadowY.MinValue = 0; sliderShadowY.MaxValue = 255; sliderShadowY.Step = 1;
            sliderClenRate.MinValue = 0; sliderClenRate.MaxValue = 1; sliderClenRate.Step = 0.01;

            // 相機開啟前不可用
            foreach (UIElement element in new UIElement[] { btnGrab, btnGrabs, colorModeBox, btnParameter, btnEnhance, btnGrabBook,
                btnResolution, btnAdjustFov, checkDAEC, btnMirrorHor, btnMirrorVer, btnPerspective, btnPerspectiveI, checkPerspective })
                element.IsEnabled = false;

            // 標題列: 文件版工具鈕, 簡報版 (II) 工具鈕, 視窗鈕
            System.Windows.Controls.Button btnFull = Caption(new System.Windows.Controls.Button(), "[ ]", "Maximise");
            btnFull.Click += btnFull_Click;
            StackPanel panelWindow = Stack(Caption(btnFlowChange, "<>", "Panel side"), Caption(btnMin, "_", "Minimise"), btnFull,
                Caption(btnEnd, "Hide", "Hide this camera"), Caption(btnClose, "X", "Close the program"));
            panelWindow.Orientation = Orientation.Horizontal;
            Bind(btnMin, VisibilityProperty, "IsBriefing", toVisibility);
            DockPanel.SetDock(panelWindow, Dock.Right);

            WrapPanel toolDocument = Row(Caption(btnGrab, "Grab", "Snapshot"), Caption(btnRecord, btnRecord.Resources["start"], "Record"),
                Caption(btnRotateLeft, "Rotate L", "Rotate left"), Caption(btnRotateRight, "Rotate R", "Rotate right"),
                Caption(btnZoomIn, "+", "Zoom in"), Caption(btnZoomBack, "1:1", "Zoom back"), Caption(btnZoomOut, "-", "Zoom out"),
                Caption(btnAddCam, "Add Cam", "Show a second camera"), Caption(btnChangeCam, "Change Cam", "Switch to the next camera"),
                btnCamMode, Caption(btnMaskA4, "A4", "Mask A4"), Caption(btnMaskA5, "A5", "Mask A5"));
            Bind(toolDocument, VisibilityProperty, "IsDocument", toVisibility);

            Grid gridCamII = new Grid();
            gridCamII.ColumnDefinitions.Add(new ColumnDefinition());
            gridCamII.ColumnDefinitions.Add(new ColumnDefinition());
            gridCamII.RowDefinitions.Add(new RowDefinition());
            gridCamII.RowDefinitions.Add(new RowDefinition());
            gridCamII.Children.Add(Caption(btnGrabII, "Grab", "Snapshot"));
            gridCamII.Children.Add(Caption(btnAddCamII, "Add Cam", "Show a second camera"));
            gridCamII.Children.Add(Caption(btnRecordII, "Record", "Record"));
            gridCamII.Children.Add(Caption(btnChangeCamII, "Change Cam", "Switch to the next camera"));
            Grid.SetColumn(btnAddCamII, 1);
            Grid.SetRow(btnRecordII, 1);
            Grid.SetColumn(btnChangeCamII, 1);
            Grid.SetRow(btnChangeCamII, 1);
            Caption(btnZoomOG, "1:1 px", "Original size").Visibility = Visibility.Collapsed;
            Caption(btnDevice, "Cameras", "Edit the cameras").Visibility = Visibility.Collapsed;
            WrapPanel toolBriefing = Row(gridCamII, Caption(btnRotateLeft2, "Rotate L", "Rotate left"), Caption(btnRotateRight2, "Rotate R", "Rotate right"),
                Caption(btnZoomIn2, "+", "Zoom in"), btnZoomOG, Caption(btnZoomBack2, "1:1", "Zoom back"), Caption(btnZoomOut2, "-", "Zoom out"),
                Caption(btnToViewer, "Viewer", "Show the viewer"), btnDevice, checkActivateViewer);
            Bind(toolBriefing, VisibilityProperty, "IsBriefing", toVisibility);

            TextBlock textTitle = Text(string.Empty);
            textTitle.Foreground = System.Windows.Media.Brushes.White;
            textTitle.SetBinding(TextBlock.TextProperty, new Binding("Title") { Source = this });
            DockPanel titlePanel = new DockPanel();
            titlePanel.Children.Add(panelWindow);
            titlePanel.Children.Add(Stack(textTitle, toolDocument, toolBriefing));
            titleBar.Child = titlePanel;
            titleBar.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x30, 0x30, 0x30));
            lightBorder.Height = 4;

            // 標記頁: 畫圖工具, 顏色, 框線/填滿, 透明度
            System.Windows.Controls.Button btnShape = Caption(btnShapeMenu, "Shapes", "Shape tools");
            panelColor2.ColumnDefinitions.Add(new ColumnDefinition());
            panelColor2.ColumnDefinitions.Add(new ColumnDefinition());
            panelColor2.Children.Add(Caption(btnColor1, "Line", "Line colour"));
            panelColor2.Children.Add(Caption(btnColor2, "Fill", "Fill colour"));
            Grid.SetColumn(btnColor2, 1);
            sliderOpacity1.Width = 120;
            textBoxOpacity1.Width = 40;
            textBoxOpacity1.Text = "1";
            panelOpacity.Orientation = Orientation.Horizontal;
            panelOpacity.Children.Add(Text("Opacity"));
            panelOpacity.Children.Add(Tip(sliderOpacity1, "Opacity"));
            panelOpacity.Children.Add(textBoxOpacity1);
            foreach (RadioButton tool in new RadioButton[] { btnCursor, btnDrag, btnMove, btnPen1, btnPen2, btnLine, btnRect, btnEllipse, btnTriangle, btnPolygon, btnText })
                tool.GroupName = "draw";
            panelGeneral.Children.Add(Caption(btnCursor, "Cursor", "Mask / cursor"));
            panelGeneral.Children.Add(Caption(btnDrag, "Drag", "Drag the video"));
            panelGeneral.Children.Add(Caption(btnMove, "Move", "Move drawings"));
            panelGeneral.Children.Add(Caption(btnPen1, "Pen", "Pen"));
            panelGeneral.Children.Add(Caption(btnPen2, "Marker", "Highlighter"));
            panelGeneral.Children.Add(btnShape);
            panelGeneral.Children.Add(Row(Caption(btnLine, objLine, "Line"), Caption(btnRect, objRect, "Rectangle"), Caption(btnEllipse, objEllipse, "Ellipse"),
                Caption(btnTriangle, objTriangle, "Triangle"), Caption(btnPolygon, objPolygon, "Polygon"), Caption(btnText, "Text", "Text")));
            panelGeneral.Children.Add(Caption(btnThick, "Thickness", "Line thickness"));
            panelGeneral.Children.Add(panelColor2);
            panelGeneral.Children.Add(Caption(checkFrame, "Frame", "Draw the frame"));
            panelGeneral.Children.Add(Caption(checkFill, "Fill", "Fill the shape"));
            panelGeneral.Children.Add(panelOpacity);
            panelGeneral.Children.Add(Caption(btnClear, "Clear", "Clear the drawings"));
            gridTab.Children.Add(panelGeneral);
            tabMark.Header = "Mark";
            tabMark.Content = new ScrollViewer { Content = gridTab, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };

            // 圖庫頁: 刪除工具, 照片與影片清單
            panelGallery.Orientation = Orientation.Horizontal;
            scrollGallery.Content = panelGallery;
            scrollGallery.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollGallery.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            scrollGallery.Height = 120;
            ScrollViewer scrollVideo = new ScrollViewer { Content = panelVideo, Height = 120, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            tabGallery.Header = "Gallery";
            tabGallery.Content = Stack(Text("Pictures"), Row(Caption(btnDelete, "Select", "Select pictures to delete"), Caption(btnDeleteAll, "Delete", "Delete the selected or all pictures"), labelSelect),
                scrollGallery, Text("Videos"), Row(Caption(btnDelete_v, "Select", "Select videos to delete"), Caption(btnDeleteAll_v, "Delete", "Delete the selected or all videos"), labelVideo),
                scrollVideo);

            // 格式頁: 色彩模式與黑白調整, 檔案格式, 鏡像, 影像來源
            foreach (RadioButton format in new RadioButton[] { btnFJpeg, btnFTiff, btnFBmp, btnFPng, btnFGif })
                format.GroupName = "format";
            StackPanel panelBinary = Stack(Text("Threshold"), sliderThreshold, Text("Shadow X"), sliderShadowX, Text("Shadow Y"), sliderShadowY, Text("Clean"), sliderClenRate);
            BindTo(panelBinary, VisibilityProperty, btnBinarySet, "IsChecked", toVisibility);
            Group(colorModeBox, "Colour mode", Row(Caption(radioColor, "Colour", null), Caption(radioGray, "Gray", null), Caption(radioBinary, "B/W", null),
                Caption(btnBinarySet, "B/W settings", "Threshold and shade removal")), panelBinary);
            Group(groupVideo, "Video", Tip(comboSrc, "Video source"), Row(Caption(btnResolution, "Resolution", "Resolution and DPI"), Caption(btnAdjustFov, "FOV", "Calibrate the field of view")),
                Row(Text("DPI"), textDPI), Row(Text("Size"), textResolution));
            Bind(btnResolution, VisibilityProperty, "FunResolution", toVisibility);
            tabFormat.Header = "Format";
            tabFormat.Content = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = Stack(colorModeBox, Text("File format"), Row(Caption(btnFJpeg, "JPG", null), Caption(btnFTiff, "TIFF", null), Caption(btnFBmp, "BMP", null),
                    Caption(btnFPng, "PNG", null), Caption(btnFGif, "GIF", null), Caption(btnJpgQulity, "Quality", "JPG quality")),
                    Row(Caption(btnMirrorHor, "Mirror H", "Mirror horizontally"), Caption(btnMirrorVer, "Mirror V", "Mirror vertically")), groupVideo)
            };

            // 進階頁: 定時/智慧拍照, 書本, 資料夾與檔名, 透視, 參數, 影像處理與其設定
            textBoxTime.Width = 40;
            textBoxFolder.Width = 150;
            textBoxFile.Width = 100;
            panelGrabFunc.Children.Add(Row(Caption(radioGrabTimer, "Timer", "Capture at each interval"), Caption(radioGrabSmart, "Smart", "Capture when the page is still"),
                Tip(textBoxTime, "Interval (s)")));
            System.Windows.Controls.CheckBox checkCab = Check("CAB (colour + B/W)", "IsFunCabCheck");
            Bind(checkCab, VisibilityProperty, "FunCAB", toVisibility);
            System.Windows.Controls.CheckBox checkDs = Check("Dual-camera snapshot", "IsFunDsCheck");
            Bind(checkDs, IsEnabledProperty, "IsFunDsEnable");
            Bind(checkDs, VisibilityProperty, "FunDoubleSnapshot", toVisibility);
            WrapPanel panelPerspective = Row(Caption(checkPerspective, "Perspective", "Correct the perspective"), Caption(btnPerspective, "Set", "Set the perspective points"));
            Bind(panelPerspective, VisibilityProperty, "FunPerspective", toVisibility);
            Caption(checkActivateViewer, "Activate viewer", "Bring the viewer to the front").Visibility = Visibility.Collapsed;
            WrapPanel panelHotkey = Row(Text("Snapshot key"), cbSnapshotKey);
            Bind(panelHotkey, VisibilityProperty, "FunCustomHotkey", toVisibility);
            Bind(labelDebug, ContentProperty, "MsgDebug");

            ToggleButton btnWatermark = Caption(new ToggleButton(), "Watermark", "Add the watermark");
            Bind(btnWatermark, ToggleButton.IsCheckedProperty, "IsWatermarkChecked");
            Bind(btnMerge, ToggleButton.IsCheckedProperty, "IsMergeCheck");
            Bind(checkPage, ToggleButton.IsCheckedProperty, "IsMergeCheck");
            Bind(btnMultiDeskew, ToggleButton.IsCheckedProperty, "IsMultiDeskewCheck");
            Bind(checkMultiDeskew, ToggleButton.IsCheckedProperty, "IsMultiDeskewCheck");
            BindTo(btnDeskew, ToggleButton.IsCheckedProperty, checkDeskew, "IsChecked");
            BindTo(btnFtp, ToggleButton.IsCheckedProperty, checkFtpGrab, "IsChecked");
            Bind(btnGrabToViewer, VisibilityProperty, "FunCustomView", toVisibility);
            WrapPanel panelPerspectiveI = Row(Caption(btnPerspectiveI, "Perspective", "Correct the perspective"), Caption(btnSetPerspective, "...", "Set the perspective points"));
            Bind(panelPerspectiveI, VisibilityProperty, "FunPerspective", toVisibility);
            panelMultiDeskew.ColumnDefinitions.Add(new ColumnDefinition());
            panelMultiDeskew.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            panelMultiDeskew.Children.Add(Caption(btnMultiDeskew, "Multi-deskew", "Crop and deskew several documents"));
            panelMultiDeskew.Children.Add(Caption(btnSetMultiDeskew, "...", "Multi-deskew settings"));
            Grid.SetColumn(btnSetMultiDeskew, 1);
            panelImgPro.Children.Add(Stack(panelPerspectiveI, Row(Caption(btnDeskew, "Deskew", "Deskew"), Caption(btnSetDeskew, "...", "Deskew settings")), panelMultiDeskew,
                Caption(btnInvert, "Negative", "Invert the colours"), Row(Caption(btnMerge, "Merge", "Two pages in one picture"), Caption(btnSetMerge, "...", "Merge settings")),
                Row(btnWatermark, Caption(btnSetWatermark, "...", "Watermark settings")), Caption(btnSetRecognition, "Recognition...", "OCR, barcode and ID form after each snapshot"),
                Row(Caption(btnFtp, "FTP", "Upload each snapshot"), Caption(btnSetFtp, "...", "FTP settings")), Caption(btnGrabToViewer, "To viewer", "Show each snapshot in the viewer"),
                checkCab, checkDs));

            Group(groupDeskew, "Deskew", Caption(checkDeskew, "Deskew", null), Caption(checkDeskewFill, "Fill the edges", null), Tip(cbDeskew, "Method"), Caption(btnDeskewOk, "OK", null));
            Group(groupMerge, "Merge", Caption(checkPage, "Two pages in one picture", null), Row(Caption(radioHor, "Side by side", null), Caption(radioVer, "One above the other", null)), Caption(btnMergeOk, "OK", null));
            Group(groupRecognition, "Recognition", Check("OCR", "IsOcrChecked"), Check("Barcode", "IsBarcodeChecked"), Check("ID form", "IsIdChecked"),
                Row(Text("OCR language"), comboOcrLang), Caption(btnRecognitionOk, "OK", null));
            foreach (System.Windows.Controls.TextBox ip in new System.Windows.Controls.TextBox[] { textIP24, textIP16, textIP8, textIP0, textFtpPort })
                ip.Width = 34;
            textBoxHost.Width = 150;
            textFtpFolder.Width = 150;
            textFtpAccount.Width = 150;
            pwBoxFtp.Width = 150;
            radioFtpHost.GroupName = "ftpUrl";
            radioFtpIp.GroupName = "ftpUrl";
            radioFtpHost.IsChecked = true;
            radioHor.IsChecked = true;
            Group(groupFtp, "FTP", Row(Caption(radioFtpHost, "Host", null), Tip(textBoxHost, "ftp://host")), Row(Caption(radioFtpIp, "IP", null), textIP24, Text("."), textIP16, Text("."), textIP8, Text("."), textIP0, Text(":"), Tip(textFtpPort, "Port")),
                Row(Text("Folder"), textFtpFolder), Row(Text("Account"), textFtpAccount), Row(Text("Password"), pwBoxFtp),
                Caption(checkFtpGrab, "Upload each snapshot", null), Row(Caption(btnTestFtp, "Test FTP", null), Caption(btnFtpOk, "OK", null)));
            Group(groupMultiDeskew, "Multi-deskew", Caption(checkMultiDeskew, "Multi-deskew", null), Tip(cbMultiDeskew, "Method"), Caption(btnMultiDeskewOk, "OK", null));
            foreach (GroupBox group in new GroupBox[] { groupDeskew, groupMerge, groupRecognition, groupFtp, groupMultiDeskew })
                group.Visibility = Visibility.Collapsed;

            tabAdvanced.Header = "Advanced";
            tabAdvanced.Content = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = Stack(Row(panelGrabFunc, Caption(btnGrabs, btnGrabs.Resources["grabStart"], "Start / stop")), Caption(btnGrabBook, "Book", "Book scanning"),
                    Row(Text("Folder"), textBoxFolder, Caption(btnBrowse, "...", "Main folder"), Caption(btnOpenFolder, "Open", "Open the folder")),
                    Row(Text("File name"), textBoxFile, Tip(comboFileNameFigure, "Digits")), panelPerspective,
                    Row(Caption(btnParameter, "Parameters", "Camera parameters"), Caption(btnEnhance, "Enhance", "Image enhancement"), Caption(btnDefaultEnhance, "Default", "Default enhancement")),
                    Row(Caption(btnSaveParameter, "Save", "Save the parameters to a file"), Caption(btnLoadParameter, "Load", "Load the parameters from a file")),
                    Row(Caption(checkFit, "Fit", "Fit the video to the window"), Caption(checkFPS, "FPS", "Show the frame rate"), Caption(checkDAEC, "DAEC", "Dynamic exposure")),
                    panelHotkey, panelImgPro, groupDeskew, groupMerge, groupRecognition, groupFtp, groupMultiDeskew, Row(btnDebug, labelDebug))
            };
            Bind(tabFormat, VisibilityProperty, "IsOpenCtrl", toVisibility);
            Bind(tabAdvanced, VisibilityProperty, "IsOpenCtrl", toVisibility);

            tabControl.Width = 280;
            gridCtrl.Children.Add(tabControl);
            Bind(gridCtrl, VisibilityProperty, "IsOpenUI", toVisibility);
            Bind(gridCtrl, IsEnabledProperty, "IsEnableUI");

            // 影像區與控制面板; 面板方向跟著 gridCtrl.FlowDirection (ChangeFlowDirection)
            Grid body = new Grid();
            body.ColumnDefinitions.Add(new ColumnDefinition());
            body.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            body.SetBinding(FlowDirectionProperty, new Binding("FlowDirection") { Source = gridCtrl });
            borderHost.FlowDirection = FlowDirection.LeftToRight;
            borderHost.Background = System.Windows.Media.Brushes.Black;
            body.Children.Add(borderHost);
            body.Children.Add(gridCtrl);
            Grid.SetColumn(gridCtrl, 1);

            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.CanResizeWithGrip;
            DockPanel root = new DockPanel();
            DockPanel.SetDock(titleBar, Dock.Top);
            DockPanel.SetDock(lightBorder, Dock.Top);
            root.Children.Add(titleBar);
            root.Children.Add(lightBorder);
            root.Children.Add(body);
            Content = root;
        }
    }
}
