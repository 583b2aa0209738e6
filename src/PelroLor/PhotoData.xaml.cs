/*
 * A gallery thumbnail that shows a picture file, its name, and a tooltip with its path, size and
 * times. One constructor shows an existing file; the other first saves a captured image with
 * ImageTool.SaveImage and then shows it. Each thumbnail joins a static per-camera list, so
 * ClearPhotoRender can release all of a camera's pictures; AddPhotoRender must have created that
 * camera's list first. Clicks and menu choices go out through the static ImageDataClick and
 * DataRightClick callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PelroLor
{
    /// <summary>
    /// 圖庫中一張照片的縮圖; 拍照時由它存檔
    /// </summary>
    public partial class PhotoData : UserControl
    {
        public static string STRING_FILEPATH = "Path";
        public static string STRING_SIZE = "Size";
        public static string STRING_CREATE_TIME = "Created";
        public static string STRING_WRITE_TIME = "Modified";

        /// <summary>
        /// This is shared by all thumbnails, so selecting one in any camera's gallery clears the
        /// border of the one selected before.
        /// </summary>
        public static PhotoData currentSelection;
        public static Action<string> ImageDataClick;
        /// <summary>
        /// The int comes from the menu: 0 from rename and 1 from delete.
        /// </summary>
        public static Action<PhotoData, int> DataRightClick;

        // 每台攝影機的縮圖
        private static readonly List<List<PhotoData>> renders = new List<List<PhotoData>>();

        public string filePath;
        public int index;

        public string Fullname
        {
            get { return filePath; }
            set { filePath = value; }
        }

        public bool IsChecked
        {
            get { return checkBox.IsChecked == true; }
            set { checkBox.IsChecked = value; }
        }

        public PhotoData(string path, int size, int listIndex, int camIndex)
        {
            Initialize(path, size, listIndex, camIndex);
            // A missing file leaves the control without a picture, name or tooltip.
            if (File.Exists(path))
            {
                ShowThumbnail(size);
                UpdateInformation();
            }
        }

        public PhotoData(string path, BitmapSource image, string saveFormat, int size, int listIndex, int depth, int jpgQuality, int camIndex)
        {
            Initialize(path, size, listIndex, camIndex);
            try
            {
                // The folder is created first so that a path in a folder that does not yet exist
                // can be saved. If saving fails, the error is shown and the control stays without
                // a picture, while remaining in the camera's list.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                ImageTool.SaveImage(image, path, saveFormat, depth, jpgQuality);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Save");
                return;
            }
            ShowThumbnail(size);
            UpdateInformation();
        }

        private void Initialize(string path, int size, int listIndex, int camIndex)
        {
            InitializeComponent();
            filePath = path;
            index = listIndex;
            image.Width = size;
            image.Height = size;
            // A thumbnail for a camera with no list from AddPhotoRender is not tracked, so
            // ClearPhotoRender never reaches it.
            if (camIndex >= 0 && camIndex < renders.Count)
            {
                renders[camIndex].Add(this);
            }
        }

        public static void AddPhotoRender()
        {
            renders.Add(new List<PhotoData>());
        }

        public static void ClearPhotoRender(int camIndex)
        {
            if (camIndex < 0 || camIndex >= renders.Count)
            {
                return;
            }
            foreach (PhotoData data in renders[camIndex])
            {
                // Sources are set to null before the list is cleared, so the controls no longer
                // hold the decoded bitmaps.
                data.image.Source = null;
            }
            renders[camIndex].Clear();
        }

        private void ShowThumbnail(int size)
        {
            try
            {
                BitmapImage bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.UriSource = new Uri(filePath);
                // The picture is decoded at twice the display width instead of full size, for
                // example 200 pixels for size 100.
                bmp.DecodePixelWidth = size * 2;
                // OnLoad reads the whole file during EndInit, so the file is not kept open.
                // IgnoreImageCache makes a file rewritten at the same path load again.
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bmp.EndInit();
                bmp.Freeze();
                image.Source = bmp;
            }
            catch (Exception)
            {
                // An unreadable file leaves the thumbnail blank instead of throwing.
                image.Source = null;
            }
        }

        public void UpdateInformation()
        {
            FileInfo fi = new FileInfo(filePath);
            textName.Text = fi.Name;
            if (fi.Exists)
            {
                // The size is shown in KB with one decimal, so a 2048-byte file shows 2.0 KB.
                ToolTip = string.Format("{0}: {1}\n{2}: {3:0.0} KB\n{4}: {5}\n{6}: {7}",
                    STRING_FILEPATH, fi.FullName, STRING_SIZE, fi.Length / 1024.0,
                    STRING_CREATE_TIME, fi.CreationTime, STRING_WRITE_TIME, fi.LastWriteTime);
            }
        }

        public void Select()
        {
            if (currentSelection != null)
            {
                currentSelection.border.BorderBrush = Brushes.Transparent;
            }
            currentSelection = this;
            border.BorderBrush = Brushes.DodgerBlue;
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // While the check boxes are shown, a click only toggles the check and neither selects
            // nor opens the picture.
            if (checkBox.Visibility == Visibility.Visible)
            {
                IsChecked = !IsChecked;
                return;
            }
            Select();
            if (ImageDataClick != null)
            {
                ImageDataClick(filePath);
            }
        }

        private void menuRename_Click(object sender, RoutedEventArgs e)
        {
            if (DataRightClick != null)
            {
                DataRightClick(this, 0);
            }
        }

        private void menuDelete_Click(object sender, RoutedEventArgs e)
        {
            if (DataRightClick != null)
            {
                DataRightClick(this, 1);
            }
        }
    }
}
