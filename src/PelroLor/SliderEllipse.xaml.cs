/*
 * Implements a horizontal slider whose thumb is an ellipse on a canvas named bar, paired with a
 * text box that shows the value. Dragging the thumb, clicking the bar and editing the text all
 * assign Value. Its setter then moves the thumb, reformats the text and raises PropertyChanged.
 * Values map linearly from [MinValue, MaxValue] to thumb left offsets in [-shift, bar width -
 * shift]. Step sets both the click increment and the number of decimals shown.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Globalization;

namespace PelroLor
{
    /// <summary>
    /// Interaction logic for SliderEllipse.xaml
    /// </summary>
    public partial class SliderEllipse : UserControl, INotifyPropertyChanged
    {
        private string format="{0:0.00}";
        private double sliderValue;
        public double Value
        {
            get { return sliderValue; }
            set
            {
                sliderValue = value;
                // The thumb is placed using bar.ActualWidth. Before layout that width is 0, so the
                // offset is just -shift; bar_SizeChanged moves the thumb once the bar is measured.
                Canvas.SetLeft(brickEllipse, ConvertToBarValue(sliderValue));
                textBox.Text = string.Format(format, sliderValue);
                OnPropertyChanged("Value");
            }
        }
        /// <summary>
        /// Write-only: true puts the text box in grid column 0, false puts it in column 2.
        /// </summary>
        public bool IsTextLeft
        {
            set
            {
                Grid.SetColumn(textBox, value ? 0 : 2);
            }
        }

        private double maxValue = 1D;
        public double MaxValue
        {
            get { return maxValue; }
            set {
                maxValue = value;
                // An empty or inverted range resets both bounds to 0..1. This keeps the (maxValue
                // - minValue) divisor in the conversions nonzero.
                if (maxValue - minValue <= 0)
                {
                    maxValue = 1; minValue = 0;
                }
            }
        }
        private double minValue;
        public double MinValue
        {
            get { return minValue; }
            set
            {
                minValue = value;
                if (maxValue - minValue <= 0)
                {
                    maxValue = minValue + 1; // keep the minimum; MaxValue is set after it
                }
            }
        }
        private double step = 0.1;
        public double Step
        {
            get { return step; }
            set
            {
                step = value;
                // The number of decimals in the step sets the display precision. For example, 0.25
                // splits into "25", which has 2 digits, giving "{0:0.00}". A whole step such as 1
                // has no '.', giving "{0:0}". Invariant culture ensures the separator is '.' for
                // the split.
                string[] strV = value.ToString("0.##########", CultureInfo.InvariantCulture).Split(new[] { '.' });
                if (strV.Length > 1)
                {
                    StringBuilder strFr = new StringBuilder(1024);
                    strFr.Append("{0:0.");
                    for (int i = 0; i < strV[1].Length; i++)
                    {
                        strFr.Append("0");
                    }
                    strFr.Append("}");
                    format = strFr.ToString();
                }
                else
                {
                    format = "{0:0}";
                }
            }
        }
        public double TextWidth
        {
            set
            {
                textBox.Width = value;
            }
        }
        /// <summary>
        /// Pixel offset subtracted when mapping a value to a thumb position and added back when
        /// mapping a position to a value. Both conversions must use the same amount so they
        /// round-trip.
        /// </summary>
        private double shift=5;

        public SliderEllipse()
        {
            InitializeComponent();
        }

        #region 通知更新接口

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region 拖动
        private void brickEllipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Ellipse ellipse = sender as Ellipse;
            ellipse.CaptureMouse();
            // Capturing the mouse keeps move and release events coming to the ellipse after the
            // pointer leaves it. Tag holds the reference X that the next move measures from.
            ellipse.Tag = e.GetPosition(bar).X - ellipse.ActualWidth / 2;
            e.Handled = true;
        }

        private void brickEllipse_MouseMove(object sender, MouseEventArgs e)
        {
            Ellipse ellipse = sender as Ellipse;
            if (ellipse.IsMouseCaptured)
            {
                double x = e.GetPosition(bar).X - (double)ellipse.Tag - ellipse.ActualWidth / 2;
                x = Canvas.GetLeft(ellipse) + x;
                // Clamps the offset to [-shift, bar width - shift], the range that maps back to
                // [MinValue, MaxValue]. With a 200-pixel bar and shift 5, x = -5 gives MinValue
                // and x = 195 gives MaxValue.
                if (x > bar.ActualWidth - shift)
                {
                    x = bar.ActualWidth - shift;
                }
                else if (x < -shift)
                {
                    x = -shift;
                }
                ellipse.Tag = x;
                Value = ConvertToValue(x);
                e.Handled = true;
            }
        }

        private void brickEllipse_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Ellipse ellipse = sender as Ellipse;
            if (ellipse.IsMouseCaptured)
            {
                ellipse.ReleaseMouseCapture();
            }
            e.Handled = true;
        }
        #endregion

        #region 滑动
        private void bar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as Canvas).CaptureMouse();
            e.Handled = true;
        }

        private void bar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if ((sender as Canvas).IsMouseCaptured)
            {
                Canvas c = sender as Canvas;
                c.ReleaseMouseCapture();
                if (c.IsMouseOver)
                {
                    double etX = Canvas.GetLeft(brickEllipse);
                    // A release to the right of the thumb's left edge raises the value by one
                    // step; otherwise it lowers it, clamped to the bounds. For example, value 0.95
                    // with step 0.1 and max 1 becomes 1.
                    if (e.GetPosition(bar).X > etX)
                    {
                        Value = Math.Min(Value + step, maxValue);
                    }
                    else
                    {
                        Value = Math.Max(Value - step, minValue);
                    }
                }
                e.Handled = true;
            }
        }
        #endregion

        private void bar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Uses the new width from the event rather than bar.ActualWidth, with the same mapping
            // as ConvertToBarValue.
            Canvas.SetLeft(brickEllipse, (sliderValue - minValue) / (maxValue-minValue) * e.NewSize.Width-shift);
        }

        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parses with the current culture and clamps out-of-range numbers. Text that fails
                // to convert resets the value to MinValue.
                double d = Convert.ToDouble((sender as TextBox).Text);
                if (d > MaxValue)
                {
                    d = MaxValue;
                }
                else if (d < MinValue)
                {
                    d = MinValue;
                }
                Value = d;
            }
            catch
            {
                Value = MinValue;
            }
        }
        
        #region 转化

        private double ConvertToBarValue(double value)
        {
            // Example: min 0, max 1, width 200, value 0.5 gives 0.5 * 200 - 5 = 95.
            return (value - minValue) / (maxValue - minValue) * bar.ActualWidth - shift;
        }

        private double ConvertToValue(double value)
        {
            double tobarValue=value + shift;
            // With a zero-width bar there is no scale, so the shifted offset is returned unscaled.
            if (bar.ActualWidth != 0)
            {
                tobarValue = tobarValue / bar.ActualWidth * (maxValue - minValue) + minValue;
            }
            return tobarValue;
        }
        #endregion
    }
}
