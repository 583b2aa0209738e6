/*
 * Splits images into two halves and uploads files by FTP on a background worker, reporting
 * progress as it goes. Either half-split can stamp a watermark on each half. A window message hook
 * and DoMessage both start grabbing when their trigger value arrives. A hidden debug rectangle,
 * clicked while the O key is held, shows device IDs, the source and model debug text.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace PelroLor
{
    public partial class VideoChannel : Window
    {
        /// <summary>
        /// Converts the GDI+ image to a WPF BitmapSource, then uses the same split and watermark
        /// logic as the BitmapSource overload.
        /// </summary>
        private BitmapSource[] SplitImage(System.Drawing.Image imgDsp, bool isVertical = true)
        {
            return SplitImage(ImageTool.CreateBitmapSourceFromBitmap(imgDsp), isVertical);
        }

        /// <summary>
        /// Integer halving drops a row or column on odd sizes: a 1001-pixel-wide image gives two
        /// 500-pixel halves starting at 0 and 500, so the last column is lost.
        /// </summary>
        private BitmapSource[] SplitImage(BitmapSource bs, bool isVertical = true)
        {
            Int32Rect firstRect, secondRect;
            if (isVertical)
            {
                firstRect = new Int32Rect(0, 0, bs.PixelWidth / 2, bs.PixelHeight);
                secondRect = new Int32Rect(bs.PixelWidth / 2, 0, bs.PixelWidth / 2, bs.PixelHeight);
            }
            else
            {
                firstRect = new Int32Rect(0, 0, bs.PixelWidth, bs.PixelHeight / 2);
                secondRect = new Int32Rect(0, bs.PixelHeight / 2, bs.PixelWidth, bs.PixelHeight / 2);
            }
            BitmapSource[] halves = new BitmapSource[] { new CroppedBitmap(bs, firstRect), new CroppedBitmap(bs, secondRect) };
            // The watermark goes on each half on its own, and only when it is both checked and
            // available.
            if (Model.IsWatermarkChecked && Model.HasWatermark)
            {
                for (int i = 0; i < halves.Length; i++)
                {
                    halves[i] = AddWatermark(halves[i]);
                }
            }
            return halves;
        }

        public void UploadFtp(string filename)
        {
            UploadFtp(new string[] { filename });
        }

        public void UploadFtp(string[] filenames)
        {
            // The radio button picks either the typed host as given or a path built by
            // GetFullFtpPath.
            string host = radioFtpHost.IsChecked.Value ? textBoxHost.Text : GetFullFtpPath(true);
            string account = textFtpAccount.Text;
            string password = pwBoxFtp.Password;
            UploadFtp(host, filenames, account, password);
        }

        public void UploadFtp(string host, string[] fullnames, string account, string password)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += (s, e) =>
            {
                try
                {
                    int uploaded = 0;
                    // The "uploaded/total" counter is only built when there is more than one file;
                    // for a single file it stays empty, so only the percentage is reported.
                    bool multiple = fullnames.Count() > 1;
                    string counter = multiple ? string.Format("{0}/{1}", uploaded, fullnames.Count()) : string.Empty;
                    if (multiple)
                    {
                        worker.ReportProgress(0, counter);
                    }
                    foreach (string fullname in fullnames)
                    {
                        string name = Path.GetFileName(fullname);
                        // The remote file name is the local file name with no directory, added to
                        // the host with a slash.
                        FtpWebRequest request = (FtpWebRequest)WebRequest.Create(host + "/" + name);
                        request.Method = "STOR";
                        request.Credentials = new NetworkCredential(account, password);
                        request.UsePassive = true;
                        request.UseBinary = true;
                        request.KeepAlive = false;
                        using (FileStream file = File.OpenRead(fullname))
                        {
                            // The whole file is loaded into memory first. The loop is needed
                            // because Read may return fewer bytes than asked; it stops early if
                            // the stream ends.
                            byte[] data = new byte[file.Length];
                            int read = 0;
                            while (read < data.Length)
                            {
                                int count = file.Read(data, read, data.Length - read);
                                if (count <= 0)
                                    break;
                                read += count;
                            }
                            using (Stream stream = request.GetRequestStream())
                            {
                                int offset = 0;
                                int chunk = data.Length > 2048 ? 2048 : data.Length;
                                while (offset < data.Length)
                                {
                                    stream.Write(data, offset, chunk);
                                    offset += chunk;
                                    chunk = data.Length - offset < chunk ? data.Length - offset : chunk;
                                    // The percentage is based on bytes written so far. After the
                                    // first 2048 of 5000 bytes it reports 40, because the integer
                                    // cast truncates 40.96.
                                    worker.ReportProgress((int)((double)offset / data.Length * 100d), counter);
                                }
                            }
                            using (request.GetResponse()) { } // the server's answer to the stored file; its error throws here
                        }
                        uploaded++;
                        counter = multiple ? string.Format("{0}/{1}", uploaded, fullnames.Count()) : string.Empty;
                        // After each file the counter moves on, for example from "0/3" to "1/3",
                        // and 100 is reported.
                        worker.ReportProgress(100, counter);
                    }
                    e.Result = msgFtpUploadOk;
                }
                catch (WebException ex)
                {
                    e.Result = string.Format("{0}\n", ex.Message);
                }
                catch (UriFormatException ex)
                {
                    e.Result = ex.Message;
                }
            };
            WinProcessing.RunProgress(worker, msgUploading, false);
        }

        /// <summary>
        /// Only a value of 0 starts the grab; any other value is ignored.
        /// </summary>
        public void DoMessage(int value)
        {
            if (value != 0)
                return;
            winCanvas.ShowMessage(msgSmartGrab);
            DoIntGrabs();
        }

        /// <summary>
        /// Reacts to window message 2167 only. It never sets handled and always returns zero, so
        /// every message still goes on to normal processing.
        /// </summary>
        private IntPtr HandleMessages(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 2167)
            {
                winCanvas.ShowMessage(msgSmartGrab);
                DoIntGrabs();
            }
            return IntPtr.Zero;
        }

        private void btnDebug_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as System.Windows.Shapes.Rectangle).CaptureMouse();
            e.Handled = true;
        }

        private void btnDebug_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if ((sender as System.Windows.Shapes.Rectangle).IsMouseCaptured)
            {
                System.Windows.Shapes.Rectangle button = sender as System.Windows.Shapes.Rectangle;
                button.ReleaseMouseCapture();
                // The info only appears if the pointer is still over the rectangle on release and
                // the O key is down.
                if (button.IsMouseOver && Keyboard.IsKeyDown(Key.O))
                {
                    (button.Resources["Touch"] as Storyboard).Begin();
                    MessageBox.Show(GetInformation());
                }
            }
            e.Handled = true;
        }

        private string GetInformation()
        {
            byte[] buffer = new byte[256];
            bool enabled = false;
            int mode = 0;
            int level = 64;
            float gain = 1f;
            int sharpness = 0;
            float contrast = 1f;
            int radius = 2;
            float amount = 0.25f;
            int threshold = 0;
            float gamma = 0f;
            // The local values are defaults passed by reference to the native call, which may
            // overwrite them. The 256-byte buffer is passed along, but none of these results are
            // used in the text below.
            LightDXDLL.AD_GetImageEnhance(hldxPtr, ref enabled, ref mode, ref level, ref gain, ref sharpness, ref contrast, ref radius, ref amount, ref threshold, ref gamma, buffer);
            StringBuilder info = new StringBuilder();
            info.AppendLine(string.Format("[{0}:{1}]", videoProperty.vID, videoProperty.pID));
            info.AppendLine(comboSrc.SelectedItem as string);
            info.AppendLine(string.Format("CustomVersion={0}", App.CustomVersion));
            info.AppendLine(Model.MsgDebug);
            return info.ToString();
        }
    }
}
