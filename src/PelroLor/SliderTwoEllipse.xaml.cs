/*
 * Code-behind for a range slider with two draggable ellipses on a canvas bar and one text box per
 * value. Value1 and Value2 map linearly between MinValue and MaxValue and each ellipse's left
 * position, offset by shift. Dragging or typing clamps the values so Value1 stays at or below
 * Value2 and both stay within the range. Step only sets how many decimals the text boxes show.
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
    /// SliderTwoEllipse.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SliderTwoEllipse : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Display format for both text boxes, rebuilt by Step.
        /// </summary>
        private string format = "{0:0.00}";
        private double sliderValue1 = 0, sliderValue2 = 0;
        private double maxValue = 1, minValue = 0;
        /// <summary>
        /// shift is the pixel offset for both ellipses: MinValue puts an ellipse's left edge at -5
        /// and MaxValue at the bar width minus 5.
        /// </summary>
        private double step = 0.1, shift = 5;

        public SliderTwoEllipse()
        {
            InitializeComponent();
        }

        public double Value1
        {
            get { return sliderValue1; }
            set
            {
                // The setters do not clamp; only the drag and text handlers keep Value1 at or
                // below Value2.
                sliderValue1 = value;
                Canvas.SetLeft(brick1, ConvertToBarValue(sliderValue1));
                textBox1.Text = string.Format(format, sliderValue1);
                OnPropertyChanged("Value1");
            }
        }

        public double Value2
        {
            get { return sliderValue2; }
            set
            {
                sliderValue2 = value;
                Canvas.SetLeft(brick2, ConvertToBarValue(sliderValue2));
                textBox2.Text = string.Format(format, sliderValue2);
                OnPropertyChanged("Value2");
            }
        }

        public double MaxValue
        {
            get { return maxValue; }
            set
            {
                maxValue = value;
                // A range of zero or less falls back to 0 to 1, discarding the value passed. With
                // minimum 0, setting -3 gives 0 to 1, and Value2 then moves to 1.
                if (maxValue - minValue <= 0)
                {
                    maxValue = 1;
                    minValue = 0;
                }

                Value2 = maxValue;
            }
        }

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

        public double Step
        {
            get { return step; }
            set
            {
                step = value;
                // Decimals are counted from the invariant text of the step, up to ten. A step of
                // 0.25 gives {0:0.00} and 5 gives {0:0}. Shown values keep their old format until
                // they next change.
                string[] steps = value.ToString("0.##########", CultureInfo.InvariantCulture).Split('.');
                if (steps.Length > 1)
                {
                    StringBuilder sb = new StringBuilder(1024);
                    sb.Append("{0:0.");
                    for (int i = 0; i < steps[1].Length; i++)
                    {
                        sb.Append("0");
                    }
                    sb.Append("}");
                    format = sb.ToString();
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
                textBox1.Width = value;
                textBox2.Width = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private void brickEllipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Ellipse ellipse = sender as Ellipse;
            ellipse.CaptureMouse();
            // Tag holds the press point minus half the ellipse width, so the first move shifts the
            // ellipse by exactly the mouse movement. Each move then stores the new left edge, and
            // from then on the ellipse centre follows the cursor.
            ellipse.Tag = e.GetPosition(bar).X - ellipse.ActualWidth / 2;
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
        private void brick2_MouseMove(object sender, MouseEventArgs e)
        {
            Ellipse ellipse = sender as Ellipse;
            if (ellipse.IsMouseCaptured)
            {
                double offset = e.GetPosition(bar).X - (double)ellipse.Tag - ellipse.ActualWidth / 2;
                double limit = ConvertToBarValue(sliderValue1);

                double value = Canvas.GetLeft(ellipse) + offset;
                // Held between the lower ellipse's position and the MaxValue position; on a
                // 200-pixel bar it goes no further right than 195.
                if (value > bar.ActualWidth - shift)
                {
                    value = bar.ActualWidth - shift;
                }
                else if (value < limit)
                {
                    value = limit;
                }

                ellipse.Tag = value;
                Value2 = ConvertToValue(value);
            }
        }
        private void brick1_MouseMove(object sender, MouseEventArgs e)
        {
            Ellipse ellipse = sender as Ellipse;
            if (ellipse.IsMouseCaptured)
            {
                double offset = e.GetPosition(bar).X - (double)ellipse.Tag - ellipse.ActualWidth / 2;
                double limit = ConvertToBarValue(sliderValue2);

                double value = Canvas.GetLeft(ellipse) + offset;
                // Held between the upper ellipse's position and -shift, the MinValue position.
                if (value > limit)
                {
                    value = limit;
                }
                else if (value < -shift)
                {
                    value = -shift;
                }

                ellipse.Tag = value;
                Value1 = ConvertToValue(value);
            }
        }
        private void bar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Same mapping as ConvertToBarValue, using the new width, so both ellipses keep their
            // values when the bar resizes.
            Canvas.SetLeft(brick1, (sliderValue1 - minValue) / (maxValue - minValue) * e.NewSize.Width - shift);
            Canvas.SetLeft(brick2, (sliderValue2 - minValue) / (maxValue - minValue) * e.NewSize.Width - shift);
        }
        private void textBox1_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parsed with the current culture and clamped to MinValue through Value2. Empty or
                // unparsable text resets the value to MinValue.
                double value = Convert.ToDouble((sender as TextBox).Text);
                if (value > sliderValue2)
                {
                    value = sliderValue2;
                }
                else if (value < MinValue)
                {
                    value = MinValue;
                }
                Value1 = value;
            }
            catch
            {
                Value1 = MinValue;
            }
        }
        private void textBox2_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clamped to Value1 through MaxValue; empty or unparsable text gives MaxValue.
                double value = Convert.ToDouble((sender as TextBox).Text);
                if (value > MaxValue)
                {
                    value = MaxValue;
                }
                else if (value < sliderValue1)
                {
                    value = sliderValue1;
                }
                Value2 = value;
            }
            catch
            {
                Value2 = MaxValue;
            }
        }

        private double ConvertToBarValue(double value)
        {
            // With a range of 0 to 1 and a bar 200 wide, 0.25 maps to 50 - 5 = 45.
            return (value - minValue) / (maxValue - minValue) * bar.ActualWidth - shift;
        }
        private double ConvertToValue(double value)
        {
            // Inverse of ConvertToBarValue: 45 + 5 = 50, and 50 / 200 gives 0.25. With a bar of
            // width 0, the position plus shift is returned unscaled.
            double val = value + shift;
            if (bar.ActualWidth != 0)
            {
                val = val / bar.ActualWidth * (maxValue - minValue) + minValue;
            }
            return val;
        }
    }
}
