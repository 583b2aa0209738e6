/*
 * Shows a list of image files (photoList) through a small sliding buffer of ImageHost controls in
 * a WrapPanel, each with an InkCanvas for pen, eraser, shape, text and image drawing. Page
 * navigation, drops and the open dialog all lead into UpdatePhotoSelected, which uses
 * CheckBuffRange to reuse, slide, extend or rebuild the buffer. Tool buttons mostly set static
 * ImageHost fields (objMode, brushes, thick, selected) and the shared inkCanvasProperty, whose
 * bindings drive every canvas at once. Model.IsDocument switches commands between handling the
 * multi-page list and acting only on the canvases, and saving, printing, merging, PDF export and
 * mail build on these same paths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using Binding = System.Windows.Data.Binding;
using Button = System.Windows.Controls.Button;
using RadioButton = System.Windows.Controls.RadioButton;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using PrintDialog = System.Windows.Controls.PrintDialog;
using Application = System.Windows.Application;
using DataFormats = System.Windows.DataFormats;

namespace PelroLor
{
    /// <summary>
    /// WindowViewer.xaml 的互動邏輯
    /// </summary>
    public partial class WindowViewer : Window
    {
        /// <summary>
        /// View model used as DataContext by this window and by the security window; its
        /// IsDocument, IsBriefing and FunAppendMac flags choose between code paths throughout the
        /// class.
        /// </summary>
        public ModelViewer Model;
        /// <summary>
        /// Static flag: Window_Closing cancels every close attempt until this is true or the model
        /// is in briefing mode.
        /// </summary>
        public static bool allowClose = false;

        /// <summary>
        /// Single source for editing mode, drawing attributes, pen colour and item size; every host
        /// canvas and the WrapPanel item size are bound to it, so changing one property here
        /// affects all canvases together.
        /// </summary>
        public InkCanvasProperty inkCanvasProperty;
        /// <summary>
        /// Callbacks invoked by this window: SaveSource writes a bitmap with the given extension
        /// and returns the path used (merging relies on that path), UpdateGallery and AddToGallery
        /// report a saved file, AppendMac stamps a saved file, and CheckMac validates a file before
        /// AddImage accepts it.
        /// </summary>
        public delegate string SaveTo(BitmapSource bs, string ext);
        public delegate bool Del_UpdateGallery(string path);
        public delegate void Del_AddToGallery(string path);
        public delegate void Del_AppendMac(string filename);
        public delegate bool Del_CheckMac(string filename);
        public WindowViewer.SaveTo SaveSource;
        public WindowViewer.Del_UpdateGallery UpdateGallery;
        public WindowViewer.Del_AddToGallery AddToGallery;
        public WindowViewer.Del_AppendMac AppendMac;
        public WindowViewer.Del_CheckMac CheckMac;
        /// <summary>
        /// memoBtn[0] holds the index, within penPanel.Children, of the pen radio button that was
        /// checked when the ink tool was switched off, so btnInk_Checked can check it again; it
        /// starts at 1.
        /// </summary>
        byte[] memoBtn;
        /// <summary>
        /// btnClose_Click checks this for null before calling it, while Window_Closing calls it
        /// directly.
        /// </summary>
        public Action CloseApp;
        public WinSecurity winSecurity;
        /// <summary>
        /// Largest number of ImageHost controls kept at once (4 from the constructor); the
        /// buffering paths compare imgHosts.Count against it and, once it is reached, drop a host
        /// from the opposite end for each one added.
        /// </summary>
        public int hostBuffCount;
        /// <summary>
        /// Buffered hosts in display order; each host's Page is its index into photoList, and
        /// CheckBuffRange treats the pages from imgHosts[0] to the last host as one contiguous
        /// range.
        /// </summary>
        public List<ImageHost> imgHosts;
        /// <summary>
        /// Paths of the open document's pages in page order; an index into this list is the page
        /// number used by SelectPhoto and ImageHost.Page.
        /// </summary>
        public List<string> photoList;
        private int selectPhoto;
        /// <summary>
        /// Zero-based index of the current page; the setter also rewrites the counter as one-based
        /// current over total, so page 0 of 5 reads 1/5. The setter reads photoList.Count, so
        /// photoList must already exist.
        /// </summary>
        public int SelectPhoto
        {
            get { return selectPhoto; }
            set
            {
                selectPhoto = value;
                textCurrentPage.Text = string.Format("{0}/{1}", selectPhoto+1, photoList.Count);
            }
        }
        /// <summary>
        /// Dialogs are created once and reused, so the filter index chosen in one use carries over
        /// to the next.
        /// </summary>
        public OpenFileDialog openDialog;
        public SaveFileDialog saveDialog;
        public ColorDialog colorDialog;
        /// <summary>
        /// colorBrush1 and colorBrush2 remember the last chosen frame and fill colours, so the
        /// frame and fill check boxes can make the shared ImageHost brushes transparent and later
        /// restore them.
        /// </summary>
        private SolidColorBrush colorBrush1, colorBrush2;//圖片前景色
        public PrintDialog printDialog;
        /// <summary>
        /// One Binding object per property, reused for every host created, ties each InkCanvas to
        /// inkCanvasProperty.InkMode and DrawAttributes.
        /// </summary>
        Binding bindInkMode, bindAttribute;
        //建構式
        public WindowViewer()
        {
            hostBuffCount = 4;
            photoList = new List<string>();

            Model = new ModelViewer();
            Model.OpMode = App.Version;
            DataContext = Model;
            // App.FuncEnable[13] turns on MAC handling: saved files are stamped through AppendMac,
            // AddImage rejects files failing CheckMac, and dropped files are ignored.
            Model.FunAppendMac = App.FuncEnable[13];
            Model.STR_Decrypt = FindResource("s_txtDecrypt") as string;
            Model.STR_Encrypt = FindResource("s_txtEncrypt") as string;
            Model.STR_Done = FindResource("c_textDone") as string;
            Model.STR_Files = FindResource("c_textFiles") as string;
            Model.STR_SuffixDecrypt = FindResource("s_txtSuffixDecrypt") as string;
            Model.STR_SuffixEncrypt = FindResource("s_txtSuffixEncrypt") as string;
            Model.STR_FolderNotExist = FindResource("s_txtFolderNotExist") as string;
			Model.STR_InvalidMac = FindResource("e_msgInvalidMac") as string;

            // Editing starts with no ink mode and a Chartreuse pen; the PropertyChanged handler
            // resizes items whenever ItemMode changes.
            inkCanvasProperty = new InkCanvasProperty(InkCanvasEditingMode.None, Colors.Chartreuse);
            inkCanvasProperty.PropertyChanged += inkCanvasProperty_PropertyChanged;

            // Shape thickness starts at 3; MenuThick_Click later sets it together with
            // inkCanvasProperty.DrawLength.
            ImageHost.thick = 3;
            // colorBrush1 copies the current frame colour, while the remembered fill colour starts
            // as white.
            colorBrush1 = new SolidColorBrush(ImageHost.drawSolidBrush1.Color);
            colorBrush2 = new SolidColorBrush(Colors.White);
            // With memoBtn[0] = 1, the first time the ink tool opens it checks penPanel child 1.
            memoBtn = new byte[2];
            memoBtn[0] = 1;
            // Named controls used below (imgPanel, the colour buttons, shape previews, scale
            // transforms) exist only after InitializeComponent, so it must run before them.
            InitializeComponent();

            //檔案對話方塊格式設定
            saveDialog = new SaveFileDialog();
            // Filter order fixes the 1-based FilterIndex values used later: 1 JPG through 5 TIFF
            // and 6 multi-page TIFF, which btnSaveAs_Click handles apart; ImageHost.SaveCanvas
            // receives the same index.
            saveDialog.Filter = "JPG|*.jpg;*.jpeg|PNG|*.png|BMP|*.bmp;*.dib|GIF|*.gif|TIFF|*.tif;*.tiff|Multi-page tiff|*.tif;*.tiff";
            openDialog = new OpenFileDialog();
            // The sixth entry of this filter is the all-pictures entry, selected by default
            // through FilterIndex 6.
            openDialog.Filter = string.Format("JPG|*.jpg;*.jpeg|PNG|*.png|BMP|*.bmp;*.dib|GIF|*.gif|TIFF|*.tif;*.tiff|{0}|*.jpg;*.jpeg;*.png;*.bmp;*.dib;*.gif;*.tif*;*.tiff", FindResource("c_textAllPictureFiles") as string);
            openDialog.FilterIndex = 6;

            colorDialog = new ColorDialog() ;
            printDialog = new PrintDialog();

            //ImageHost Collection
            imgHosts = new List<ImageHost>();

            //依照播放格式設定ImageHost高寬比
            Binding bindingHeight = new Binding("ItemHeight");
            bindingHeight.Source = inkCanvasProperty;
            // WrapPanel item size follows inkCanvasProperty.ItemHeight and ItemWidth, which the
            // size and mode handlers reset from imgGrid's actual size.
            imgPanel.SetBinding(WrapPanel.ItemHeightProperty, bindingHeight);
            Binding bindingWidth = new Binding("ItemWidth");
            bindingWidth.Source = inkCanvasProperty;
            imgPanel.SetBinding(WrapPanel.ItemWidthProperty, bindingWidth);

            //初始化顏色按鈕
            btnColor1.Background = ImageHost.drawSolidBrush1;
            // Buttons and shape previews hold the same brush objects as ImageHost.drawSolidBrush1
            // and drawSolidBrush2, so the colour handlers, which change those brushes' Color in
            // place, update all of them at once.
            objLine.Stroke = ImageHost.drawSolidBrush1;
            objRect.Stroke = ImageHost.drawSolidBrush1;
            objEllipse.Stroke = ImageHost.drawSolidBrush1;
            objTriangle.Stroke = ImageHost.drawSolidBrush1;
            objPolygon.Stroke = ImageHost.drawSolidBrush1;
            btnColor2.Background = ImageHost.drawSolidBrush2;
            objRect.Fill = ImageHost.drawSolidBrush2;
            objEllipse.Fill = ImageHost.drawSolidBrush2;
            objTriangle.Fill = ImageHost.drawSolidBrush2;
            objPolygon.Fill = ImageHost.drawSolidBrush2;

            //初始化現後張inkcanvas Binding
            bindInkMode = new Binding("InkMode");
            // The same two Binding objects are applied to every host in NewImageHost,
            // CreateImageHost and InsertImageHost.
            bindInkMode.Source = inkCanvasProperty;
            bindAttribute = new Binding("DrawAttributes");
            bindAttribute.Source = inkCanvasProperty;

            // App.uiScale scales the tool panel and the sub-grid equally in both directions.
            toolPanelScale.ScaleX = App.uiScale;
            toolPanelScale.ScaleY = App.uiScale;
            gridSubScale.ScaleX = App.uiScale;
            gridSubScale.ScaleY = App.uiScale;
        }

        //程式啟始開出
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //載入SecurityWindow
            winSecurity = new WinSecurity();
            // Sharing the model lets the security window read and write the same flags; Owner is
            // set on Loaded because WPF accepts as owner only a window that has already been
            // shown.
            winSecurity.DataContext = Model;
            winSecurity.Owner = this;
        }
        //設定視窗位置
        public void SetPosition(double left, double top, double shift)
        {
            // shift moves only the horizontal position, e.g. left 100 with shift 40 places the
            // window at 140.
            this.Top = top;
            this.Left = left + shift;
        }
        //程式關閉前執行
        void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing goes ahead only with allowClose set or in briefing mode; every other
            // attempt, including menuClose_Click, is cancelled.
            if (allowClose || Model.IsBriefing)
            {
                e.Cancel = false;
                // Size is saved only from the Normal state, so a maximized or minimized window
                // does not overwrite the remembered size.
                if (this.WindowState == WindowState.Normal)
                {
                    App.ConfigMain["ViewerHeight"] = this.ActualHeight.ToString();
                    App.ConfigMain["ViewerWidth"] = this.ActualWidth.ToString();
                }
                // In briefing mode the first close sets allowClose before calling CloseApp, so a
                // further Closing raised during shutdown passes the first test without calling
                // CloseApp again.
                if (!allowClose && Model.IsBriefing)
                {
                    allowClose = true;
                    CloseApp();
                }
            }
            else
            {
                e.Cancel = true;
            }
        }
        //視窗狀態改變，更新顯示範圍大小
        void Window_StateChanged(object sender, EventArgs e)
        {
            // Item size follows imgGrid so each host fills the visible area after maximize or
            // restore.
            inkCanvasProperty.ItemHeight = imgGrid.ActualHeight;
            inkCanvasProperty.ItemWidth = imgGrid.ActualWidth;
        }
        //按住視窗以拖曳移動
        void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled keeps it from bubbling further before DragMove starts
            // moving the window.
            e.Handled = true;
            this.DragMove();

        }
        //關閉視窗
        void btnEnd_Click(object sender, RoutedEventArgs e)
        {
            // Hides the window instead of closing it, since Window_Closing would cancel a close
            // unless allowClose or briefing applies.
            this.Hide();
        }

        void btnFull_Click(object sender, RoutedEventArgs e)
        {
            if (this.WindowState.Equals(WindowState.Maximized))
            {
                this.WindowState = WindowState.Normal;
            }
            else
            {
                this.WindowState = WindowState.Maximized;
            }
        }

        //彈出式視窗 關閉視窗
        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (CloseApp != null)
            {
                CloseApp();
            }
        }

        void menuClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Creates an empty host whose Page equals its buffer position, binds it like the other
        /// hosts and selects it; unlike CreateImageHost it loads no image.
        /// </summary>
        public void NewImageHost()
        {
            ImageHost img = new ImageHost(imgHosts.Count);
            img.Page = imgHosts.Count;
            // Each new host needs both bindings plus the SizeChanged and PropertyChanged hooks, or
            // its canvas would ignore the toolbar and selecting it would not update the zoom panel
            // and page counter.
            img.inkCanvas.SetBinding(InkCanvas.DefaultDrawingAttributesProperty, bindAttribute);
            img.inkCanvas.SetBinding(InkCanvas.EditingModeProperty, bindInkMode);
            img.inkCanvas.SizeChanged += inkCanvas_SizeChanged;
            img.PropertyChanged += ImageHost_SelectionChanged;
            imgHosts.Add(img);
            imgPanel.Children.Add(img);
            img.IsSelected = true;
        }
        /// <summary>
        /// Adds a host for photoList entry index without evicting any, so callers use it only while
        /// imgHosts.Count is below hostBuffCount. isAdd appends; otherwise the host goes first.
        /// select=false lets a batch load select just one host at the end.
        /// </summary>
        public void CreateImageHost(string path, int index, bool isAdd, bool select=true)
        {
            ImageHost img = new ImageHost(imgHosts.Count);
            img.inkCanvas.SetBinding(InkCanvas.DefaultDrawingAttributesProperty, bindAttribute);
            img.inkCanvas.SetBinding(InkCanvas.EditingModeProperty, bindInkMode);
            img.inkCanvas.SizeChanged += inkCanvas_SizeChanged;
            img.PropertyChanged += ImageHost_SelectionChanged;

            if (isAdd)
            {
                imgHosts.Add(img);
                imgPanel.Children.Add(img);
            }
            else
            {
                // A front insert shifts every later host, so Index is rebuilt from 0 to match list
                // positions.
                imgHosts.Insert(0, img);
                imgPanel.Children.Insert(0, img);
                for (int i = 0; i < imgHosts.Count; i++)
                {
                    imgHosts[i].Index = i;
                }
            }
            // The image loads after the host is placed; index is the photoList page passed along
            // with the path.
            img.SetImageBackground(path, index);

            if(select) img.IsSelected = true;
        }
        /// <summary>
        /// Keeps the buffer size unchanged while sliding it by one page: add appends the new host
        /// and evicts imgHosts[0], otherwise the new host goes first and the last host is evicted,
        /// with RemoveCanvas renumbering Index. Pages 3–6 plus page 7 with add become pages 4–7.
        /// </summary>
        public void InsertImageHost(bool add, string path, int index, bool select=true)
        {
            ImageHost img = new ImageHost(imgHosts.Count);
            img.inkCanvas.SetBinding(InkCanvas.DefaultDrawingAttributesProperty, bindAttribute);
            img.inkCanvas.SetBinding(InkCanvas.EditingModeProperty, bindInkMode);
            img.inkCanvas.SizeChanged += inkCanvas_SizeChanged;
            img.PropertyChanged += ImageHost_SelectionChanged;

            if (add)
            {
                imgHosts.Add(img);
                imgPanel.Children.Add(img);
                RemoveCanvas(imgHosts[0]);
            }
            else
            {
                imgHosts.Insert(0, img);
                imgPanel.Children.Insert(0, img);
                RemoveCanvas(imgHosts.Last());
            }
            img.SetImageBackground(path, index);

            if (select) img.IsSelected = true;
        }
        //圖片控制項選取時操作
        void ImageHost_SelectionChanged(object sender, EventArgs e)
        {
            // Runs for any PropertyChanged raised by a host, iterating a snapshot of imgHosts. The
            // selected host drives the zoom panel and SelectPhoto and listens to its viewBox
            // resizes; every other host stops listening and, in polygon mode (objMode 4), finishes
            // any open polygon so it is not left half-drawn.
            foreach (ImageHost item in imgHosts.ToArray())
            {
                if (item.IsSelected)
                {
                    UpdateSetPanel(item);
                    SelectPhoto = item.Page;
                    item.viewBox.SizeChanged += viewBox_SizeChanged;
                }
                else
                {
                    item.viewBox.SizeChanged -= viewBox_SizeChanged;
                    if (ImageHost.objMode == 4)
                    {
                        item.FinishPolygon();
                    }
                }
                // Every host replays its border animation, so both the newly selected and the
                // deselected hosts redraw their frame.
                item.BorderAnimation();
            }
            MoveToSelection();
        }
        //計算捲動位置，將所選擇的圖檔捲動到顯示框的頂部
        public void MoveToSelection()
        {
            // Offset is ItemHeight times a row number derived from ImageHost.selected, the host's
            // position in the buffer: mode 1 rounds down to even (3 → 2), mode 2 halves (3 → 1),
            // mode 3 maps each group of four to a step of two (3 → 0, 5 → 2), other modes use the
            // position unchanged.
            double position = ImageHost.selected;
            switch (inkCanvasProperty.ItemMode)
            {
                case 1://垂直並排兩格
                    position = position % 2 == 0 ? position : position - 1;
                    break;
                case 2://單欄兩格
                    position = Math.Floor(position / 2);
                    break;
                case 3://四格
                    position = Math.Floor(position / 4) * 2;
                    break;
                default:
                    break;
            }
            imgScroll.ScrollToVerticalOffset(inkCanvasProperty.ItemHeight * position);
        }
        //image物件的畫布改變時，需要校正
        void inkCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (ImageHost.selected < 0) return;    //如果沒有viewbox物件被選取，則返回
            // Refreshes the zoom panel, since a canvas moving between zero and non-zero size
            // changes whether zooming is enabled.
            UpdateSetPanel(imgHosts[ImageHost.selected]);
        }

        //增加檢視的圖片
        public int AddImage(string filename,bool multi_page, bool selected=true)
        {
            // Returns the file's page index in multi-page mode, reusing the existing index if the
            // path is already listed. Returns -1 for a missing file, for a file failing CheckMac
            // while MAC handling is on, and in single-page mode, where the list becomes just this
            // file and is shown at once. With selected=false the caller must show a page itself,
            // as btnOpen_Click and the drop handler do through RefreshBuff.
            int abspage = 0;
            if (!File.Exists(filename))//如果檔案不存在，則返回
                return -1;
            else if (Model.FunAppendMac && CheckMac(filename) == false)
            {
                // The rejection message is the path followed by the localized invalid-MAC text.
                StringBuilder sb = new StringBuilder(1024);
                sb.AppendLine(filename);
                sb.Append(Model.STR_InvalidMac);
                WinMessage.ShowMessage(false, true, sb.ToString());
                return -1;
            }
            
            if (multi_page) //是否應恨多頁圖片
            {
                abspage = 0;
                if (photoList.Contains(filename)) //如果檔案存在，則選擇此圖
                {
                    abspage = photoList.IndexOf(filename);
                }
                else //如果圖檔列表找不到，則將圖檔手動加入列表
                {
                    photoList.Add(filename);
                    abspage = photoList.Count - 1;
                }
                if (selected)
                {
                    //將該圖加入imgHost及selImage選取該圖並設定綁定
                    UpdatePhotoSelected(abspage);
                }
                return abspage;
            }
            else //依單頁圖片讀出檔名
            {
                photoList.Clear();
                photoList.Add(filename);
                UpdatePhotoSelected(0);
            }
            return -1;
        }
        //更新imgHost內容，目前分為兩方式，(1)跳到指定頁面，或(2)連續換頁模式
        public void UpdatePhotoSelected(int value)
        {
            //無檔名時則移除viewer中的圖片內容
            if (value < 0)
            {
                // A negative value clears the list, the counter and every host.
                photoList.Clear();
                SelectPhoto = -1;
                RemoveAllCanvas();
                return;
            }
            else if (!File.Exists(photoList[value]))
            {
                // A page whose file has vanished is dropped from the list, which in turn shows a
                // neighbouring page.
                RemoveSelectedPhoto(value);
                return;
            }

            // With hostBuffCount 4 and pages 3–6 buffered: value 5 gives 2 (select the existing
            // host), 2 gives -1 and 7 gives 1 (slide by one), 10 gives 0 (rebuild through
            // RefreshBuff).
            int mode = CheckBuffRange(value);
            ImageHost imgHost;
            switch (mode)
            {
                case 2:
                    for (int i = 0; i < imgHosts.Count; i++)
                    {
                        imgHost = imgHosts[i];
                        if (imgHost.Page == value)
                        {
                            imgHost.IsSelected = true;
                            break;
                        }
                    }
                    break;
                case -1:
                    InsertImageHost(false, photoList[value], value);
                    break;
                case 1:
                    InsertImageHost(true, photoList[value], value);
                    break;
                case 3:
                    // Buffer below capacity: fill forward from the page after the last host up to
                    // value. With pages 3–4 buffered and value 8, pages 5 and 6 are created, then
                    // 7 and 8 slide the buffer, ending at pages 5–8 with only 8 selected; with no
                    // hosts the loop starts at value itself.
                    int start_index = imgHosts.Count == 0 ? value : imgHosts.Last().Page + 1;
                    for (int i = start_index; i <= value; i++)
                    {
                        if (imgHosts.Count < hostBuffCount)
                        {
                            CreateImageHost(photoList[i], i, true, i == value);
                        }
                        else
                        {
                            InsertImageHost(true, photoList[i], i, i == value);
                        }
                    }
                    break;
                case 4:
                    // Mirror of case 3: fill backward from the page before the first host down to
                    // value, inserting at the front each time.
                    int end_index = imgHosts[0].Page - 1;
                    for (int i = end_index; i >= value; i--)
                    {
                        if (imgHosts.Count < hostBuffCount)
                        {
                            CreateImageHost(photoList[i], i, false, i == value);
                        }
                        else
                        {
                            InsertImageHost(false, photoList[i], i, i == value);
                        }
                    }
                    break;
                default://page mode = 0 loading new photoSelect
                    RefreshBuff(value);
                    break;
            }
        }
        //利用路徑呼叫指定的圖片
        public void UpdatePhotoSelected(string path)
        {
            // A path not in photoList gives -1, which clears the viewer.
            UpdatePhotoSelected(photoList.IndexOf(path));
        }
        //用於更動photoList之後圖片索引同步
        public void RefrashImagePage()
        {
            // Sets Page by buffer position, 0 for imgHosts[0], so Page equals the photoList index
            // only while the buffer starts at page 0.
            int i = 0;
            foreach (ImageHost item in imgHosts)
            {
                item.Page = i++;
            }
        }
        //確認選取的檔案是否落在imgHosts陣列緩衝區內， 0-不在, 1-下一頁是, 2-目前頁, -1-上一頁是, 3-未滿往後補, 4-未滿往前補
        private int CheckBuffRange(int index)
        {
            // Tests run in order, so an index inside the buffered range yields 2 even when the
            // buffer is not full, and the -1 and 1 codes are reached only with a full buffer.
            if (imgHosts.Count <= 0) return 3;       //imgHost沒有任何圖檔
            else if (imgHosts[0].Page <= index && imgHosts.Last().Page >= index) return 2;   //落在陣列內
            else if (imgHosts.Count < hostBuffCount)
            {
                if (imgHosts[0].Page > index) return 4; //陣列上一頁
                return 3; //陣列下一頁
            }
            else if (imgHosts[0].Page - 1 == index) return -1;       //在陣列的上一頁
            else if (imgHosts.Last().Page + 1 == index) return 1;    //在陣列的下一頁
            return 0;                                               //不在陣列內
        }
        //清除所有暫存ImageHost重新換新一組
        public void RefreshBuff(int index)
        {
            // Drops every host, then builds up to hostBuffCount hosts around index and selects the
            // one for index.
            RemoveAllCanvas();
            // Extends the buffer toward the larger part of the list: when at least as many pages
            // lie before index as from it onward, the buffer ends at index, otherwise it starts
            // there. With 10 pages, index 8 gives pages 5–8 and index 2 gives pages 2–5.
            int indexHead =(photoList.Count - index <= index) ? index - hostBuffCount + 1: index;
            int selected = 0, j = 0;
            // j counts created hosts; negative pages are skipped without counting and the loop
            // stops at the list end, so 3 pages with index 2 give head -1, build pages 0–2 and
            // select position 2.
            for (int i = indexHead; j < hostBuffCount; i++)
            {
                if (i < 0)continue;
                else if (i >= photoList.Count) break;
                CreateImageHost(photoList[i], i, true, false);
                if (i == index) selected = j;
                j++;
            }
            // Selection is set once, after the whole buffer exists, so the selection handler sees
            // every host.
            imgHosts[selected].IsSelected = true;
        }
        //移除目前所檢視的內容
        public void RemoveSelectedPhoto(string filename)
        {
            RemoveSelectedPhoto(photoList.IndexOf(filename));
        }
        /// <summary>
        /// Removes page select from photoList and its host if buffered, then re-derives each
        /// remaining host's Page from its filename, since later pages have moved down by one.
        /// </summary>
        public void RemoveSelectedPhoto(int select)
        {
            photoList.RemoveAt(select);
            foreach (ImageHost item in imgHosts.ToArray())
            {
                if (item.Page == select)
                {
                    RemoveCanvas(item);
                    break;
                }
            }
            for (int i = 0; i < imgHosts.Count; i++)
            {
                imgHosts[i].Page = photoList.IndexOf(imgHosts[i].filename);
            }
            //如果目前以是最後一頁，則跳到前一頁，如果已經是第一頁由，則維持此頁
            if ((select - 1) < 0 && select >= photoList.Count)
            {
                // Reached only when page 0 was removed and the list is now empty.
                UpdatePhotoSelected(-1);
            }
            else
            {
                // Otherwise shows the previous page, or the new first page when page 0 was
                // removed; removing page 3 shows page 2.
                UpdatePhotoSelected((select - 1) < 0 ? select : select - 1);
            }
        }

        /// <summary>
        /// Keeps item size equal to the visible grid and re-scrolls so the selected host stays in
        /// view.
        /// </summary>
        void imgGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            inkCanvasProperty.ItemHeight = imgGrid.ActualHeight;
            inkCanvasProperty.ItemWidth = imgGrid.ActualWidth;
            MoveToSelection();
        }

        void btnFour_Checked(object sender, RoutedEventArgs e)
        {
            // Layout modes run from 3 here down to 0 in btnOne_Checked; the PropertyChanged
            // handler below resizes items and re-scrolls on each change.
            inkCanvasProperty.ItemMode = 3;
        }
        void btnTwoH_Checked(object sender, RoutedEventArgs e)
        {
            inkCanvasProperty.ItemMode = 2;
        }
        void btnTwoV_Checked(object sender, RoutedEventArgs e)
        {
            inkCanvasProperty.ItemMode = 1;
        }
        void btnOne_Checked(object sender, RoutedEventArgs e)
        {
            inkCanvasProperty.ItemMode = 0;
        }
        void inkCanvasProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ItemMode changes are handled here; properties such as InkMode and
            // DrawAttributes reach the canvases through bindings.
            switch (e.PropertyName)
            {
                case "ItemMode":
                    inkCanvasProperty.ItemHeight = imgGrid.ActualHeight;
                    inkCanvasProperty.ItemWidth = imgGrid.ActualWidth;
                    MoveToSelection();
                    break;
                default:
                    break;
            }
        }

        void btnRotateR_Click(object sender, RoutedEventArgs e)
        {
            if (ImageHost.selected < 0) return;
            // After rotating, AutoSize 1 refits the canvas to the view; the left button rotates by
            // 270.
            imgHosts[ImageHost.selected].RotateInkCanvas(90);
            imgHosts[ImageHost.selected].AutoSize = 1;
        }

        void btnRotateL_Click(object sender, RoutedEventArgs e)
        {
            if (ImageHost.selected < 0) return;
            imgHosts[ImageHost.selected].RotateInkCanvas(270);
            imgHosts[ImageHost.selected].AutoSize = 1;

        }
        void imgPanel_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            // Show and hide storyboards on imgPic give drag feedback; Drop plays hide too, so the
            // feedback ends however the drag finishes.
            Storyboard ani = imgPic.Resources["show"] as Storyboard;
            ani.Begin();
        }

        void imgPanel_DragLeave(object sender, System.Windows.DragEventArgs e)
        {
            Storyboard ani = imgPic.Resources["hide"] as Storyboard;
            ani.Begin();

        }

        void imgPanel_Drop(object sender, System.Windows.DragEventArgs e)
        {
            Storyboard ani = imgPic.Resources["hide"] as Storyboard;
            ani.Begin();
            // While MAC handling is on, drops are ignored altogether.
            if (Model.FunAppendMac) return;

            if (e.Data.GetData(DataFormats.FileDrop) != null)
            {
                string[] drop = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (Model.IsDocument)    //是否為多頁模式，如果是多頁模式則附加檔案，否則只接受一張
                {
                    int index = -1;
                    foreach (string path in drop)
                    {
                        string ext = System.IO.Path.GetExtension(path).ToLowerInvariant();
                        string[] ValidTypes = { ".jpg", ".jpeg", ".bmp", ".tiff", ".tif", ".png", ".gif" };
                        if (ValidTypes.Contains(ext))
                        {
                            // Each accepted file is added unselected; after the loop RefreshBuff
                            // rebuilds the buffer around index, the result of the last accepted
                            // file.
                            index = AddImage(path, true, false);
                        }
                    }
                    if (index >= 0) RefreshBuff(index);
                }
                else
                {
                    // Outside document mode only the first dropped file is used, and only to
                    // replace the selected host's image.
                    if (ImageHost.selected >= 0)
                    {
                        string path = drop[0];
                        string ext = System.IO.Path.GetExtension(path).ToLowerInvariant();
                        string[] ValidTypes = { ".jpg", ".jpeg", ".bmp", ".tiff", ".tif", ".png", ".gif" };
                        if (ValidTypes.Contains(ext))
                        {
                            imgHosts[ImageHost.selected].SetImageBackground(path);
                        }
                    }
                }
            }
        }

        void imgPanel_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Handling the wheel here stops it from reaching parent elements, so the wheel does
            // not move the page view.
            e.Handled = true;
        }

        /*工具列狀態*/
        private void btnCursor_Checked(object sender, RoutedEventArgs e)
        {
            // objMode -1 with InkMode None leaves the canvases inert for plain viewing; each tool
            // button sets the objMode value ImageHost reads.
            ImageHost.objMode = -1;
            inkCanvasProperty.InkMode = InkCanvasEditingMode.None;
        }

        private void btnCursor_Unchecked(object sender, RoutedEventArgs e)
        {
            ImageHost.objMode = 0;
        }

        private void btnInk_Checked(object sender, RoutedEventArgs e)
        {
            // Shows the pen panel and re-checks the pen remembered in memoBtn[0]; that radio's own
            // Checked handler then sets the ink mode.
            penPanel.Visibility = Visibility.Visible;
            (penPanel.Children[memoBtn[0]] as RadioButton).IsChecked = true;
            gridSub.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnInk_Unchecked(object sender, RoutedEventArgs e)
        {
            ImageHost.objMode = 0;
            // Records which pen radio was checked and unchecks it, which fires its Unchecked
            // handler and sets InkMode to None. The type test skips non-radio children, so memoBtn
            // stores a child index, not a radio count.
            for (byte i = 0; i < penPanel.Children.Count; i++)
            {
                if (penPanel.Children[i].GetType().Equals(typeof(RadioButton)))
                {
                    RadioButton temp = penPanel.Children[i] as RadioButton;
                    if (temp.IsChecked.Value)
                    {
                        memoBtn[0] = i;
                        temp.IsChecked = false;
                    }
                }
            }
            penPanel.Visibility = Visibility.Hidden;
            gridSub.Visibility = System.Windows.Visibility.Hidden;
        }

        private void btnSet_Checked(object sender, RoutedEventArgs e)
        {
            // Opening the settings panel turns drawing off, like the cursor tool.
            ImageHost.objMode = -1;
            inkCanvasProperty.InkMode = InkCanvasEditingMode.None;
            settingPanel.Visibility = Visibility.Visible;
            gridSub.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnSet_Unchecked(object sender, RoutedEventArgs e)
        {
            ImageHost.objMode = 0;
            settingPanel.Visibility = Visibility.Hidden;
            gridSub.Visibility = System.Windows.Visibility.Hidden;
        }

        private void btnEraser_Click(object sender, RoutedEventArgs e)
        {
            (sender as RadioButton).ContextMenu.IsOpen = true;

            // Opens the eraser's context menu to choose stroke or point erasing, defaulting to
            // point erasing meanwhile.
            ImageHost.objMode = 0;
            inkCanvasProperty.InkMode = InkCanvasEditingMode.EraseByPoint;
        }

        private void btnEraserS_Click(object sender, RoutedEventArgs e)
        {
            inkCanvasProperty.InkMode = InkCanvasEditingMode.EraseByStroke;
        }

        private void btnEraserP_Click(object sender, RoutedEventArgs e)
        {
            inkCanvasProperty.InkMode = InkCanvasEditingMode.EraseByPoint;
        }

        private void btnEraser_Unchecked(object sender, RoutedEventArgs e)
        {
            inkCanvasProperty.InkMode = InkCanvasEditingMode.None;
        }

        private void btnAllClear_Click(object sender, RoutedEventArgs e)
        {
            if (ImageHost.selected < 0) return;
            // A polygon in progress is finished first, so it is included in what gets cleared or
            // cut.
            imgHosts[ImageHost.selected].FinishPolygon();

            // With nothing selected the whole canvas, strokes and child elements, is wiped;
            // otherwise only the selection is cut, which also places it on the clipboard.
            if (imgHosts[ImageHost.selected].inkCanvas.GetSelectedStrokes().Count == 0 &&
                imgHosts[ImageHost.selected].inkCanvas.GetSelectedElements().Count == 0)
            {
                imgHosts[ImageHost.selected].inkCanvas.Strokes.Clear();
                imgHosts[ImageHost.selected].inkCanvas.Children.Clear();
            }
            else
            {
                imgHosts[ImageHost.selected].inkCanvas.CutSelection();
            }
        }

        private void btnMove_Checked(object sender, RoutedEventArgs e)
        {
            ImageHost.objMode = 0;
            // Select mode lets strokes and elements be picked and moved; the clear button then
            // cuts only that selection.
            inkCanvasProperty.InkMode = InkCanvasEditingMode.Select;
        }

        private void btnMove_Unchecked(object sender, RoutedEventArgs e)
        {
            inkCanvasProperty.InkMode = InkCanvasEditingMode.None;
        }

        private void btnPen1_Checked(object sender, RoutedEventArgs e)
        {
            ImageHost.objMode = 0;
            // PenType 0 here and 1 in btnPen2_Checked; both switch the canvases to Ink mode.
            inkCanvasProperty.PenType = 0;
            inkCanvasProperty.InkMode = InkCanvasEditingMode.Ink;
        }

        private void btnPen1_Unchecked(object sender, RoutedEventArgs e)
        {
            inkCanvasProperty.InkMode = InkCanvasEditingMode.None;
        }

        private void btnPen2_Checked(object sender, RoutedEventArgs e)
        {
            ImageHost.objMode = 0;
            inkCanvasProperty.PenType = 1;
            inkCanvasProperty.InkMode = InkCanvasEditingMode.Ink;
        }

        private void btnPen2_Unchecked(object sender, RoutedEventArgs e)
        {
            inkCanvasProperty.InkMode = InkCanvasEditingMode.None;
        }

        private void btnLine_Checked(object sender, RoutedEventArgs e)
        {
            // Shape tools set only objMode (1 line, 2 rectangle, 3 ellipse, 4 polygon, 5 triangle)
            // and leave InkMode as it is.
            ImageHost.objMode = 1;
        }

        private void btnRect_Checked(object sender, RoutedEventArgs e)
        {
            ImageHost.objMode = 2;
        }

        private void btnEllipse_Checked(object sender, RoutedEventArgs e)
        {
            ImageHost.objMode = 3;
        }

        private void btnPolygon_Checked(object sender, RoutedEventArgs e)
        {
            ImageHost.objMode = 4;
        }

        private void btnPolygon_Unchecked(object sender, RoutedEventArgs e)
        {
            // Leaving polygon mode finishes the selected host's open polygon.
            if (ImageHost.selected < 0) return;
            imgHosts[ImageHost.selected].FinishPolygon();
        }

        private void btnTriangle_Checked(object sender, RoutedEventArgs e)
        {
            ImageHost.objMode = 5;
        }

        private void btnText_Click(object sender, RoutedEventArgs e)
        {
            // objMode 10 is set even if the dialog is cancelled; a confirmed dialog stores the
            // text and its TextBlock prototype in static ImageHost fields.
            ImageHost.objMode = 10;
            NewTextDialog ntd = new NewTextDialog();
            if (ntd.ShowDialog().Value)
            {
                ImageHost.textString = NewTextDialog.word;
                ImageHost.textBlockPrototype = NewTextDialog.textBlock;
            }
        }

        private void btnImage_Click(object sender, RoutedEventArgs e)
        {
            ImageHost.objMode = 11;
            if (openDialog.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
            {
                // IgnoreImageCache with OnLoad reads the file fresh and completely at creation, so
                // the file is not held open; the image becomes the prototype used by objMode 11.
                ImageHost.imageBrushPrototype.ImageSource = BitmapFrame.Create(new Uri(openDialog.FileName), BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad);
            }
        }


        private void btnMenuOpen_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.IsOpen = true;
        }

        void MenuThick_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag holds the thickness, applied to both ink DrawLength and shape
            // thickness.
            short value = Convert.ToInt16((sender as MenuItem).Tag);
            inkCanvasProperty.DrawLength = value;
            ImageHost.thick = value;
        }

        private void btnColor1_Click(object sender, RoutedEventArgs e)
        {
            if (colorDialog.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
            {
                // The WinForms colour is rebuilt as an opaque WPF colour from R, G and B, and also
                // becomes the ink pen colour; checking checkFrame keeps the frame from staying
                // transparent.
                ImageHost.drawSolidBrush1.Color = Color.FromRgb(colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
                colorBrush1.Color = Color.FromRgb(colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
                inkCanvasProperty.ColorPen = Color.FromRgb(colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
                checkFrame.IsChecked = true;
            }
        }

        private void btnColor2_Click(object sender, RoutedEventArgs e)
        {
            if (colorDialog.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
            {
                // Same as for the frame colour, for the fill brush; the ink pen colour is left
                // unchanged.
                ImageHost.drawSolidBrush2.Color = Color.FromRgb(colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
                colorBrush2.Color = Color.FromRgb(colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
                checkFill.IsChecked = true;
            }
        }

        private void sliderOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // textBoxOpacity can still be null while XAML is loading, when the slider's initial
            // value first raises this event.
            if (textBoxOpacity != null)
            {
                textBoxOpacity.Text = string.Format("{0:0.0}", this.sliderOpacity.Value);
                // The box shows one decimal, e.g. 0.46 as 0.5, while ImageHost.drawOpacity gets
                // the full value.
                ImageHost.drawOpacity = sliderOpacity.Value;
            }
        }

        private void textBoxOpacity_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                // Typed text goes back through the slider, whose ValueChanged handler updates
                // drawOpacity and reformats the box; text that does not parse shows a message.
                sliderOpacity.Value = Convert.ToDouble(textBoxOpacity.Text);
            }
            catch (System.FormatException)
            {
                MessageBox.Show("不正確的數字");
            }
        }

        private void checkFrame_Checked(object sender, RoutedEventArgs e)
        {

            // Checked restores the remembered colour; Unchecked makes the frame transparent
            // without losing it from colorBrush1.
            ImageHost.drawSolidBrush1.Color = colorBrush1.Color;
        }

        private void checkFrame_Unchecked(object sender, RoutedEventArgs e)
        {

            ImageHost.drawSolidBrush1.Color = Colors.Transparent;
        }

        private void checkFill_Checked(object sender, RoutedEventArgs e)
        {
            ImageHost.drawSolidBrush2.Color = colorBrush2.Color;
        }

        private void checkFill_Unchecked(object sender, RoutedEventArgs e)
        {
            ImageHost.drawSolidBrush2.Color = Colors.Transparent;
        }

        /*and zoom slider*/

        private void UpdateScaleText(ImageHost imgHost)
        {
            // Percent is corrected for image DPI: ZoomScale 1.5 on a 144-dpi image shows 1.5 / 144
            // × 96 × 100 = 100%; a dpiX of 0 falls back to ZoomScale × 100.
            double dpiX = imgHost.dpiX;
            if (dpiX != 0)
                labelScale.Content = string.Format("{0:0}%", imgHost.ZoomScale / dpiX * 96 * 100);
            else
                labelScale.Content = string.Format("{0:0}%", imgHost.ZoomScale * 100);
        }

        private void UpdateSetPanel(ImageHost imgHost)
        {
            // A canvas with zero height or width has nothing to zoom, so the slider is disabled.
            if (imgHost.inkCanvas.Height == 0 || imgHost.inkCanvas.Width == 0)
            {
                sliderZoom.IsEnabled = false;
            }
            else
            {
                sliderZoom.IsEnabled = true;
                sliderZoom.Value = imgHost.ZoomScale * 100;
                UpdateScaleText(imgHost);
            }
        }

        void viewBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (ImageHost.selected < 0) return;
            UpdateScaleText(imgHosts[ImageHost.selected]);
            // The slider follows the host only while it auto-fits; in manual zoom the slider value
            // sets ZoomScale.
            if (imgHosts[ImageHost.selected].AutoSize != 0)
            {
                sliderZoom.Value = imgHosts[ImageHost.selected].ZoomScale * 100;
            }
        }
        /*檔案存取*/

        private void btnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            // Needs a selected host that holds an image.
            if (ImageHost.selected < 0) return;
            if (!imgHosts[ImageHost.selected].HasImage()) return;
            saveDialog.FileName = string.Empty;
            if (saveDialog.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
            {
                // FilterIndex is 1-based; 6 is the multi-page TIFF entry.
                int index = saveDialog.FilterIndex;
                string path = saveDialog.FileName;
                if (Model.IsDocument)
                {
                    switch (index)
                    {
                        // Document mode writes every listed page into one TIFF, then the list is
                        // replaced by that single file.
                        case 6:
                            SaveMultiTiffBack(path, photoList.ToArray());
                            photoList.Clear();
                            photoList.Add(path);
                            SelectPhoto = photoList.Count - 1;
                            break;
                        default:
                            // Other formats save only the current page and point its list entry at
                            // the new file.
                            photoList[SelectPhoto] = path;
                            imgHosts[ImageHost.selected].SaveCanvas(path, index, 70);
                            break;
                    }
                    //選取儲存來源，列入回瀏覽器列表
                    AddToGallery(path);
                }
                else
                {
                    switch (index)
                    {
                        case 6:
                            SaveMultiTiff(path);
                            break;
                        default:
                            imgHosts[ImageHost.selected].SaveCanvas(path, index, 70);
                            break;
                    }
                }
                // The stamp is appended after the file is written.
                if (Model.FunAppendMac)
                {
                    AppendMac(path);
                }
            }
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            // Multiple selection only in document mode; otherwise one file replaces the selected
            // host's image.
            openDialog.Multiselect = Model.IsDocument;
            if (openDialog.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
            {
                if (Model.IsDocument)
                {
                    int index = -1;
                    foreach (string path in openDialog.FileNames)
                    {
                        int added = AddImage(path, true, false);
                        // index keeps the last accepted file, so a rejected file later in the
                        // selection does not stop the rebuild.
                        if (added >= 0) index = added;
                    }
                    if (index >= 0) RefreshBuff(index);
                }
                else
                {
                    if (ImageHost.selected >= 0)
                        imgHosts[ImageHost.selected].SetImageBackground(openDialog.FileName);
                }
            }
        }

        private void btnFitWidth_Click(object sender, RoutedEventArgs e)
        {
            if (ImageHost.selected < 0) return;
            // AutoSize 2 fits the width, 1 fits both sides, 0 is manual zoom from the slider.
            imgHosts[ImageHost.selected].AutoSize = 2;
        }
        private void btnFitBoth_Click(object sender, RoutedEventArgs e)
        {
            if (ImageHost.selected < 0) return;
            imgHosts[ImageHost.selected].AutoSize = 1;
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            if (ImageHost.selected < 0) return;
            NewCanvasMessage dialog = new NewCanvasMessage();
            if (dialog.ShowDialog().Value)
            {
                double height, width;
                SolidColorBrush backBrush;
                height = NewCanvasMessage.height;
                width = NewCanvasMessage.width;
                // The dialog's static brush is cloned and frozen, so the canvas background is its
                // own unchangeable copy.
                backBrush = NewCanvasMessage.backBrush.Clone();
                backBrush.Freeze();
                NewInkCanvas(imgHosts[ImageHost.selected], height, width, backBrush);
            }
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            //clear the selected canvas
            if (Model.IsDocument)
            {
                if (ImageHost.selected < 0) return;
                // Document mode removes the current page from the list; otherwise the selected
                // canvas is only cleared.
                RemoveSelectedPhoto(SelectPhoto);
            }
            else
            {
                if (ImageHost.selected < 0) return;
                imgHosts[ImageHost.selected].ClearCanvas();
            }
        }

        private void btnRemoveAll_Click(object sender, RoutedEventArgs e)
        {
            if (Model.IsDocument)
            {
                // Document mode clears the list and every host through the negative-index path;
                // otherwise each canvas is cleared but kept.
                UpdatePhotoSelected(-1);
            }
            else
            {
                foreach (ImageHost item in imgHosts)
                {
                    item.ClearCanvas();
                }
            }
        }

        public void NewInkCanvas(ImageHost imgHost, double height, double width, SolidColorBrush brush)
        {
            // Clears the canvas, then gives it the requested size and background.
            imgHost.ClearCanvas();
            imgHost.inkCanvas.Height = height;
            imgHost.inkCanvas.Width = width;
            imgHost.inkCanvas.Background = brush;
        }

        public void RemoveAllCanvas()
        {
            foreach (ImageHost item in imgHosts)
            {
                // Bindings are cleared before hosts are dropped, so the shared inkCanvasProperty
                // no longer drives them.
                BindingOperations.ClearAllBindings(item.inkCanvas);
            }
            imgHosts.Clear();
            imgPanel.Children.Clear();
            // selected -1 means no host is selected, which the handlers test before indexing
            // imgHosts.
            ImageHost.selected = -1;
            // Collecting twice with a finalizer wait between also reclaims objects freed only once
            // finalizers ran in the first pass.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
        public void RemoveCanvas(ImageHost imgHost)
        {
            BindingOperations.ClearAllBindings(imgHost.inkCanvas);
            imgPanel.Children.Remove(imgHost);
            imgHosts.Remove(imgHost);
            // Index is renumbered to match list positions after the removal.
            for (int i = 0; i < imgHosts.Count; i++)
            {
                imgHosts[i].Index = i;
            }
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
        /// <summary>
        /// Document mode removes the selected host and selects the last remaining one, or resets
        /// the counter to 0/0 when none is left; otherwise it only clears the canvas. Both paths
        /// index imgHosts with ImageHost.selected.
        /// </summary>
        public void RemoveSelectCanvas()
        {
            if (Model.IsDocument)
            {
                BindingOperations.ClearAllBindings(imgHosts[ImageHost.selected].inkCanvas);
                imgPanel.Children.Remove(imgHosts[ImageHost.selected]);
                imgHosts.Remove(imgHosts[ImageHost.selected]);
                for (int i = 0; i < imgHosts.Count; i++)
                {
                    imgHosts[i].Index = i;
                }
                if (imgHosts.Count > 0)
                {
                    imgHosts.Last().IsSelected = true;
                }
                else
                {
                    ImageHost.selected = -1;
                    textCurrentPage.Text = "0/0";
                }
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            else
            {
                imgHosts[ImageHost.selected].ClearCanvas();
            }
        }

        private void sliderZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // imgHosts is null while InitializeComponent raises the slider's first ValueChanged,
            // since the list is created afterwards.
            if (imgHosts != null)
            {
                if (ImageHost.selected >= 0)
                {
                    // Only a change made with the mouse over the slider switches the host to
                    // manual zoom; values pushed by UpdateSetPanel or viewBox_SizeChanged during
                    // auto-fit leave ZoomScale alone. A value of 150 gives ZoomScale 1.5.
                    if (sliderZoom.IsMouseOver && imgHosts[ImageHost.selected].AutoSize != 0)
                    {
                        imgHosts[ImageHost.selected].AutoSize = 0;
                    }
                    if (imgHosts[ImageHost.selected].AutoSize == 0)
                    {
                        imgHosts[ImageHost.selected].ZoomScale = e.NewValue / 100;
                    }
                }
            }
        }
        /*工具列按鈕控制*/
        //列印功能
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            if (Model.IsDocument)
            {
                // Document mode prints the page files still on disk, skipping missing ones.
                var existingFiles = from file in this.photoList
                         where File.Exists(file)
                         select file;
                if (existingFiles.Count() <= 0) return;
                WinPrintDialog pd = new WinPrintDialog(existingFiles.ToArray());
                pd.ShowDialog();
            }
            else
            {
                List<string> list = new List<string>(256);
                foreach (ImageHost imgHost in imgHosts)
                {
                    if (imgHost.HasImage())
                    {
                        // Each canvas with an image is saved to a temporary file with filter index
                        // 0 and 100, the set is printed, then every temporary file is deleted.
                        string filename = System.IO.Path.GetTempFileName();
                        imgHost.SaveCanvas(filename, 0, 100);
                        list.Add(filename);
                    }
                }
                if (list.Count <= 0) return;
                WinPrintDialog pd = new WinPrintDialog(list.ToArray());
                pd.ShowDialog();
                foreach (string file in list)
                {
                    System.IO.File.Delete(file);
                }
            }
        }

        private void btnNextPage_Click(object sender, RoutedEventArgs e)
        {
            ChangePage(0);
        }

        private void btnPrePage_Click(object sender, RoutedEventArgs e)
        {
            ChangePage(1);
        }

        private void btnHomePage_Click(object sender, RoutedEventArgs e)
        {
            ChangePage(2);
        }

        private void btnFinalPage_Click(object sender, RoutedEventArgs e)
        {
            ChangePage(3);
        }

        /// <summary>
        /// 藉由指定的模式於photoList中改變正在檢視的頁面!!
        /// </summary>
        /// <param name="mode">0=next_page, 1=previous_page, 2=home_page, 3=final_page</param>
        public void ChangePage(byte mode)
        {
            // An empty list does nothing; next and previous stop at the ends instead of wrapping.
            if (photoList.Count <= 0) return;
            switch (mode)
            {
                case 0://下一頁
                    if ((SelectPhoto + 1) < photoList.Count)
                    {
                        UpdatePhotoSelected(SelectPhoto + 1);
                    }
                    break;
                case 1://上一頁
                    if ((SelectPhoto - 1) >= 0)
                    {
                        UpdatePhotoSelected(SelectPhoto - 1);
                    }
                    break;
                case 2://第一頁
                    UpdatePhotoSelected(0);
                    break;
                case 3://最後一頁
                    UpdatePhotoSelected(photoList.Count - 1);
                    break;
                default:
                    break;
            }
        }

        //儲存到指定位置
        private void btnSave2_Click(object sender, RoutedEventArgs e)
        {
            SaveCanvas();
        }
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            fbd.ShowNewFolderButton = true;
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The chosen folder feeds the automatic naming in SaveCanvas.
                textFolder.Text = fbd.SelectedPath;
            }
        }
        private void btnMerge_Click(object sender, RoutedEventArgs e)
        {
            if (Model.IsDocument)
            {
                // Document mode always merges the first two pages, whichever page is shown.
                if (photoList.Count < 2)
                {
                    return;
                }
                //判斷檔案是否存在
                if (!File.Exists(photoList[0]) || !File.Exists(photoList[1]))
                {
                    return;
                }
                BitmapImage temp1 = new BitmapImage(new Uri(photoList[0]));
                BitmapImage temp2 = new BitmapImage(new Uri(photoList[1]));
                // WinMerge's static settings give direction and background brush; the result is
                // saved through SaveSource with the first page's extension.
                BitmapSource bs = ImageTool.MergeImage(temp1, temp2, WinMerge.isVertical, WinMerge.GetBrush());
                string ext = Path.GetExtension(photoList[0]);
                string path = SaveSource(bs, ext);
                // Removing index 0 twice drops the original first and second pages, since the
                // second call finds the former page 1 at index 0; the merged file is then appended
                // and shown.
                RemoveSelectedPhoto(0);
                RemoveSelectedPhoto(0);
                photoList.Add(path);
                UpdatePhotoSelected(photoList.Count - 1);
                RefrashImagePage();
            }
            else
            {
                if(imgHosts.Count < 2 || !imgHosts[0].HasImage() || !imgHosts[1].HasImage()) return;
                BitmapSource bs = ImageTool.MergeImage(imgHosts[0].GetImageSoure(), imgHosts[1].GetImageSoure(), WinMerge.isVertical, WinMerge.GetBrush());
                // A host without a filename falls back to .jpg.
                string ext = imgHosts[0].filename != String.Empty ? Path.GetExtension(imgHosts[0].filename) : ".jpg";
                string path = SaveSource(bs, ext);
                // The first host takes the merged image and saved path, and the second host is
                // removed.
                imgHosts[0].SetImageBackground(bs, path);
                RemoveCanvas(imgHosts[1]);
                imgHosts[0].IsSelected = true;
            }
        }
        private void btnMergeSetting_Click(object sender, RoutedEventArgs e)
        {
            WinMerge merge = new WinMerge();
            merge.ShowDialog();
        }
        //儲存為pdf
        private void btnPDF_Click(object sender, RoutedEventArgs e)
        {
            // Nothing to export without hosts.
            if (imgHosts.Count <= 0) return;
            SaveFileDialog SFP = new SaveFileDialog();
            SFP.Filter = "PDF|*.pdf";
            SFP.FilterIndex = 0;
            if (SFP.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (Model.IsDocument)
                {
                    // Document mode passes the page files as they are; otherwise each canvas with
                    // an image goes to a temporary file that is passed in and then deleted.
                    SaveAsPDF(SFP.FileName, photoList.ToArray());
                }
                else
                {
                    List<string> imgList = new List<string>();
                    foreach (ImageHost imgHost in imgHosts)
                    {
                        if (imgHost.HasImage())
                        {
                            string filename = System.IO.Path.GetTempFileName();
                            imgHost.SaveCanvas(filename, 0, 70);
                            imgList.Add(filename);
                        }
                    }
                    SaveAsPDF(SFP.FileName, imgList.ToArray());
                    foreach (string file in imgList)
                    {
                        System.IO.File.Delete(file);
                    }
                }
            }
        }

        private void btnSecurity_Click(object sender, RoutedEventArgs e)
        {
            winSecurity.ShowDialog();
        }

        /*儲存與輸出 NIEntry2.0*/
        public void SaveCanvas()
        {
            // Saves the selected canvas under an automatic name in textFolder, creating the folder
            // when needed.
            if (ImageHost.selected < 0) return;
            if (!imgHosts[ImageHost.selected].HasImage()) return;
            try
            {
                //找出現有的所有檔案
                string folder = this.textFolder.Text;
                if (!System.IO.Directory.Exists(folder))
                {
                    System.IO.Directory.CreateDirectory(folder);
                }
                DirectoryInfo di = new DirectoryInfo(folder);
                // Numbering starts at the folder's file count plus one and moves past taken names:
                // 12 files and .jpg give A000013.jpg, or A000014.jpg if that exists.
                int fileIndex = di.GetFiles().Length + 1;
                //取得檔案格式
                string extTemp = (comBoxFormat2.SelectedItem as ComboBoxItem).Tag.ToString();
                //取得檔名
                string filename = folder + string.Format("\\A{0:000000}{1}", fileIndex, extTemp);
                while (File.Exists(filename))
                {
                    fileIndex++;
                    filename = folder + string.Format("\\A{0:000000}{1}", fileIndex, extTemp);
                }
                int filter_index = comBoxFormat2.SelectedIndex;
                switch (filter_index)
                {
                    // Combo index 5 saves all buffered canvases as a multi-page TIFF; other
                    // entries save the selected canvas with SelectedIndex + 1, shifted to the
                    // 1-based numbering also used for saveDialog's FilterIndex.
                    case 5:
                        SaveMultiTiff(filename);
                        break;
                    default:
                        imgHosts[ImageHost.selected].SaveCanvas(filename, comBoxFormat2.SelectedIndex + 1, 70);
                        break;
                }

                if (Model.FunAppendMac)
                {
                    AppendMac(filename);
                }

                WinMessage.ShowMessage(false, false, string.Format("{0}\n{1}", filename, FindResource("c_msgSaveSuccess") as string));
            }
            catch (Exception e)
            {
                // Any failure, such as a folder that cannot be created, is reported in a message
                // box.
                System.Windows.MessageBox.Show(e.Message);
            }
        }
        public void SaveMultiTiffBack(string filename, string[] fileList)
        {
            // Runs the file-list TIFF export on a BackgroundWorker handed to
            // WinProcessing.RunProgress with a progress title.
            System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork +=
            delegate(object s, DoWorkEventArgs e)
            {
                SaveMultiTiff(filename, fileList);
            };
            WinProcessing.RunProgress(worker, "Saving...", true);
        }
        public void SaveMultiTiff(string filename, string[] fileList)
        {
            // FileMode.Create creates or truncates the target before any frame is read; if no
            // listed file exists nothing is encoded and the file stays empty.
            using (System.IO.FileStream fs = new FileStream(filename, FileMode.Create))
            {
                TiffBitmapEncoder encoder = new TiffBitmapEncoder();
                bool encoded = false;
                foreach (string file in fileList)
                {
                    if (File.Exists(file))
                    {
                        encoded = true;
                        BitmapImage bitmap = new BitmapImage();
                        bitmap.BeginInit();
                        bitmap.UriSource = new Uri(file);
                        // Each existing file becomes one frame, frozen and converted to Rgb24 so
                        // frames from different formats share one pixel format.
                        bitmap.CacheOption = BitmapCacheOption.Default;
                        bitmap.CreateOptions = BitmapCreateOptions.DelayCreation;
                        bitmap.EndInit();
                        bitmap.Freeze();
                        //轉換為Rgb24格式
                        var convert = new FormatConvertedBitmap();
                        convert.BeginInit();
                        convert.Source = bitmap;
                        convert.DestinationFormat = PixelFormats.Rgb24;
                        convert.EndInit();

                        encoder.Frames.Add(BitmapFrame.Create(convert));
                    }
                }
                if (encoded)
                    encoder.Save(fs);
            }
        }
        public void SaveMultiTiff(string filename)
        {
            using (FileStream fs = new FileStream(filename, FileMode.Create))
            {
                TiffBitmapEncoder encoder = new TiffBitmapEncoder();
                BitmapFrame frame;
                foreach (ImageHost item in imgHosts)
                {
                    if (!item.HasImage()) continue;
                    // Frames come from each host's rendered image, skipping hosts that have none.
                    frame = BitmapFrame.Create(item.CreatImageSoure());
                    encoder.Frames.Add(frame);
                }
                encoder.Save(fs);
            }
        }
        public void SaveAsPDF(string target, string[] filenames)
        {
            BackgroundWorker worker = new BackgroundWorker();
            // The worker reports progress through the increment callback, and the completion
            // callback stores the success message with the target path in e.Result.
            worker.WorkerReportsProgress = true;
            worker.DoWork +=
                    delegate(object s, DoWorkEventArgs e)
                    {
                        ITextSharp.CreatePdf(
                            target,
                            filenames,
                            new Action<int>(delegate(int increment) { worker.ReportProgress(increment); }),
                            new Action(delegate { e.Result = String.Format("{0}\n{1}", Application.Current.Resources["c_msgSaveSuccess"] as string, target); })
                         );
                    };
            WinProcessing.RunProgress(worker, "Saving...", true);
        }
        /*檔案傳輸 NIEntry 2.0*/
        void btnMail_Click(object sender, RoutedEventArgs e)
        {
            ((Button)sender).ContextMenu.IsOpen = true;
        }
        void menuMail_Click(object sender, RoutedEventArgs e)
        {
            // An empty list sends nothing.
            if (photoList.Count == 0) return;
            MailAPI mail = new MailAPI();
            // The Tag picks the attachment: any value other than 1 or 2 attaches each existing
            // page file, 1 writes a multi-page TIFF, 2 a PDF; cancelling either save dialog
            // returns without opening mail.
            int mailMode = Convert.ToInt16((sender as MenuItem).Tag);
            switch (mailMode)
            {
                default:       //傳送附件開啟
                    foreach (string path in photoList)
                    {
                        if (File.Exists(path))
                            mail.AddAttachment(path);
                    }
                    break;
                case 1:   //傳送多頁tiff
                    saveDialog.FileName = string.Empty;
                    if (saveDialog.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
                    {
                        string path = saveDialog.FileName;
                        SaveMultiTiffBack(path, photoList.ToArray());
                        UpdateGallery(path);
                        mail.AddAttachment(path);
                    }
                    else return;
                    break;
                case 2:   //傳送pdf檔
                    SaveFileDialog SFP = new SaveFileDialog();
                    SFP.Filter = "PDF|*.pdf";
                    SFP.FilterIndex = 0;
                    if (SFP.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        string temppath = SFP.FileName;
                        SaveAsPDF(SFP.FileName, photoList.ToArray());
                        // The PDF is attached only if the file exists once SaveAsPDF returns.
                        if (File.Exists(temppath))
                            mail.AddAttachment(temppath);
                    }
                    else return;
                    break;
            }
            // Opens the mail popup with two empty strings once the attachments are in place.
            mail.SendMailPopup("", "");
        }
    }
}
