/*
 * Dialog for the size and background colour of a new blank canvas. The values live in static
 * fields, so they persist between openings and the caller reads them after DialogResult is true.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace PelroLor
{
    /// <summary>
    /// 新增空白畫布: 大小與背景色
    /// </summary>
    public partial class NewCanvasMessage : Window
    {
        public static double width = 800;
        public static double height = 600;
        public static SolidColorBrush backBrush = new SolidColorBrush(Colors.White);

        public NewCanvasMessage()
        {
            InitializeComponent();
            textWidth.Text = width.ToString();
            textHeight.Text = height.ToString();
            textBack.Text = backBrush.Color.ToString();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parse failures in any of the three fields land in the catch, which shows the
                // message and keeps the dialog open.
                double w = Convert.ToDouble(textWidth.Text);
                double h = Convert.ToDouble(textHeight.Text);
                Color color = (Color)ColorConverter.ConvertFromString(textBack.Text);
                // A width or height below 1 returns silently, leaving the dialog open with the
                // statics unchanged.
                if (w < 1 || h < 1)
                {
                    return;
                }
                // The statics change only after all three fields have parsed and passed the check.
                width = w;
                height = h;
                backBrush = new SolidColorBrush(color);
                DialogResult = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
