/*
 * A WPF overlay window that sizes MaskCanvas to a source image and draws annotations on top of it.
 * UpdateSize fits the canvas according to fitMode, Scaling and Rotate, centres it in opMask and
 * clamps the pan offset `shift`. MaskCanvas holds a crop rectangle that is reported as 0..1 ratios
 * through the UpdateMask delegate, along with a four-handle perspective quad. MarkCanvas shows
 * temporary preview shapes; on mouse-up each is converted to device pixels with sDPI_x/sDPI_y,
 * sent through LightDXDLL calls on the handle given to SetHandle, and then removed. SetHandle and
 * SetSrcRect must come first, and UpdateMask and LeavePerspective must be assigned before the
 * gestures or modes that invoke them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Documents;
using System.Windows.Data;

using System.ComponentModel;


namespace PelroLor
{
    /// <summary>
    /// WinCanvas.xaml 的交互逻辑
    /// </summary>
    public partial class WinCanvas : Window
    {
        /// <summary>
        /// The setter only stores the value. Call UpdateSize or UpdateSizeMask afterwards, or the
        /// canvas keeps its old size and `shift` keeps its old clamp.
        /// </summary>
        public double Scaling
        {
            get
            {
                return scaling;
            }
            set
            {
                scaling = value;
            }
        }
        /// <summary>
        /// The setter only stores the value. UpdateSize later compares it with maskRotate and turns
        /// the stored crop ratio by the difference, so the step between two Rotate values is what
        /// matters.
        /// </summary>
        public byte Rotate
        {
            get
            {
                return rotate;
            }
            set
            {
                rotate = value;
            }
        }

        #region 字段 Fields
        /// <summary>
        /// The unit rectangle. GetMaskRatio clips the crop to it and returns it unchanged when the
        /// crop is empty or has zero width or height.
        /// </summary>
        private Rect WinRect = new Rect(0, 0, 1, 1);  // matching cropping window

        /// <summary>
        /// rectHeight and rectWidth are the current drag offsets from the press point (rectLeft,
        /// rectTop) in MaskCanvas units. UpdateMaskPos resets them on every press.
        /// </summary>
        private double rectHeight;
        private double rectWidth;
        private double rectTop;
        private double rectLeft;
        /// <summary>
        /// Centred in the window at MaskCanvas size, so X and Y go negative once the canvas
        /// overflows the window. Its size bounds panning, and its Location is what GetShiftSize
        /// returns.
        /// </summary>
        private Rect opRect = new Rect();  //matching maskcanvas
        /// <summary>
        /// Stored in the orientation recorded in maskRotate, not necessarily in the current Rotate.
        /// UpdateSize rotates it when the two differ.
        /// </summary>
        private Rect MaskRect; // ratio of matching cropping window
        /// <summary>
        /// Device pixels per WPF unit, read in Window_Loaded. Every coordinate sent to LightDXDLL
        /// is multiplied by these, and selection bounds read back are divided by them.
        /// </summary>
        private double sDPI_x = 1.0;
        private double sDPI_y = 1.0;

        private double scaling = 1.0;
        /// <summary>
        /// Assigning this public field directly skips the re-fit that SetFitMode performs.
        /// </summary>
        public int fitMode = 3;  // 0 off, 1 fit height, 2 fit width, other fit both
        private byte rotate;  // 0 origin 1 90 CW 2 180 3 270(90 CCW)
        /// <summary>
        /// The pan offset in WPF units, added to every crop and perspective position. It is kept
        /// within plus or minus half of the amount by which opRect overflows the window.
        /// </summary>
        private Point shift = new Point(0, 0);
        private byte maskRotate; // rotation of mask
        private Rect srcRect;  // source image size
        private IntPtr hldxPtr;

        /// <summary>
        /// The smallest width and height, in WPF units, that dragging a selection adorner can
        /// produce.
        /// </summary>
        private const double minDiff = 50d;

        /// <summary>
        /// Change this through ObjMode so that polygons are finished, perspective mode is left, and
        /// editing mode and z-order follow. The perspective buttons write the field directly.
        /// </summary>
        private int objMode = 0;  //-4 pan -3 erase by point -2 erase by stroke -1 select 0 drag/nothing 1 line 2 rect 3 ellipse 4 polygon 5 triangle 9 image 10 text 11 pen 12 highlighter 101 perspective

        /// <summary>
        /// Only Location is used. It holds the latest press point in MarkCanvas coordinates, or in
        /// MaskCanvas coordinates for perspective handles.
        /// </summary>
        private Rect pointDiff = new Rect();
        /// <summary>
        /// The last drag delta. MarkCanvas_MouseUp reads whatever values MouseMove left here.
        /// </summary>
        private double diffHeight;
        private double diffWidth;
        /// <summary>
        /// The value of `shift` when a pan press starts. Each move adds the total drag delta to it,
        /// not an increment.
        /// </summary>
        private Point pShiftTemp = new Point();

        /// <summary>
        /// The stroke width in WPF units. SetThickness converts it to an integer pen thickness for
        /// LightDXDLL.
        /// </summary>
        private double drawLength = 3;
        /// <summary>
        /// The primary colour, used for outlines, line previews, ink and text foreground. Color1
        /// packs it for LightDXDLL.
        /// </summary>
        private SolidColorBrush drawSolidBrush = new SolidColorBrush(Colors.Chartreuse);
        /// <summary>
        /// The secondary colour, used for fills and text background. It starts transparent, so
        /// fills are invisible until a colour is chosen.
        /// </summary>
        private SolidColorBrush drawSolidBrush2 = new SolidColorBrush(Colors.Transparent);
        public ImageBrush imageBrushPrototype;
        public double drawOpacity = 1.0;
        public bool isFill = false;
        public bool hasStroke = true;
        public string textString;
        public TextBlock textBlockPrototype;

        /// <summary>
        /// The selection border's position and size captured when an adorner is pressed.
        /// ad_MouseMove always resizes from this snapshot.
        /// </summary>
        private Rect tempRect;
        /// <summary>
        /// Shared by several modes. It holds the line or polygon origin in MarkCanvas units, the
        /// selection centre in device pixels (set by UpdateSelection), or a perspective handle's
        /// start position.
        /// </summary>
        private Point tempPoint = new Point();

        /// <summary>
        /// Collects polygon vertices and is never added to MarkCanvas. A null Fill means the
        /// polygon is still being built; FinishPolygon sets Fill, and that marks it done.
        /// </summary>
        private Polygon protoPolygon;
        private Polygon protoTriangle;
        private Polyline protoLine;
        private Rectangle protoRect;
        private Ellipse protoEllipse;
        private TextBlock protoTextBlock;
        /// <summary>
        /// The last non-transparent secondary colour, exposed as ColorTemp.
        /// </summary>
        private Color colorTemp2 = Colors.White;

        private DoubleAnimation visibleAnimation;
        private DoubleAnimation hiddenAnimation;

        public SetRcShift SetSrc;
        /// <summary>
        /// Invoked with the crop ratio on every crop press and move, and with the full unit
        /// rectangle by UpdateSizeMask. It must be assigned before those run.
        /// </summary>
        public UpdateRoi UpdateMask;
        /// <summary>
        /// Window_Closing cancels every close while this is false, which is the value the
        /// constructor sets.
        /// </summary>
        public bool allowClose;
        public bool zoomIn;

        #endregion
        #region Window

        public WinCanvas()
        {
            // Must run first, because rectangle, MaskCanvas and MarkCanvas come from the XAML. The
            // descriptor hooks watch Canvas.Top and Canvas.Left on rectangle, so the control
            // handles follow every move, including repositioning done by UpdateSize and panning.
            InitializeComponent();
            allowClose = false;

            topDescriptor = DependencyPropertyDescriptor.FromProperty(Canvas.TopProperty, typeof(Rectangle));
            leftDescriptor = DependencyPropertyDescriptor.FromProperty(Canvas.LeftProperty, typeof(Rectangle));
            topDescriptor.AddValueChanged(rectangle, new EventHandler(rectangle_PositionChanged));
            leftDescriptor.AddValueChanged(rectangle, new EventHandler(rectangle_PositionChanged));

            // -1 makes MaskCanvas_MouseMove take its default branch, which draws a new crop
            // rectangle from the press point.
            selectedRectangle = -1;
            InitialCtrlBox();

            // The initial ink look. The DrawLength and BrushColor1 setters later overwrite the
            // size and colour.
            MarkCanvas.DefaultDrawingAttributes.Color = Colors.Chartreuse;
            MarkCanvas.DefaultDrawingAttributes.Height = 9;
            MarkCanvas.DefaultDrawingAttributes.Width = 9;

            imageBrushPrototype = new ImageBrush();
            textBlockPrototype = new TextBlock();

            visibleAnimation = new DoubleAnimation(1, new Duration(TimeSpan.FromMilliseconds(500)));
            hiddenAnimation = new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(500)));
        }

        /// <summary>
        /// The selection adorners are added here rather than in the constructor because the adorner
        /// layer lookup needs selectBorder to be in a loaded visual tree. The device transform
        /// supplies the DPI factors, for example 1.5 on a 144 DPI display, with 1 as a fallback
        /// when a factor reads as zero.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InitialSelectAdorner(selectBorder);

            PresentationSource source = PresentationSource.FromVisual(this);
            Matrix toDevice = source.CompositionTarget.TransformToDevice;
            sDPI_x = (toDevice.M11 != 0) ? toDevice.M11 : 1.0;
            sDPI_y = (toDevice.M22 != 0) ? toDevice.M22 : 1.0;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing is refused until allowClose is set, so the window hides and stays usable
            // instead of being destroyed.
            e.Cancel = !allowClose;
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Maximizing is undone straight away, so the window keeps the bounds set through
            // SetPosition.
            if (WindowState == WindowState.Maximized)
                WindowState = WindowState.Normal;
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Every resize re-fits MaskCanvas, re-clamps the pan and repositions the crop
            // rectangle.
            UpdateSize();
        }

        #endregion
        #region Scale Change

        /// <summary>
        /// 改变窗口属性
        /// </summary>
        /// <param name="left">左坐标</param>
        /// <param name="top">上坐标</param>
        /// <param name="width">窗口宽度</param>
        /// <param name="height">窗口高度</param>
        public void SetPosition(double left, double top, double width, double height)
        {
            // Changing Width or Height raises SizeChanged, which runs UpdateSize against the new
            // size.
            this.Width = width;
            this.Height = height;
            this.Left = left;
            this.Top = top;
        }
        /// <summary>
        /// 改变窗口位置
        /// </summary>
        public void SetPosition(Point pos)
        {
            Left = pos.X;
            Top = pos.Y;
        }
        /// <summary>
        /// 改变窗口大小
        /// </summary>
        /// <param name="size"></param>
        public void SetSize(Size size)
        {
            this.Width = size.Width;
            this.Height = size.Height;
        }

        /// <summary>
        /// Recomputes the on-screen canvas for the current window size, source size, fit mode,
        /// Scaling and Rotate. It re-clamps `shift` and pushes it to LightDXDLL, turns the stored
        /// crop ratio into the current orientation, and redraws the crop rectangle from it.
        /// </summary>
        public void UpdateSize()
        {
            // Skipped while the window has no size, since both ratios would be zero.
            if (this.Height == 0 || this.Width == 0)
                return;

            double rScr;
            double rDst;

            // rScr is the window-to-source ratio along the height and rDst along the width; a
            // non-positive source side gives 1. For example, an 800x600 window with a 1000x500
            // source gives rScr 1.2 and rDst 0.8. The sides are paired crosswise only when the
            // image is turned 90 or 270 degrees and Scaling is not 1.
            if (rotate % 2 == 0 || Scaling == 1)
            {
                rScr = (srcRect.Height <= 0) ? (1.0) : (this.Height / srcRect.Height);
                rDst = (srcRect.Width <= 0) ? (1.0) : (this.Width / srcRect.Width);
            }
            else
            {
                rScr = (srcRect.Height <= 0) ? (1.0) : (this.Width / srcRect.Height);
                rDst = (srcRect.Width <= 0) ? (1.0) : (this.Height / srcRect.Width);
            }

            double v;
            // When zoomed, the image always fits both ways; fitMode applies only at Scaling 1.
            // There, 0 keeps native size, 1 fits the height, 2 fits the width, and anything else
            // takes the smaller ratio. With the ratios above, fitting both ways gives v = 0.8 and
            // an 800x400 canvas.
            if (Scaling != 1)
                v = (rScr < rDst) ? rScr : rDst;
            else
            {
                switch (this.fitMode)
                {
                    default:
                        v = (rScr < rDst) ? rScr : rDst;
                        break;
                    case 0:
                        v = 1;
                        break;
                    case 1:
                        v = rScr;
                        break;
                    case 2:
                        v = rDst;
                        break;
                }
            }

            // The canvas keeps the source aspect ratio, so its width and height are not swapped
            // for rotation here.
            MaskCanvas.Width = srcRect.Width * v * Scaling;
            MaskCanvas.Height = srcRect.Height * v * Scaling;

            // Centres the canvas. A 1600-wide canvas in an 800-wide window gives X = -400.
            opRect.X = (this.Width - MaskCanvas.Width) / 2;
            opRect.Y = (this.Height - MaskCanvas.Height) / 2;
            opRect.Width = MaskCanvas.Width;
            opRect.Height = MaskCanvas.Height;
            opMask.Viewport = opRect;

            // Panning is allowed when zoomed, or in fit-width mode where the height can overflow.
            // shiftX is half the overflow: a 1600-wide canvas in an 800-wide window limits shift.X
            // to between -400 and 400, and no overflow pins it to 0. LightDXDLL receives the
            // offset in device pixels.
            if (Scaling != 1 || fitMode == 2)  // 可拖放
            {
                double shiftX;
                double shiftY;

                shiftX = (opRect.Width > this.Width) ? ((opRect.Width - this.Width) / 2) : 0;
                shiftY = (opRect.Height > this.Height) ? ((opRect.Height - this.Height) / 2) : 0;

                if (shift.X < -shiftX)
                    shift.X = -shiftX;
                if (shift.X > shiftX)
                    shift.X = shiftX;
                if (shift.Y < -shiftY)
                    shift.Y = -shiftY;
                if (shift.Y > shiftY)
                    shift.Y = shiftY;

                LightDXDLL.AD_ANNOTATE_SetShift(hldxPtr, shift.X * sDPI_x, shift.Y * sDPI_y);
            }
            else
            {
                // Without panning, any earlier offset is dropped.
                shift.X = 0;
                shift.Y = 0;
            }

            // Only an existing crop rectangle is repositioned; a zero-sized one stays hidden.
            if (rectangle.Width > 0 && rectangle.Height > 0)
            {
                Rect rectTmp = MaskRect;
                double border = rectangle.StrokeThickness;

                // A difference of two steps is a half turn, so both axes mirror. For example,
                // (0.1, 0.2, 0.3, 0.4) has right 0.4 and bottom 0.6, so it becomes (0.6, 0.4, 0.3,
                // 0.4).
                if (Math.Abs(maskRotate - this.Rotate) == 2)
                {
                    rectTmp.X = 1 - MaskRect.Right;
                    rectTmp.Y = 1 - MaskRect.Bottom;
                    MaskRect = rectTmp;
                    maskRotate = this.Rotate;
                }
                else if (maskRotate - this.Rotate == -1 || maskRotate - this.Rotate == 3)  //set image preview 90 img CW 
                {
                    rectTmp.X = 1 - MaskRect.Bottom;
                    rectTmp.Y = MaskRect.Left;
                    rectTmp.Width = MaskRect.Height;
                    rectTmp.Height = MaskRect.Width;
                    MaskRect = rectTmp;
                    maskRotate = this.Rotate;
                }
                else if (maskRotate - this.Rotate == 1 || maskRotate - this.Rotate == -3)  //set image preview 90 img CCW
                {
                    rectTmp.X = MaskRect.Top;
                    rectTmp.Y = 1 - MaskRect.Right;
                    rectTmp.Width = MaskRect.Height;
                    rectTmp.Height = MaskRect.Width;
                    MaskRect = rectTmp;
                    maskRotate = this.Rotate;
                }

                // Converts the ratio back to canvas units and adds the pan. The stroke thickness
                // is taken off the position and added twice to the size, so the stroke sits
                // outside the cropped area; GetMaskRatio reverses exactly this.
                Canvas.SetLeft(rectangle, MaskRect.Left * MaskCanvas.Width + shift.X - border);
                Canvas.SetTop(rectangle, MaskRect.Top * MaskCanvas.Height + shift.Y - border);

                // A full-image crop is shown as no rectangle at all.
                if (MaskRect.Width == 1 && MaskRect.Height == 1)
                {
                    rectangle.Width = 0;
                    rectangle.Height = 0;
                }
                else
                {
                    rectangle.Width = MaskRect.Width * MaskCanvas.Width + 2 * border;
                    rectangle.Height = MaskRect.Height * MaskCanvas.Height + 2 * border;
                }
            }

            // In select mode the selection marker is hidden so it is not left at its position from
            // before the resize. UpdateSelection shows it again.
            if (objMode == -1)
                selectCenter.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Like UpdateSize, but it derives the pan from the crop ratio so the cropped area comes
        /// into view, then clears the crop and reports the whole image through UpdateMask. In the
        /// rotated and zoomed case it divides window height by source width and window width by
        /// source height.
        /// </summary>
        public void UpdateSizeMask()
        {
            double rScr;
            double rDst;

            if (rotate % 2 == 0 || Scaling == 1)
            {
                rScr = (srcRect.Height <= 0) ? (1.0) : (this.Height / srcRect.Height);
                rDst = (srcRect.Width <= 0) ? (1.0) : (this.Width / srcRect.Width);
            }
            else
            {
                rScr = (srcRect.Height <= 0) ? (1.0) : (this.Height / srcRect.Width);
                rDst = (srcRect.Width <= 0) ? (1.0) : (this.Width / srcRect.Height);
            }

            double v;
            if (Scaling != 1)
                v = (rScr < rDst) ? rScr : rDst;
            else
            {
                switch (this.fitMode)
                {
                    default:
                        v = (rScr < rDst) ? rScr : rDst;
                        break;
                    case 0:
                        v = 1;
                        break;
                    case 1:
                        v = rScr;
                        break;
                    case 2:
                        v = rDst;
                        break;
                }
            }

            MaskCanvas.Width = srcRect.Width * v * Scaling;
            MaskCanvas.Height = srcRect.Height * v * Scaling;

            opRect.X = (this.Width - MaskCanvas.Width) / 2;
            opRect.Y = (this.Height - MaskCanvas.Height) / 2;
            opRect.Width = MaskCanvas.Width;
            opRect.Height = MaskCanvas.Height;
            opMask.Viewport = opRect;

            if (Scaling != 1 || fitMode == 2)  // 可拖放
            {
                double shiftX;
                double shiftY;

                shiftX = (opRect.Width > this.Width) ? ((opRect.Width - this.Width) / 2) : 0;
                shiftY = (opRect.Height > this.Height) ? ((opRect.Height - this.Height) / 2) : 0;

                // shift.X = shiftX - 2 * shiftX * X / (1 - W). A crop at the left edge (X = 0)
                // gives +shiftX, and one touching the right edge gives -shiftX. For example,
                // shiftX 400 with X 0.25 and W 0.5 gives 0, which is centred. A zero or full-width
                // crop gives 0.
                shift.X = (MaskRect.Width == 0 || MaskRect.Width == 1) ? 0 : (-((shiftX * 2 * MaskRect.X) / (1 - MaskRect.Width)) + shiftX);
                shift.Y = (MaskRect.Height == 0 || MaskRect.Height == 1) ? 0 : (-((shiftY * 2 * MaskRect.Y) / (1 - MaskRect.Height)) + shiftY);

                LightDXDLL.AD_ANNOTATE_SetShift(hldxPtr, shift.X * sDPI_x, shift.Y * sDPI_y);
            }

            // The crop is consumed: the rectangle collapses and the caller receives the unit
            // rectangle, so UpdateMask must be set.
            rectangle.Width = 0;
            rectangle.Height = 0;
            UpdateMask(new Rect(0, 0, 1, 1));

            if (objMode == -1)
                selectCenter.Visibility = Visibility.Hidden;
        }

        #endregion
        #region Mask Window


        /// <summary>
        /// A press inside the crop rectangle starts a move (mode 8). Capturing on MaskCanvas sends
        /// the whole drag to MaskCanvas_MouseMove, even when the pointer leaves the rectangle.
        /// </summary>
        private void rectangle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            UpdateMaskPos(e.GetPosition(MaskCanvas).X, e.GetPosition(MaskCanvas).Y);
            selectedRectangle = 8;

            Mouse.OverrideCursor = Cursors.SizeAll;
            MaskCanvas.CaptureMouse();
        }

        private void MaskCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Crop editing happens only in mode 0. A press elsewhere discards the old crop, parks
            // a zero-sized rectangle at the press point (rectTop and rectLeft were just set by
            // UpdateMaskPos) and reports the whole image, since an empty crop makes GetMaskRatio
            // return the unit rectangle.
            if (ObjMode == 0)
            {
                UpdateMaskPos(e.GetPosition(MaskCanvas).X, e.GetPosition(MaskCanvas).Y);
                selectedRectangle = -1; //rectangle cleared  
                Canvas.SetTop(rectangle, rectTop);
                Canvas.SetLeft(rectangle, rectLeft);
                rectangle.Height = 0;
                rectangle.Width = 0;

                MaskCanvas.CaptureMouse();
                UpdateMask(GetMaskRatio());
            }
            e.Handled = true;
        }

        /// <summary>
        /// Every move recomputes the rectangle from the maskPos snapshot plus the total delta from
        /// the press, so no error accumulates.
        /// </summary>
        private void MaskCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (MaskCanvas.IsMouseCaptured)
            {
                rectHeight = e.GetPosition(MaskCanvas).Y - rectTop;
                rectWidth = e.GetPosition(MaskCanvas).X - rectLeft;

                switch (selectedRectangle)
                {
                    // Move: the press-time position plus the delta.
                    case 8:
                        Canvas.SetTop(rectangle, maskPos.Y + rectHeight);
                        Canvas.SetLeft(rectangle, maskPos.X + rectWidth);
                        break;
                    // Handles 0 to 7 are NW, N, NE, W, E, SW, S and SE, matching UpdateCtrlBox. A
                    // dragged edge that crosses the opposite edge is pinned there with size 1. For
                    // example, with height 100, dragging the top down by 30 gives top = mouse Y
                    // and height 70; dragging it down by 120 gives top = Y + 100 and height 1.
                    case 0:
                        Canvas.SetTop(rectangle, (maskPos.Height - rectHeight) > 0 ? e.GetPosition(MaskCanvas).Y : (maskPos.Y + maskPos.Height));  // move
                        Canvas.SetLeft(rectangle, (maskPos.Width - rectWidth) > 0 ? e.GetPosition(MaskCanvas).X : (maskPos.X + maskPos.Width));  // move;
                        rectangle.Height = (maskPos.Height - rectHeight) > 0 ? (maskPos.Height - rectHeight) : 1;
                        rectangle.Width = (maskPos.Width - rectWidth) > 0 ? (maskPos.Width - rectWidth) : 1;
                        break;
                    case 1:
                        Canvas.SetTop(rectangle, (maskPos.Height - rectHeight) > 0 ? e.GetPosition(MaskCanvas).Y : (maskPos.Y + maskPos.Height));  // move;
                        rectangle.Height = (maskPos.Height - rectHeight) > 0 ? (maskPos.Height - rectHeight) : 1;
                        break;
                    case 2:
                        Canvas.SetTop(rectangle, (maskPos.Height - rectHeight) > 0 ? e.GetPosition(MaskCanvas).Y : (maskPos.Y + maskPos.Height));  // move
                        rectangle.Height = (maskPos.Height - rectHeight) > 0 ? (maskPos.Height - rectHeight) : 1;
                        rectangle.Width = (maskPos.Width + rectWidth) > 0 ? (maskPos.Width + rectWidth) : 1;
                        break;
                    case 3:
                        Canvas.SetLeft(rectangle, (maskPos.Width - rectWidth) > 0 ? e.GetPosition(MaskCanvas).X : (maskPos.X + maskPos.Width));  // move;
                        rectangle.Width = (maskPos.Width - rectWidth) > 0 ? (maskPos.Width - rectWidth) : 1;
                        break;
                    case 4:
                        rectangle.Width = (maskPos.Width + rectWidth) > 0 ? (maskPos.Width + rectWidth) : 1;
                        break;
                    case 5:
                        Canvas.SetLeft(rectangle, (maskPos.Width - rectWidth) > 0 ? e.GetPosition(MaskCanvas).X : (maskPos.X + maskPos.Width));  // move;
                        rectangle.Height = (maskPos.Height + rectHeight) > 0 ? (maskPos.Height + rectHeight) : 1;
                        rectangle.Width = (maskPos.Width - rectWidth) > 0 ? (maskPos.Width - rectWidth) : 1;
                        break;
                    case 6:
                        rectangle.Height = (maskPos.Height + rectHeight) > 0 ? (maskPos.Height + rectHeight) : 1;
                        break;
                    case 7:
                        rectangle.Width = (maskPos.Width + rectWidth) > 0 ? (maskPos.Width + rectWidth) : 1;
                        rectangle.Height = (maskPos.Height + rectHeight) > 0 ? (maskPos.Height + rectHeight) : 1;
                        break;
                    default:
                        // A new rectangle: dragging up or left moves the top or left edge to the
                        // pointer, so width and height stay positive magnitudes.
                        if (rectHeight < 0)
                            Canvas.SetTop(rectangle, e.GetPosition(MaskCanvas).Y);  // move;

                        if (rectWidth < 0)
                            Canvas.SetLeft(rectangle, e.GetPosition(MaskCanvas).X);  // move;

                        rectangle.Height = Math.Abs(rectHeight);
                        rectangle.Width = Math.Abs(rectWidth);
                        break;
                }
                // The caller gets the new ratio on every move, not only on release.
                UpdateMask(GetMaskRatio());

                e.Handled = true;
            }
            else
                Mouse.OverrideCursor = null;
        }

        private void MaskCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (MaskCanvas.IsMouseCaptured)
            {
                MaskCanvas.ReleaseMouseCapture();
                Mouse.OverrideCursor = null;
                e.Handled = true;
            }
        }
        /// <summary>
        /// Snapshots the rectangle and the press point. MaskCanvas_MouseMove measures every later
        /// move against this snapshot.
        /// </summary>
        private void UpdateMaskPos(double x, double y)
        {
            maskPos.X = Canvas.GetLeft(rectangle);
            maskPos.Y = Canvas.GetTop(rectangle);
            maskPos.Width = rectangle.Width;
            maskPos.Height = rectangle.Height;
            rectHeight = 0;
            rectWidth = 0;
            rectTop = y;
            rectLeft = x;
        }
        #endregion
        #region 图像相关
        /// <summary>
        /// Every LightDXDLL call in this window passes this handle, so set it before any drawing,
        /// panning or selection.
        /// </summary>
        public void SetHandle(IntPtr handle)
        {
            hldxPtr = handle;
        }

        /// <summary>
        /// The source size drives every fit calculation, and the canvas is re-fitted immediately.
        /// </summary>
        public void SetSrcRect(Size size)
        {
            srcRect.Width = size.Width;
            srcRect.Height = size.Height;

            UpdateSize();
        }
        public void SetSrcRect(double w, double h)
        {
            srcRect.Width = w;
            srcRect.Height = h;

            UpdateSize();
        }

        /// <summary>
        /// Stores the mode and re-fits. See the switch in UpdateSize for the values.
        /// </summary>
        public void SetFitMode(int value)
        {
            fitMode = value;
            UpdateSize();
        }
        /// <summary>
        /// The "msgShow" storyboard must be present in the window resources, because the lookup
        /// result is used without a null check.
        /// </summary>
        public void ShowMessage(string content)
        {

            textMsg.Text = content;
            (this.Resources["msgShow"] as Storyboard).Begin();
        }
        #endregion
        #region 属性、相关方法
        /// <summary>
        /// Setting this neither clamps the value nor informs LightDXDLL; the next UpdateSize clamps
        /// it.
        /// </summary>
        public Point Shift
        {
            get
            {
                return shift;
            }
            set
            {
                shift = value;
            }
        }
        /// <summary>
        /// The canvas's top-left corner relative to the window, negative on an axis where the
        /// canvas overflows.
        /// </summary>
        public Point GetShiftSize()
        {
            return opRect.Location;
        }
        /// <summary>
        /// Converts the crop rectangle into 0..1 ratios of the canvas by removing the pan and the
        /// stroke border, and stores them in MaskRect with maskRotate set to the current Rotate.
        /// The returned copy is turned back into the unrotated image orientation. For example, an
        /// 800x400 canvas, border 2, and a rectangle at (98, 48) sized 204x104 with no pan gives
        /// (0.125, 0.125, 0.25, 0.25).
        /// </summary>
        public Rect GetMaskRatio()
        {
            // Flushes pending layout before the rectangle's position and size are read.
            rectangle.UpdateLayout();
            MaskRect = new Rect(0d, 0d, 1d, 1d);

            double border = rectangle.StrokeThickness;

            if (MaskCanvas.Width != 0)
            {
                MaskRect.X = (Canvas.GetLeft(rectangle) + border - shift.X) / MaskCanvas.Width;
                double tW = rectangle.Width - border * 2;
                // A rectangle narrower than its two borders has no inner area, so it collapses to
                // zero.
                if (tW < 0)
                {
                    rectangle.Height = 0;
                    rectangle.Width = 0;
                    tW = 0;
                }
                MaskRect.Width = tW / MaskCanvas.Width;
            }
            if (MaskCanvas.Height != 0)
            {
                MaskRect.Y = (Canvas.GetTop(rectangle) + border - shift.Y) / MaskCanvas.Height;
                double tH = rectangle.Height - border * 2;
                if (tH < 0)
                {
                    rectangle.Height = 0;
                    rectangle.Width = 0;
                    tH = 0;
                }
                MaskRect.Height = tH / MaskCanvas.Height;
            }

            // Clipping keeps the ratio inside the image. A rectangle entirely outside becomes
            // Rect.Empty, and then the whole image is returned while MaskRect keeps the clipped
            // value.
            MaskRect.Intersect(WinRect);
            if (MaskRect.Equals(Rect.Empty) || MaskRect.Height == 0 || MaskRect.Width == 0)
                return WinRect;

            Rect rt = MaskRect;
            // Undoes the display rotation. Rotate 1 uses the counter-clockwise step from
            // UpdateSize: (0.1, 0.2, 0.3, 0.4) becomes (0.2, 0.6, 0.4, 0.3). Rotate 3 uses the
            // clockwise step, and 2 mirrors. MaskRect itself stays in display orientation.
            switch (Rotate)
            {
                case 1:
                    rt.X = MaskRect.Top;
                    rt.Y = 1 - MaskRect.Right;
                    rt.Width = MaskRect.Height;
                    rt.Height = MaskRect.Width;
                    break;
                case 2:
                    rt.X = 1 - MaskRect.Right;
                    rt.Y = 1 - MaskRect.Bottom;
                    break;
                case 3:
                    rt.X = 1 - MaskRect.Bottom;
                    rt.Y = MaskRect.Left;
                    rt.Width = MaskRect.Height;
                    rt.Height = MaskRect.Width;
                    break;
            }
            maskRotate = Rotate;
            return rt;
        }
        /// <summary>
        /// The ratio is taken as given and read in the maskRotate orientation. It is drawn at the
        /// next UpdateSize only if the rectangle currently has a nonzero size.
        /// </summary>
        public void SetMaskRatio(Rect rect)
        {
            MaskRect = rect;
        }
        #endregion
        #region CtrlBox events

        public DependencyPropertyDescriptor topDescriptor;
        public DependencyPropertyDescriptor leftDescriptor;

        /// <summary>
        /// Any change to Canvas.Left or Canvas.Top on the crop rectangle relays out the handles and
        /// centre lines.
        /// </summary>
        private void rectangle_PositionChanged(object sender, EventArgs e)
        {
            UpdateCtrlBox();
        }
        private void rectangle_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateCtrlBox();
        }
        #endregion
        #region 智能编辑控制点

        /// <summary>
        /// 控制点数组
        /// </summary>
        public Thickness[] ctrlBoxPos;
        public Thickness roiToolPos = new Thickness(0);
        public Thickness viewBoxPos = new Thickness(0);
        /// <summary>
        /// The crop rectangle's position and size at the last press, in MaskCanvas units.
        /// </summary>
        public Rect maskPos = new Rect();
        public Rectangle[] ctrlBox;
        /// <summary>
        /// 控制点大小
        /// </summary>
        public double ctrlBoxSize;
        /// <summary>
        /// 控制点索引，指出被选择的控制点
        /// </summary>
        private int selectedRectangle;

        /// <summary>
        /// Creates eight hidden 7x7 gold handles on MaskCanvas, positioned by Margin from the
        /// canvas top-left. Index order is NW, N, NE, W, E, SW, S, SE. Handles on the same diagonal
        /// or axis share a hover handler for the cursor, and each has its own press handler that
        /// selects its index.
        /// </summary>
        public void InitialCtrlBox()
        {
            ctrlBoxPos = new Thickness[8];
            ctrlBox = new Rectangle[8];
            ctrlBoxSize = 7;

            for (int i = 0; i < ctrlBoxPos.Length; i++)
            {
                ctrlBoxPos[i] = new Thickness();
                ctrlBox[i] = new Rectangle();
                ctrlBox[i].Height = ctrlBoxSize;
                ctrlBox[i].Width = ctrlBoxSize;
                ctrlBox[i].Fill = new SolidColorBrush(Colors.Gold);
                ctrlBox[i].Visibility = Visibility.Hidden;
                MaskCanvas.Children.Add(ctrlBox[i]);
                ctrlBox[i].HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                ctrlBox[i].VerticalAlignment = System.Windows.VerticalAlignment.Top;
            }

            ctrlBox[0].MouseMove += new MouseEventHandler(CtrlBoxNW_MouseMove);
            ctrlBox[1].MouseMove += new MouseEventHandler(CtrlBoxN_MouseMove);
            ctrlBox[2].MouseMove += new MouseEventHandler(CtrlBoxSW_MouseMove);
            ctrlBox[3].MouseMove += new MouseEventHandler(CtrlBoxW_MouseMove);
            ctrlBox[4].MouseMove += new MouseEventHandler(CtrlBoxW_MouseMove);
            ctrlBox[5].MouseMove += new MouseEventHandler(CtrlBoxSW_MouseMove);
            ctrlBox[6].MouseMove += new MouseEventHandler(CtrlBoxN_MouseMove);
            ctrlBox[7].MouseMove += new MouseEventHandler(CtrlBoxNW_MouseMove);

            ctrlBox[0].MouseLeftButtonDown += new MouseButtonEventHandler(CtrlBox0_MouseDown);
            ctrlBox[1].MouseLeftButtonDown += new MouseButtonEventHandler(CtrlBox1_MouseDown);
            ctrlBox[2].MouseLeftButtonDown += new MouseButtonEventHandler(CtrlBox2_MouseDown);
            ctrlBox[3].MouseLeftButtonDown += new MouseButtonEventHandler(CtrlBox3_MouseDown);
            ctrlBox[4].MouseLeftButtonDown += new MouseButtonEventHandler(CtrlBox4_MouseDown);
            ctrlBox[5].MouseLeftButtonDown += new MouseButtonEventHandler(CtrlBox5_MouseDown);
            ctrlBox[6].MouseLeftButtonDown += new MouseButtonEventHandler(CtrlBox6_MouseDown);
            ctrlBox[7].MouseLeftButtonDown += new MouseButtonEventHandler(CtrlBox7_MouseDown);
        }

        /// <summary>
        /// Centres each handle on a corner or edge midpoint. For example, a rectangle at (100, 50)
        /// sized 200x100 puts handle 7 at margin (296.5, 146.5). Both centre lines run down the
        /// horizontal middle. An empty rectangle hides the handles but leaves the lines where they
        /// were.
        /// </summary>
        public void UpdateCtrlBox()
        {
            if (rectangle.Width > 0 && rectangle.Height > 0)
            {
                Point _left = new Point(Canvas.GetLeft(rectangle), Canvas.GetTop(rectangle));
                ctrlBoxPos[0].Top = _left.Y - ctrlBoxSize / 2;
                ctrlBoxPos[1].Top = _left.Y - ctrlBoxSize / 2;
                ctrlBoxPos[2].Top = _left.Y - ctrlBoxSize / 2;
                ctrlBoxPos[3].Top = _left.Y + rectangle.Height / 2 - ctrlBoxSize / 2;
                ctrlBoxPos[4].Top = _left.Y + rectangle.Height / 2 - ctrlBoxSize / 2;
                ctrlBoxPos[5].Top = _left.Y + rectangle.Height - ctrlBoxSize / 2;
                ctrlBoxPos[6].Top = _left.Y + rectangle.Height - ctrlBoxSize / 2;
                ctrlBoxPos[7].Top = _left.Y + rectangle.Height - ctrlBoxSize / 2;
                ctrlBoxPos[0].Left = _left.X - ctrlBoxSize / 2;
                ctrlBoxPos[3].Left = _left.X - ctrlBoxSize / 2;
                ctrlBoxPos[5].Left = _left.X - ctrlBoxSize / 2;
                ctrlBoxPos[1].Left = _left.X + rectangle.Width / 2 - ctrlBoxSize / 2;
                ctrlBoxPos[6].Left = _left.X + rectangle.Width / 2 - ctrlBoxSize / 2;
                ctrlBoxPos[2].Left = _left.X + rectangle.Width - ctrlBoxSize / 2;
                ctrlBoxPos[4].Left = _left.X + rectangle.Width - ctrlBoxSize / 2;
                ctrlBoxPos[7].Left = _left.X + rectangle.Width - ctrlBoxSize / 2;
                for (int i = 0; i < ctrlBoxPos.Length; i++)
                {
                    ctrlBox[i].Margin = ctrlBoxPos[i];
                    ctrlBox[i].Visibility = Visibility.Visible;
                }

                Canvas.SetLeft(lineCenter, _left.X + rectangle.Width / 2 - 2.5);
                Canvas.SetTop(lineCenter, _left.Y);
                lineCenter.Height = rectangle.Height;

                Canvas.SetLeft(lineCenter2, _left.X + rectangle.Width / 2 - 2.5);
                Canvas.SetTop(lineCenter2, _left.Y);
                lineCenter2.Height = rectangle.Height;
            }
            else
            {
                foreach (Rectangle r in ctrlBox)
                {
                    r.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Hover sets the matching resize cursor. MaskCanvas_MouseMove (when not dragging) and
        /// Window_MouseLeave clear it.
        /// </summary>
        private void CtrlBoxNW_MouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            Mouse.OverrideCursor = Cursors.SizeNWSE;
        }
        private void CtrlBoxN_MouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            Mouse.OverrideCursor = Cursors.SizeNS;
        }
        private void CtrlBoxW_MouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            Mouse.OverrideCursor = Cursors.SizeWE;
        }
        private void CtrlBoxSW_MouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            Mouse.OverrideCursor = Cursors.SizeNESW;
        }

        /// <summary>
        /// Each handle press snapshots the rectangle, sets selectedRectangle to its index so
        /// MaskCanvas_MouseMove picks the matching edge logic, and captures on MaskCanvas so the
        /// drag continues past the handle.
        /// </summary>
        private void CtrlBox0_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            UpdateMaskPos(e.GetPosition(MaskCanvas).X, e.GetPosition(MaskCanvas).Y);

            selectedRectangle = 0;
            MaskCanvas.CaptureMouse();
        }
        private void CtrlBox1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            UpdateMaskPos(e.GetPosition(MaskCanvas).X, e.GetPosition(MaskCanvas).Y);

            selectedRectangle = 1;
            MaskCanvas.CaptureMouse();
        }
        private void CtrlBox2_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            UpdateMaskPos(e.GetPosition(MaskCanvas).X, e.GetPosition(MaskCanvas).Y);
            selectedRectangle = 2;
            MaskCanvas.CaptureMouse();
        }
        private void CtrlBox3_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            UpdateMaskPos(e.GetPosition(MaskCanvas).X, e.GetPosition(MaskCanvas).Y);
            selectedRectangle = 3;
            MaskCanvas.CaptureMouse();
        }
        private void CtrlBox4_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            UpdateMaskPos(e.GetPosition(MaskCanvas).X, e.GetPosition(MaskCanvas).Y);
            selectedRectangle = 4;
            MaskCanvas.CaptureMouse();
        }
        private void CtrlBox5_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            UpdateMaskPos(e.GetPosition(MaskCanvas).X, e.GetPosition(MaskCanvas).Y);
            selectedRectangle = 5;
            MaskCanvas.CaptureMouse();
        }
        private void CtrlBox6_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            UpdateMaskPos(e.GetPosition(MaskCanvas).X, e.GetPosition(MaskCanvas).Y);
            selectedRectangle = 6;
            MaskCanvas.CaptureMouse();
        }
        private void CtrlBox7_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            UpdateMaskPos(e.GetPosition(MaskCanvas).X, e.GetPosition(MaskCanvas).Y);
            selectedRectangle = 7;
            MaskCanvas.CaptureMouse();
        }
        

        #endregion
        #region InkCanvasWindow

        /// <summary>
        /// Drops any cursor override so it does not stay when the pointer leaves mid-hover.
        /// </summary>
        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// True while MarkCanvas holds any child element or uncollected stroke. Previews are
        /// removed on release and strokes are cleared after AddPen, so this mostly reflects work in
        /// progress.
        /// </summary>
        public bool HasDraw
        {
            get
            {
                if (MarkCanvas.Children.Count == 0 && MarkCanvas.Strokes.Count == 0)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Both ink dimensions follow the value, and the new width applies to shapes started after
        /// this and to SetThickness.
        /// </summary>
        public double DrawLength
        {
            set
            {
                drawLength = value;
                MarkCanvas.DefaultDrawingAttributes.Width = drawLength;
                if (ObjMode == (int)DrawingMode.Pen2)  //highlighter
                    MarkCanvas.DefaultDrawingAttributes.Height = drawLength;
                else
                    MarkCanvas.DefaultDrawingAttributes.Height = drawLength;
            }
            get { return drawLength; }
        }

        /// <summary>
        /// Leaving polygon mode sends the pending polygon. Leaving perspective mode hides the quad
        /// and reports LeavePerspective(false, true, null), so that delegate must be set. Only 11
        /// and 12 collect ink and only -3 and -2 erase; every other mode disables InkCanvas editing
        /// so the mouse handlers here draw instead. Modes 0 and 101 raise MaskCanvas so the crop
        /// rectangle and perspective handles get the mouse; the other modes raise MarkCanvas.
        /// </summary>
        public int ObjMode
        {
            set
            {
                if (objMode == 4 && value != 4)
                    FinishPolygon();
                if (objMode == 101 && value != 101)
                {
                    IsPerspectiveShow = false;
                    LeavePerspective(false, true, null);
                }

                objMode = value;
                selectCenter.Visibility = Visibility.Hidden;

                switch (value)
                {
                    default:
                        MarkCanvas.EditingMode = InkCanvasEditingMode.None;
                        break;
                    case -4:
                        MarkCanvas.EditingMode = InkCanvasEditingMode.None;
                        break;
                    case -3:
                        MarkCanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
                        break;
                    case -2:
                        MarkCanvas.EditingMode = InkCanvasEditingMode.EraseByStroke;
                        break;
                    case -1:
                        MarkCanvas.EditingMode = InkCanvasEditingMode.None;
                        break;
                    case 11:
                        MarkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                        MarkCanvas.DefaultDrawingAttributes.StylusTip = System.Windows.Ink.StylusTip.Ellipse;
                        MarkCanvas.DefaultDrawingAttributes.IsHighlighter = false;
                        MarkCanvas.DefaultDrawingAttributes.Height = MarkCanvas.DefaultDrawingAttributes.Width;
                        break;
                    case 12:
                        MarkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                        MarkCanvas.DefaultDrawingAttributes.StylusTip = System.Windows.Ink.StylusTip.Ellipse;
                        MarkCanvas.DefaultDrawingAttributes.IsHighlighter = true;
                        MarkCanvas.DefaultDrawingAttributes.Height = MarkCanvas.DefaultDrawingAttributes.Width;
                        break;
                    case 101:
                        MarkCanvas.EditingMode = InkCanvasEditingMode.None;
                        break;
                }
                if (objMode == 0 || objMode == 101)
                {
                    Panel.SetZIndex(MarkCanvas, -1);
                    Panel.SetZIndex(MaskCanvas, 0);
                }
                else
                {
                    Panel.SetZIndex(MarkCanvas, 0);
                    Panel.SetZIndex(MaskCanvas, -1);
                }
            }
            get { return objMode; }
        }

        /// <summary>
        /// Maps 0..1 onto 0..255 with truncation, so 0.5 gives 127.
        /// </summary>
        public byte DrawOpacity
        {
            get
            {
                return (byte)(drawOpacity * byte.MaxValue);
            }
        }

        /// <summary>
        /// Packs red, green and blue into one int as R + G*256 + B*65536, the Win32 COLORREF
        /// layout, and drops alpha. For example, pure blue gives 16711680.
        /// </summary>
        public int Color1
        {
            get
            {
                int ret;
                ret = drawSolidBrush.Color.R;
                ret += drawSolidBrush.Color.G * 256;
                ret += drawSolidBrush.Color.B * 256 * 256;

                return ret;
            }
        }
        public int Color2
        {
            get
            {
                int ret;
                ret = drawSolidBrush2.Color.R;
                ret += drawSolidBrush2.Color.G * 256;
                ret += drawSolidBrush2.Color.B * 256 * 256;

                return ret;
            }

        }
        public Color ColorTemp
        {
            get
            {
                return colorTemp2;
            }
        }
        /// <summary>
        /// Also recolours ink for the pen and highlighter modes.
        /// </summary>
        public Color BrushColor1
        {
            get
            {
                return drawSolidBrush.Color;
            }
            set
            {
                drawSolidBrush.Color = value;
                MarkCanvas.DefaultDrawingAttributes.Color = value;
            }
        }
        /// <summary>
        /// A transparent choice does not overwrite colorTemp2, so ColorTemp keeps the last visible
        /// secondary colour.
        /// </summary>
        public Color BrushColor2
        {
            get
            {
                return drawSolidBrush2.Color;
            }
            set
            {
                drawSolidBrush2.Color = value;
                if (value.A != 0)
                    colorTemp2 = value;
            }
        }

        /// <summary>
        /// Records the press point and, depending on the mode, starts a preview shape at it.
        /// Capture is taken afterwards in every mode, except when text mode returns early, so
        /// MouseMove and MouseUp receive the drag.
        /// </summary>
        private void MarkCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            pointDiff.X = e.GetPosition(MarkCanvas).X;
            pointDiff.Y = e.GetPosition(MarkCanvas).Y;

            switch (objMode)
            {
                // Pan: shows the overview map and snapshots the current offset.
                case -4:
                    (this.Resources["mapShow"] as Storyboard).Begin();
                    pShiftTemp = shift;

                    Mouse.OverrideCursor = Cursors.ScrollAll;
                    break;

                // Select: asks LightDXDLL for a drawing at the press point in device pixels. The
                // move cursor is shown only when UpdateSelection finds a non-empty selection, and
                // in that case tempPoint becomes its centre.
                case -1:
                    LightDXDLL.AD_ANNOTATE_SetSelectedDrawRect(hldxPtr, pointDiff.X * sDPI_x, pointDiff.Y * sDPI_y);
                    if (UpdateSelection())
                        Mouse.OverrideCursor = Cursors.SizeAll;
                    break;

                // The line preview is two points inside a stretched Polyline placed at the press
                // point. MouseMove rearranges the points so the Polyline's box spans the drag.
                case 1:
                    protoLine = new Polyline();
                    protoLine.StrokeThickness = DrawLength;
                    protoLine.Stroke = drawSolidBrush.CloneCurrentValue();
                    protoLine.Opacity = drawOpacity;
                    protoLine.StrokeStartLineCap = PenLineCap.Round;
                    protoLine.StrokeEndLineCap = PenLineCap.Round;
                    protoLine.Stretch = System.Windows.Media.Stretch.Fill;
                    tempPoint = pointDiff.TopLeft;
                    protoLine.Points.Add(new Point(0, 0));
                    protoLine.Points.Add(new Point(0, 0));

                    MarkCanvas.Children.Add(protoLine);
                    InkCanvas.SetTop(protoLine, pointDiff.Y);
                    InkCanvas.SetLeft(protoLine, pointDiff.X);

                    break;

                // With hasStroke off the outline has zero thickness. Rectangles get a fill only
                // when isFill is set, while ellipses and triangles always take the secondary
                // brush. Cloned brushes keep the preview unaffected by later colour changes.
                case 2:
                    protoRect = new Rectangle();
                    protoRect.StrokeThickness = hasStroke ? DrawLength : 0;
                    protoRect.Stroke = drawSolidBrush.CloneCurrentValue();
                    if (isFill)
                        protoRect.Fill = drawSolidBrush2.CloneCurrentValue();
                    protoRect.Opacity = drawOpacity;

                    MarkCanvas.Children.Add(protoRect);
                    InkCanvas.SetTop(protoRect, pointDiff.Y);
                    InkCanvas.SetLeft(protoRect, pointDiff.X);
                    break;

                case 3:
                    protoEllipse = new Ellipse();
                    protoEllipse.StrokeThickness = hasStroke ? DrawLength : 0;
                    protoEllipse.Stroke = drawSolidBrush.CloneCurrentValue();
                    protoEllipse.Fill = drawSolidBrush2.CloneCurrentValue();
                    protoEllipse.Opacity = drawOpacity;

                    MarkCanvas.Children.Add(protoEllipse);
                    InkCanvas.SetTop(protoEllipse, pointDiff.Y);
                    InkCanvas.SetLeft(protoEllipse, pointDiff.X);
                    break;

                // A new polygon starts when none exists or the previous one has its Fill set. The
                // preview polyline stores vertices relative to the first press (tempPoint) and
                // uses black when the primary colour is fully transparent, so it stays visible.
                case 4:
                    if (protoPolygon == null || protoPolygon.Fill != null)
                    {
                        protoPolygon = new Polygon();
                        protoLine = new Polyline();
                        protoLine.StrokeThickness = DrawLength;
                        protoLine.StrokeLineJoin = PenLineJoin.Round;
                        if (drawSolidBrush.Color.A == 0)
                            protoLine.Stroke = System.Windows.Media.Brushes.Black;
                        else
                            protoLine.Stroke = drawSolidBrush;

                        tempPoint = pointDiff.TopLeft;
                        protoLine.Points.Add(new Point(0, 0));
                        protoLine.Points.Add(new Point(0, 0));

                        MarkCanvas.Children.Add(protoLine);
                        InkCanvas.SetTop(protoLine, pointDiff.Y);
                        InkCanvas.SetLeft(protoLine, pointDiff.X);
                    }
                    else
                    {
                        // Later presses add a vertex, unless the press lands within 10 units on
                        // both axes of the first vertex, which closes the polygon. For example, a
                        // first press at (100, 100) and a press at (105, 96) gives (5, -4), which
                        // finishes it.
                        diffWidth = e.GetPosition(MarkCanvas).X - tempPoint.X;
                        diffHeight = e.GetPosition(MarkCanvas).Y - tempPoint.Y;
                        if (Math.Abs(diffWidth) < 10 && Math.Abs(diffHeight) < 10)
                        {
                            FinishPolygon();
                        }
                        else
                            protoLine.Points.Add(new Point(diffWidth, diffHeight));
                    }
                    break;

                case 5:
                    protoTriangle = new Polygon();
                    protoTriangle.StrokeThickness = hasStroke ? DrawLength : 0;
                    protoTriangle.Stroke = drawSolidBrush.CloneCurrentValue();
                    protoTriangle.Fill = drawSolidBrush2.CloneCurrentValue();
                    protoTriangle.Opacity = drawOpacity;
                    protoTriangle.Stretch = System.Windows.Media.Stretch.Fill;

                    MarkCanvas.Children.Add(protoTriangle);
                    protoTriangle.Points.Add(new Point(0.5, 0));
                    protoTriangle.Points.Add(new Point(1, 1));
                    protoTriangle.Points.Add(new Point(0, 1));

                    InkCanvas.SetTop(protoTriangle, pointDiff.Y);
                    InkCanvas.SetLeft(protoTriangle, pointDiff.X);
                    break;

                case 10:
                    // No text means nothing is placed and the mouse is not captured.
                    if (textString == string.Empty)
                        return;

                    protoTextBlock = new TextBlock();
                    protoTextBlock.FontFamily = this.textBlockPrototype.FontFamily;
                    protoTextBlock.FontStyle = this.textBlockPrototype.FontStyle;
                    protoTextBlock.FontWeight = this.textBlockPrototype.FontWeight;
                    protoTextBlock.Text = textString;
                    protoTextBlock.Background = drawSolidBrush2.CloneCurrentValue();
                    protoTextBlock.Foreground = drawSolidBrush.CloneCurrentValue();
                    protoTextBlock.Padding = new Thickness(5);

                    MarkCanvas.Children.Add(protoTextBlock);
                    InkCanvas.SetTop(protoTextBlock, pointDiff.Y);
                    InkCanvas.SetLeft(protoTextBlock, pointDiff.X);
                    break;

                // Image mode: a borderless rectangle painted with a copy of imageBrushPrototype
                // and sized by the drag.
                case 9:
                    protoRect = new Rectangle();
                    protoRect.StrokeThickness = 0;
                    protoRect.Fill = imageBrushPrototype.CloneCurrentValue();

                    protoRect.Opacity = drawOpacity;

                    MarkCanvas.Children.Add(protoRect);
                    InkCanvas.SetTop(protoRect, pointDiff.Y);
                    InkCanvas.SetLeft(protoRect, pointDiff.X);
                    break;
            }
            MarkCanvas.CaptureMouse();

            e.Handled = true;
        }
        /// <summary>
        /// Deltas are measured from the press point; the line and polygon cases measure from
        /// tempPoint instead, which holds the same origin.
        /// </summary>
        private void MarkCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (MarkCanvas.IsMouseCaptured)
            {
                diffWidth = e.GetPosition(MarkCanvas).X - pointDiff.X;
                diffHeight = e.GetPosition(MarkCanvas).Y - pointDiff.Y;

                switch (objMode)
                {
                    // The new offset is the press-time offset plus the drag, clamped exactly as in
                    // UpdateSize.
                    case -4://pan
                        double shiftX, shiftY;
                        shiftX = (opRect.Width > this.Width) ? ((opRect.Width - this.Width) / 2) : 0;
                        shiftY = (opRect.Height > this.Height) ? ((opRect.Height - this.Height) / 2) : 0;

                        if (Scaling != 1 || fitMode == 2)  // 可拖放
                        {
                            shift.X = pShiftTemp.X + diffWidth;
                            shift.Y = pShiftTemp.Y + diffHeight;

                            if (shift.X < -shiftX)
                                shift.X = -shiftX;
                            if (shift.X > shiftX)
                                shift.X = shiftX;
                            if (shift.Y < -shiftY)
                                shift.Y = -shiftY;
                            if (shift.Y > shiftY)
                                shift.Y = shiftY;

                            LightDXDLL.AD_ANNOTATE_SetShift(hldxPtr, shift.X * sDPI_x, shift.Y * sDPI_y);
                        }
                        else
                        {
                            shift.X = 0;
                            shift.Y = 0;
                        }

                        // The overview map keeps its height and takes the source aspect ratio. The
                        // view rectangle shows the visible fraction: an 800-wide window over a
                        // 1600-wide canvas with a 200-wide map gives a 100-wide view. Its left
                        // edge is (shiftX - shift.X) / opRect.Width * map width, so shift.X = 400
                        // gives 0 and -400 gives 100.
                        canvasMap.Width = canvasMap.Height * srcRect.Width / (srcRect.Height == 0 ? 1 : srcRect.Height);
                        rectView.Width = (opRect.Width == 0 || this.Width >= opRect.Width) ?
                            canvasMap.Width : ((this.Width / opRect.Width) * canvasMap.Width);
                        rectView.Height = (opRect.Height == 0 || this.Height >= opRect.Height) ?
                            canvasMap.Height : ((this.Height / opRect.Height) * canvasMap.Height);
                        Canvas.SetLeft(rectView, (opRect.Width == 0) ? 0 : ((-shift.X + shiftX) / opRect.Width * canvasMap.Width));
                        Canvas.SetTop(rectView, (opRect.Height == 0) ? 0 : ((-shift.Y + shiftY) / opRect.Height * canvasMap.Height));

                        #region Update Mask
                        // The crop rectangle follows the pan using the stored ratio and the same
                        // mapping as UpdateSize. The break inside the full-image case leaves the
                        // whole switch.
                        if (rectangle.Width > 0 && rectangle.Height > 0)
                        {
                            double border = rectangle.StrokeThickness;

                            Canvas.SetLeft(rectangle, MaskRect.Left * MaskCanvas.Width + shift.X - border);
                            Canvas.SetTop(rectangle, MaskRect.Top * MaskCanvas.Height + shift.Y - border);

                            if (MaskRect.Width == 1 && MaskRect.Height == 1)
                            {
                                rectangle.Width = 0;
                                rectangle.Height = 0;
                                break;
                            }
                            rectangle.Width = MaskRect.Width * MaskCanvas.Width + 2 * border;
                            rectangle.Height = MaskRect.Height * MaskCanvas.Height + 2 * border;
                        }
                        #endregion

                        break;

                    case -1://move selection
                        // tempPoint holds the selection centre in device pixels from
                        // UpdateSelection, and (0, 0) is treated as no selection. The centre plus
                        // the drag goes to both LightDXDLL and the on-screen marker.
                        if (tempPoint.X == 0 && tempPoint.Y == 0)
                            break;

                        LightDXDLL.AD_ANNOTATE_MoveSelectedDrawRect(hldxPtr, tempPoint.X + diffWidth, tempPoint.Y + diffHeight);
                        MoveSelection(tempPoint.X + diffWidth, tempPoint.Y + diffHeight);
                        break;

                    case 1:
                        diffWidth = e.GetPosition(MarkCanvas).X - tempPoint.X;
                        diffHeight = e.GetPosition(MarkCanvas).Y - tempPoint.Y;

                        // Stretch.Fill requires the points to span a box that starts at the
                        // origin, so each quadrant gets its own point order, and dragging left or
                        // up moves the preview's origin to the pointer. For example, a press at
                        // (100, 100) and the pointer at (60, 130) give points (0, 30) and (40, 0)
                        // with the left edge at 60.
                        if (diffWidth < 0 && diffHeight < 0)
                        {
                            protoLine.Points[0] = new Point(0, 0);
                            protoLine.Points[1] = new Point(-diffWidth, -diffHeight);
                            InkCanvas.SetLeft(protoLine, e.GetPosition(MarkCanvas).X);
                            InkCanvas.SetTop(protoLine, e.GetPosition(MarkCanvas).Y);
                        }
                        else if (diffWidth < 0)
                        {
                            protoLine.Points[0] = new Point(0, diffHeight);
                            protoLine.Points[1] = new Point(-diffWidth, 0);
                            InkCanvas.SetLeft(protoLine, e.GetPosition(MarkCanvas).X);
                        }
                        else if (diffHeight < 0)
                        {
                            protoLine.Points[0] = new Point(0, -diffHeight);
                            protoLine.Points[1] = new Point(diffWidth, 0);
                            InkCanvas.SetTop(protoLine, e.GetPosition(MarkCanvas).Y);
                        }
                        else
                        {
                            protoLine.Points[0] = new Point(0, 0);
                            protoLine.Points[1] = new Point(diffWidth, diffHeight);
                        }

                        break;

                    // Negative drags move the origin to the pointer. The corner radius is half the
                    // stroke width.
                    case 2:
                        if (diffHeight < 0) InkCanvas.SetTop(protoRect, e.GetPosition(MarkCanvas).Y);
                        if (diffWidth < 0) InkCanvas.SetLeft(protoRect, e.GetPosition(MarkCanvas).X);
                        protoRect.Height = Math.Abs(diffHeight);
                        protoRect.Width = Math.Abs(diffWidth);
                        protoRect.RadiusX = DrawLength / 2;
                        protoRect.RadiusY = DrawLength / 2;
                        break;

                    case 3:
                        if (diffHeight < 0) InkCanvas.SetTop(protoEllipse, e.GetPosition(MarkCanvas).Y);
                        if (diffWidth < 0) InkCanvas.SetLeft(protoEllipse, e.GetPosition(MarkCanvas).X);
                        protoEllipse.Height = Math.Abs(diffHeight);
                        protoEllipse.Width = Math.Abs(diffWidth);
                        break;

                    case 4:
                        // The last vertex follows the pointer as a rubber band, relative to the
                        // polygon origin.
                        protoLine.Points[protoLine.Points.Count - 1] =
                            new Point(e.GetPosition(MarkCanvas).X - tempPoint.X, e.GetPosition(MarkCanvas).Y - tempPoint.Y);
                        break;

                    case 5:
                        if (diffHeight < 0) InkCanvas.SetTop(protoTriangle, e.GetPosition(MarkCanvas).Y);
                        if (diffWidth < 0) InkCanvas.SetLeft(protoTriangle, e.GetPosition(MarkCanvas).X);
                        protoTriangle.Height = Math.Abs(diffHeight);
                        protoTriangle.Width = Math.Abs(diffWidth);
                        protoTriangle.StrokeLineJoin = PenLineJoin.Round;
                        break;

                    case 10:
                        if (diffHeight < 0)
                            InkCanvas.SetTop(protoTextBlock, e.GetPosition(MarkCanvas).Y);
                        if (diffWidth < 0)
                            InkCanvas.SetLeft(protoTextBlock, e.GetPosition(MarkCanvas).X);
                        // Drag height sets the font size, with 1 when there is no vertical drag.
                        // Horizontal drag only moves the origin.
                        protoTextBlock.FontSize = Math.Abs(diffHeight == 0 ? 1 : diffHeight);
                        break;

                    case 9:
                        if (diffHeight < 0) InkCanvas.SetTop(protoRect, e.GetPosition(MarkCanvas).Y);
                        if (diffWidth < 0) InkCanvas.SetLeft(protoRect, e.GetPosition(MarkCanvas).X);
                        protoRect.Height = Math.Abs(diffHeight);
                        protoRect.Width = Math.Abs(diffWidth);
                        break;
                }
            }
        }

        /// <summary>
        /// Releasing turns the preview into a LightDXDLL drawing. The drag box is normalised so its
        /// origin is the top-left corner, scaled to device pixels, and sent after the brush
        /// attributes and pen thickness; the preview is then removed.
        /// </summary>
        private void MarkCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (MarkCanvas.IsMouseCaptured)
            {
                MarkCanvas.ReleaseMouseCapture();
                switch (objMode)
                {
                    // Pan finished: hides the overview map and restores the cursor.
                    case -4://pan
                        (this.Resources["mapHide"] as Storyboard).Begin();
                        Mouse.OverrideCursor = null;
                        break;

                    case -1://move selection
                        Mouse.OverrideCursor = null;
                        break;

                    case 1:
                        // Dragging up or left puts the box origin at press point plus delta, so
                        // its width and height stay positive.
                        Rect rLine = new Rect(pointDiff.Left, pointDiff.Top, Math.Abs(diffWidth), Math.Abs(diffHeight));
                        if (diffWidth < 0) rLine.X = pointDiff.Left + diffWidth;
                        if (diffHeight < 0) rLine.Y = pointDiff.Top + diffHeight;

                        LightDXDLL.AD_ANNOTATE_SetBrushAttributes(hldxPtr, 0, 0, Color1, DrawOpacity, 0, 0, 0, 0, null);
                        SetThickness();
                        rLine.Scale(sDPI_x, sDPI_y);
                        // Points[0].Y > 0 only when exactly one delta was negative, meaning the
                        // line runs from bottom-left to top-right. Its ends are then passed as
                        // top-right and bottom-left; otherwise they are passed as top-left and
                        // bottom-right.
                        if (rotate % 2 == 0)
                        {
                            Point p = protoLine.Points[0];
                            if (p.Y > 0)
                                LightDXDLL.AD_ANNOTATE_AddDrawRect(
                                    hldxPtr, rLine.Right, rLine.Top, rLine.Left, rLine.Bottom, 17, Color1);
                            else
                                LightDXDLL.AD_ANNOTATE_AddDrawRect(
                                    hldxPtr, rLine.Left, rLine.Top, rLine.Right, rLine.Bottom, 17, Color1);
                        }
                        else
                        {
                            Point p = protoLine.Points[0];
                            if (p.Y > 0)
                                LightDXDLL.AD_ANNOTATE_AddDrawRect(
                                    hldxPtr, rLine.Right, rLine.Top, rLine.Left, rLine.Bottom, 17, Color1);
                            else
                                LightDXDLL.AD_ANNOTATE_AddDrawRect(
                                    hldxPtr, rLine.Left, rLine.Top, rLine.Right, rLine.Bottom, 17, Color1);
                        }

                        MarkCanvas.Children.Remove(protoLine);
                        break;

                    case 2:
                        // With neither fill nor outline nothing is sent, but the preview is still
                        // removed. Attribute slot 1 carries the fill colour, with opacity 0 when
                        // unfilled, and the shape code passed depends on hasStroke.
                        if (isFill || hasStroke)
                        {
                            Rect rRect = new Rect(pointDiff.Left, pointDiff.Top, Math.Abs(diffWidth), Math.Abs(diffHeight));
                            if (diffWidth < 0) rRect.X = pointDiff.Left + diffWidth;
                            if (diffHeight < 0) rRect.Y = pointDiff.Top + diffHeight;

                            LightDXDLL.AD_ANNOTATE_SetBrushAttributes(hldxPtr, 0, 0, Color1, DrawOpacity, 0, 0, 0, 0, null);
                            LightDXDLL.AD_ANNOTATE_SetBrushAttributes(hldxPtr, 1, 0, Color2, isFill ? DrawOpacity : 0, 0, 0, 0, 0, null);
                            SetThickness();
                            rRect.Scale(sDPI_x, sDPI_y);
                            LightDXDLL.AD_ANNOTATE_AddDrawRect(
                                hldxPtr, rRect.Left, rRect.Top, rRect.Right, rRect.Bottom, hasStroke ? 501 : 1, Color1);
                        }

                        MarkCanvas.Children.Remove(protoRect);
                        break;

                    case 3:
                        if (isFill || hasStroke)
                        {
                            Rect rEllipse = new Rect(pointDiff.Left, pointDiff.Top, Math.Abs(diffWidth), Math.Abs(diffHeight));
                            if (diffWidth < 0) rEllipse.X = pointDiff.Left + diffWidth;
                            if (diffHeight < 0) rEllipse.Y = pointDiff.Top + diffHeight;

                            LightDXDLL.AD_ANNOTATE_SetBrushAttributes(hldxPtr, 0, 0, Color1, DrawOpacity, 0, 0, 0, 0, null);
                            LightDXDLL.AD_ANNOTATE_SetBrushAttributes(hldxPtr, 1, 0, Color2, isFill ? DrawOpacity : 0, 0, 0, 0, 0, null);
                            SetThickness();
                            rEllipse.Scale(sDPI_x, sDPI_y);
                            LightDXDLL.AD_ANNOTATE_AddDrawRect(
                                hldxPtr, rEllipse.Left, rEllipse.Top,
                                rEllipse.Right, rEllipse.Bottom, hasStroke ? 503 : 3, Color1);
                        }
                        MarkCanvas.Children.Remove(protoEllipse);
                        break;

                    case 4:
                        // More than two points are required because the first press creates two
                        // coincident points, which would otherwise close the polygon at once.
                        // Releasing within 10 units of the previous vertex (a second click in the
                        // same spot) finishes it.
                        if (protoLine.Points.Count > 2)
                        {
                            diffWidth = protoLine.Points[protoLine.Points.Count - 1].X -
                                        protoLine.Points[protoLine.Points.Count - 2].X;
                            diffHeight = protoLine.Points[protoLine.Points.Count - 1].Y -
                                        protoLine.Points[protoLine.Points.Count - 2].Y;
                            if (Math.Abs(diffHeight) < 10 && Math.Abs(diffWidth) < 10)
                            {
                                FinishPolygon();
                            }
                        }
                        break;

                    case 5:
                        if (isFill || hasStroke)
                        {
                            Rect rTriangle = new Rect(pointDiff.Left, pointDiff.Top, Math.Abs(diffWidth), Math.Abs(diffHeight));
                            if (diffWidth < 0) rTriangle.X = pointDiff.Left + diffWidth;
                            if (diffHeight < 0) rTriangle.Y = pointDiff.Top + diffHeight;

                            LightDXDLL.AD_ANNOTATE_SetBrushAttributes(hldxPtr, 0, 0, Color1, DrawOpacity, 0, 0, 0, 0, null);
                            LightDXDLL.AD_ANNOTATE_SetBrushAttributes(hldxPtr, 1, 0, Color2, isFill ? DrawOpacity : 0, 0, 0, 0, 0, null);
                            SetThickness();
                            rTriangle.Scale(sDPI_x, sDPI_y);
                            LightDXDLL.AD_ANNOTATE_AddDrawRect(
                                hldxPtr, rTriangle.Left, rTriangle.Top, rTriangle.Right, rTriangle.Bottom, hasStroke ? 508 : 8, Color1);
                        }

                        MarkCanvas.Children.Remove(protoTriangle);
                        break;

                    case 10:
                        // The text box comes from the preview's position and measured size. The
                        // font size is truncated to an int, both brush slots use the primary
                        // colour with its alpha as opacity, and pen thickness is 1.
                        Rect rText = new Rect(InkCanvas.GetLeft(protoTextBlock),
                                              InkCanvas.GetTop(protoTextBlock),
                                              protoTextBlock.ActualWidth,
                                              protoTextBlock.ActualHeight);
                        rText.Scale(sDPI_x, sDPI_y);

                        LightDXDLL.AD_ANNOTATE_SetMarkTextLogfont(hldxPtr, "", (int)protoTextBlock.FontSize, 0, 0, 0, 1, 0, 0);
                        LightDXDLL.AD_ANNOTATE_SetDrawTextW(hldxPtr, textString);

                        LightDXDLL.AD_ANNOTATE_SetBrushAttributes(hldxPtr, 0, 0, Color1, BrushColor1.A, 0, 0, 0, 0, null);
                        LightDXDLL.AD_ANNOTATE_SetBrushAttributes(hldxPtr, 1, 0, Color1, BrushColor1.A, 0, 0, 0, 0, null);
                        LightDXDLL.AD_ANNOTATE_SetPenThickness(hldxPtr, 1);
                        LightDXDLL.AD_ANNOTATE_AddDrawRect(hldxPtr, rText.Left, rText.Top, rText.Right, rText.Bottom, 506, Color1);
                        MarkCanvas.Children.Remove(protoTextBlock);
                        break;
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Each collected stroke is sent and cleared at once, so Strokes[0] in AddPen is always the
        /// one just drawn.
        /// </summary>
        private void MarkCanvas_StrokeCollected(object sender, System.Windows.Controls.InkCanvasStrokeCollectedEventArgs e)
        {
            AddPen();
        }

        #endregion
        #region InkCanvasSelect

        /// <summary>
        /// Re-reads the selection so tempPoint is its current centre, then records the press. The
        /// drag moves the drawing by the delta from here.
        /// </summary>
        private void selectBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            selectBorder.CaptureMouse();
            pointDiff.X = e.GetPosition(MarkCanvas).X;
            pointDiff.Y = e.GetPosition(MarkCanvas).Y;
            UpdateSelection();

            Mouse.OverrideCursor = Cursors.SizeAll;
            e.Handled = true;
        }

        private void selectBorder_MouseMove(object sender, MouseEventArgs e)
        {
            if (selectBorder.IsMouseCaptured)
            {
                diffWidth = e.GetPosition(MarkCanvas).X - pointDiff.X;
                diffHeight = e.GetPosition(MarkCanvas).Y - pointDiff.Y;

                LightDXDLL.AD_ANNOTATE_MoveSelectedDrawRect(hldxPtr, tempPoint.X + diffWidth, tempPoint.Y + diffHeight);
                MoveSelection(tempPoint.X + diffWidth, tempPoint.Y + diffHeight);

                e.Handled = true;
            }
        }

        private void selectBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (selectBorder.IsMouseCaptured)
            {
                selectBorder.ReleaseMouseCapture();
                Mouse.OverrideCursor = null;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Pressing flattens the button's shadow; the Effect must be a DropShadowEffect. Deletion
        /// happens only if the release lands on the button.
        /// </summary>
        private void btnDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            btnDelete.CaptureMouse();

            ((btnDelete.Effect) as DropShadowEffect).ShadowDepth = 0;
            e.Handled = true;
        }

        private void btnDelete_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (btnDelete.IsMouseCaptured)
            {
                btnDelete.ReleaseMouseCapture();
                if (btnDelete.IsMouseOver)
                {
                    ((btnDelete.Effect) as DropShadowEffect).ShadowDepth = 2;
                    LightDXDLL.AD_ANNOTATE_DeleteSelectedDrawRect(hldxPtr);
                    selectCenter.Visibility = Visibility.Hidden;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Reads the selected drawing's bounds in device pixels. Only a box with both width and
        /// height zero counts as no selection. The centre is stored in tempPoint; for example,
        /// (100, 50)-(300, 150) gives (200, 100). The border size is converted to WPF units and
        /// padded by DrawLength: a 200-pixel width at DPI factor 1.25 with DrawLength 3 gives 163.
        /// </summary>
        public bool UpdateSelection()
        {
            int x1, y1, x2, y2;
            LightDXDLL.AD_ANNOTATE_GetRectSelectedDrawRectangle(hldxPtr, out x1, out y1, out x2, out y2);
            if (x2 - x1 == 0 && y2 - y1 == 0)
            {
                selectCenter.Visibility = Visibility.Hidden;
                return false;
            }

            tempPoint.X = ((double)x2 - x1) / 2.0 + x1;
            tempPoint.Y = ((double)y2 - y1) / 2.0 + y1;

            selectCenter.Visibility = Visibility.Visible;
            selectBorder.Width = Math.Abs(x2 - x1) / sDPI_x + DrawLength;
            selectBorder.Height = Math.Abs(y2 - y1) / sDPI_y + DrawLength;
            MoveSelection(tempPoint.X, tempPoint.Y);

            return true;
        }

        /// <summary>
        /// Takes a centre in device pixels and converts it to WPF units. It centres the marker and
        /// border on it and puts the delete button in the border's bottom-right corner.
        /// </summary>
        public void MoveSelection(double x, double y)
        {
            x /= sDPI_x;
            y /= sDPI_y;

            InkCanvas.SetLeft(selectCenter, x - selectCenter.Width / 2);
            InkCanvas.SetTop(selectCenter, y - selectCenter.Height / 2);

            InkCanvas.SetLeft(selectBorder, x - selectBorder.Width / 2);
            InkCanvas.SetTop(selectBorder, y - selectBorder.Height / 2);

            InkCanvas.SetLeft(btnDelete, x + selectBorder.Width / 2 - btnDelete.Width);
            InkCanvas.SetTop(btnDelete, y + selectBorder.Height / 2 - btnDelete.Height);
        }

        /// <summary>
        /// Takes the new border in WPF units and sends it to LightDXDLL scaled to device pixels. It
        /// lays out the marker, border and button as MoveSelection does, without the DPI division.
        /// </summary>
        public void ResizeSelection(Rect rect)
        {
            Rect realDistance = rect;
            realDistance.Scale(sDPI_x, sDPI_y);
            LightDXDLL.AD_ANNOTATE_ZoomSelectedDrawRect(hldxPtr, realDistance.Left, realDistance.Top, realDistance.Right, realDistance.Bottom);

            selectBorder.Width = rect.Width;
            selectBorder.Height = rect.Height;

            double x, y;
            x = rect.Left + rect.Width / 2;
            y = rect.Top + rect.Height / 2;
            InkCanvas.SetLeft(selectCenter, x - selectCenter.Width / 2);
            InkCanvas.SetTop(selectCenter, y - selectCenter.Height / 2);
            InkCanvas.SetLeft(selectBorder, x - selectBorder.Width / 2);
            InkCanvas.SetTop(selectBorder, y - selectBorder.Height / 2);
            InkCanvas.SetLeft(btnDelete, x + selectBorder.Width / 2 - btnDelete.Width);
            InkCanvas.SetTop(btnDelete, y + selectBorder.Height / 2 - btnDelete.Height);
        }

        /// <summary>
        /// Adds eight adorners to the element, one per location 0..7. Their Visibility is bound to
        /// the element's, so the handles appear and hide with the selection border. Window_Loaded
        /// calls this after the adorner layer exists.
        /// </summary>
        private void InitialSelectAdorner(UIElement element)
        {
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(element);
            Binding visibilityBinding = new Binding("Visibility");
            visibilityBinding.Source = element;

            for (byte i = 0; i < 8; i++)
            {
                RetangleAdorner adorner = new RetangleAdorner(element, i);
                adornerLayer.Add(adorner);

                adorner.MouseLeftButtonDown += new MouseButtonEventHandler(ad_MouseLeftButtonDown);
                adorner.MouseMove += new MouseEventHandler(ad_MouseMove);
                adorner.MouseLeftButtonUp += new MouseButtonEventHandler(ad_MouseLeftButtonUp);

                adorner.SetBinding(UIElement.VisibilityProperty, visibilityBinding);
            }
        }

        /// <summary>
        /// Snapshots the press point and the border rectangle, and captures on the pressed adorner.
        /// The cursors follow the same NW..SE index order as the crop handles.
        /// </summary>
        private void ad_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            pointDiff.Location = e.GetPosition(MarkCanvas);
            tempRect.X = InkCanvas.GetLeft(selectBorder);
            tempRect.Y = InkCanvas.GetTop(selectBorder);
            tempRect.Width = selectBorder.Width;
            tempRect.Height = selectBorder.Height;

            (sender as RetangleAdorner).CaptureMouse();
            switch ((sender as RetangleAdorner).LocationType)
            {
                case 0: Mouse.OverrideCursor = Cursors.SizeNWSE; break;
                case 1: Mouse.OverrideCursor = Cursors.SizeNS;   break;
                case 2: Mouse.OverrideCursor = Cursors.SizeNESW;   break;
                case 3: Mouse.OverrideCursor = Cursors.SizeWE; break;
                case 4: Mouse.OverrideCursor = Cursors.SizeWE; break;
                case 5: Mouse.OverrideCursor = Cursors.SizeNESW;   break;
                case 6: Mouse.OverrideCursor = Cursors.SizeNS;   break;
                case 7: Mouse.OverrideCursor = Cursors.SizeNWSE; break;
                default: Mouse.OverrideCursor = Cursors.SizeNWSE; break;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Each move rebuilds the rectangle from the snapshot plus the total delta. An edge dragged
        /// toward its opposite stops at minDiff, with the moving edge pinned so the opposite one
        /// stays put. For example, NW at width 200 dragged right by 170 leaves 30 &lt; 50, so X
        /// becomes X + 150 and the width 50.
        /// </summary>
        private void ad_MouseMove(object sender, MouseEventArgs e)
        {
            if ((sender as RetangleAdorner).IsMouseCaptured)
            {
                Point pointNow = e.GetPosition(MarkCanvas);
                Vector diff = Point.Subtract(pointNow, pointDiff.Location);
                Rect newRect = tempRect;

                switch ((sender as RetangleAdorner).LocationType)
                {
                    default: //NW
                        newRect.X = (newRect.Width - diff.X) > minDiff ? pointNow.X : newRect.X + newRect.Width - minDiff;
                        newRect.Y = (newRect.Height - diff.Y) > minDiff ? pointNow.Y : newRect.Y + newRect.Height - minDiff;
                        newRect.Width = (newRect.Width - diff.X) > minDiff ? newRect.Width - diff.X : minDiff;
                        newRect.Height = (newRect.Height - diff.Y) > minDiff ? newRect.Height - diff.Y : minDiff;
                        break;

                    case 1: //N
                        newRect.Y = (newRect.Height - diff.Y) > minDiff ? pointNow.Y : newRect.Y + newRect.Height - minDiff;
                        newRect.Height = (newRect.Height - diff.Y) > minDiff ? newRect.Height - diff.Y : minDiff;
                        break;

                    case 2: //NE
                        newRect.Y = (newRect.Height - diff.Y) > minDiff ? pointNow.Y : newRect.Y + newRect.Height - minDiff;
                        newRect.Width = (newRect.Width + diff.X) > minDiff ? newRect.Width + diff.X : minDiff;
                        newRect.Height = (newRect.Height - diff.Y) > minDiff ? newRect.Height - diff.Y : minDiff;
                        break;

                    case 3: //W
                        newRect.X = (newRect.Width - diff.X) > minDiff ? pointNow.X : newRect.X + newRect.Width - minDiff;
                        newRect.Width = (newRect.Width - diff.X) > minDiff ? newRect.Width - diff.X : minDiff;
                        break;

                    case 4: //E
                        newRect.Width = (newRect.Width + diff.X) > minDiff ? newRect.Width + diff.X : minDiff;
                        break;

                    case 5: //SW
                        newRect.X = (newRect.Width - diff.X) > minDiff ? pointNow.X : newRect.X + newRect.Width - minDiff;
                        newRect.Width = (newRect.Width - diff.X) > minDiff ? newRect.Width - diff.X : minDiff;
                        newRect.Height = (newRect.Height + diff.Y) > minDiff ? newRect.Height + diff.Y : minDiff;
                        break;

                    case 6: //S
                        newRect.Height = (newRect.Height + diff.Y) > minDiff ? newRect.Height + diff.Y : minDiff;
                        break;

                    case 7: //SE
                        newRect.Width = (newRect.Width + diff.X) > minDiff ? newRect.Width + diff.X : minDiff;
                        newRect.Height = (newRect.Height + diff.Y) > minDiff ? newRect.Height + diff.Y : minDiff;
                        break;
                }

                ResizeSelection(newRect);
            }
        }

        private void ad_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if ((sender as RetangleAdorner).IsMouseCaptured)
            {
                (sender as RetangleAdorner).ReleaseMouseCapture();
                Mouse.OverrideCursor = null;
                e.Handled = true;
            }
        }

        #endregion
        #region Perspective

        /// <summary>
        /// result says whether values hold corners. isCancel is true only when leaving through a
        /// mode change, and false for the OK and Cancel buttons.
        /// </summary>
        public delegate void PerspectiveLeave(bool result, bool isCancel, Point[] values);
        public delegate void SetRcShift(double x, double y);
        public delegate void UpdateRoi(Rect roi);
        /// <summary>
        /// Invoked without a null check by both buttons and the ObjMode setter.
        /// </summary>
        public PerspectiveLeave LeavePerspective;

        private void btnPerOK_Click(object sender, RoutedEventArgs e)
        {
            // Writing the field rather than ObjMode avoids the setter's extra LeavePerspective
            // call. It also leaves editing mode and z-order as they were.
            objMode = 0;
            IsPerspectiveShow = false;
            LeavePerspective(true, false, GetPerspectives());
        }

        private void btnPerCancel_Click(object sender, RoutedEventArgs e)
        {
            objMode = 0;
            IsPerspectiveShow = false;
            LeavePerspective(false, false, null);
        }

        /// <summary>
        /// Records where the handle started and where the press was, both in MaskCanvas units.
        /// </summary>
        private void ep_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Ellipse ep = sender as Ellipse;
            tempPoint.X = Canvas.GetLeft(ep);
            tempPoint.Y = Canvas.GetTop(ep);
            pointDiff.X = e.GetPosition(MaskCanvas).X;
            pointDiff.Y = e.GetPosition(MaskCanvas).Y;

            ep.CaptureMouse();
            e.Handled = true;
            Mouse.OverrideCursor = Cursors.SizeAll;
        }

        /// <summary>
        /// The handle's centre, 14.5 units from its top-left, is kept inside the canvas. For
        /// example, on an 800-wide canvas a computed x of 790 becomes 785.5, which puts the centre
        /// at 800.
        /// </summary>
        private void ep_MouseMove(object sender, MouseEventArgs e)
        {
            if ((sender as Ellipse).IsMouseCaptured)
            {
                Ellipse ep = sender as Ellipse;

                diffWidth = e.GetPosition(MaskCanvas).X - pointDiff.X;
                diffHeight = e.GetPosition(MaskCanvas).Y - pointDiff.Y;
                double x = tempPoint.X + diffWidth;
                double y = tempPoint.Y + diffHeight;
                if (x + 14.5 > MaskCanvas.Width)
                    x = MaskCanvas.Width - 14.5;
                else if (x + 14.5 < 0)
                    x = -14.5;
                if (y + 14.5 > MaskCanvas.Height)
                    y = MaskCanvas.Height - 14.5;
                else if (y + 14.5 < 0)
                    y = -14.5;

                Canvas.SetLeft(ep, x);
                Canvas.SetTop(ep, y);

                UpdatePolyPer();
            }
        }

        private void ep_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if ((sender as Ellipse).IsMouseCaptured)
            {
                (sender as Ellipse).ReleaseMouseCapture();
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Set-only, and it toggles only the quad outline, not the four handles.
        /// </summary>
        private bool IsPerspectiveShow
        {
            set
            {
                polyPer.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Normalises the quad by its size and undoes the display rotation, the inverse of
        /// PerspectiveLoad; for Rotate 1, (x, y) becomes (y, 1 - x). pMax ends as the smallest
        /// coordinates (starting at 1) and pMin as the largest (starting at 0).
        /// </summary>
        private Point[] GetPerspectives()
        {
            Point[] ret = new Point[4];
            for (int i = 0; i < 4; i++)
            {
                ret[i].X = polyPer.Points[i].X / polyPer.Width;
                ret[i].Y = polyPer.Points[i].Y / polyPer.Height;
            }

            Point pMax = new Point(1, 1), pMin = new Point(0, 0);
            switch (Rotate)
            {
                default:
                    for (int i = 0; i < 4; i++)
                    {
                        pMax.X = pMax.X > ret[i].X ? ret[i].X : pMax.X;
                        pMax.Y = pMax.Y > ret[i].Y ? ret[i].Y : pMax.Y;
                        pMin.X = pMin.X < ret[i].X ? ret[i].X : pMin.X;
                        pMin.Y = pMin.Y < ret[i].Y ? ret[i].Y : pMin.Y;
                    }
                    break;

                case 1:
                    for (int i = 0; i < 4; i++)
                    {
                        Point pTemp = ret[i];
                        ret[i].X = pTemp.Y;
                        ret[i].Y = 1 - pTemp.X;
                        pMax.X = pMax.X > ret[i].X ? ret[i].X : pMax.X;
                        pMax.Y = pMax.Y > ret[i].Y ? ret[i].Y : pMax.Y;
                        pMin.X = pMin.X < ret[i].X ? ret[i].X : pMin.X;
                        pMin.Y = pMin.Y < ret[i].Y ? ret[i].Y : pMin.Y;
                    }
                    break;

                case 2:
                    for (int i = 0; i < 4; i++)
                    {
                        Point pTemp = ret[i];
                        ret[i].X = 1 - pTemp.X;
                        ret[i].Y = 1 - pTemp.Y;
                        pMax.X = pMax.X > ret[i].X ? ret[i].X : pMax.X;
                        pMax.Y = pMax.Y > ret[i].Y ? ret[i].Y : pMax.Y;
                        pMin.X = pMin.X < ret[i].X ? ret[i].X : pMin.X;
                        pMin.Y = pMin.Y < ret[i].Y ? ret[i].Y : pMin.Y;
                    }
                    break;

                case 3:
                    for (int i = 0; i < 4; i++)
                    {
                        Point pTemp = ret[i];
                        ret[i].X = 1 - pTemp.Y;
                        ret[i].Y = pTemp.X;
                        pMax.X = pMax.X > ret[i].X ? ret[i].X : pMax.X;
                        pMax.Y = pMax.Y > ret[i].Y ? ret[i].Y : pMax.Y;
                        pMin.X = pMin.X < ret[i].X ? ret[i].X : pMin.X;
                        pMin.Y = pMin.Y < ret[i].Y ? ret[i].Y : pMin.Y;
                    }
                    break;
            }

            // The larger of the x and y extents. Dividing by it stretches the quad until that
            // extent is 1. The centroid is then moved back and coordinates are clamped to 0..1.
            // For example, x from 0.2 to 0.6 gives 0.4; the scaled values 0.5 and 1.5 are shifted
            // by -0.6 to -0.1 and 0.9, and -0.1 clamps to 0.
            double diff = (pMin.X - pMax.X) > (pMin.Y - pMax.Y) ? (pMin.X - pMax.X) : (pMin.Y - pMax.Y);
            if (diff == 0)  //防止划线时除0
                diff = 1;

            Point pMu = new Point(), pAfter = new Point();
            for (int i = 0; i < 4; i++)
            {
                pMu.X += ret[i].X;
                pMu.Y += ret[i].Y;
                ret[i].X = ret[i].X / diff;
                ret[i].Y = ret[i].Y / diff;
                pAfter.X += ret[i].X;
                pAfter.Y += ret[i].Y;
            }
            pMu.X /= 4;
            pMu.Y /= 4;
            pAfter.X /= 4;
            pAfter.Y /= 4;

            for (int i = 0; i < 4; i++)
            {
                ret[i].Offset(pMu.X - pAfter.X, pMu.Y - pAfter.Y);
                if (ret[i].X < 0) ret[i].X = 0;
                if (ret[i].X > 1) ret[i].X = 1;
                if (ret[i].Y < 0) ret[i].Y = 0;
                if (ret[i].Y > 1) ret[i].Y = 1;
            }
            return ret;
        }

        /// <summary>
        /// Expects at least four normalised points and rotates them into display orientation; for
        /// Rotate 1, (x, y) becomes (1 - y, x). Each handle's centre lands on ratio times canvas
        /// size plus the pan. polyPer is then sized to the canvas and rebuilt.
        /// </summary>
        private void PerspectiveLoad(Point[] location)
        {
            Point[] lTemp = new Point[4];
            lTemp[0] = location[0];
            lTemp[1] = location[1];
            lTemp[2] = location[2];
            lTemp[3] = location[3];
            switch (Rotate)
            {
                case 1:
                    for (int i = 0; i < 4; i++)
                    {
                        lTemp[i].X = 1 - location[i].Y;
                        lTemp[i].Y = location[i].X;
                    }
                    break;
                case 2:
                    for (int i = 0; i < 4; i++)
                    {
                        lTemp[i].X = 1 - location[i].X;
                        lTemp[i].Y = 1 - location[i].Y;
                    }
                    break;
                case 3:
                    for (int i = 0; i < 4; i++)
                    {
                        lTemp[i].X = location[i].Y;
                        lTemp[i].Y = 1 - location[i].X;
                    }
                    break;
            }

            //control points
            double offsetC = 14.5;
            Canvas.SetLeft(ep1, lTemp[0].X * MaskCanvas.Width + shift.X - offsetC);
            Canvas.SetTop(ep1, lTemp[0].Y * MaskCanvas.Height + shift.Y - offsetC);
            Canvas.SetLeft(ep2, lTemp[1].X * MaskCanvas.Width + shift.X - offsetC);
            Canvas.SetTop(ep2, lTemp[1].Y * MaskCanvas.Height + shift.Y - offsetC);
            Canvas.SetLeft(ep3, lTemp[2].X * MaskCanvas.Width + shift.X - offsetC);
            Canvas.SetTop(ep3, lTemp[2].Y * MaskCanvas.Height + shift.Y - offsetC);
            Canvas.SetLeft(ep4, lTemp[3].X * MaskCanvas.Width + shift.X - offsetC);
            Canvas.SetTop(ep4, lTemp[3].Y * MaskCanvas.Height + shift.Y - offsetC);

            //perspective poly
            polyPer.Width = MaskCanvas.Width;
            polyPer.Height = MaskCanvas.Height;
            UpdatePolyPer();
        }

        /// <summary>
        /// Assigns by index, so polyPer must already hold four points. Each vertex is a handle's
        /// centre.
        /// </summary>
        private void UpdatePolyPer()
        {
            double offsetC = 14.5;
            polyPer.Points[0] = new Point(Canvas.GetLeft(ep1) + offsetC, Canvas.GetTop(ep1) + offsetC);
            polyPer.Points[1] = new Point(Canvas.GetLeft(ep2) + offsetC, Canvas.GetTop(ep2) + offsetC);
            polyPer.Points[2] = new Point(Canvas.GetLeft(ep3) + offsetC, Canvas.GetTop(ep3) + offsetC);
            polyPer.Points[3] = new Point(Canvas.GetLeft(ep4) + offsetC, Canvas.GetTop(ep4) + offsetC);
        }

        /// <summary>
        /// All-zero points are replaced in the caller's own array with an inset square from 0.1 to
        /// 0.9, so the caller sees the defaults. The mode is not changed here.
        /// </summary>
        public void EnterPerspective(Point[] points)
        {
            bool empty = true;
            foreach (var pTemp in points)
            {
                if (pTemp.X != 0 || pTemp.Y != 0)
                    empty = false;
            }

            if (empty)
            {
                points[0].X = 0.1;
                points[0].Y = 0.1;
                points[1].X = 0.9;
                points[1].Y = 0.1;
                points[2].X = 0.9;
                points[2].Y = 0.9;
                points[3].X = 0.1;
                points[3].Y = 0.9;
                PerspectiveLoad(points);
            }
            else
            {
                PerspectiveLoad(points);
            }
            IsPerspectiveShow = true;
        }

        #endregion
        #region Draw Annotate

        /// <summary>
        /// Does nothing unless a polygon is being built. Setting Fill marks it finished, so the
        /// next press starts a new one. The preview polyline is removed, and the vertices are sent
        /// in device pixels between the begin and end calls when a fill or outline is wanted.
        /// </summary>
        public void FinishPolygon()
        {
            if (protoPolygon != null && protoPolygon.Fill == null)
            {
                protoPolygon.Fill = drawSolidBrush2.CloneCurrentValue();
                protoPolygon.Stroke = drawSolidBrush.CloneCurrentValue();
                protoPolygon.StrokeThickness = DrawLength;
                protoPolygon.Opacity = drawOpacity;
                protoPolygon.Stretch = System.Windows.Media.Stretch.Fill;

                double leftMin = 0;
                double topMin = 0;
                foreach (Point p in protoLine.Points)
                {
                    leftMin = p.X < leftMin ? p.X : leftMin;
                    topMin = p.Y < topMin ? p.Y : topMin;
                    p.Offset(tempPoint.X, tempPoint.Y);
                    protoPolygon.Points.Add(p);
                }

                MarkCanvas.Children.Remove(protoLine);
                if (isFill || hasStroke)
                {
                    LightDXDLL.AD_ANNOTATE_SetBrushAttributes(hldxPtr, 0, 0, Color1, DrawOpacity, 0, 0, 0, 0, null);
                    LightDXDLL.AD_ANNOTATE_SetBrushAttributes(hldxPtr, 1, 0, Color2, isFill ? DrawOpacity : 0, 0, 0, 0, 0, null);
                    SetThickness();
                    LightDXDLL.AD_ANNOTATE_BeginPolyoline(hldxPtr);
                    foreach (Point p in protoPolygon.Points)
                    {
                        LightDXDLL.AD_ANNOTATE_AddPolylineVertex(hldxPtr, (float)(p.X * sDPI_x), (float)(p.Y * sDPI_y));
                    }
                    LightDXDLL.AD_ANNOTATE_EndPolyline(hldxPtr, hasStroke ? 520 : 20);
                }
            }
        }

        /// <summary>
        /// Sends the stroke's stylus points in device pixels. Opacity is 255 in pen mode and 128
        /// otherwise. Strokes are cleared so each is sent once.
        /// </summary>
        private void AddPen()
        {
            if (MarkCanvas.Strokes.Count <= 0)
                return;

            LightDXDLL.AD_ANNOTATE_SetBrushAttributes(hldxPtr, 0, 0, Color1, objMode == 11 ? 255 : 128, 0, 0, 0, 0, null);
            SetThickness();
            LightDXDLL.AD_ANNOTATE_BeginPolyoline(hldxPtr);
            foreach (System.Windows.Input.StylusPoint SP in MarkCanvas.Strokes[0].StylusPoints)
            {
                Point p = (Point)SP;
                LightDXDLL.AD_ANNOTATE_AddPolylineVertex(hldxPtr, (float)(p.X * sDPI_x), (float)(p.Y * sDPI_y));
            }
            LightDXDLL.AD_ANNOTATE_EndPolyline(hldxPtr, 18);

            MarkCanvas.Strokes.Clear();
        }

        private Rect GetObjectPosition(UIElement element, double width, double height)
        {
            Rect r = new Rect();
            r.X = InkCanvas.GetLeft(element);
            r.Y = InkCanvas.GetTop(element);
            r.Width = width;
            r.Height = height;
            return r;
        }

        /// <summary>
        /// Finishes any pending polygon first so its vertices are sent, then hides the selection
        /// and sets LightDXDLL mode 7.
        /// </summary>
        public void MarkClear()
        {
            FinishPolygon();
            selectCenter.Visibility = Visibility.Hidden;
            LightDXDLL.AD_ANNOTATE_SetMode(hldxPtr, 7);
        }

        /// <summary>
        /// Converts width to pen thickness by truncating half the width plus 1.5: width 3 gives 3,
        /// 10 gives 6, and 1 gives 2.
        /// </summary>
        private void SetThickness()
        {
            int thickness = (int)(((double)drawLength) / 2 + 1.5);
            LightDXDLL.AD_ANNOTATE_SetPenThickness(hldxPtr, thickness);
        }
        private double GetThickness()
        {
            return 0;
        }
        #endregion
    }
}
