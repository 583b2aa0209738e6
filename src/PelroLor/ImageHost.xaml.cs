/*
 * Hosts one page image on an InkCanvas inside a Viewbox and ScrollViewer, and lets the user zoom,
 * rotate, draw shapes and text over it, and save the combined result. The background bitmap lives
 * in a single ImageBrush whose transform and viewport follow the rotation angle. The canvas is
 * sized in device-independent units taken from the bitmap's DPI, and saving or CreatImageSoure
 * renders it back at the bitmap's pixel size. Drawing tools, brushes and the selected index are
 * static, so all instances share one tool state and only one instance counts as selected. Mouse
 * down creates a shape, mouse move resizes it while the canvas holds capture, and mouse up
 * releases capture or closes a polygon.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Data;

namespace PelroLor
{
    //
    // ImageHost
    //
    public partial class ImageHost : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Background brush for the canvas. It is never stretched and uses an absolute viewport, so
        /// the image is drawn at its own DIP size and RotateInkCanvas can move it by changing
        /// Transform and Viewport.
        /// </summary>
        private ImageBrush imgBack;

        public ModelViewer Model
        {
            get { return DataContext as ModelViewer; }
        }

        /// <summary>
        /// Shared by every instance, so selecting one control implicitly deselects the others; -1
        /// means none is selected. IsSelected compares it with this instance's index.
        /// </summary>
        public static int selected = -1;
        public bool IsSelected
        {
            get
            {
                if (index.Equals(selected)) return true;
                return false;
            }
            set
            {
                if (value)
                    selected = Index;
                else
                    selected = -1;

                // The change is raised under the name "SelectChange", not "IsSelected", so
                // listeners must watch for that string.
                OnPropertyChanged("SelectChange");
            }
        }

        /// <summary>
        /// Path of the image currently shown. SetImageBackground and non-TIFF saves set it, and a
        /// TIFF save reads it to copy the remaining pages of the source file.
        /// </summary>
        public string filename;
        /// <summary>
        /// Only X and Y are used: together they hold the canvas position where the current mouse
        /// press started.
        /// </summary>
        private Rect pointDiff;
        private double diffHeight, diffWidth;
        /// <summary>
        /// Drawing tool shared by all instances: -1 scrolls, 1 line, 2 rectangle, 3 ellipse, 4
        /// polygon, 5 triangle, 10 text, 11 image. Any other value draws nothing, but the canvas
        /// still captures the mouse.
        /// </summary>
        public static int objMode =0;
        /// <summary>
        /// Stroke (first) and fill (second) brushes used by the tools. Most shapes take a
        /// CloneCurrentValue copy, so changing these later does not recolour shapes already drawn.
        /// </summary>
        public static SolidColorBrush drawSolidBrush1 = new SolidColorBrush(Colors.Chartreuse);
        public static SolidColorBrush drawSolidBrush2 = new SolidColorBrush(Colors.Transparent);
        public static ImageBrush imageBrushPrototype = new ImageBrush { Stretch = Stretch.Uniform, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Top };
        public static VisualBrush visualBrushPrototype = new VisualBrush { AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Top };
        public static double drawOpacity = 1;
        public static string textString = String.Empty;
        /// <summary>
        /// Only FontFamily, FontStyle and FontWeight are copied from this block when a text shape
        /// is created.
        /// </summary>
        public static TextBlock textBlockPrototype = new TextBlock();
        /// <summary>
        /// Stroke thickness shared by every drawing tool.
        /// </summary>
        public static double thick;
        /// <summary>
        /// Used both as the line being dragged in mode 1 and as the guide outline while a polygon
        /// is built in mode 4.
        /// </summary>
        private Polyline polyLine;
        /// <summary>
        /// A polygon whose Fill is still null is the in-progress marker. FinishPolygon sets Fill,
        /// which tells the next mode-4 press to start a new polygon.
        /// </summary>
        private Polygon protoPolygon;
        private Rectangle rectangle;
        private Ellipse ellipse;
        private TextBlock textBlock;
        private Polygon protoTriangle;
        /// <summary>
        /// Start point of the current line or polygon in canvas coordinates. The polyline's points
        /// are stored relative to it.
        /// </summary>
        private Point tempPoint;
        /// <summary>
        /// Bound to the scroll viewer's actual size, so SetAutoSize can make the Viewbox follow the
        /// visible area.
        /// </summary>
        private Binding bindHeight;
        private Binding bindWidth;
        /// <summary>
        /// 0 means manual zoom, 1 fits the whole window, 2 fits the width and scrolls vertically.
        /// See SetAutoSize.
        /// </summary>
        private int autoSize;
        private int index, page;
        /// <summary>
        /// Ratio of displayed size to canvas size. viewBox_SizeChanged keeps it in step whenever
        /// the Viewbox is resized by layout.
        /// </summary>
        private double zoomScale;
        /// <summary>
        /// Accumulated rotation in degrees, kept below 360. Values 90 and 270 mean the canvas width
        /// and height are swapped relative to the background bitmap.
        /// </summary>
        public double angle;

        /// <summary>
        /// OCR boxes in image pixels. The mark menus convert them to canvas units by scaling with
        /// 96/dpi.
        /// </summary>
        public Rect[] lineRect;
        public Int32Rect[] textRect;

        /// <summary>
        /// DPI of the current background. It falls back to 96 when there is no image and is used to
        /// convert between pixels and canvas units.
        /// </summary>
        public double dpiX = 96;
        public double dpiY = 96;

        public int AutoSize
        {
            get { return autoSize; }
            // SetAutoSize runs only when the value actually changes, so assigning the current mode
            // again does not reapply the layout.
            set { if (!autoSize.Equals(value)) { autoSize = value; SetAutoSize(); } }
        }

        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
            }
        }

        public int Page
        {
            get { return page; }
            set
            {
                page = value;
                // The label shows a 1-based number, so page 0 displays as "1".
                labelIndex.Content = (page + 1).ToString();
            }
        }

        public double ZoomScale
        {
            get { return zoomScale; }
            set
            {
                // In manual mode the Viewbox is resized here. In the fitting modes its size comes
                // from the bindings and only the stored scale changes.
                if (autoSize == 0)
                {
                    viewBox.Height = inkCanvas.Height * value;
                    viewBox.Width = inkCanvas.Width * value;
                    // Scrolls by half the size change so the view stays roughly centred. Example:
                    // a canvas 1000 wide zoomed from 1 to 1.5 gives a Viewbox 1500 wide and shifts
                    // the horizontal offset by 1000*0.5/2 = 250. These locals hide the fields of
                    // the same name.
                    double diffWidth = inkCanvas.Width * (value - zoomScale) / 2;
                    double diffHeight = inkCanvas.Height * (value - zoomScale) / 2;
                    scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + diffWidth);
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + diffHeight);
                }
                zoomScale = value;
            }
        }

        //
        // インスタンス初期化
        //
        public ImageHost(int index)
        {
            // Must run first, because the bindings below reference scrollViewer, which exists only
            // after the XAML has loaded.
            InitializeComponent();

            Index = index;

            imgBack = new ImageBrush { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Top, ViewportUnits=BrushMappingMode.Absolute };
            // Assigns the field directly, so SetAutoSize is not run for this initial mode.
            autoSize = 2;
            zoomScale = 1;
            angle = 0;
            page = 0;
            pointDiff = new Rect();
            tempPoint = new Point();
            filename = String.Empty;

            bindHeight = new Binding("ActualHeight");
            bindWidth = new Binding("ActualWidth");
            bindHeight.Source = scrollViewer;
            bindWidth.Source = scrollViewer;
        }

        //-------------------------------------------------------
        //
        //  画像を書き出す
        //
        //-------------------------------------------------------
        /// <summary>
        /// 画像を指定した形式で保存します。
        /// </summary>
        /// <param name="path">ファイル名</param>
        /// <param name="format">ファイル形式</param>
        public void SaveCanvas(string path, int format, int jpgQuality)
        {
            double dpi;
            Size size = new Size();
            // With nothing laid out there is nothing to render, so the method returns without
            // creating the file.
            if (inkCanvas.ActualWidth == 0 || inkCanvas.ActualHeight == 0)
                return;

            try
            {
                // 複数ページのtiffなら、その他のページを先に読み込む (path が同じファイルでも失われないように)
                List<BitmapFrame> otherPages = new List<BitmapFrame>();
                // The extension of the currently loaded file, not of the target path, decides
                // whether existing TIFF pages are carried over. An empty filename gives an empty
                // extension and skips this step.
                string ext = System.IO.Path.GetExtension(filename).ToLowerInvariant();
                if (format == 5 && (ext == ".tif" || ext == ".tiff"))
                {
                    // OnLoad decodes every frame into memory now. Frames 1 and later stay usable
                    // after the target file, which may be the same path, is truncated by
                    // FileMode.Create below.
                    TiffBitmapDecoder decoder =
                        new TiffBitmapDecoder(new Uri(filename), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                    for (int i = 1; i < decoder.Frames.Count; i++)
                    {
                        otherPages.Add(decoder.Frames[i]);
                    }
                }

                // Creating or truncating the target happens only after the other pages have been
                // read.
                using (FileStream fs = new FileStream(path, FileMode.Create))
                {

                    // 画像ファイルの保存時DPIを元ファイルに合わせる
                    if (imgBack.ImageSource != null)
                    {
                        // Renders at the source's own pixel size and DPI. Example: a
                        // 2480-pixel-wide image at 300 dpi gives a canvas 2480*96/300 = 793.6
                        // units wide, and rendering at 300 dpi maps that back to 2480 pixels. The
                        // horizontal DPI is used for both axes.
                        dpi = ((BitmapSource)imgBack.ImageSource).DpiX;
                        size.Width = ((BitmapSource)imgBack.ImageSource).PixelWidth;
                        size.Height = ((BitmapSource)imgBack.ImageSource).PixelHeight;
                    }
                    else
                    {
                        dpi = dpiX;
                        size.Width = inkCanvas.Width;
                        size.Height = inkCanvas.Height;
                    }

                    // キャンバスをイメージ化 (背景画像のサイズは回転前なので入れ替える; inkCanvas のサイズは回転済み)
                    if (imgBack.ImageSource != null && angle != 0 && angle != 180)
                    {
                        double temp = size.Width;
                        size.Width = size.Height;
                        size.Height = temp;

                    }
                    // The size is truncated to whole pixels.
                    RenderTargetBitmap rtb = new RenderTargetBitmap
                        ((int)size.Width, (int)size.Height, dpi, dpi, PixelFormats.Default);
                    rtb.Render(inkCanvas);

                    BitmapEncoder enc;
                    switch (format)
                    {
                        // Format 1 and any unrecognised code produce a JPEG with the given quality
                        // level.
                        default:    // jpg
                            enc = new JpegBitmapEncoder();
                            ((JpegBitmapEncoder)enc).QualityLevel = jpgQuality;
                            break;

                        case 2:     // png
                            enc = new PngBitmapEncoder();
                            break;

                        case 3:     // bmp
                            enc = new BmpBitmapEncoder();
                            break;

                        case 4:     // gif
                            enc = new GifBitmapEncoder();
                            break;

                        case 5:     // tif
                            enc = new TiffBitmapEncoder();
                            // The render is converted to Bgr24, which has no alpha channel, before
                            // it becomes the first TIFF page.
                            FormatConvertedBitmap converted = new FormatConvertedBitmap();
                            converted.BeginInit();
                            converted.Source = rtb;
                            converted.DestinationFormat = PixelFormats.Bgr24;
                            converted.EndInit();
                            enc.Frames.Add(BitmapFrame.Create(converted));
                            // The pages read earlier follow the edited first page, in their
                            // original order.
                            foreach (BitmapFrame page in otherPages) // 複数ページのtiffなら、その他のページを追加
                            {
                                enc.Frames.Add(page);
                            }
                            enc.Save(fs);
                            // Returns before filename is updated, so after a TIFF save filename
                            // still points to the previous file.
                            return; // 1ページずつTiff保存(Scan)の保存処理簡略化のため
                    }
                    enc.Frames.Add(BitmapFrame.Create(rtb));
                    enc.Save(fs);

                    // Reached only by the non-TIFF formats after a successful write.
                    filename = path;
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading pages, opening the file, rendering or encoding is
                // reported in a message box and not rethrown.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 画像を保存します。ファイル拡張子から画像形式を特定します。
        /// </summary>
        /// <param name="path">ファイル名</param>
        public void SaveCanvas(string path, int jpgQuality)
        {
            // Maps the extension, ignoring case, to a format code. ".jpg", ".jpeg", an unknown
            // extension or no extension all fall to code 1 (JPEG).
            switch (System.IO.Path.GetExtension(path).ToLowerInvariant())
            {
                default:
                    SaveCanvas(path, 1, jpgQuality);
                    break;

                case ".png":
                    SaveCanvas(path, 2, jpgQuality);
                    break;

                case ".bmp":
                    SaveCanvas(path, 3, jpgQuality);
                    break;

                case ".gif":
                    SaveCanvas(path, 4, jpgQuality);
                    break;

                case ".tif":
                case ".tiff":
                    SaveCanvas(path, 5, jpgQuality);
                    break;
            }
        }


        /// <summary>
        /// 画像を保存します。ファイル拡張子から画像形式を特定します。
        /// </summary>
        /// <param name="path">ファイル名</param>
        public void SaveCanvas(string path)
        {
            // Same mapping as the overload above, with JPEG quality fixed at 70.
            switch (System.IO.Path.GetExtension(path).ToLowerInvariant())
            {
                default:
                    SaveCanvas(path, 1, 70);
                    break;

                case ".png":
                    SaveCanvas(path, 2, 70);
                    break;

                case ".bmp":
                    SaveCanvas(path, 3, 70);
                    break;

                case ".gif":
                    SaveCanvas(path, 4, 70);
                    break;

                case ".tif":
                case ".tiff":
                    SaveCanvas(path, 5, 70);
                    break;
            }
        }



        /// <summary>
        /// キャンバスを画像化して、ImageSource作成
        /// </summary>
        public BitmapSource CreatImageSoure()
        {

            RenderTargetBitmap imgSource;
            // Uses the same sizing rules as SaveCanvas, but here the horizontal and vertical DPI
            // are kept separate. Without a background it renders the canvas at its unit size with
            // the stored DPI.
            if (imgBack.ImageSource != null)
            {
                bool turned = angle != 0 && angle != 180; // 90°/270° 回転なら幅と高さを入れ替える (保存時と同じ)
                imgSource = new RenderTargetBitmap(turned ? ((BitmapSource)imgBack.ImageSource).PixelHeight : ((BitmapSource)imgBack.ImageSource).PixelWidth,
                                                   turned ? ((BitmapSource)imgBack.ImageSource).PixelWidth : ((BitmapSource)imgBack.ImageSource).PixelHeight,
                                                   ((BitmapSource)imgBack.ImageSource).DpiX,
                                                   ((BitmapSource)imgBack.ImageSource).DpiY,
                                                   PixelFormats.Default);
            }
            else
            {
                imgSource = new RenderTargetBitmap((int)inkCanvas.Width, (int)inkCanvas.Height, dpiX, dpiY, PixelFormats.Default);
            }

            imgSource.Render(inkCanvas);

            return imgSource;
        }

        /// <summary>
        /// 画像の自動リサイズ
        /// 0：自動リサイズしない
        /// 1:ウインドウに合わせて自動リサイズ
        /// 2：幅のみウインドウに合わせ、縦はスクロールして表示
        /// </summary>
        public void SetAutoSize()
        {
            // Called whenever AutoSize changes. An unknown mode leaves the current layout
            // untouched.
            switch (autoSize)
            {
                case 0:
                    scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    // The bindings from the fitting modes are removed first; otherwise the
                    // explicit sizes below would be overridden again.
                    BindingOperations.ClearBinding(viewBox, WidthProperty);
                    BindingOperations.ClearBinding(viewBox, HeightProperty);
                    viewBox.Height = inkCanvas.Height * zoomScale;
                    viewBox.Width = inkCanvas.Width * zoomScale;
                    break;

                case 1:
                    scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    // The Viewbox follows the viewport in both directions, so the whole page is
                    // always visible and scrolling is disabled.
                    BindingOperations.SetBinding(viewBox, HeightProperty, bindHeight);
                    BindingOperations.SetBinding(viewBox, WidthProperty, bindWidth);
                    break;

                case 2:
                    scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    BindingOperations.ClearBinding(viewBox, HeightProperty);
                    BindingOperations.SetBinding(viewBox, WidthProperty, bindWidth);
                    // NaN lets the height follow from the width through the Viewbox's aspect
                    // ratio, and the vertical scroll bar handles any overflow.
                    viewBox.Height = double.NaN;
                    break;

                default:
                    break;
            }
        }

        //
        // インクキャンバスにフォーカスが当たる
        //
        private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any press inside the control, including on child panels, selects this instance
            // because the tunnelling preview event runs before the children handle it.
            if (!IsSelected)
            {
                IsSelected = true;
            }
        }

        public void DisplayIndex(bool display)
        {
            // Hidden keeps the label's layout space, so the page does not shift when the number is
            // shown or hidden.
            if (display)
                labelIndex.Visibility = Visibility.Visible;
            else
                labelIndex.Visibility = Visibility.Hidden;
        }

        //
        // 画像の有無を返す
        //
        public bool HasImage()
        {
            // Checks the assigned Height and Width, which ClearCanvas sets to 0, rather than the
            // laid-out size.
            if (inkCanvas.Height == 0 || inkCanvas.Width == 0)
                return false;

            return true;
        }

        //
        // ボーダーに選択アニメーション
        //
        public void BorderAnimation()
        {
            // Plays the storyboard named "select" or "unSelect" from the border's resources,
            // chosen by the current selection state.
            Storyboard st = border.Resources[IsSelected ? "select" : "unSelect"] as Storyboard;
            st.Begin();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }

        #region InkCanvasイベントハンドラ
        //
        // マウスダウン
        //
        private void inkCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The press position is kept for the whole drag; MouseMove measures every size change
            // from it.
            pointDiff.X = e.GetPosition(inkCanvas).X;
            pointDiff.Y = e.GetPosition(inkCanvas).Y;
            switch (objMode)
            {
                //スクロール
                case -1:
                    // Scroll mode only changes the cursor here; MouseMove does the scrolling and
                    // MouseUp restores the cursor.
                    Mouse.OverrideCursor = Cursors.ScrollAll;
                    break;

                //画線
                case 1:
                    // Both points start at the origin and the shape is placed at the press
                    // position. MouseMove then rewrites the two points so that they stay
                    // non-negative.
                    polyLine = new Polyline();
                    polyLine.StrokeThickness = thick;
                    polyLine.Stroke = drawSolidBrush1.CloneCurrentValue();
                    polyLine.Opacity = drawOpacity;
                    polyLine.StrokeStartLineCap = PenLineCap.Round;
                    polyLine.StrokeEndLineCap = PenLineCap.Round;
                    polyLine.Stretch = Stretch.Fill;

                    tempPoint = pointDiff.TopLeft;
                    polyLine.Points.Add(new Point(0, 0));  //始点
                    polyLine.Points.Add(new Point(0, 0));
                    inkCanvas.Children.Add(polyLine);

                    InkCanvas.SetTop(polyLine, pointDiff.Y);
                    InkCanvas.SetLeft(polyLine, pointDiff.X);

                    break;

                //四角形
                case 2:
                    rectangle = new Rectangle();
                    rectangle.StrokeThickness = thick;
                    rectangle.Stroke = drawSolidBrush1.CloneCurrentValue();
                    rectangle.Fill = drawSolidBrush2.CloneCurrentValue();
                    rectangle.Opacity = drawOpacity;
                    inkCanvas.Children.Add(rectangle);
                    InkCanvas.SetTop(rectangle, pointDiff.Y);
                    InkCanvas.SetLeft(rectangle, pointDiff.X);

                    break;

                //円
                case 3:
                    ellipse = new Ellipse();
                    ellipse.StrokeThickness = thick;
                    ellipse.Stroke = drawSolidBrush1.CloneCurrentValue();
                    ellipse.Fill = drawSolidBrush2.CloneCurrentValue();
                    ellipse.Opacity = drawOpacity;
                    inkCanvas.Children.Add(ellipse);
                    InkCanvas.SetTop(ellipse, pointDiff.Y);
                    InkCanvas.SetLeft(ellipse, pointDiff.X);

                    break;

                //多角形
                case 4:
                    // No polygon is in progress (none yet, or the last one was finished and
                    // filled), so this press starts a new guide polyline.
                    if (protoPolygon == null || protoPolygon.Fill != null)
                    {
                        protoPolygon = new Polygon();
                        polyLine = new Polyline();
                        polyLine.StrokeThickness = thick;
                        // A fully transparent stroke colour would make the guide invisible, so
                        // black is used instead.
                        if (drawSolidBrush1.Color.A == 0)
                            polyLine.Stroke = Brushes.Black;
                        else
                            polyLine.Stroke = drawSolidBrush1;

                        tempPoint = pointDiff.TopLeft;
                        polyLine.Points.Add(new Point(0, 0));  //始点
                        polyLine.Points.Add(new Point(0, 0));
                        inkCanvas.Children.Add(polyLine);

                        InkCanvas.SetTop(polyLine, pointDiff.Y);
                        InkCanvas.SetLeft(polyLine, pointDiff.X);
                    }
                    else
                    {
                        // A later press is measured against the polygon's start point. Within 10
                        // units on both axes closes the shape; anywhere else adds a vertex stored
                        // relative to the start point.
                        diffWidth = e.GetPosition(inkCanvas).X - tempPoint.X;
                        diffHeight = e.GetPosition(inkCanvas).Y - tempPoint.Y;
                        if (Math.Abs(diffWidth) < 10 && Math.Abs(diffHeight) < 10)
                        {
                            FinishPolygon();
                        }
                        else
                        {
                            polyLine.Points.Add(new Point(diffWidth, diffHeight));
                        }
                    }

                    break;

                //三角
                case 5:
                    // The three points lie in a unit square with the apex at top centre.
                    // Stretch.Fill scales them to the Width and Height that MouseMove sets.
                    protoTriangle = new Polygon();
                    protoTriangle.StrokeThickness = thick;
                    protoTriangle.Stroke = drawSolidBrush1.CloneCurrentValue();
                    protoTriangle.Fill = drawSolidBrush2.CloneCurrentValue();
                    protoTriangle.Opacity = drawOpacity;

                    protoTriangle.Stretch = Stretch.Fill;
                    inkCanvas.Children.Add(protoTriangle);

                    protoTriangle.Points.Add(new Point(0.5, 0));
                    protoTriangle.Points.Add(new Point(1, 1));
                    protoTriangle.Points.Add(new Point(0, 1));
                    InkCanvas.SetTop(protoTriangle, pointDiff.Y);
                    InkCanvas.SetLeft(protoTriangle, pointDiff.X);

                    break;

                //文字
                case 10:
                    // The text is drawn through a VisualBrush on a rectangle, so it scales with
                    // the rectangle the user drags.
                    textBlock = new TextBlock();
                    textBlock.FontFamily = textBlockPrototype.FontFamily;
                    textBlock.FontStyle = textBlockPrototype.FontStyle;
                    textBlock.FontWeight = textBlockPrototype.FontWeight;
                    textBlock.Text = textString;
                    textBlock.Background = drawSolidBrush2.CloneCurrentValue();
                    textBlock.Foreground = drawSolidBrush1.CloneCurrentValue();
                    // The shared prototype is pointed at the new text block before cloning, so the
                    // rectangle's brush shows this text.
                    visualBrushPrototype.Visual = textBlock;
                    rectangle = new Rectangle();
                    rectangle.StrokeThickness = 0;
                    rectangle.Fill = visualBrushPrototype.CloneCurrentValue();
                    rectangle.Opacity = drawOpacity;
                    inkCanvas.Children.Add(rectangle);
                    InkCanvas.SetTop(rectangle, pointDiff.Y);
                    InkCanvas.SetLeft(rectangle, pointDiff.X);

                    break;

                //画像
                case 11:
                    // The fill is a copy of the shared image brush, which keeps the picture's
                    // aspect ratio and aligns it to the top-left of the dragged rectangle.
                    rectangle = new Rectangle();
                    rectangle.StrokeThickness = 0;

                    rectangle.Fill = imageBrushPrototype.CloneCurrentValue();
                    rectangle.Opacity = drawOpacity;
                    inkCanvas.Children.Add(rectangle);
                    InkCanvas.SetTop(rectangle, pointDiff.Y);
                    InkCanvas.SetLeft(rectangle, pointDiff.X);

                    break;

                default:
                    break;
            }
            // Capture is taken for every mode. MouseMove acts only while it is held, and MouseUp
            // releases it.
            inkCanvas.CaptureMouse();
        }


        //
        // マウス移動
        //
        void inkCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Without capture, that is between presses, moving the mouse changes nothing,
            // including the polygon guide.
            if (inkCanvas.IsMouseCaptured)
            {
                diffWidth = e.GetPosition(inkCanvas).X - pointDiff.X;
                diffHeight = e.GetPosition(inkCanvas).Y - pointDiff.Y;
                switch (objMode)
                {
                    //スクロール
                    case -1:

                        // Scrolls opposite to the drag, scaled by the zoom. pointDiff is not
                        // updated: because positions are in canvas coordinates, scrolling moves
                        // the canvas under the pointer back toward the grab point, so the delta
                        // shrinks as the view catches up.
                        scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - diffWidth * zoomScale);
                        scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - diffHeight * zoomScale);

                        break;

                    //画線
                    case 1:
                        // Measured from the line's start point. When dragging left or up, the
                        // origin moves to the pointer and the points are mirrored so that none is
                        // negative. Example: start (100,100) and pointer (60,130) give dx -40 and
                        // dy 30, so the points become (0,30) and (40,0) with Left set to 60,
                        // drawing from (60,130) to (100,100).
                        diffWidth = e.GetPosition(inkCanvas).X - tempPoint.X;
                        diffHeight = e.GetPosition(inkCanvas).Y - tempPoint.Y;

                        //下左
                        if (diffWidth < 0 && diffHeight < 0)
                        {
                            //setLeft,Topは負の値が入らないから
                            polyLine.Points[0] = new Point(0, 0);
                            polyLine.Points[1] = new Point(-diffWidth, -diffHeight);
                            InkCanvas.SetLeft(polyLine, e.GetPosition(inkCanvas).X);
                            InkCanvas.SetTop(polyLine, e.GetPosition(inkCanvas).Y);
                        }
                        //下右
                        else if (diffWidth < 0)
                        {
                            //setLeftは負の値が入らないから
                            polyLine.Points[0] = new Point(0, diffHeight);
                            polyLine.Points[1] = new Point(-diffWidth, 0);
                            InkCanvas.SetLeft(polyLine, e.GetPosition(inkCanvas).X);
                        }
                        //上左
                        else if (diffHeight < 0)
                        {
                            //setTop負の値入らない
                            polyLine.Points[0] = new Point(0, -diffHeight);
                            polyLine.Points[1] = new Point(diffWidth, 0);
                            InkCanvas.SetTop(polyLine, e.GetPosition(inkCanvas).Y);
                        }
                        //上右
                        else
                        {
                            polyLine.Points[0] = new Point(0, 0);
                            polyLine.Points[1] = new Point(diffWidth, diffHeight);
                        }
                        break;

                    //四角形
                    case 2:
                        //負の値を入れさせないため
                        if (diffHeight < 0)
                        {
                            // Dragging up or left moves the top-left corner to the pointer and
                            // uses the absolute size. Example: start (200,200) and pointer
                            // (150,260) give Left 150, Width 50 and Height 60.
                            InkCanvas.SetTop(rectangle, e.GetPosition(inkCanvas).Y);
                        }
                        if (diffWidth < 0)
                        {
                            InkCanvas.SetLeft(rectangle, e.GetPosition(inkCanvas).X);
                        }
                        rectangle.Height = Math.Abs(diffHeight);
                        rectangle.Width = Math.Abs(diffWidth);

                        break;

                    //円
                    case 3:
                        if (diffHeight < 0)
                        {
                            InkCanvas.SetTop(ellipse, e.GetPosition(inkCanvas).Y);
                        }
                        if (diffWidth < 0)
                        {
                            InkCanvas.SetLeft(ellipse, e.GetPosition(inkCanvas).X);
                        }
                        ellipse.Height = Math.Abs(diffHeight);
                        ellipse.Width = Math.Abs(diffWidth);

                        break;

                    //多角形
                    case 4:
                        // Only the last vertex follows the pointer, giving a rubber-band edge from
                        // the previous vertex.
                        polyLine.Points[polyLine.Points.Count - 1] = new Point(e.GetPosition(inkCanvas).X - tempPoint.X, e.GetPosition(inkCanvas).Y - tempPoint.Y);

                        break;

                    //三角
                    case 5:
                        // Same corner handling as the rectangle; the normalised points then
                        // stretch to fit.
                        if (diffHeight < 0)
                        {
                            InkCanvas.SetTop(protoTriangle, e.GetPosition(inkCanvas).Y);
                        }
                        if (diffWidth < 0)
                        {
                            InkCanvas.SetLeft(protoTriangle, e.GetPosition(inkCanvas).X);
                        }
                        protoTriangle.Height = Math.Abs(diffHeight);
                        protoTriangle.Width = Math.Abs(diffWidth);

                        break;


                    // 文字
                    case 10:
                        if (diffHeight < 0)
                        {
                            InkCanvas.SetTop(rectangle, e.GetPosition(inkCanvas).Y);
                        }
                        if (diffWidth < 0)
                        {
                            InkCanvas.SetLeft(rectangle, e.GetPosition(inkCanvas).X);
                        }
                        rectangle.Height = Math.Abs(diffHeight);
                        rectangle.Width = Math.Abs(diffWidth);
                        break;

                    //画像
                    case 11:
                        if (diffHeight < 0)
                        {
                            InkCanvas.SetTop(rectangle, e.GetPosition(inkCanvas).Y);
                        }
                        if (diffWidth < 0)
                        {
                            InkCanvas.SetLeft(rectangle, e.GetPosition(inkCanvas).X);
                        }
                        rectangle.Height = Math.Abs(diffHeight);
                        rectangle.Width = Math.Abs(diffWidth);

                        break;

                    default:
                        break;
                }
            }
        }


        //
        // マウスアップ
        //
        void inkCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only scroll and polygon modes need work on release; every mode releases the capture
            // afterwards.
            switch (objMode)
            {
                case -1:
                    Mouse.OverrideCursor = null;
                    break;

                case 4:
                    // With at least three points, a release within 10 units of the previous vertex
                    // finishes the polygon. Example: the last vertex is at (50,40), and a click at
                    // (55,44) adds a point 5 and 4 away, which closes the shape.
                    if (polyLine.Points.Count > 2)
                    {
                        diffWidth = polyLine.Points[polyLine.Points.Count - 1].X - polyLine.Points[polyLine.Points.Count - 2].X;
                        diffHeight = polyLine.Points[polyLine.Points.Count - 1].Y - polyLine.Points[polyLine.Points.Count - 2].Y;
                        if (Math.Abs(diffHeight) < 10 && Math.Abs(diffWidth) < 10)
                        {
                            FinishPolygon();
                        }
                    }
                    break;

                default:
                    break;
            }
            inkCanvas.ReleaseMouseCapture();
        }
        #endregion 


        #region 画像操作
        //
        // 画像の回転
        //
        public void RotateInkCanvas(double newAngle)
        {
            // Only values of 360 or more are reduced, so turning by 90 four times returns the
            // angle to 0.
            angle += newAngle;

            // 一回転以上の値が入ったら減らす
            while (angle >= 360)
            {
                angle -= 360;
            }

            // ImageSize入れ替え
            double old_inkCanvasHeight;
            old_inkCanvasHeight = inkCanvas.Height;
            // The canvas swaps width and height on every call, so any quarter turn swaps the
            // page's shape.
            inkCanvas.Height = inkCanvas.Width;
            inkCanvas.Width = old_inkCanvasHeight;

            // ImageBrushのRotate
            if (inkCanvas.Background.GetType().Equals(typeof(ImageBrush)))
            {
                // The brush is rotated about its origin and the viewport is shifted so the rotated
                // image lands in the positive quarter. Only exact 0, 90, 180 and 270 degree values
                // are handled; any other value leaves the brush unchanged.
                switch ((int)angle)
                {
                    case 0:
                        imgBack.Transform = null;
                        imgBack.Viewport = new Rect(0, 0, imgBack.ImageSource.Width, imgBack.ImageSource.Height);
                        break;

                    case 90:
                        imgBack.Transform = new RotateTransform(angle);
                        // A 90 degree turn maps (x,y) to (-y,x). The viewport (0,-H,W,H) therefore
                        // becomes x in 0..H and y in 0..W, which is exactly the swapped canvas.
                        imgBack.Viewport = new Rect(0, -imgBack.ImageSource.Height, imgBack.ImageSource.Width, imgBack.ImageSource.Height);
                        break;

                    case 180:
                        imgBack.Transform = new RotateTransform(angle);
                        // A 180 degree turn maps (x,y) to (-x,-y), so the viewport (-W,-H,W,H)
                        // covers 0..W by 0..H again.
                        imgBack.Viewport = new Rect(-imgBack.ImageSource.Width, -imgBack.ImageSource.Height, imgBack.ImageSource.Width, imgBack.ImageSource.Height);
                        break;

                    case 270:
                        imgBack.Transform = new RotateTransform(angle);
                        // A 270 degree turn maps (x,y) to (y,-x), so the viewport (-W,0,W,H)
                        // covers 0..H by 0..W.
                        imgBack.Viewport = new Rect(-imgBack.ImageSource.Width, 0, imgBack.ImageSource.Width, imgBack.ImageSource.Height);
                        break;

                    default:
                        break;
                }
            }

            // 自動リサイズしない場合、viewBoxのサイズを入れ替え
            if(autoSize == 0)
            {
               // Manual mode has no bindings, so the Viewbox is swapped by hand. The old canvas
               // height times the zoom equals the old Viewbox height.
               viewBox.Height = viewBox.Width;
               viewBox.Width = old_inkCanvasHeight * zoomScale;    // 90, 180, 360回転時のinkCanvasHeightは制作前のサイズ(for scaling img)
            }
        }

        //
        // 画像の背景セット
        //
        public void SetImageBackground(BitmapSource value, string path)
        {
            // Loading an image resets rotation and takes its DPI, so later saves and mark overlays
            // use the new resolution.
            imgBack.ImageSource = value;
            imgBack.Transform = null;
            angle = 0;
            dpiX = value.DpiX;
            dpiY = value.DpiY;
            // Width and Height of a BitmapSource are in 1/96-inch units (pixels*96/dpi), so the
            // canvas and viewport match the image's physical size.
            imgBack.Viewport = new Rect(0, 0, value.Width, value.Height);

            // Removes drawn shapes, mark rectangles and ink strokes left from the previous image.
            inkCanvas.Children.Clear();
            inkCanvas.Strokes.Clear();
            inkCanvas.Background = imgBack;
            inkCanvas.Height = value.Height;
            inkCanvas.Width = value.Width;

            filename = path;

            // OCR, barcode and ID results belong to the old image, so they are cleared; the view
            // then switches to fit-to-window mode.
            DisableOcrPanel();
            AutoSize = 1;
        }

        //
        // 画像の背景セット
        //
        public void SetImageBackground( string path)
        {
            BitmapSource value;
            try
            {
                // IgnoreImageCache rereads the file even if the same URI was loaded before. OnLoad
                // decodes it fully now, and Freeze makes the bitmap immutable.
                value = BitmapFrame.Create(new Uri(path), BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad);
                value.Freeze();
            }
            catch
            {
                // Any failure, such as a missing or non-image file, leaves the current image and
                // state unchanged.
                return; // Not a image file.
            }
            SetImageBackground(value, path);

        }

        //
        // 画像の背景セット
        //
        public void SetImageBackground(string path, int page)
        {
            // The page number only updates the index label and is set even when loading failed.
            SetImageBackground(path);
            Page = page;
        }

        //
        // キャンバスのクリア
        //
        public void ClearCanvas()
        {
            // Zero canvas size makes HasImage return false and SaveCanvas return early.
            imgBack.ImageSource = null;
            inkCanvas.Background = null;
            angle = 0;
            dpiX = 96; dpiY = 96;
            inkCanvas.Children.Clear();
            inkCanvas.Strokes.Clear();
            inkCanvas.Height = 0;
            inkCanvas.Width = 0;
            filename = String.Empty;

            DisableOcrPanel();
            AutoSize = 1;
        }

        //
        // 画像の背景取り出し
        //
        public BitmapSource GetImageSoure()
        {
            // Returns null when no background is set.
            return imgBack.ImageSource as BitmapSource;
        }


        //
        // POLYLINEをPOLYGONにする
        //
        public void FinishPolygon()
        {
            // Runs only for a polygon still in progress. Setting Fill marks it finished, so a
            // second call does nothing.
            if (protoPolygon != null && protoPolygon.Fill == null)
            {
                protoPolygon.Fill = drawSolidBrush2.CloneCurrentValue();
                protoPolygon.Stroke = drawSolidBrush1.CloneCurrentValue();
                protoPolygon.StrokeThickness = thick;
                protoPolygon.Opacity = drawOpacity;
                protoPolygon.Stretch = Stretch.Fill;


                //最小点を引く
                double minX = 0, minY = 0;
                // minX and minY start at 0 and become the most negative relative offsets, so the
                // polygon's box starts at its leftmost and topmost vertex. Example: start
                // (100,100) with vertices (0,0), (-30,20) and (40,-10) places it at (70,90).
                foreach (Point point in polyLine.Points)
                {
                    minX = point.X < minX ? point.X : minX;
                    minY = point.Y < minY ? point.Y : minY;
                    point.Offset(tempPoint.X, tempPoint.Y);
                    protoPolygon.Points.Add(point);
                }

                // The guide outline is replaced by the finished, filled polygon.
                inkCanvas.Children.Remove(polyLine);
                inkCanvas.Children.Add(protoPolygon);
                InkCanvas.SetLeft(protoPolygon, tempPoint.X + minX);
                InkCanvas.SetTop(protoPolygon, tempPoint.Y + minY);
            }
        }
        #endregion


        #region イベントハンドラ

        private void viewBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Avoids dividing by zero when there is no image; the scale falls back to 1.
            if (inkCanvas.ActualHeight == 0)
            {
                zoomScale = 1;
                return;
            }

            // Derives the zoom from the height only. Example: a canvas 1000 high shown in a
            // Viewbox 500 high gives 0.5.
            zoomScale = e.NewSize.Height / inkCanvas.ActualHeight;
        }

        private void menuSave_Click(object sender, RoutedEventArgs e)
        {
            // Model is null when the DataContext is not a ModelViewer.
            Model.SaveDocument(document);
        }

        private void menuMarkLine_Click(object sender, RoutedEventArgs e)
        {
            if (lineRect == null) return;

            // Clearing removes every child element, including shapes drawn with the mouse, before
            // the boxes are added; ink strokes stay.
            inkCanvas.Children.Clear();
            foreach (Rect rect in lineRect)
            {
                Rectangle rectRect = new Rectangle();
                rectRect.Stroke = new SolidColorBrush(Colors.Blue);
                rectRect.StrokeThickness = 2;

                Rect tempRect = rect;
                // Converts pixels to canvas units. Example: at 300 dpi a box at x=600 is placed at
                // 192. A DPI of 0 falls back to scale 1.
                tempRect.Scale(96 / ((dpiX != 0) ? dpiX : 96), 96 / ((dpiY != 0) ? dpiY : 96));

                rectRect.Width = tempRect.Width;
                rectRect.Height = tempRect.Height;
                InkCanvas.SetLeft(rectRect, tempRect.X);
                InkCanvas.SetTop(rectRect, tempRect.Y);
                inkCanvas.Children.Add(rectRect);
            }
        }

        private void menuMarkText_Click(object sender, RoutedEventArgs e)
        {
            if (textRect == null) return;

            inkCanvas.Children.Clear();
            foreach (Int32Rect rect in textRect)
            {
                Rectangle rectRect = new Rectangle();
                rectRect.Stroke = new SolidColorBrush(Colors.Red);
                rectRect.StrokeThickness = 2;

                // Int32Rect is copied into a Rect so it can be scaled the same way as the line
                // boxes.
                Rect tempRect = new Rect();
                tempRect.X = rect.X;
                tempRect.Y = rect.Y;
                tempRect.Width = rect.Width;
                tempRect.Height = rect.Height;

                tempRect.Scale(96 / ((dpiX != 0) ? dpiX : 96), 96 / ((dpiY != 0) ? dpiY : 96));

                rectRect.Width = tempRect.Width;
                rectRect.Height = tempRect.Height;
                InkCanvas.SetLeft(rectRect, tempRect.X);
                InkCanvas.SetTop(rectRect, tempRect.Y);
                inkCanvas.Children.Add(rectRect);
            }
        }

        private void menuMarkClear_Click(object sender, RoutedEventArgs e)
        {
            // Removes all child elements, drawn shapes as well as mark boxes.
            inkCanvas.Children.Clear();
        }

        public void enableBarPanel()
        {
            panelBarcode.Visibility = Visibility.Visible;
        }

        public void AddQRcodes(string[] qrCodes)
        {
            // Appends to the barcode document; earlier results stay until DisableOcrPanel clears
            // it.
            Paragraph header = new Paragraph();
            header.Foreground = Brushes.Green;
            header.FontWeight = FontWeights.Bold;
            header.Inlines.Add(string.Format("[{0} QR codes]", qrCodes.Length));
            docBar.Blocks.Add(header);

            for (int i = 0; i < qrCodes.Length; i++)
            {
                Paragraph barcodeText = new Paragraph();
                String possibleLink;
                // Only strings longer than four characters that begin with "http", ignoring case,
                // become links; all others are shown as numbered plain text starting at 1.
                if (qrCodes[i].Length > 4)
                {
                    possibleLink = qrCodes[i].Substring(0, 4);
                    if (possibleLink.Equals("http", StringComparison.InvariantCultureIgnoreCase))
                    {
                        barcodeText.Inlines.Add(string.Format("{0}. ", (i + 1)));
                        Hyperlink hyperLink = new Hyperlink();
                        // The full text is kept in Tag so that link_Click can validate and open
                        // it.
                        hyperLink.Tag = qrCodes[i];
                        hyperLink.Inlines.Add(qrCodes[i]);
                        hyperLink.Click += link_Click;
                        barcodeText.Inlines.Add(hyperLink);
                        docBar.Blocks.Add(barcodeText);
                        continue;
                    }
                }
                barcodeText.Inlines.Add(string.Format("{0}. {1}", (i + 1), qrCodes[i]));
                docBar.Blocks.Add(barcodeText);
            }
        }

        public void AddBarcode(string barcode)
        {
            // Adds a fixed "[1 Barcode]" header followed by the text, appended after any earlier
            // results.
            Paragraph header = new Paragraph();
            header.Foreground = Brushes.Green;
            header.FontWeight = FontWeights.Bold;
            header.Inlines.Add("[1 Barcode]");
            docBar.Blocks.Add(header);

            Paragraph barcodeText = new Paragraph();
            barcodeText.Inlines.Add(barcode);
            docBar.Blocks.Add(barcodeText);
        }

        public void enableOcrPanel(String headerSave, String headerEdit)
        {
            // The OCR column is set to a fixed pixel width of half the grid's current width, not
            // to a proportional width.
            gridMain.ColumnDefinitions[2].Width = new GridLength(gridMain.ActualWidth / 2);
            menuText.Visibility = Visibility.Visible;
            panelOcr.Visibility = Visibility.Visible;
            panelSplitter.Visibility = Visibility.Visible;

            menuSave.Header = headerSave;
            menuEdit.Header = headerEdit;
        }

        public void DisableOcrPanel()
        {
            menuText.Visibility = Visibility.Hidden;
            panelOcr.Visibility = Visibility.Hidden;
            panelSplitter.Visibility = Visibility.Hidden;

            // Clearing the rectangles makes the mark menus do nothing until new OCR results are
            // assigned.
            lineRect = null;
            textRect = null;
            document.Blocks.Clear();

            panelBarcode.Visibility = Visibility.Hidden;
            docBar.Blocks.Clear();

            panelId.Visibility = Visibility.Hidden;
            dgIdForm.ItemsSource = null;
        }

        private void panelOcr_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Stops the bubbling mouse-down at the OCR panel; the control's tunnelling
            // PreviewMouseDown has already run, so clicking the panel still selects the control.
            e.Handled = true;
        }

        private void link_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var link = (sender as Hyperlink).Tag as string;
                Uri uri;
                // Only absolute http or https URIs are opened. Anything else, such as text that
                // merely starts with "http", is ignored, and launch errors are swallowed.
                if (Uri.TryCreate(link, UriKind.Absolute, out uri) &&
                    (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    System.Diagnostics.Process.Start(uri.AbsoluteUri);
                }
            }
            catch { }
        }

        public void enableIdPanel()
        {
            panelId.Visibility = Visibility.Visible;
        }

        public void AddIdForm(ModiOcr.DataID[] data)
        {
            // Replaces the grid's rows with the given array; DisableOcrPanel resets them to null.
            dgIdForm.ItemsSource = data;
        }

        #endregion
    }
}
