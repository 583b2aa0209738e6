/*
 * Small clock window placed in the top-right corner of the primary screen, showing the current
 * time as HH:mm:ss. A one-second WinForms timer is started in the constructor and stopped when the
 * window closes. The tick handler reads DateTime.Now directly. The Day, Hour, Minute and Second
 * properties carry overflow upward: setting Second to 60 stores 0 and adds one to Minute, which
 * can cascade up to Day.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System;

namespace PelroLor
{
    /// <summary>
    /// WinTimer.xaml 的交互逻辑
    /// </summary>
    public partial class WinTimer : Window
    {
        System.Windows.Forms.Timer timer;
        double day;

        private double Day
        {
            get { return day; }
            set { day = value; }
        }
        double hour;

        private double Hour
        {
            get { return hour; }
            set 
            {
                hour = value;
                if (hour >= 24)
                {
                    hour = 0;
                    this.Day += 1;
                }
            }
        }
        double minute;

        private double Minute
        {
            get { return minute; }
            set 
            {
                minute = value;
                if (minute >= 60)
                {
                    minute = 0;
                    this.Hour += 1;
                } 
            }
        }
        double second;

        private double Second
        {
            get { return second; }
            set
            {
                second = value;
                if (second >= 60)
                {
                    second = 0;
                    this.Minute += 1;
                }
            }
        }



        public WinTimer()
        {
            InitializeComponent();
            this.Top = 5;
            // Leaves a 5-unit margin from the right edge of the primary screen, matching the top
            // offset.
            this.Left = SystemParameters.FullPrimaryScreenWidth - this.Width - 5;
            timer = new System.Windows.Forms.Timer();
            timer.Interval = 1000;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

       

        private void timer_Tick(object sender, EventArgs e)
        {
            DateTime dt = DateTime.Now;
            // dt.Hour runs from 0 to 23, so the display uses the 24-hour clock.
            labelTime.Content = String.Format("{0:00}:{1:00}:{2:00}", dt.Hour, dt.Minute, dt.Second);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Stopping the timer prevents ticks from updating the label after the window has
            // closed.
            timer.Stop();
        }
    }
}
