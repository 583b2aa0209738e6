/*
 * Coordinates the program's windows from one control window: one camera window (VideoChannel) per
 * configured device, each wrapped in a RadioCams entry, plus a single shared WindowViewer for
 * captured images. Window_Loaded runs a fixed sequence: radio entries are built from
 * App.ConfigCam, then SetWinProperty reads App.ConfigMain and builds the viewer, then device
 * indices are matched to the live camera list, and finally the first camera is opened for the
 * active layout. Checking a radio button creates that camera's window on first use and wires its
 * delegates back to this class for grabbing, OCR, barcode reading, saving and hotkeys. The static
 * RadioCams.currentIndex and RadioCams.subIndex mark the main and secondary cameras, and most
 * handlers index radioCams with them. Closing this window closes the others and writes the
 * settings back through SaveIni and App.SaveINI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace PelroLor
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Compared with App.CustomVersion in both key handlers: when they are equal, F2 grabs an
        /// image with barcode reading turned on; otherwise F2 brings up the viewer.
        /// </summary>
        private const byte barcodeHotkeyVersion = 7;

        /// <summary>
        /// Created once in SpecialSetting and shared by every camera; grabs, OCR, barcode and ID
        /// results all end up in its image hosts.
        /// </summary>
        public WindowViewer winViewer;
        /// <summary>
        /// Entry i is paired with App.ConfigCam[i]: InitialCamRadio adds entries in config order,
        /// and each later addition passes App.ConfigCam.Count - 1 as its index. btnEditCam_Click
        /// relies on this pairing when it relabels the entries.
        /// </summary>
        public List<RadioCams> radioCams;

        /// <summary>
        /// Created in Window_Loaded and used only by DoIdRecognize, so ID recognition needs the
        /// window to have finished loading.
        /// </summary>
        private ModiOcr cModiOcr;

        /// <summary>
        /// 0 docks the camera and viewer beside this window, 1 splits the screen into halves, 2
        /// maximizes both, and 3 selects the maximized taskbar arrangement with the alternate
        /// button set. SetWinProperty writes this field directly, so no rearrangement happens
        /// during startup.
        /// </summary>
        private byte layoutMode = 0;

        public string debugString;

        /// <summary>
        /// Assigning through this property rearranges the windows right away through UpdateMode.
        /// UpdateMode indexes radioCams with RadioCams.currentIndex, so the layout buttons and
        /// hotkeys assume a camera has been selected.
        /// </summary>
        public byte LayoutMode
        {
            get { return this.layoutMode; }
            set
            {
                this.layoutMode = value;
                UpdateMode();
            }
        }

        /// <summary>
        /// Stores the path in App.MainFolder and also mirrors it into textBoxPath. SaveIni persists
        /// textBoxPath.Text as "Path", so assigning through this property keeps both values in
        /// step.
        /// </summary>
        public string MainFolder
        {
            get { return App.MainFolder; }
            set
            {
                App.MainFolder = value;
                this.textBoxPath.Text = value;
            }
        }

        /// <summary>
        /// btnFlowChange_Click toggles this flag. SettingCam applies it to each channel when the
        /// channel is created, so a camera opened later still matches the current direction.
        /// </summary>
        public bool flowLeftToRight = true;

        #region 初始化相關
        /// <summary>
        /// These FindResource calls run before InitializeComponent, while this window has no
        /// resources of its own yet, so the keys resolve from application-level resources. A
        /// missing key throws instead of returning null. The strings go into static fields of the
        /// dialogs and PhotoData, so they apply to every instance created later.
        /// </summary>
        public MainWindow()
        {
            WinRename.ok = (this.FindResource("c_btnOK") as String);
            WinRename.cancel = (this.FindResource("c_btnCancel") as String);
            WinRename.title = (this.FindResource("c_textRename") as String);
            WinRename.illegal = (this.FindResource("v_msgFileName") as String);
            WinRename.hasFile = (this.FindResource("c_msgFileExists") as String);

            WinSnapshot.MSG = (this.FindResource("v_msgNextpage") as String);

            WinFovSet.textAccept = (this.FindResource("c_textAccept") as String);
            WinFovSet.textCancel = (this.FindResource("c_btnCancel") as String);
            WinFovSet.msg1 = (this.FindResource("v_tipDoFov1") as String);
            WinFovSet.msg2 = (this.FindResource("v_tipDoFov2") as String);
            WinFovSet.textWidthValue = (this.FindResource("n_labelWidth") as String);
            WinFovSet.textHeightValue = (this.FindResource("n_labelHeight") as String);

            PhotoData.STRING_FILEPATH = (this.FindResource("c_textFilePath") as String);
            PhotoData.STRING_SIZE = (this.FindResource("c_textFileSize") as String);
            PhotoData.STRING_CREATE_TIME = (this.FindResource("c_textCreateTime") as String);
            PhotoData.STRING_WRITE_TIME = (this.FindResource("c_textWriteTime") as String);

            InitializeComponent();
            // Binds the "show" and "hide" storyboards to this window, so later Begin() calls
            // animate this window without naming a target.
            Storyboard.SetTarget(this.Resources["show"] as Storyboard, this);
            Storyboard.SetTarget(this.Resources["hide"] as Storyboard, this);
        }

        /// <summary>
        /// The order of these calls matters. SetWinProperty builds winViewer and sets layoutMode,
        /// and both the mode switch below and FirstRun depend on them.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            cModiOcr = new ModiOcr();
            // The OCR model is looked up in a "ModiModel" folder beside the executable.
            cModiOcr.SetModelPath(Path.Combine(App.startupPath, "ModiModel"));   

            // Creates only the radio entries. No VideoChannel exists until a radio button is
            // checked.
            InitialCamRadio(); 

            SetWinProperty();

            // For every custom version except these two, the camera indices stored in
            // App.ConfigCam are recomputed from the live device list before any channel opens.
            switch (App.CustomVersion)
            {
                case (byte)customVersion.ACE:
                case (byte)customVersion.brivevo:
                    break;

                default:
                    AllocateCamIndex();
                    break;
            }

            switch (this.layoutMode)
            {
                default:
                    // These handlers are attached only in layouts other than 3, so dragging this
                    // window or hovering over it never moves or animates anything in layout 3.
                    LocationChanged += Window_LocationChanged;
                    this.MouseEnter += Window_MouseEnter;
                    this.MouseLeave += Window_MouseLeave;

                    // With zero configured devices no camera opens at startup. The first camera
                    // then appears when the user adds one through btnSelectACam_Click, which calls
                    // FirstRun.
                    if (Convert.ToInt16(App.ConfigMain["NumOfDevice"]) > 0)
                    {                        
                        FirstRun();
                    }

                    break;

                case 3:
                    // In layout 3 with no configured devices, the user must pick a camera before
                    // anything opens. ShowInTaskbar keeps the dialog reachable from the taskbar.
                    if (Convert.ToInt16(App.ConfigMain["NumOfDevice"]) <= 0)
                    {                        
                        string[] camNames = GetAllCameras(); 
                        string str_btnOK = this.FindResource("c_btnOK") as String;

                        WinSelectCam selector = new WinSelectCam(camNames, str_btnOK);
                        selector.ShowInTaskbar = true;
                        bool? result = selector.ShowDialog();

                        // If the user cancels, only a maximized viewer is shown, with its minimize
                        // button hidden. The method returns before FirstRunBriefing, so no camera
                        // window is opened.
                        if (result.Value == false)
                        {
                            winViewer.WindowState = WindowState.Maximized;
                            winViewer.ShowInTaskbar = true;
                            winViewer.btnMin.Visibility = Visibility.Hidden;
                            winViewer.Show();

                            return;
                        }

                        // After an OK result the code reads the last App.ConfigCam entry, relying
                        // on the dialog having appended the chosen device there.
                        AddRadioCam(App.ConfigCam.Last()["Name"], App.ConfigCam.Count - 1, App.ConfigCam.Last()["DeviceName"]);
                    }

                    FirstRunBriefing();

                    break;
            }
        }
        #endregion

        #region 視窗設定
        /// <summary>
        /// Each setting is read in its own try block. A malformed value is reported in a message
        /// box titled with that setting, and the remaining settings are still read.
        /// </summary>
        private void SetWinProperty()
        {
            try
            {
                double size = Convert.ToDouble(App.ConfigMain["UiScale"]);
                // Scales outside 1..2 fall back to 1. For example, 2.5 and 0.8 both become 1,
                // while 1.5 is kept.
                App.uiScale = (size > 2 || size < 1) ? 1 : size; 
            }            
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "UI size");
            }

            try
            {
                if (Convert.ToInt16(App.ConfigMain["NumOfDevice"]) > 0)
                {
                    // StartCam is only read when devices exist. Otherwise RadioCams.currentIndex
                    // keeps whatever value the static already held.
                    RadioCams.currentIndex = Convert.ToInt16(App.ConfigMain["StartCam"]);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "StartCam");
            }

            try
            {
                string str = App.ConfigMain["Path"];
                // DriveInfo cannot be built from a UNC path, so share paths skip it and are
                // accepted as they are.
                bool isShare = str.StartsWith(@"\\"); // 網路共用路徑沒有磁碟機代號
                DriveInfo driveInfo = isShare ? null : new DriveInfo(str);

                // Local paths are kept only on fixed or network drives. A removable or optical
                // drive falls back to a "Snapshot" folder at the root of the startup drive; for
                // example, a startup path of D:\Tools gives D:\Snapshot.
                if (isShare || driveInfo.DriveType == DriveType.Fixed || driveInfo.DriveType == DriveType.Network)
                {
                    MainFolder = str;
                }
                else
                {
                    MainFolder = Path.Combine(Path.GetPathRoot(App.startupPath), "Snapshot");
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "Path");
            }

            // The field is written directly, not through LayoutMode, so UpdateMode does not run
            // before any camera exists.
            this.layoutMode = App.Version;
            // Runs after MainFolder is set, because the Briefing branch copies textBoxPath.Text
            // into the viewer's folder box.
            SpecialSetting();

            Title = App.VersionName;            

            // Only versions below Briefing honour a saved LayoutMode, and only values 0 to 2. A
            // saved 3 or any larger number leaves the App.Version value in place.
            if (App.Version < (byte)layoutVersion.Briefing)
            {
                try
                {
                    byte mode = Convert.ToByte(App.ConfigMain["LayoutMode"]);

                    if (mode < 3)
                    {
                        layoutMode = mode;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Layout");
                }
            }

            try
            {
                // Top is assigned before Left, so if the Top value fails to parse, Left is not
                // read. Each coordinate is checked on its own: a Left of -50, or 3000 on a
                // 1920-pixel-wide primary screen, is reset to 0.
                Top = Convert.ToDouble(App.ConfigMain["Top"]);
                Left = Convert.ToDouble(App.ConfigMain["Left"]);

                if (Left < 0 || Left > SystemParameters.PrimaryScreenWidth)
                {
                    Left = 0;
                }
                if (Top < 0 || Top > SystemParameters.PrimaryScreenHeight)
                {
                    Top = 0;
                }                        
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Location");
            }           
        }

        /// <summary>
        /// Builds the shared viewer and hooks its buttons and delegates back to this window. The
        /// Briefing version gets a taskbar viewer with its own button set and hides this window.
        /// Other versions route gallery clicks through the static PhotoData delegates.
        /// </summary>
        private void SpecialSetting()
        {
            winViewer = new WindowViewer();
            winViewer.btnSaveTo.Click += btnSaveTo_Click;
            winViewer.KeyDown += ControlCenter_KeyDown;            
            winViewer.CheckMac = CheckMac;
            winViewer.AppendMac = AppendMac;

            // MovieData.MovieMenuClick is static, so every movie item's menu action goes through
            // MovieCtrl.
            MovieData.MovieMenuClick = MovieCtrl;

            switch (App.Version)
            {
                case (byte)layoutVersion.Briefing: //App定制用                    
                    winViewer.ShowInTaskbar = true;                    
                    winViewer.textFolder.Text = this.textBoxPath.Text;

                    winViewer.btnFlowChange.Visibility = Visibility.Visible;
                    winViewer.btnToCam.Visibility = Visibility.Visible;

                    winViewer.btnMin.Visibility = Visibility.Visible;
                    
                    winViewer.btnNew.Visibility = Visibility.Visible;

                    winViewer.btnEnd.Visibility = Visibility.Hidden;

                    winViewer.btnSaveTo.Visibility = Visibility.Hidden;
                    winViewer.btnPrePage.Visibility = Visibility.Hidden;
                    winViewer.btnNextPage.Visibility = Visibility.Hidden;
                    winViewer.btnFinalPage.Visibility = Visibility.Hidden;
                    winViewer.btnHomePage.Visibility = Visibility.Hidden;

                    winViewer.btnMail.Visibility = Visibility.Hidden;
                    winViewer.textCurrentPage.Visibility = Visibility.Hidden;

                    winViewer.btnMin.Click += btnAllMinE_Click;   
                    
                    // Four image hosts are created and the first is marked selected. GrabToViewer
                    // in layout 3, DoOcr, DoBarcode and DoIdRecognize all write into
                    // imgHosts[ImageHost.selected].
                    winViewer.NewImageHost();
                    winViewer.NewImageHost();
                    winViewer.NewImageHost();
                    winViewer.NewImageHost();
                    winViewer.imgHosts[0].IsSelected = true;

                    winViewer.btnFlowChange.Click += btnFlowChange_Click;
                    winViewer.btnToCam.Click += btnCam_Click;

                    winViewer.CloseApp = CloseApp;
                    winViewer.SaveSource = SaveTo;

                    // In this version the user works only through the viewer and camera windows;
                    // this window stays hidden and off the taskbar.
                    this.ShowInTaskbar = false;
                    this.Visibility = Visibility.Hidden;

                    break;

                default:
                    PhotoData.ImageDataClick = Image_Click;
                    PhotoData.DataRightClick = PhotoCtrl;

                    winViewer.SaveSource = SaveTo;
                    winViewer.UpdateGallery = UpdateGallery;
                    winViewer.AddToGallery = AddToGallery;

                    break;
            }

            // FuncEnable[1] gates camera addition and removal here, and SettingCam also uses it to
            // gate the second-camera controls.
            if (!App.FuncEnable[1])
            {
                this.btnSelectACam.Visibility = Visibility.Hidden;
                this.btnRemoveCam.Visibility = Visibility.Hidden;
            }
            // Without FuncEnable[5], versions below Briefing keep a single image buffer in the
            // viewer and hide its layout panel.
            if (!App.FuncEnable[5] && App.Version < (byte)layoutVersion.Briefing)
            {
                winViewer.hostBuffCount = 1;
                winViewer.panelLayout.Visibility = Visibility.Hidden;
            }
        }

        private string[] GetAllCameras() //讀取連接裝置
        {
            // Opens a LightDX handle, selects the capture source, fills the buffer with the camera
            // list, and releases the handle before the list is parsed. Only the first nLength
            // characters of the 2048-character buffer are used.
            IntPtr hldxPtr = LightDXDLL.InitLightDX();
            LightDXDLL.AD_SelectNICapSrc(hldxPtr, 6716, 256, 1); //USB 3.0

            StringBuilder stbldx = new StringBuilder(2048);
            int nLength;
            LightDXDLL.ListAllCamerasByOrderW(hldxPtr, stbldx, out nLength);

            string str_listedNames = stbldx.ToString(0, nLength);
            LightDXDLL.RelaeseLightDX(hldxPtr);

            string oldName = App.ConfigMain["NICapUsbName"];
            List<string> displayNames = new List<string>();
            bool hasName = false;

            // The split is on '\r' and '\n' separately, so "A\r\nB" yields "A", "", "B". The empty
            // entries are kept, and AllocateCamIndex skips them when counting. Duplicate names are
            // kept too, so two identical cameras appear twice, in device order.
            foreach (string newName in str_listedNames.Split(new[] { '\r', '\n' }))
            {
                displayNames.Add(newName);
                if (newName == oldName)
                {
                    hasName = true;
                }
            }
            // When FuncEnable[8] is set, the configured NICapUsbName is appended even if no such
            // device is listed, so it can still be chosen in the dialogs.
            if (!hasName && App.FuncEnable[8])
            {
                displayNames.Add(oldName);
            }

            return displayNames.ToArray();
        }

        /// <summary>
        /// Replaces the list with a new one and adds one entry per App.ConfigCam item, in config
        /// order.
        /// </summary>
        private void InitialCamRadio()
        {
            radioCams = new List<RadioCams>();

            for (int i = 0; i < App.ConfigCam.Count; i++)
            {
                string name = App.ConfigCam[i]["Name"];
                string devName = App.ConfigCam[i]["DeviceName"];
                AddRadioCam(name, i, devName);
            }
        }

        /// <summary>
        /// Builds a radio entry, hooks its Checked event to open the camera, and shows it in
        /// camPanel. Versions below Briefing also register one PhotoData render per camera.
        /// </summary>
        private void AddRadioCam(string name, int index, string devName)
        {
            RadioCams cam = new RadioCams(name, index, devName);
            cam.radioButton.Checked += radioButton_Checked;
            radioCams.Add(cam);
            this.camPanel.Children.Add(cam); 

            if (App.Version < (byte)layoutVersion.Briefing)
            {
                PhotoData.AddPhotoRender();
            }            

            // Once there are two or more entries the add button is hidden. Entries loaded from the
            // config are not limited by this check.
            int limit = 2;

            if (radioCams.Count >= limit )
            {
                this.btnSelectACam.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Called only right after a VideoChannel is constructed, from ShowVideoChannel or
        /// ShowSubVideo, so each channel's handlers and delegates are attached exactly once. It
        /// wires the channel back to this window, then sizes it for the current layout, then hides
        /// controls according to the feature flags and the custom version.
        /// </summary>
        private void SettingCam(int camIndex)  //露出的Controller設定
        {
            radioCams[camIndex].videoChannel.btnFlowChange.Click += btnFlowChange_Click;
            radioCams[camIndex].videoChannel.CloseApp = CloseApp;
            radioCams[camIndex].videoChannel.ChangeFlowDirection(flowLeftToRight);
            radioCams[camIndex].videoChannel.KeyDown += ControlCenter_KeyDown;
            radioCams[camIndex].videoChannel.winCanvas.KeyDown += ControlCenter_KeyDown;

            radioCams[camIndex].videoChannel.GrabToViewer = GrabToViewer;
            radioCams[camIndex].videoChannel.ViewImages = ShowImages;
            radioCams[camIndex].videoChannel.DSnapshot = GrabAllImage;
            radioCams[camIndex].videoChannel.DFormKeyDown = DoVideoHotKey;
            radioCams[camIndex].videoChannel.GetViewerLocation = GetViewerLocation;            

            string str_Height, str_Width;
            double value;

            switch (layoutMode)
            {
                default:
                    radioCams[camIndex].videoChannel.WindowState = WindowState.Normal;
                    // Layout 0 places the channel against this window. A stored size of 0 means a
                    // default: height 0 gives half the full primary screen height, and width 0
                    // gives a third of its width (640 on a 1920-wide screen).
                    radioCams[camIndex].videoChannel.SetPosition(Left, Top, Width, 0);

                    try
                    {
                        str_Height = App.ConfigCam[camIndex]["Height"];
                        str_Width = App.ConfigCam[camIndex]["Width"];

                        value = Convert.ToDouble(str_Height);
                        radioCams[camIndex].videoChannel.Height = (value == 0) ? SystemParameters.FullPrimaryScreenHeight / 2 : value;

                        value = Convert.ToDouble(str_Width);
                        radioCams[camIndex].videoChannel.Width = (value == 0) ? SystemParameters.FullPrimaryScreenWidth / 3: value;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Cam size");
                    }                    

                    break;

                // Layout 1 puts the camera in the left half of the screen at full height. FirstRun
                // and UpdateMode put the viewer in the right half.
                case 1:
                    radioCams[camIndex].videoChannel.WindowState = WindowState.Normal;
                    radioCams[camIndex].videoChannel.Top = 0;
                    radioCams[camIndex].videoChannel.Left = 0;
                    radioCams[camIndex].videoChannel.Height = SystemParameters.FullPrimaryScreenHeight;
                    radioCams[camIndex].videoChannel.Width = SystemParameters.FullPrimaryScreenWidth / 2;

                    break;

                case 2:
                    radioCams[camIndex].videoChannel.WindowState = WindowState.Maximized;

                    break;

                // Layout 3 maximizes the channel, shows it in the taskbar and wires the alternate
                // "II" button set. The gallery tab is hidden, so grabs go straight into the
                // viewer's selected host.
                case 3: //App定製組態
                    radioCams[camIndex].videoChannel.WindowState = WindowState.Maximized;
                    radioCams[camIndex].videoChannel.ShowInTaskbar = true;
                    
                    radioCams[camIndex].videoChannel.btnDevice.Visibility = Visibility.Visible;
                    radioCams[camIndex].videoChannel.Model.IsEnableUI = true;
                    radioCams[camIndex].videoChannel.checkActivateViewer.Visibility = Visibility.Visible;
                    radioCams[camIndex].videoChannel.Model.IsOpenCtrl = false;

                    radioCams[camIndex].videoChannel.btnMin.Click += btnAllMinV_Click;
                    radioCams[camIndex].videoChannel.btnToViewer.Click += btnView_Click;
                    radioCams[camIndex].videoChannel.btnDevice.Click += btnEditCam_Click;

                    radioCams[camIndex].videoChannel.btnChangeCamII.Click += btnChangeCam_Click;

                    radioCams[camIndex].videoChannel.btnAddCamII.Checked += btnAddCam_Checked;
                    radioCams[camIndex].videoChannel.btnAddCamII.Unchecked += btnAddCam_Unchecked;

                    radioCams[camIndex].videoChannel.tabMark.IsSelected = true;

                    radioCams[camIndex].videoChannel.tabGallery.Visibility = Visibility.Hidden;

                    break;
            }               

            // All layouts except 3 get the gallery, the recognition delegates and the first button
            // set, and they watch visibility so that hiding a second camera unchecks its toggle.
            if (layoutMode != 3)
            {
                radioCams[camIndex].videoChannel.IsVisibleChanged += new DependencyPropertyChangedEventHandler(videoChannel_IsVisibleChanged);

                radioCams[camIndex].videoChannel.DoOcrFromFile = DoOcr;
                radioCams[camIndex].videoChannel.DoBarcodeFromFile = DoBarcode;
                radioCams[camIndex].videoChannel.DoIdRecognize = DoIdRecognize;

                radioCams[camIndex].videoChannel.tabGallery.IsSelected = true;

                radioCams[camIndex].videoChannel.btnBrowse.Click += btnOpenPath_Click;
                radioCams[camIndex].videoChannel.DeleteViewerPhoto = DeleteViewer;

                radioCams[camIndex].videoChannel.btnChangeCam.Click += btnChangeCam_Click;

                radioCams[camIndex].videoChannel.btnAddCam.Checked += btnAddCam_Checked;
                radioCams[camIndex].videoChannel.btnAddCam.Unchecked += btnAddCam_Unchecked;
            }

            if (!App.FuncEnable[0])
            {
                radioCams[camIndex].videoChannel.panelMultiDeskew.Visibility = Visibility.Hidden; 
            }

            if(!App.FuncEnable[1])
            {
                radioCams[camIndex].videoChannel.btnAddCam.Visibility = Visibility.Hidden;
                radioCams[camIndex].videoChannel.btnChangeCam.Visibility = Visibility.Hidden;
                radioCams[camIndex].videoChannel.btnDevice.Visibility = Visibility.Hidden;
                // Clearing this static also disables the Ctrl+Z and Ctrl+X second-camera hotkeys
                // in both key handlers.
                VideoChannel.enableSubCam = false;

                if (App.Version == (byte)layoutVersion.Briefing)
                {
                    radioCams[camIndex].videoChannel.btnAddCamII.Visibility = Visibility.Hidden;
                    radioCams[camIndex].videoChannel.btnChangeCamII.Visibility = Visibility.Hidden;

                    // With the add and change buttons hidden, the grab and record buttons span two
                    // columns to fill the freed space.
                    Grid.SetColumnSpan(radioCams[camIndex].videoChannel.btnGrabII, 2);
                    Grid.SetColumnSpan(radioCams[camIndex].videoChannel.btnRecordII, 2);
                }
            }

            if (!App.FuncEnable[3])
            {
                radioCams[camIndex].videoChannel.btnSaveParameter.Visibility = Visibility.Hidden;
                radioCams[camIndex].videoChannel.btnLoadParameter.Visibility = Visibility.Hidden;
            }

            if (!App.FuncEnable[4])
            {
                radioCams[camIndex].videoChannel.btnAdjustFov.Visibility = Visibility.Hidden;
            }

            switch (App.CustomVersion)
            {
                case (byte)customVersion.brivevo:
                    radioCams[camIndex].videoChannel.btnZoomOG.Visibility = Visibility.Visible;
                    radioCams[camIndex].videoChannel.btnCursor.Visibility = Visibility.Hidden;
                    radioCams[camIndex].videoChannel.panelOpacity.Visibility = Visibility.Hidden;
                    radioCams[camIndex].videoChannel.btnZoomBack2.Visibility = Visibility.Hidden;

                    radioCams[camIndex].videoChannel.btnAddCamII.Visibility = Visibility.Hidden;
                    radioCams[camIndex].videoChannel.btnChangeCamII.Visibility = Visibility.Hidden;

                    Grid.SetColumnSpan(radioCams[camIndex].videoChannel.btnGrabII, 2);
                    Grid.SetColumnSpan(radioCams[camIndex].videoChannel.btnRecordII, 2);

                    StackPanel panelGeneral = radioCams[camIndex].videoChannel.panelGeneral;
                    Button btnThick = radioCams[camIndex].videoChannel.btnThick; 
                    Grid panelColor2 = radioCams[camIndex].videoChannel.panelColor2;

                    // Both elements are removed before being inserted again, because a UIElement
                    // cannot appear twice in a panel's Children. Insert at 5 and 6 requires the
                    // panel to still have at least 5 children after the removals, or it throws.
                    panelGeneral.Children.Remove(btnThick);
                    panelGeneral.Children.Remove(panelColor2);
                    panelGeneral.Children.Insert(5, btnThick);
                    panelGeneral.Children.Insert(6, panelColor2);

                    break;
            }
        }

        /// <summary>
        /// For each config entry, finds the first listed device with the same name that no earlier
        /// entry has claimed, and stores that device's position among the non-empty list entries as
        /// CamIndex. For example, with the list [CamA, "", CamB, CamA] and entries CamA, CamA,
        /// CamB, the indices are 0, 2 and 1. An entry whose name is not listed keeps its old
        /// CamIndex.
        /// </summary>
        private void AllocateCamIndex()
        {
            string[] camNames = GetAllCameras();

            bool[] nameAllocated = new bool[camNames.Length]; 

            foreach (Dictionary<string, string> camConfig in App.ConfigCam)
            {
                string originalName = camConfig["DeviceName"];
                int sameNameCount = 0;

                for (int i = 0; i < camNames.Length; i++)
                {
                    if (camNames[i] != string.Empty)
                    {
                        if (originalName == camNames[i] && !nameAllocated[i])
                        {
                            camConfig["CamIndex"] = sameNameCount.ToString();
                            nameAllocated[i] = true;
                            break;
                        }

                        // The counter goes up for every non-empty name passed, whether or not it
                        // matches. The result is therefore a position in the device list, not a
                        // count of same-named devices.
                        sameNameCount++;
                    }           
                }
            }
        }

        /// <summary>
        /// Checks the start camera's radio button (the first one when currentIndex is negative),
        /// which opens its channel through radioButton_Checked, and then places the viewer for the
        /// layout. This is the entry point for the first camera only; later cameras open when their
        /// radio buttons are checked.
        /// </summary>
        private void FirstRun()
        {
            switch (layoutMode)
            {
                case 1:
                    if (RadioCams.currentIndex < 0)
                    {
                        radioCams[0].radioButton.IsChecked = true;
                                               
                    }
                    else
                    {
                        radioCams[RadioCams.currentIndex].radioButton.IsChecked = true;
                    }

                    winViewer.WindowState = WindowState.Normal;
                    winViewer.Top = 0;
                    winViewer.Left = SystemParameters.FullPrimaryScreenWidth / 2;
                    winViewer.Height = SystemParameters.FullPrimaryScreenHeight;
                    winViewer.Width = SystemParameters.FullPrimaryScreenWidth / 2;
                    winViewer.Show();

                    // In layouts 1 and 2 this window becomes an always-on-top strip a quarter of
                    // the way down the screen. The "hide" animation tucks it away until hovered or
                    // activated.
                    this.Topmost = true;
                    this.Top = SystemParameters.PrimaryScreenHeight / 4;

                    (this.Resources["hide"] as Storyboard).Begin();

                    break;

                case 2:
                    // The viewer is shown and maximized before the camera's radio button is
                    // checked here, unlike layout 1, where the camera's radio button is checked
                    // first.
                    winViewer.Show();
                    winViewer.WindowState = WindowState.Maximized;

                    if (RadioCams.currentIndex < 0)
                    {
                        radioCams[0].radioButton.IsChecked = true;

                    }
                    else
                    {
                        radioCams[RadioCams.currentIndex].radioButton.IsChecked = true;
                    }

                    this.Topmost = true;
                    this.Top = SystemParameters.PrimaryScreenHeight / 4;

                    (this.Resources["hide"] as Storyboard).Begin();

                    break;

                default:
                    if (RadioCams.currentIndex < 0)
                    {
                        radioCams[0].radioButton.IsChecked = true;

                    }
                    else
                    {
                        radioCams[RadioCams.currentIndex].radioButton.IsChecked = true;
                    }

                    winViewer.WindowState = WindowState.Normal;
                    // The viewer's x position is this window's right edge plus the camera's width.
                    // For example, Left 0, Width 80 and a 640-wide channel give 720. This uses
                    // RadioCams.currentIndex after the check above.
                    winViewer.SetPosition(Left + Width + radioCams[RadioCams.currentIndex].videoChannel.ActualWidth, Top, 0);

                    try
                    {
                        // As with the camera size, a stored viewer size of 0 means half the screen
                        // height or a third of its width.
                        string str_Height = App.ConfigMain["ViewerHeight"] ;
                        string str_Width = App.ConfigMain["ViewerWidth"];

                        var value = Convert.ToDouble(str_Height);
                        winViewer.Height = (value == 0) ? SystemParameters.FullPrimaryScreenHeight / 2 : value;

                        value = Convert.ToDouble(str_Width);
                        winViewer.Width = (value == 0) ? SystemParameters.FullPrimaryScreenWidth / 3 : value;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Viewer size");
                    }                    

                    winViewer.Show();                                        

                    break;
            }

            OnFirstRun();
        }

        /// <summary>
        /// Opens the viewer maximized and checks the first camera, so at least one radio entry must
        /// exist by now. Window_Loaded returns earlier when none was chosen.
        /// </summary>
        private void FirstRunBriefing() //App定制用
        {
            winViewer.WindowState = WindowState.Maximized;
            winViewer.Show();

            radioCams[0].radioButton.IsChecked = true;
            OnFirstRun();
        }

        /// <summary>
        /// The StateChanged hook and the layout, path and camera-switch panels are enabled here,
        /// once a camera has been opened.
        /// </summary>
        private void OnFirstRun()
        {
            this.StateChanged += new EventHandler(MainWindow_StateChanged);

            this.panelLayout.IsEnabled = true;
            this.panelPath.IsEnabled = true;
            this.panelSwitch.IsEnabled = true;
        }

        #endregion

        #region 各式鈕事件
        /// <summary>
        /// Lets the user pick a device. On OK, a radio entry is added for the App.ConfigCam entry
        /// the dialog appended. Only the very first camera goes through FirstRun; later ones wait
        /// for their radio button.
        /// </summary>
        private void btnSelectACam_Click(object sender, RoutedEventArgs e)
        {
            string[] camNames = GetAllCameras();

            string str_btnOK = this.FindResource("c_textNew") as String; 

            WinSelectCam selector = new WinSelectCam(camNames, str_btnOK);
            bool? result = selector.ShowDialog();

            if (result.Value == true)
            {
                AddRadioCam(App.ConfigCam.Last()["Name"],  App.ConfigCam.Count - 1, App.ConfigCam.Last()["DeviceName"]);

                if (radioCams.Count <= 1)
                {
                    FirstRun();
                }
            }
        }

        /// <summary>
        /// Renames the radio entries by index from App.ConfigCam after the editor closes with OK,
        /// then offers a restart. If the user declines, the new labels stay and the config is
        /// written on close through Window_Closing.
        /// </summary>
        private void btnEditCam_Click(object sender, RoutedEventArgs e)
        {
            if (radioCams.Count <= 0)
            {
                return;
            }

            string[] camNames = GetAllCameras();
            WinEditCam camEditor = new WinEditCam(camNames);
            bool? result = camEditor.ShowDialog();

            if (result.Value == true)
            {
                for (int i = 0; i < radioCams.Count; i++)
                {
                    string modName = App.ConfigCam[i]["Name"];
                    radioCams[i].radioButton.Content = modName;
                }

                string restart = string.Format("{0}\n\n{1}",
                    this.FindResource("m_msgEditCam") as String,
                    this.FindResource("m_msgRestart") as String);

                if (MessageBox.Show(restart, "", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    SaveIni();
                    App.SaveINI();

                    App.RestartApp();
                }
            }
        }        

        /// <summary>
        /// Turns on the second camera. With one camera or none, the user is first asked to add
        /// another, and cancelling unchecks the toggle; btnAddCam_Unchecked then returns because
        /// subIndex is still negative. A non-negative subIndex, such as the one btnChangeCam_Click
        /// sets, is reused; otherwise the next camera after the main one is chosen, wrapping around
        /// (main 1 of 2 gives 0).
        /// </summary>
        private void btnAddCam_Checked(object sender, RoutedEventArgs e)
        {
            if (radioCams.Count <= 1)
            {
                string[] camNames = GetAllCameras();
                string str_btnFinish = this.FindResource("c_textFinish") as String; 

                WinSelectCam selector = new WinSelectCam(camNames, str_btnFinish);
                bool? result = selector.ShowDialog();

                if (result.Value == false)
                {
                    ((ToggleButton)sender).IsChecked = false;
                    return;
                }

                AddRadioCam(App.ConfigCam.Last()["Name"], App.ConfigCam.Count - 1, App.ConfigCam.Last()["DeviceName"]);
            }

            if (RadioCams.subIndex < 0)
            {
                RadioCams.subIndex = RadioCams.currentIndex + 1;
                if (RadioCams.subIndex >= radioCams.Count)
                {
                    RadioCams.subIndex = 0;
                }
            }

            ShowSubVideo(RadioCams.subIndex);

            // ShowSubVideo does not touch audio, so the second camera is unmuted here explicitly.
            radioCams[RadioCams.subIndex].videoChannel.Silence = false;            
        }

        /// <summary>
        /// Turns off the second camera. Its state is recorded through RadioCams.SetSubState before
        /// Hide and the restyling below. Every setting ShowSubVideo changed is then reverted:
        /// topmost, border height 10 back to 20, UI open and enabled, radio button enabled, and
        /// WindowStyle back to None. Detaching the Closing handler keeps the += in ShowSubVideo
        /// balanced, and subIndex returns to -1.
        /// </summary>
        private void btnAddCam_Unchecked(object sender, RoutedEventArgs e)
        {
            if (RadioCams.subIndex < 0)
            {
                return;
            }

            RadioCams.SetSubState(radioCams[RadioCams.subIndex].videoChannel);

            radioCams[RadioCams.subIndex].videoChannel.Hide();            
            radioCams[RadioCams.subIndex].videoChannel.Silence = true;

            radioCams[RadioCams.subIndex].videoChannel.Topmost = false;
            radioCams[RadioCams.subIndex].videoChannel.lightBorder.Height = 20;
            radioCams[RadioCams.subIndex].videoChannel.Model.IsOpenUI = true;
            radioCams[RadioCams.subIndex].videoChannel.Model.IsEnableUI = true;

            radioCams[RadioCams.subIndex].radioButton.IsEnabled = true;

            radioCams[RadioCams.subIndex].videoChannel.WindowStyle = WindowStyle.None;
            radioCams[RadioCams.subIndex].videoChannel.UpdateMaskLocation();

            radioCams[RadioCams.subIndex].videoChannel.Closing -= SubChannel_Closing;
            RadioCams.subIndex = -1;
        }

        /// <summary>
        /// Closing the second camera's window unchecks the main channel's add toggle for this
        /// version's button set, so the cleanup in btnAddCam_Unchecked runs.
        /// </summary>
        private void SubChannel_Closing(object sender, CancelEventArgs e)
        {
            if (App.Version < (byte)layoutVersion.Briefing)
            {
                radioCams[RadioCams.currentIndex].videoChannel.btnAddCam.IsChecked = false;
            }
            else
            {
                radioCams[RadioCams.currentIndex].videoChannel.btnAddCamII.IsChecked = false;
            }
        }

        /// <summary>
        /// With a second camera showing, swaps it with the main one: main 0 and second 1 become
        /// main 1 and second 0. Without a second camera, moves to the next camera and wraps around,
        /// so with 2 cameras 1 goes to 0. With fewer than two cameras nothing happens.
        /// </summary>
        private void btnChangeCam_Click(object sender, RoutedEventArgs e)
        {
            if (radioCams.Count <= 1)
            {
                return;
            }

            if (RadioCams.subIndex >= 0)
            {
                int tempSub = RadioCams.subIndex;
                int tempMain = RadioCams.currentIndex;

                if (App.Version < (byte)layoutVersion.Briefing)
                {
                    // Unchecking first runs btnAddCam_Unchecked, which re-enables the old second
                    // camera's radio button and clears subIndex before it is overwritten below.
                    radioCams[RadioCams.currentIndex].videoChannel.btnAddCam.IsChecked = false;
                }
                else
                {
                    radioCams[RadioCams.currentIndex].videoChannel.btnAddCamII.IsChecked = false;
                }

                // Setting subIndex to the old main camera before the toggle is checked makes
                // btnAddCam_Checked reuse it instead of choosing the next camera.
                RadioCams.subIndex = tempMain;
                radioCams[tempSub].radioButton.IsChecked = true;

                if (App.Version < (byte)layoutVersion.Briefing)
                {
                    radioCams[tempSub].videoChannel.btnAddCam.IsChecked = true;
                }
                else
                {
                    radioCams[tempSub].videoChannel.btnAddCamII.IsChecked = true;
                }
                return;
            }

            int nextCamIndex = RadioCams.currentIndex + 1;
            if (nextCamIndex >= radioCams.Count)
            {
                nextCamIndex = 0;
            }
            radioCams[nextCamIndex].radioButton.IsChecked = true;
        }

        /// <summary>
        /// Flips the flow direction on every camera that has a channel and on the viewer's panels.
        /// Channels created later pick the direction up in SettingCam.
        /// </summary>
        private void btnFlowChange_Click(object sender, RoutedEventArgs e)
        {
            if (flowLeftToRight)
            {
                foreach (RadioCams camera in radioCams)
                {
                    if (camera.videoChannel != null)
                    {
                        camera.videoChannel.ChangeFlowDirection(false);
                    }
                }

                winViewer.subPanel.HorizontalAlignment = HorizontalAlignment.Right;
                winViewer.toolPanel.FlowDirection = FlowDirection.RightToLeft;
                winViewer.toolPanel.HorizontalAlignment = HorizontalAlignment.Right;

                flowLeftToRight = false;
            }
            else
            {
                foreach (RadioCams camera in radioCams)
                {
                    if (camera.videoChannel != null)
                    {
                        camera.videoChannel.ChangeFlowDirection(true);
                    }
                }

                winViewer.subPanel.HorizontalAlignment = HorizontalAlignment.Left;
                winViewer.toolPanel.FlowDirection = FlowDirection.LeftToRight;
                winViewer.toolPanel.HorizontalAlignment = HorizontalAlignment.Left;

                flowLeftToRight = true;
            }
        }
        #endregion                
        #region 視窗與快捷鍵事件
        /// <summary>
        /// Copies the current state into App.ConfigMain without writing it to disk; App.SaveINI
        /// does that. The position is saved only in the Normal state, so a minimized or maximized
        /// window keeps the previous values. It is stored with two decimals, for example 123.456
        /// becomes "123.46".
        /// </summary>
        public void SaveIni()
        {
            if (WindowState.Equals(WindowState.Normal))
            {
                App.ConfigMain["Top"] = string.Format("{0:0.00}", Top);
                App.ConfigMain["Left"] = string.Format("{0:0.00}", Left);
            }          

            App.ConfigMain["Path"] = this.textBoxPath.Text;
            App.ConfigMain["StartCam"] = RadioCams.currentIndex.ToString();
            App.ConfigMain["LayoutMode"] = LayoutMode.ToString();
            // NumOfDevice is the number of radio entries, so cameras added in this session are
            // opened by FirstRun on the next start.
            App.ConfigMain["NumOfDevice"] = radioCams.Count.ToString();            
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (layoutMode == 0)
            {
                // Only layout 0 can be dragged. Each move raises LocationChanged, and
                // ArrangeWindows then moves the camera and viewer along with this window.
                this.DragMove();
            }
        }

        /// <summary>
        /// In layouts 1 and 2 the topmost strip slides into view while hovered and hides again on
        /// leave.
        /// </summary>
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            if (layoutMode == 1 || layoutMode == 2)
            {
                (this.Resources["show"] as Storyboard).Begin();
            }
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            if (layoutMode == 1 || layoutMode == 2)
            {
                (this.Resources["hide"] as Storyboard).Begin();
            }
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            ArrangeWindows();
        }       

        /// <summary>
        /// Turns off the second camera first, so its state is recorded and its Closing handler
        /// detached. Then every other window is closed. A VideoChannel or WindowViewer whose
        /// allowClose is already true is skipped; otherwise the flag is set and the window is
        /// closed. A WinCanvas is always flagged and closed, and other windows are closed directly.
        /// The settings are saved last.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (RadioCams.subIndex >= 0)
            {
                if (App.Version < (byte)layoutVersion.Briefing)
                {
                    radioCams[RadioCams.currentIndex].videoChannel.btnAddCam.IsChecked = false;
                }
                else
                {
                    radioCams[RadioCams.currentIndex].videoChannel.btnAddCamII.IsChecked = false;
                }
            }
            foreach (Window win in App.Current.Windows)
            {
                if (win != this)
                {
                    if (win is VideoChannel)
                    {
                        VideoChannel vc = win as VideoChannel;
                        if (!vc.allowClose)
                        {
                            vc.allowClose = true;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else if (win is WindowViewer)
                    {
                        if (!WindowViewer.allowClose)
                        {
                            WindowViewer.allowClose = true;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else if (win is WinCanvas)
                    {
                        (win as WinCanvas).allowClose = true;
                    }

                    win.Close();
                }
            }

            SaveIni();                        
            App.SaveINI();
        }

        /// <summary>
        /// Only attached after the first camera opens. Restoring this window shows the viewer and
        /// the current camera and re-docks them; minimizing hides them both. Maximizing changes
        /// nothing.
        /// </summary>
        private void MainWindow_StateChanged(object sender, System.EventArgs e)
        {
            if (WindowState.Equals(WindowState.Normal))
            {
                if (winViewer != null)
                {
                    winViewer.Show();
                }
               
                if (RadioCams.currentIndex >= 0)
                {
                    radioCams[RadioCams.currentIndex].videoChannel.Show();
                }

                ArrangeWindows();

            }
            else
            {
                if (WindowState == WindowState.Minimized)
                {
                    if (winViewer != null)
                    {
                        winViewer.Hide();
                    }
                    
                    if (RadioCams.currentIndex >= 0)
                    {
                        radioCams[RadioCams.currentIndex].videoChannel.Hide();
                    }
                    
                }
            }
        }

        /// <summary>
        /// Activation shows the strip and deactivation hides it again, with the same layout check
        /// as the mouse handlers.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            if (layoutMode == 1 || layoutMode == 2)
            {
                (this.Resources["show"] as Storyboard).Begin();
            }
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            if (layoutMode == 1 || layoutMode == 2)
            {
                (this.Resources["hide"] as Storyboard).Begin();
            }
        }

        /// <summary>
        /// Docks the windows in layout 0 only, while this window is Normal. The camera sits against
        /// this window. The viewer goes after the camera when the camera is visible and not
        /// maximized, otherwise directly after this window. For example, Left 100, Width 80 and a
        /// 640-wide channel put the viewer at 820, or at 180 when the camera is hidden.
        /// </summary>
        private void ArrangeWindows()
        {
            if (layoutMode.Equals(0) && WindowState.Equals(WindowState.Normal))
            {
                if (RadioCams.currentIndex >= 0)
                {
                    radioCams[RadioCams.currentIndex].videoChannel.SetPosition(Left, Top, this.Width, 0);
                    if (radioCams[RadioCams.currentIndex].videoChannel.IsVisible &&
                        !radioCams[RadioCams.currentIndex].videoChannel.WindowState.Equals(WindowState.Maximized))
                    {
                        winViewer.SetPosition(Left + Width + radioCams[RadioCams.currentIndex].videoChannel.ActualWidth, Top, 0);
                    }
                    else
                    {
                        winViewer.SetPosition(Left + Width, Top, 0);
                    }
                }
                else
                {
                    winViewer.SetPosition(Left + Width, Top, 0);
                }
            }
        }

        /// <summary>
        /// Shared KeyDown handler for the viewer, the camera windows and their canvases. Keys
        /// acting on a camera go to the sending channel, or to the owner of a sending WinCanvas;
        /// when the viewer sends them, they go to the current camera. Actions that need a camera go
        /// through DoVideoHotKey.
        /// </summary>
        private void ControlCenter_KeyDown(object sender, KeyEventArgs e)
        {
            // Nothing is done while no element has focus or the mouse is captured, for example
            // during a drag.
            if (Keyboard.FocusedElement == null || Mouse.Captured != null)
            {
                return;
            }

            Type focus_iElement = Keyboard.FocusedElement.GetType();

            Type form = sender.GetType();

            // The focused element's runtime type name must match exactly, so only plain TextBox
            // and RichTextBox keep their keystrokes. A subclass of either does not match.
            switch (focus_iElement.ToString())
            {
                case "System.Windows.Controls.TextBox":
                case "System.Windows.Controls.RichTextBox":
                    return;
            }

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // Ctrl plus the configurable VideoChannel.keySnapshot is checked before the key
                // switch and acts exactly like Ctrl+P.
                if (Keyboard.IsKeyDown(VideoChannel.keySnapshot))
                {
                    if (form == typeof(VideoChannel) || form == typeof(WinCanvas))
                    {
                        VideoChannel channel = (form == typeof(VideoChannel)) ?
                            sender as VideoChannel : (sender as WinCanvas).Owner as VideoChannel;

                        DoVideoHotKey(channel, Key.P, true, false, false);
                    }
                    else
                    {
                        if (RadioCams.currentIndex >= 0)
                        {
                            DoVideoHotKey(radioCams[RadioCams.currentIndex].videoChannel, Key.P, true, false, false);
                        }
                    }

                    e.Handled = true;
                    return;
                }
            }

            switch (e.Key)
            {
                case Key.D1:
                    if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && App.Version < (byte)layoutVersion.Briefing)
                    {
                        LayoutMode = 0;
                        e.Handled = true;
                    }

                    break;

                case Key.D2:
                    if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && App.Version < (byte)layoutVersion.Briefing)
                    {
                        LayoutMode = 1;
                        e.Handled = true;
                    }

                    break;

                case Key.D3:
                    if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && App.Version < (byte)layoutVersion.Briefing)
                    {
                        LayoutMode = 2;
                        e.Handled = true;
                    }

                    break;

                // WPF reports keys pressed with Alt as Key.System, so Alt+Enter is detected by
                // polling the Alt and Return keys instead of reading e.Key.
                case Key.System:
                    if ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && Keyboard.IsKeyDown(Key.Return))
                    {
                        if (form == typeof(VideoChannel) || form == typeof(WinCanvas))
                        {
                            VideoChannel channel = (form == typeof(VideoChannel)) ?
                                sender as VideoChannel : (sender as WinCanvas).Owner as VideoChannel;

                            DoVideoHotKey(channel, Key.Return, false, true, false);
                        }
                        else
                        {
                            if (RadioCams.currentIndex >= 0)
                            {
                                DoVideoHotKey(radioCams[RadioCams.currentIndex].videoChannel, Key.Return, false, true, false);
                            }
                        }

                        e.Handled = true;
                    }
                    break;

                case Key.P:
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        if (form == typeof(VideoChannel) || form == typeof(WinCanvas))
                        {
                            VideoChannel channel = (form == typeof(VideoChannel)) ?
                                sender as VideoChannel : (sender as WinCanvas).Owner as VideoChannel;

                            DoVideoHotKey(channel, e.Key, true, false, false);
                        }
                        else
                        {
                            if (RadioCams.currentIndex >= 0)
                            {
                                DoVideoHotKey(radioCams[RadioCams.currentIndex].videoChannel, e.Key, true, false, false);
                            }
                        }

                        e.Handled = true;
                    }
                    break;

                // Ctrl+Z toggles the second camera and Ctrl+X swaps cameras. Both need a current
                // camera and VideoChannel.enableSubCam, which SettingCam clears when FuncEnable[1]
                // is off.
                case Key.Z:
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        if (RadioCams.currentIndex < 0)
                        {
                            return;
                        }

                        if(VideoChannel.enableSubCam)
                        {
                            DoVideoHotKey(radioCams[RadioCams.currentIndex].videoChannel, e.Key, true, false, false);
                            e.Handled = true;
                        } 
                    }
                    break;

                case Key.X:
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        if (RadioCams.currentIndex < 0)
                        {
                            return;
                        }

                        if (VideoChannel.enableSubCam)
                        {
                            btnChangeCam_Click(null, null);
                            e.Handled = true;
                        }
                    }
                    break;
                    
                // F1 brings up the current camera. e.Handled is not set, so the key continues to
                // route.
                case Key.F1:
                    btnCam_Click(null, null);

                    break;

                // F2 normally brings up the viewer. In the barcodeHotkeyVersion build it grabs
                // from the resolved channel with barcode reading on.
                case Key.F2:
                    if (App.CustomVersion != barcodeHotkeyVersion)
                    {
                        btnView_Click(null, null);
                        return;
                    }

                    if (form == typeof(VideoChannel) || form == typeof(WinCanvas))
                    {
                        VideoChannel channel = (form == typeof(VideoChannel)) ?
                             sender as VideoChannel : (sender as WinCanvas).Owner as VideoChannel;

                        DoVideoHotKey(channel, e.Key, true, false, false);
                    }
                    else
                    {
                        if (RadioCams.currentIndex >= 0)
                        {
                            DoVideoHotKey(radioCams[RadioCams.currentIndex].videoChannel, e.Key, true, false, false);
                        }
                    }

                    e.Handled = true;
                    break;

                // Tab, the arrow keys and the numpad +, - and / keys act only when a camera window
                // or its canvas sends them, so they keep their normal meaning in the viewer.
                case Key.Tab:
                    if (form == typeof(VideoChannel) || form == typeof(WinCanvas))
                    {
                        VideoChannel channel = (form == typeof(VideoChannel)) ?
                            sender as VideoChannel : (sender as WinCanvas).Owner as VideoChannel;

                        DoVideoHotKey(channel, e.Key, false, false, false);
                        e.Handled = true;
                    }

                    break;

                case Key.Left:
                    if ((form == typeof(VideoChannel) || form == typeof(WinCanvas)))
                    {
                        VideoChannel channel = (form == typeof(VideoChannel)) ?
                            sender as VideoChannel : (sender as WinCanvas).Owner as VideoChannel;

                        DoVideoHotKey(channel, e.Key, false, false, false);
                        e.Handled = true;
                    }
                    break;

                case Key.Right:
                    if ((form == typeof(VideoChannel) || form == typeof(WinCanvas)))
                    {
                        VideoChannel channel = (form == typeof(VideoChannel)) ?
                            sender as VideoChannel : (sender as WinCanvas).Owner as VideoChannel;

                        DoVideoHotKey(channel, e.Key, false, false, false);
                        e.Handled = true;
                    }
                    break;

                case Key.Add:
                    if ((form == typeof(VideoChannel) || form == typeof(WinCanvas)))
                    {
                        VideoChannel channel = (form == typeof(VideoChannel)) ?
                            sender as VideoChannel : (sender as WinCanvas).Owner as VideoChannel;

                        DoVideoHotKey(channel, e.Key, false, false, false);
                        e.Handled = true;
                    }
                    break;

                case Key.Subtract:
                    if ((form == typeof(VideoChannel) || form == typeof(WinCanvas)))
                    {
                        VideoChannel channel = (form == typeof(VideoChannel)) ?
                            sender as VideoChannel : (sender as WinCanvas).Owner as VideoChannel;

                        DoVideoHotKey(channel, e.Key, false, false, false);
                        e.Handled = true;
                    }
                    break;

                case Key.Divide:
                    if ((form == typeof(VideoChannel) || form == typeof(WinCanvas)))
                    {
                        VideoChannel channel = (form == typeof(VideoChannel)) ?
                            sender as VideoChannel : (sender as WinCanvas).Owner as VideoChannel;

                        DoVideoHotKey(channel, e.Key, false, false, false);
                        e.Handled = true;
                    }
                    break;

                // Ctrl+~ toggles the channel's control UI; DoVideoHotKey limits this to the main
                // camera.
                case Key.OemTilde:
                    if (form == typeof(VideoChannel) || form == typeof(WinCanvas))
                    {
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                        {
                            VideoChannel channel = (form == typeof(VideoChannel)) ?
                                sender as VideoChannel : (sender as WinCanvas).Owner as VideoChannel;

                            DoVideoHotKey(channel, e.Key, true, false, false);
                            e.Handled = true;
                        }                        
                    }
                    break;
            }
        }        

        /// <summary>
        /// Performs one hotkey action on the given channel and ignores a null channel. It is also
        /// the channel's DFormKeyDown delegate. The Z and X branches act on the current main
        /// camera, not on the channel passed in.
        /// </summary>
        private void DoVideoHotKey(VideoChannel channel, Key key, bool ctrl = false, bool alt = false, bool shift = false) //因為隱藏的視窗無法用viewer
        {
            if (channel == null)
            {
                return;
            }

            switch (key)
            {
                case Key.D1:
                    if ((ctrl) && App.Version < (byte)layoutVersion.Briefing)
                    {
                        LayoutMode = 0;
                    }

                    break;

                case Key.D2:
                    if ((ctrl) && App.Version < (byte)layoutVersion.Briefing)
                    {
                        LayoutMode = 1;
                    }

                    break;

                case Key.D3:
                    if ((ctrl) && App.Version < (byte)layoutVersion.Briefing)
                    {
                        LayoutMode = 2;
                    }

                    break;

                case Key.P:
                    if (ctrl)
                    {
                        // A grab by hotkey is skipped while the channel's grab button is disabled,
                        // so it cannot start a second grab the button would not allow.
                        if (!channel.btnGrab.IsEnabled)
                            return;

                        channel.btnGrabImage_Click(null, null);
                    }
                    break;

                case Key.Return:
                    if (alt)
                    {
                        if (!channel.btnGrab.IsEnabled)
                            return;

                        channel.btnGrabImage_Click(null, null);
                    }
                    break;

                case Key.Z:
                    if (ctrl)
                    {
                        if (RadioCams.currentIndex < 0)
                        {
                            return;
                        }

                        if (VideoChannel.enableSubCam)
                        {
                            // Versions below Briefing toggle btnAddCam when it is enabled.
                            // Otherwise btnAddCamII is toggled if enabled, and the Checked or
                            // Unchecked handler does the work.
                            if (App.Version < (byte)layoutVersion.Briefing && radioCams[RadioCams.currentIndex].videoChannel.btnAddCam.IsEnabled)
                            {
                                radioCams[RadioCams.currentIndex].videoChannel.btnAddCam.IsChecked = !radioCams[RadioCams.currentIndex].videoChannel.btnAddCam.IsChecked;
                            }
                            else if (radioCams[RadioCams.currentIndex].videoChannel.btnAddCamII.IsEnabled)
                            {
                                radioCams[RadioCams.currentIndex].videoChannel.btnAddCamII.IsChecked = !radioCams[RadioCams.currentIndex].videoChannel.btnAddCamII.IsChecked;
                            }
                        }
                    }
                    break;

                case Key.X:
                    if (ctrl)
                    {
                        if (RadioCams.currentIndex < 0)
                        {
                            return;
                        }

                        if (VideoChannel.enableSubCam)
                        {
                            btnChangeCam_Click(null, null);
                        }
                    }
                    break;

                case Key.F1:
                    btnCam_Click(null, null);

                    break;

                case Key.F2:
                    if(App.CustomVersion != barcodeHotkeyVersion)
                    {
                        btnView_Click(null, null);
                        return;
                    }

                    // The barcode flag is raised only around this one grab, so ordinary grabs do
                    // not read barcodes.
                    channel.Model.IsBarcodeChecked = true;
                    channel.btnGrabImage_Click(null, null);
                    channel.Model.IsBarcodeChecked = false;

                    break;

                case Key.Tab:
                    channel.ChangeModeIA();

                    break;

                case Key.Left:
                    channel.RotateLeft();                   

                    break;

                case Key.Right:
                    channel.RotateRight();

                    break;

                case Key.Add:
                    channel.ZoomIn();
                    
                    break;

                case Key.Subtract:
                    channel.ZoomOut();
                    
                    break;

                case Key.Divide:
                    channel.ZoomBack();

                    break;

                case Key.OemTilde:
                    if (ctrl)
                    {
                        // Only the main camera reacts. ShowSubVideo sets IsEnableUI to false on
                        // the second camera, so its UI cannot be reopened this way.
                        if (channel.index == RadioCams.currentIndex)
                        {
                            if (channel.Model.IsEnableUI)
                            {
                                channel.Model.IsOpenUI = !channel.Model.IsOpenUI;
                            }
                        }
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Sets the root save folder, in App.MainFolder and the path box, and has every opened
        /// camera re-read its path.
        /// </summary>
        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog =
                new System.Windows.Forms.FolderBrowserDialog();
            folderBrowserDialog.ShowNewFolderButton = true;

            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                MainFolder = folderBrowserDialog.SelectedPath;

                foreach (RadioCams radioCam in radioCams)
                {
                    if (radioCam.videoChannel != null)
                    {
                        radioCam.videoChannel.RefreshPath();
                    }
                }
            }
        }

        private void btnEnd_Click(object sender, RoutedEventArgs e)
        {
            CloseApp();
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }        

        /// <summary>
        /// Used by the camera window's minimize button in layout 3: minimizes the camera and hides
        /// the viewer.
        /// </summary>
        private void btnAllMinV_Click(object sender, RoutedEventArgs e)
        {
            radioCams[RadioCams.currentIndex].videoChannel.WindowState = WindowState.Minimized;
            winViewer.Hide();
        }

        /// <summary>
        /// Used by the viewer's minimize button in the Briefing version: hides the current camera
        /// and minimizes the viewer.
        /// </summary>
        private void btnAllMinE_Click(object sender, RoutedEventArgs e)
        {
            if (radioCams.Count > 0)
            {
                radioCams[RadioCams.currentIndex].videoChannel.Hide();
            }
            
            winViewer.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Closing this window runs Window_Closing, which closes every other window and saves the
        /// settings, so the channels and the viewer close the program through this delegate.
        /// </summary>
        private void CloseApp()
        {
            Close();
        }

        /// <summary>
        /// With no cameras it does nothing. With no current camera it checks the first one.
        /// Otherwise it brings the current camera forward, restoring a minimized window to
        /// Maximized in layouts 2 and above or Normal below. If the current radio button is
        /// unchecked, checking it opens the camera.
        /// </summary>
        private void btnCam_Click(object sender, RoutedEventArgs e)
        {
            if (radioCams.Count <= 0)
            {
                return;
            }

            if (RadioCams.currentIndex < 0)
            {
                radioCams[0].radioButton.IsChecked = true;
                return;
            }

            if (radioCams[RadioCams.currentIndex].radioButton.IsChecked.Value)
            {
                if (radioCams[RadioCams.currentIndex].videoChannel.IsVisible)
                {
                    radioCams[RadioCams.currentIndex].videoChannel.Activate();
                }                
                else
                {                    
                    radioCams[RadioCams.currentIndex].videoChannel.Show();
                }

                if (radioCams[RadioCams.currentIndex].videoChannel.WindowState == WindowState.Minimized)
                {
                    WindowState state = LayoutMode >= 2 ? WindowState.Maximized : WindowState.Normal;
                    radioCams[RadioCams.currentIndex].videoChannel.WindowState = state;
                }
            }
            else
            {
                radioCams[RadioCams.currentIndex].radioButton.IsChecked = true;
            }            
        }

        /// <summary>
        /// Brings the viewer forward with the same Maximized or Normal rule as btnCam_Click. In the
        /// Briefing version the current camera is hidden, so the viewer and camera take turns on
        /// screen.
        /// </summary>
        private void btnView_Click(object sender, RoutedEventArgs e)
        {            
            if (winViewer.IsVisible)
            {
                winViewer.Activate();
            }
            else
            {
                winViewer.Show();
            }

            WindowState state = LayoutMode >= 2 ? WindowState.Maximized : WindowState.Normal;
            winViewer.WindowState = state;

            if (App.Version == (byte)layoutVersion.Briefing)
            {
                radioCams[RadioCams.currentIndex].videoChannel.Hide();
            }
        }

        private void btnLayout1_Click(object sender, RoutedEventArgs e)
        {
            LayoutMode = 0;
        }

        private void btnLayout2_Click(object sender, RoutedEventArgs e)
        {
            LayoutMode = 1;
        }

        private void btnLayout3_Click(object sender, RoutedEventArgs e)
        {
            LayoutMode = 2;
        }      

        /// <summary>
        /// Rearranges the current camera and the viewer for the new layout;
        /// radioCams[RadioCams.currentIndex] must exist. Layout 0 sizes both to half the screen
        /// height and width / 2.5 (768 on a 1920-wide screen) and docks the viewer after the
        /// camera. Layout 1 splits the screen into halves, layout 2 maximizes both, and layout 3
        /// maximizes without showing either window.
        /// </summary>
        public void UpdateMode()
        {
            switch (LayoutMode)
            {
                case 0:
                    radioCams[RadioCams.currentIndex].videoChannel.Show();
                    radioCams[RadioCams.currentIndex].videoChannel.WindowState = WindowState.Normal;
                    radioCams[RadioCams.currentIndex].videoChannel.SetPosition(Left, Top,Width, 0);
                    radioCams[RadioCams.currentIndex].videoChannel.Height = SystemParameters.FullPrimaryScreenHeight / 2;
                    radioCams[RadioCams.currentIndex].videoChannel.Width = SystemParameters.FullPrimaryScreenWidth / 2.5;

                    winViewer.Show();
                    winViewer.WindowState = WindowState.Normal;
                    winViewer.SetPosition(Left + Width + radioCams[RadioCams.currentIndex].videoChannel.ActualWidth, Top, 0);
                    winViewer.Height = SystemParameters.FullPrimaryScreenHeight / 2;
                    winViewer.Width = SystemParameters.FullPrimaryScreenWidth / 2.5;

                    this.Topmost = false;
                    // Removes any animation on Left so the assignment of 0 below takes effect and
                    // is not overridden by the strip's slide animation.
                    BeginAnimation(MainWindow.LeftProperty, null);
                    Left = 0;                               
                    winViewer.Activate();
                    radioCams[RadioCams.currentIndex].videoChannel.Activate();       
                    break;

                case 1:
                    radioCams[RadioCams.currentIndex].videoChannel.Top = 0;
                    radioCams[RadioCams.currentIndex].videoChannel.Left = 0;
                    radioCams[RadioCams.currentIndex].videoChannel.Height = SystemParameters.FullPrimaryScreenHeight;
                    radioCams[RadioCams.currentIndex].videoChannel.Width = SystemParameters.FullPrimaryScreenWidth / 2;
                    
                    winViewer.Top = 0;
                    winViewer.Left = SystemParameters.FullPrimaryScreenWidth / 2;
                    winViewer.Height = SystemParameters.FullPrimaryScreenHeight;
                    winViewer.Width = SystemParameters.FullPrimaryScreenWidth / 2;
                    
                    this.Topmost = true;
                    Top = SystemParameters.PrimaryScreenHeight / 4;

                    (this.Resources["hide"] as Storyboard).Begin();
                    
                    winViewer.Show();
                    winViewer.WindowState = WindowState.Normal;
                    winViewer.Activate();
                    radioCams[RadioCams.currentIndex].videoChannel.Show();
                    radioCams[RadioCams.currentIndex].videoChannel.WindowState = WindowState.Normal;
                    radioCams[RadioCams.currentIndex].videoChannel.Activate();
                    
                    break;

                case 2:
                    this.Topmost = true;
                    Top = SystemParameters.PrimaryScreenHeight / 4;

                    (this.Resources["hide"] as Storyboard).Begin();                    

                    winViewer.Show();
                    winViewer.WindowState = WindowState.Maximized;
                    radioCams[RadioCams.currentIndex].videoChannel.Show();
                    radioCams[RadioCams.currentIndex].videoChannel.WindowState = WindowState.Maximized;

                    break;

                case 3:
                    radioCams[RadioCams.currentIndex].videoChannel.Top = 0;
                    radioCams[RadioCams.currentIndex].videoChannel.Left = 0;

                    radioCams[RadioCams.currentIndex].videoChannel.WindowState = WindowState.Maximized;

                    winViewer.WindowState = WindowState.Maximized;                   

                    break;
            }
        }

        /// <summary>
        /// Passes RadioCams.currentIndex on, so the checked entry must already have updated that
        /// static by the time this handler runs.
        /// </summary>
        private void radioButton_Checked(object sender, RoutedEventArgs e)
        {
            ShowVideoChannel(RadioCams.currentIndex);
        }

        /// <summary>
        /// Creates the camera window on first use and configures it once through SettingCam, then
        /// activates it or shows it. When RadioCams.recordState is set, a freshly shown window
        /// returns to the recorded state, and to the recorded position when that state is Normal. A
        /// new channel starts its camera through ActivateCam; an existing one is only unmuted.
        /// </summary>
        private void ShowVideoChannel(int camIndex)
        {
            bool channelState = (radioCams[camIndex].videoChannel == null);

            if (channelState)
            {
                radioCams[camIndex].videoChannel = new VideoChannel(camIndex, layoutMode);
                
                SettingCam(camIndex);
            }

            if (radioCams[camIndex].videoChannel.IsVisible)
            {
                radioCams[camIndex].videoChannel.Activate();
            }
            else
            {
                radioCams[camIndex].videoChannel.Show();
                
                if (RadioCams.recordState)
                {
                    radioCams[camIndex].videoChannel.WindowState = RadioCams.winState;
                    if (radioCams[camIndex].videoChannel.WindowState == WindowState.Normal)
                    {
                        radioCams[camIndex].videoChannel.SetPosition(RadioCams.winPos);
                    }
                }
            }
            if (channelState)
            {
                radioCams[camIndex].videoChannel.ActivateCam();                
            }
            else
            {
                // Unmutes radioCams[RadioCams.currentIndex], which is the same channel here
                // because callers pass currentIndex.
                radioCams[RadioCams.currentIndex].videoChannel.Silence = false;
            }
        }

        /// <summary>
        /// Turns a channel into the floating second camera. Its radio button is disabled so it
        /// cannot also be picked as main. It gets a normal bordered, topmost window with a thinner
        /// border, and its control UI is closed and disabled. Without a recorded position it takes
        /// a quarter of the screen in each dimension, 480 by 270 on 1920 by 1080.
        /// btnAddCam_Unchecked reverses every one of these settings.
        /// </summary>
        private void ShowSubVideo(int camIndex)
        {
            bool channelState = (radioCams[camIndex].videoChannel == null);

            if (channelState)
            {
                radioCams[camIndex].videoChannel = new VideoChannel(camIndex, layoutMode);
                
                SettingCam(camIndex);
            }

            radioCams[camIndex].videoChannel.Show();
            radioCams[camIndex].videoChannel.WindowState = WindowState.Normal;

            radioCams[camIndex].radioButton.IsEnabled = false;
            radioCams[camIndex].videoChannel.WindowStyle = WindowStyle.SingleBorderWindow;


            radioCams[camIndex].videoChannel.Model.IsOpenUI = false;
            radioCams[camIndex].videoChannel.Topmost = true;
            radioCams[camIndex].videoChannel.lightBorder.Height = 10;

            radioCams[camIndex].videoChannel.Model.IsEnableUI = false;

            // Closing this window unchecks the main camera's add toggle. btnAddCam_Unchecked
            // removes the handler again, so repeated turns do not stack it.
            radioCams[camIndex].videoChannel.Closing += new CancelEventHandler(SubChannel_Closing);

            if (RadioCams.recordSubState)
            {
                radioCams[camIndex].videoChannel.SetPosition(RadioCams.subPos);                            
            }
            else
            {
                radioCams[camIndex].videoChannel.Width = SystemParameters.PrimaryScreenWidth / 4;
                radioCams[camIndex].videoChannel.Height = SystemParameters.PrimaryScreenHeight / 4;
            }
                       
            if (channelState)
            {
                radioCams[camIndex].videoChannel.ActivateCam();
                
            }
            else
            {
                radioCams[camIndex].videoChannel.UpdateMaskLocation();
            }
        }

        #region 委派用
        /// <summary>
        /// Layouts below 3 add the saved file to the viewer's list. Layout 3 paints the bitmap
        /// straight into the selected host. Serial grabs leave focus where it is; a single grab
        /// activates the viewer.
        /// </summary>
        private void GrabToViewer(BitmapSource image, bool serial, string path)
        {
            winViewer.Show();

            if (layoutMode < 3)
            {
                winViewer.AddImage(path, true);
            }
            else
            {
                winViewer.imgHosts[ImageHost.selected].SetImageBackground(image, path);
            }
            
            if(!serial)
            {
                winViewer.Activate();
            }            
        }

        /// <summary>
        /// A file is added to the gallery only when its directory exactly equals the current
        /// camera's FolderPath and the gallery is enabled. GetDirectoryName drops the trailing
        /// separator, so a FolderPath ending in one never matches.
        /// </summary>
        private void AddToGallery(string filename)
        {
            if (RadioCams.currentIndex < 0)
            {
                return;
            }

            if (radioCams[RadioCams.currentIndex].videoChannel.enableGallery)
            {
                if (System.IO.Path.GetDirectoryName(filename) == radioCams[RadioCams.currentIndex].videoChannel.FolderPath)
                {
                    radioCams[RadioCams.currentIndex].videoChannel.AddPhotoData(filename);
                }
            }
        }

        /// <summary>
        /// Opens a clicked gallery photo in the viewer and refreshes the camera's label selection
        /// so both windows show the same photo.
        /// </summary>
        private void Image_Click(string path)
        {
            winViewer.Show();
            winViewer.AddImage(path, true, true);

            radioCams[RadioCams.currentIndex].videoChannel.RefreshLabelSelect();

            winViewer.Activate();
        }        

        /// <summary>
        /// ctrl 0 renames the photo and ctrl 1 deletes it through the current camera. An empty or
        /// unchanged name does nothing; the break leaves the switch. If the photo is open in the
        /// viewer, it is removed before the move and added again under the new path. File.Move
        /// throws if the target exists, and the catch reports it with data.Fullname left unchanged.
        /// </summary>
        private void PhotoCtrl(PhotoData data, int ctrl)
        {
            switch (ctrl)
            {                
                case 0:
                    string fullname = data.Fullname;
                    WinRename winRename = new WinRename(fullname);
                    if (winRename.ShowDialog().Value)
                    { 
                        try
                        {
                            string newName = WinRename.Result;
                            if (newName == string.Empty || newName == fullname)
                            {
                                break;
                            }

                            bool addAgain = false; 
                            if (winViewer.photoList.Contains(fullname))
                            {
                                winViewer.RemoveSelectedPhoto(fullname);
                                addAgain = true; 
                            }

                            File.Move(fullname, newName);
                            
                            data.Fullname = newName;
                            if (addAgain)
                            {
                                winViewer.AddImage(newName, true);
                            }
                            data.UpdateInformation();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                    
                    break;

                case 1:
                    radioCams[RadioCams.currentIndex].videoChannel.DeleteData(data);
                    break;
            } 
        }

        /// <summary>
        /// Renames a photo to a barcode-derived name. Unlike PhotoCtrl, it first removes dstName
        /// from the viewer and deletes any file at that path, so the target is overwritten.
        /// File.Delete does not throw when the file is missing.
        /// </summary>
        private void PhotoRename(PhotoData data, string dstName) //for barcode
        {
            try
            {
                string fullname = data.Fullname;
                if (dstName == string.Empty || dstName == fullname)
                {
                    return;
                }

                if (winViewer.photoList.Contains(dstName))
                {
                    winViewer.RemoveSelectedPhoto(dstName);
                }

                File.Delete(dstName);

                bool addAgain = false;
                if (winViewer.photoList.Contains(fullname))
                {
                    winViewer.RemoveSelectedPhoto(fullname);
                    addAgain = true;
                }

                File.Move(fullname, dstName);

                data.Fullname = dstName;
                if (addAgain)
                {
                    winViewer.AddImage(dstName, true);
                }
                data.UpdateInformation();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            } 
        }

        /// <summary>
        /// Whatever ctrl holds, the movie is deleted through the current camera.
        /// </summary>
        private void MovieCtrl(MovieData data, int ctrl)
        {
            radioCams[RadioCams.currentIndex].videoChannel.DeleteMovie(data);
        }

        /// <summary>
        /// Drops deleted files from the viewer's list; files the viewer never listed are ignored.
        /// </summary>
        private void DeleteViewer(string[] fileList)
        {
            foreach (string file in fileList)
            {
                if(winViewer.photoList.Contains(file))
                {
                    winViewer.RemoveSelectedPhoto(file);
                }
            }
        }

        /// <summary>
        /// Splits the chosen folder into a root and a camera subfolder. Picking D:\Snapshot\Cam1
        /// makes D:\Snapshot the main folder and "Cam1" the current camera's FolderPath. A drive
        /// root such as D:\ has no parent, so it becomes the main folder and FolderPath is left
        /// alone. Every opened camera then refreshes its path.
        /// </summary>
        private void btnOpenPath_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog =
                new System.Windows.Forms.FolderBrowserDialog();
            folderBrowserDialog.ShowNewFolderButton = true;
            folderBrowserDialog.SelectedPath = radioCams[RadioCams.currentIndex].videoChannel.FolderPath; //將對話盒的預設路徑改成現在的路徑

            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string goToFolder = folderBrowserDialog.SelectedPath; //預設移動到自己

                if (Directory.GetParent(folderBrowserDialog.SelectedPath) != null) //如果有父層
                {
                    goToFolder = Directory.GetParent(folderBrowserDialog.SelectedPath).FullName; //父層是最終路徑
                    string photoPath = Path.GetFileName(folderBrowserDialog.SelectedPath); //選的資料夾是影像路徑
                    radioCams[RadioCams.currentIndex].videoChannel.FolderPath = photoPath;
                    radioCams[RadioCams.currentIndex].videoChannel.textBoxFolder.Text = photoPath; //顯示
                }

                MainFolder = goToFolder; //最終路徑
                foreach (RadioCams radioCam in radioCams)
                {
                    if (radioCam.videoChannel != null)
                    {
                        radioCam.videoChannel.RefreshPath();
                    }
                }
            }
        }

        /// <summary>
        /// Layouts 2 and 3 return Rect.Empty, because the viewer is maximized there. Otherwise the
        /// viewer's on-screen bounds are returned, using its actual rendered size.
        /// </summary>
        private Rect GetViewerLocation()
        {
            if (layoutMode > 1)
            {
                return Rect.Empty;
            }
            return new Rect(winViewer.Left, winViewer.Top, winViewer.ActualWidth, winViewer.ActualHeight); 
        }

        /// <summary>
        /// OCR runs on a BackgroundWorker behind the WinProcessing progress dialog. The worker is
        /// created on the UI thread, so the completion handler runs there and can update the
        /// selected host's document. The worker's result is a byte code: 1 means text was read, and
        /// 0, 2 and 3 each show their own message.
        /// </summary>
        private void DoOcr(string filename)
        {
            ModiTool cModi = new ModiTool(filename);
            BackgroundWorker bw = new BackgroundWorker();

            bw.DoWork += (s, e) =>
            {
                e.Result = cModi.DoOcr();
            };

            bw.RunWorkerCompleted += (s, e) =>
            {
                ImageHost curHost = winViewer.imgHosts[ImageHost.selected];
                // The document is cleared before the result is checked, so a failed or empty OCR
                // leaves the host with no old text.
                curHost.document.Blocks.Clear(); 

                if ((byte)e.Result == 1 && cModi.numOfText != 0)
                {
                    ModiResult modiResult = cModi.ParseResult();
                    curHost.lineRect = modiResult.lineRect;
                    curHost.textRect = modiResult.textRect;

                    for (int i = 0; i < modiResult.numOfLine; i++)
                    {
                        // Lines shorter than a fifth of the average text height are skipped as
                        // noise. For example, with an average of 30, lines under 6 are dropped.
                        if (modiResult.lineRect[i].Height >= modiResult.averageTextHeight * 0.2)
                        {
                            Paragraph para = new Paragraph();
                            para.Inlines.Add(modiResult.lineContent[i]);
                            curHost.document.Blocks.Add(para);
                        }
                    }

                    curHost.enableOcrPanel((this.FindResource("c_msgSave") as String),
                        (this.FindResource("c_textEdit") as String));

                    return;
                }

                switch ((byte)e.Result)
                {
                    case 0:
                        MessageBox.Show(this.FindResource("i_msgModiError") as String);
                        return;
                    case 2:
                        MessageBox.Show(this.FindResource("i_msgNoModi") as String);
                        return;
                    case 3:
                        MessageBox.Show(this.FindResource("i_msgBadLang") as String);
                        return;
                }

                // A result of 1 with no text ends up here and shows no message.
                return;
            };

            WinProcessing.RunProgress(bw, (this.FindResource("i_msgOcr") as String), true);
        }

        /// <summary>
        /// Reads QR codes and a linear barcode independently, each with its own error message, so a
        /// failure in one does not stop the other. A linear barcode also renames the file. Any
        /// result is shown in the selected host. The clipboard gets the linear barcode if there is
        /// one, else the first QR code, else the literal text "null".
        /// </summary>
        private void DoBarcode(PhotoData data, string filename)
        {
            bool hasResult = false;
            List<string> qrcodeResult = new List<string>();
            string barcodeResult = string.Empty;           
            string clipString = "null"; 

            try
            {
                Zxing zx = new Zxing();
                string[] qrcodes = zx.ZxingQRcodeFromFile(filename);
                foreach (string qrcode in qrcodes)
                {
                    qrcodeResult.Add(qrcode);
                    hasResult = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "QRCode"); 
            }

            try
            {
                barcodeResult = BarcodeR.ScanBarcode(filename);

                if (!string.IsNullOrEmpty(barcodeResult))
                {
                    hasResult = true;

                    // The file is renamed only if the barcode contains no characters invalid in a
                    // file name and no file of that name exists. For example, C:\Snap\img001.jpg
                    // with barcode 12345 becomes C:\Snap\12345.jpg.
                    if (barcodeResult.IndexOfAny(Path.GetInvalidFileNameChars()) < 0)
                    {
                        string dir = Path.GetDirectoryName(filename); 
                        string ext = Path.GetExtension(filename);
                        string newName = string.Format(@"{0}\{1}{2}", dir, barcodeResult, ext);

                        if (!File.Exists(newName))
                        {
                            PhotoRename(data, newName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Barcode");
            }

            if (hasResult)
            {
                ImageHost curHost = winViewer.imgHosts[ImageHost.selected];

                if (qrcodeResult.Count > 0)
                {
                    curHost.AddQRcodes(qrcodeResult.ToArray());
                }
                if (!string.IsNullOrEmpty(barcodeResult))
                {
                    curHost.AddBarcode(barcodeResult);
                }
                
                curHost.enableBarPanel();
            }

            if(!string.IsNullOrEmpty(barcodeResult))
            {
                clipString = barcodeResult;
            }
            else if(qrcodeResult.Count > 0)
            {
                clipString = qrcodeResult[0];
            }

            Clipboard.SetText(clipString);
        }

        /// <summary>
        /// Hooked only outside layout 3. Hiding the second camera unchecks the main camera's
        /// btnAddCam, which runs the usual cleanup. When the hide comes from btnAddCam_Unchecked
        /// itself, the toggle is already false and no second Unchecked is raised.
        /// </summary>
        private void videoChannel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            VideoChannel channel = sender as VideoChannel;
            if (RadioCams.subIndex == channel.index && !channel.IsVisible)
            {
                radioCams[RadioCams.currentIndex].videoChannel.btnAddCam.IsChecked = false;
            } 
        }

        /// <summary>
        /// Clears the viewer's selection with -1, queues every file, and then refreshes the first
        /// buffer once, instead of refreshing per file.
        /// </summary>
        private void ShowImages(String[] filelist)
        {
            winViewer.Show();
            winViewer.UpdatePhotoSelected(-1);

            foreach (string filename in filelist)
            {
                winViewer.AddImage(filename, true, false);
            }

            winViewer.RefreshBuff(0);
            winViewer.Activate();
        }

        /// <summary>
        /// Needs both a main and a second camera. It snapshots both and joins them vertically or
        /// side by side on a white background, and returns null if either camera is missing or
        /// either snapshot fails.
        /// </summary>
        private BitmapSource GrabAllImage(bool isVertical)
        {
            if(RadioCams.currentIndex < 0 || RadioCams.subIndex < 0)
            {
                return null;
            }

            BitmapSource bsMain = radioCams[RadioCams.currentIndex].videoChannel.TakePicture();
            BitmapSource bsSub = radioCams[RadioCams.subIndex].videoChannel.TakePicture();
            if (bsMain == null || bsSub == null)
            {
                return null;
            }

            return ImageTool.MergeImage(bsMain, bsSub, isVertical, Brushes.White);
        }

        /// <summary>
        /// Runs ID recognition synchronously on the UI thread with the recognizer created in
        /// Window_Loaded, then fills the selected host's ID form.
        /// </summary>
        private void DoIdRecognize(String filename)
        {
            ImageHost curHost = winViewer.imgHosts[ImageHost.selected];

            ModiOcr.DataID[] idData = cModiOcr.DoIdOCR(filename);

            curHost.enableIdPanel();
            curHost.AddIdForm(idData);
        }

        #endregion
        #region 內建功能
        /// <summary>
        /// Saves the selected host's canvas over its own file at the current camera's JPEG quality.
        /// The MAC is appended when the camera's model asks for it, and then the saved path is
        /// reported. Nothing happens without a current camera or a selected host.
        /// </summary>
        private void btnSaveTo_Click(object sender, RoutedEventArgs e)
        {
            if (RadioCams.currentIndex < 0 || ImageHost.selected < 0)
            {
                return; 
            }

            string filename = winViewer.imgHosts[ImageHost.selected].filename;

            winViewer.imgHosts[ImageHost.selected].SaveCanvas(filename, radioCams[RadioCams.currentIndex].videoChannel.videoProperty.JpgQuality);
            if (radioCams[RadioCams.currentIndex].videoChannel.Model.FunAppendMac)
            {
                AppendMac(filename);
            }

            bool yn = false;
            bool noMsg = false;

            string str_msg = String.Format("{0}\n{1}", filename, (this.FindResource("c_msgSaveSuccess") as String));
            WinMessage.ShowMessage(yn, noMsg, str_msg, null);
        }

        /// <summary>
        /// The LightDX MAC check runs only while the current camera's radio button is checked,
        /// using that channel's hldxPtr. Otherwise it returns false.
        /// </summary>
        private bool CheckMac(string filename)
        {
            if (radioCams[RadioCams.currentIndex].radioButton.IsChecked.Value)
            {
                return LightDXDLL.AD_CheckMac(radioCams[RadioCams.currentIndex].videoChannel.hldxPtr, filename);
            }

            return false;
        }

        /// <summary>
        /// Uses the same gate as CheckMac; without a checked current camera the file is left as it
        /// is.
        /// </summary>
        private void AppendMac(string filename)
        {
            if (radioCams[RadioCams.currentIndex].radioButton.IsChecked.Value)
            {
                LightDXDLL.AD_AppendMac(radioCams[RadioCams.currentIndex].videoChannel.hldxPtr, filename);
            }   
        }

        /// <summary>
        /// Writes the bitmap to a new file name from the current camera and creates the folder
        /// first. FileMode.Create overwrites any existing file. The encoder is chosen by the
        /// extension, ignoring case, so ".PNG" gives PNG. Any unlisted extension, such as ".jpeg",
        /// is JPEG-encoded at the camera's quality. Returns the path for the caller.
        /// </summary>
        private string SaveTo(BitmapSource bs, string ext)
        {
            string filename = radioCams[RadioCams.currentIndex].videoChannel.GetNewFileName(ext);
            Directory.CreateDirectory(Path.GetDirectoryName(filename));
            using (FileStream stream = new FileStream(filename, FileMode.Create))
            {
				BitmapEncoder encoder;
                switch (ext.ToLowerInvariant())
                {
                    case ".bmp":
                        encoder = new BmpBitmapEncoder();
                        break;

                    case ".png":
                        encoder = new PngBitmapEncoder();
                        break;

                    case ".gif":
                        encoder = new GifBitmapEncoder();
                        break;

                    case ".tif":
                    case ".tiff":
                        encoder = new TiffBitmapEncoder();
                        // TIFF output is converted to Bgr24 before encoding, which drops any alpha
                        // channel.
                        FormatConvertedBitmap tempBitmap = new FormatConvertedBitmap();
                        tempBitmap.BeginInit();
                        tempBitmap.Source = bs;
                        tempBitmap.DestinationFormat = PixelFormats.Bgr24;
                        tempBitmap.EndInit();
                        bs = tempBitmap;
                        break;

                    default:
                        encoder = new JpegBitmapEncoder();
                        (encoder as JpegBitmapEncoder).QualityLevel = radioCams[RadioCams.currentIndex].videoChannel.videoProperty.JpgQuality;
                        break;
                }
				
				encoder.Frames.Add(BitmapFrame.Create(bs));
				encoder.Save(stream);
				
            }
            // A new file appears in the gallery immediately, and the gallery scrolls to its right
            // end so the new thumbnail is visible.
            if (radioCams[RadioCams.currentIndex].videoChannel.enableGallery)
            {
                radioCams[RadioCams.currentIndex].videoChannel.AddPhotoData(filename);
                radioCams[RadioCams.currentIndex].videoChannel.scrollGallery.ScrollToRightEnd();
            }

            return filename;
        }


        /// <summary>
        /// Refreshes the current camera's gallery only when the path lies directly in that camera's
        /// folder, and returns whether the refresh happened. A null or empty path, or no current
        /// camera, returns false.
        /// </summary>
        private bool UpdateGallery(String path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            if (RadioCams.currentIndex < 0)
            {
                return false;
            }

            string writeToThisFolder = System.IO.Path.GetDirectoryName(path);
            if (radioCams[RadioCams.currentIndex].videoChannel.FolderPath == writeToThisFolder)
            {
                radioCams[RadioCams.currentIndex].videoChannel.UpdateGallery();
                return true;
            }

            return false;
        }
        #endregion       
    }    
}
