/*
 * Handles the video window's toolbar: capturing photos, screen recording, mode switching,
 * rotation, zoom, gallery deletion and drawing tools. A capture click takes one of four paths:
 * double snapshot, multi-deskew from a temp folder, a two-mode capture, or a one- or two-page
 * capture. Each path can name files with GetNewFileName, add them through AddPhotoData and then
 * append the MAC, show them in the viewer and upload them by FTP. These paths share the LightDXDLL
 * handle hldxPtr, videoProperty, Model and winCanvas. Recording uses the csHandle capture handle,
 * and sleepWorker re-enables the record button after a two-second wait.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.IO;
using System.ComponentModel;
using System.Threading;
using System.Windows.Media;
using System.Collections.Generic;

namespace PelroLor
{
    public partial class VideoChannel : Window
    {
        #region Event

        /// <summary>
        /// The path is chosen in this order: double snapshot when IsFunDsCheck and IsFunDsEnable
        /// are both set, then multi-deskew when its checkbox is ticked, then the IsFunCabCheck
        /// path, and otherwise the classic capture. The grab button is disabled on entry and set
        /// enabled again before each return, so a second click cannot start while a capture is
        /// running.
        /// </summary>
        public void btnGrabImage_Click(object sender, RoutedEventArgs e)
        {
            btnGrab.IsEnabled = false;

            if (Model.IsFunDsCheck && Model.IsFunDsEnable)
            {
                // DSnapshot is invoked with false. A null result skips saving, the viewer and the
                // upload, but the button is still re-enabled.
                BitmapSource bitmapDS = DSnapshot.Invoke(false);

                if (bitmapDS != null)
                {
                    // 拍攝 & 生成Gallery區的影像資料
                    if (enableGallery)
                    {
                        // The generated path is passed to AddPhotoData and then reused for the MAC
                        // append, the viewer and the FTP upload, so all of them refer to the same
                        // file.
                        string filePath = GetNewFileName();
                        AddPhotoData(filePath, bitmapDS);

                        scrollGallery.ScrollToRightEnd();

                        if (Model.FunAppendMac)
                        {
                            // This call takes the path rather than the bitmap, which is why it
                            // comes after AddPhotoData has been given that path.
                            LightDXDLL.AD_AppendMac(hldxPtr, filePath);
                        }

                        // 是否在Viewer啟用檢視功能
                        if (grabAndView)
                        {
                            // The second argument is fixed at false here, whereas the classic path
                            // passes the inverse of checkActivateViewer.
                            GrabToViewer.Invoke(bitmapDS, false, filePath);
                        }

                        if (checkFtpGrab.IsChecked == true)
                        {
                            UploadFtp(filePath);//字典單檔上傳ftp
                        }
                    }
                    // 直接啟用Viewer檢視的拍照
                    else if (grabAndView)
                    {
                        // With the gallery off no file name is generated, so the viewer receives
                        // the bitmap with an empty path.
                        GrabToViewer.Invoke(bitmapDS, false, string.Empty);
                    }
                }

                btnGrab.IsEnabled = true;
            }

            // 是否啟用多重Deskew功能
            else if (checkMultiDeskew.IsChecked == true)
            {
                // 偵測Temp資料夾
                string path = System.IO.Path.GetTempPath();
                // All intermediate deskew files live in this fixed subfolder of the user temp
                // directory. The folder is deleted recursively at the end, so anything else placed
                // in it goes too.
                path = System.IO.Path.Combine(path, "DeskewTempFolder");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // 拍照取得完整影像
                string filePath = Path.Combine(path, "source.jpg");
                // ChangeExtension swaps .jpg for saveFormat, so the source is written in the
                // chosen format; for example, saveFormat "png" gives
                // ...\DeskewTempFolder\source.png.
                filePath = Path.ChangeExtension(filePath, saveFormat);
                // The return value is not used. Whether the capture succeeded is judged only by
                // the file check below.
                LightDXDLL.TakePicture(hldxPtr, filePath);

                if (!File.Exists(filePath))
                {
                    btnGrab.IsEnabled = true;
                    return;
                }

                // 生成多重Deskew影像
                int num = cbMultiDeskew.SelectedIndex;
                // HoughDeskew receives the source file, the folder and cbMultiDeskew's selected
                // index. The source is deleted right after, and GetFiles is only called later, so
                // the loops below see only what HoughDeskew left in the folder.
                ImageTool.HoughDeskew(filePath, path, num);
                DirectoryInfo di = new DirectoryInfo(path);

                File.Delete(filePath);//移除原始檔
                List<string> savedFiles = new List<string>();

                // 是否有DLL影像處理功能
                if (HasImageProcessing)
                {
                    // 影像處理
                    foreach (FileInfo file in di.GetFiles())
                    {
                        // The image is held through a BitmapSource variable so that bs can later
                        // be replaced by the watermarked RenderTargetBitmap while the save call
                        // stays the same.
                        BitmapSource bs = new BitmapImage();
                        var bimg = bs as BitmapImage;
                        bimg.BeginInit();
                        bimg.UriSource = new Uri(file.FullName);
                        // OnLoad reads the whole file during EndInit and releases it, so the
                        // folder can still be deleted after the loop.
                        bimg.CacheOption = BitmapCacheOption.OnLoad;
                        bimg.EndInit();

                        // 加浮水印
                        if (Model.IsWatermarkChecked)
                        {
                            // The watermark is composed by drawing the source at full size into a
                            // DrawingVisual, drawing the text or image on top, and rendering the
                            // visual into a bitmap of the source's pixel size and DPI.
                            DrawingVisual visual1 = new DrawingVisual();
                            using (DrawingContext ctxPhoto = visual1.RenderOpen())
                            {
                                // 背景影像
                                Rect rect1 = new Rect(0, 0, bs.Width, bs.Height);
                                ctxPhoto.DrawImage(bs, rect1);

                                if (Model.WMarkType == 0)   // 文字
                                {
                                    string text = Model.ParseContent;

                                    // The size of 32 passed here does not reach the output,
                                    // because SetFontSize below replaces the size for the whole
                                    // text.
                                    FormattedText formattedText = new FormattedText(
                                        text,
                                        System.Globalization.CultureInfo.GetCultureInfo(App.lang),
                                        FlowDirection.LeftToRight,
                                        new Typeface(Model.WMarkTxtFontFamily.Source),
                                        32,
                                        new SolidColorBrush(Model.WMarkTxtFontColorWithOpacity));

                                    // The final size is WMarkTxtSize multiplied by sDPI_x; for
                                    // example, 20 × 1.25 gives 25.
                                    formattedText.SetFontSize(Model.WMarkTxtSize * sDPI_x);

                                    if (Model.WMarkTxtIsBold)
                                    {
                                        formattedText.SetFontWeight(FontWeights.Bold);
                                    }

                                    if (Model.WMarkTxtIsItalic)
                                    {
                                        formattedText.SetFontStyle(FontStyles.Italic);
                                    }

                                    // 定位
                                    Rect textRect = new Rect();
                                    textRect.Width = formattedText.Width;
                                    textRect.Height = formattedText.Height;

                                    // Center ignores the margins, Right subtracts the right margin
                                    // from the far edge, and Left, Stretch and every other value
                                    // use the left margin. Example: a 960-unit-wide image with
                                    // 200-unit-wide text and a right margin of 10 gets X = 750.
                                    switch (Model.WMarkHorAlignment)
                                    {
                                        case HorizontalAlignment.Center:
                                            textRect.X = rect1.Width / 2 - textRect.Width / 2;
                                            break;

                                        case HorizontalAlignment.Right:
                                            textRect.X = rect1.Width - textRect.Width - Model.WMarkMarginRight;
                                            break;

                                        default:    // Left / Stretch
                                            textRect.X = Model.WMarkMarginLeft;
                                            break;
                                    }

                                    // Vertical placement follows the same rules. Example: a
                                    // 540-unit-high image with 40-unit-high text centered gets Y =
                                    // 250.
                                    switch (Model.WMarkVerAlignment)
                                    {
                                        case VerticalAlignment.Center:
                                            textRect.Y = rect1.Height / 2 - textRect.Height / 2;
                                            break;

                                        case VerticalAlignment.Bottom:
                                            textRect.Y = rect1.Height - textRect.Height - Model.WMarkMarginDown;
                                            break;

                                        default:    // Top / Stretch
                                            textRect.Y = Model.WMarkMarginTop;
                                            break;
                                    }

                                    // Only the top-left corner is used for drawing; the measured
                                    // width and height served only to compute the alignment.
                                    ctxPhoto.DrawText(formattedText, textRect.Location);
                                }
                                else  // 圖片
                                {
                                    // 轉換成衝床數圖後，再強制變更內部影像尺寸
                                    DrawingVisual visualImage = new DrawingVisual();
                                    // The watermark image is drawn at its pixel size into its own
                                    // visual and wrapped in a VisualBrush. The brush's default
                                    // Fill stretch then scales it to WMarkImgW × WMarkImgH,
                                    // whatever the image's DPI.
                                    using (DrawingContext ctxWaterMark = visualImage.RenderOpen())
                                    {
                                        ctxWaterMark.DrawImage(Model.WMarkImg,
                                            new Rect(new System.Windows.Size(Model.WMarkImg.PixelWidth, Model.WMarkImg.PixelHeight)));
                                    }

                                    VisualBrush vbImg = new VisualBrush(visualImage);
                                    vbImg.Opacity = Model.WMarkImgOpacity / 100;

                                    // 實際要寫入的邊界定位
                                    Rect targetRect = new Rect();
                                    targetRect.Width = Model.WMarkImgW;
                                    targetRect.Height = Model.WMarkImgH;

                                    // These are the same alignment rules as the text branch, but
                                    // they use the configured target size instead of a measured
                                    // one.
                                    switch (Model.WMarkHorAlignment)
                                    {
                                        case HorizontalAlignment.Center:
                                            targetRect.X = rect1.Width / 2 - targetRect.Width / 2;
                                            break;

                                        case HorizontalAlignment.Right:
                                            targetRect.X = rect1.Width - targetRect.Width - Model.WMarkMarginRight;
                                            break;

                                        default:    // Left / Stretch
                                            targetRect.X = Model.WMarkMarginLeft;
                                            break;
                                    }

                                    switch (Model.WMarkVerAlignment)
                                    {
                                        case VerticalAlignment.Center:
                                            targetRect.Y = rect1.Height / 2 - targetRect.Height / 2;
                                            break;

                                        case VerticalAlignment.Bottom:
                                            targetRect.Y = rect1.Height - targetRect.Height - Model.WMarkMarginDown;
                                            break;

                                        default:    // Top / Stretch
                                            targetRect.Y = Model.WMarkMarginTop;
                                            break;
                                    }

                                    // Passing a null pen fills the rectangle with the brush and
                                    // draws no outline.
                                    ctxPhoto.DrawRectangle(vbImg, null, targetRect);
                                }
                            }

                            // The pixel size and DPI are copied from the source, so the output
                            // keeps the resolution of the capture.
                            RenderTargetBitmap bmp = new RenderTargetBitmap(bs.PixelWidth, bs.PixelHeight, bs.DpiX, bs.DpiY, PixelFormats.Default);
                            bmp.Render(visual1);
                            bs = bmp;
                        }

                        // Each image gets a fresh name, so the order of savedFiles follows the
                        // order GetFiles returns, not any numbering in the temp names.
                        string newFile = GetNewFileName(saveFormat);
                        // When the watermark is off, bs is the loaded file itself, so the image is
                        // re-encoded with the video's Depth and JpgQuality settings.
                        ImageTool.SaveImage(bs, newFile, saveFormat, videoProperty.Depth, videoProperty.JpgQuality);

                        savedFiles.Add(newFile);
                    }
                }
                // 無DLL影像處理功能
                else
                {
                    foreach (FileInfo file in di.GetFiles())
                    {
                        string newFile = GetNewFileName(saveFormat);
                        // Without image processing the files are moved rather than re-encoded, so
                        // they keep the bytes HoughDeskew wrote and only get new names.
                        file.MoveTo(newFile);

                        savedFiles.Add(newFile);
                    }
                }

                // Deleting recursively removes the temp folder together with anything still left
                // in it.
                di.Delete(true);

                if (savedFiles.Count > 0)
                {
                    foreach (string file in savedFiles)
                    {
                        // The files are already on disk from the save or move above, so only the
                        // path is passed here, and the MAC append then runs on each file in turn.
                        AddPhotoData(file);

                        // 檔案蓋上MAC
                        if (Model.FunAppendMac)
                        {
                            LightDXDLL.AD_AppendMac(hldxPtr, file);
                        }
                    }

                    RefreshLabelSelect();
                    scrollGallery.ScrollToRightEnd();

                    if (grabAndView)
                    {
                        // The viewer gets all the paths in one call, and the FTP upload below also
                        // takes them as a single batch.
                        ViewImages.Invoke(savedFiles.ToArray());
                    }

                    if (checkFtpGrab.IsChecked == true)
                    {
                        UploadFtp(savedFiles.ToArray());
                    }
                }
                else
                {
                    // When HoughDeskew produced no images, nothing is added, shown or uploaded.
                    btnGrab.IsEnabled = true;
                }
            }

            // 是否啟用截邊參數化功能
            else if (Model.IsFunCabCheck)
            {
                // 獲得原始影像
                BitmapSource[] bs = new BitmapSource[2];

                // 儲存拍照前顏色模式參數
                SaveColorParameter(videoProperty.colorMode);

                // 再獲得Color模式影像
                LightDXDLL.SetVideoColorMode(hldxPtr, 0);
                // Each mode follows the same order: set the camera mode, load its stored
                // parameters, capture, then save the parameters back for that mode. The parameters
                // of the mode in use before the click were saved first and are restored at the
                // end, so the camera returns to its earlier state.
                LoadColorParameter(0);
                bs[0] = TakePicture();
                SaveColorParameter(0);

                // 再獲得Pure WH模式影像
                LightDXDLL.SetVideoColorMode(hldxPtr, 2);
                LoadColorParameter(2);
                bs[1] = TakePicture();
                SaveColorParameter(2);

                // 回復拍照前顏色模式參數
                LightDXDLL.SetVideoColorMode(hldxPtr, videoProperty.colorMode);
                LoadColorParameter(videoProperty.colorMode);

                // 拍攝 & 生成Gallery區的影像資料
                if (enableGallery)
                {
                    // 統一進入編輯前先存檔
                    string filePath0 = GetNewFileName();
                    // Either AddPhotoData call can return null. A null result skips only that
                    // image's viewer call, while the MAC append and the FTP upload still receive
                    // both paths.
                    PhotoData data0 = AddPhotoData(filePath0, bs[0], 24);

                    string filePath1 = GetNewFileName();
                    PhotoData data1 = AddPhotoData(filePath1, bs[1], 1);

                    if (Model.FunAppendMac)
                    {
                        LightDXDLL.AD_AppendMac(hldxPtr, filePath0);
                        LightDXDLL.AD_AppendMac(hldxPtr, filePath1);
                    }

                    // 是否在Viewer啟用檢視功能
                    if (data0 != null && grabAndView)
                    {
                        GrabToViewer.Invoke(bs[0], false, filePath0);
                    }

                    if (data1 != null && grabAndView)
                    {
                        GrabToViewer.Invoke(bs[1], false, filePath1);
                    }

                    if (checkFtpGrab.IsChecked == true)
                    {
                        UploadFtp(new string[] { filePath0, filePath1 });
                    }

                    // 最後生成影像格在最前面
                    data1?.Select();

                    // The label selection is refreshed after the second image is selected, so it
                    // reflects the newest item.
                    RefreshLabelSelect();
                    scrollGallery.ScrollToRightEnd();
                }
                else if (grabAndView)
                {
                    // Without the gallery both images go to the viewer in order, with empty paths.
                    GrabToViewer.Invoke(bs[0], !checkActivateViewer.IsChecked.Value, string.Empty);
                    GrabToViewer.Invoke(bs[1], !checkActivateViewer.IsChecked.Value, string.Empty);
                }
            }

            else    // 傳統拍照模式
            {
                // 單/雙拍照次數
                int num = 0;
                // times is 2 only when checkPage is ticked. The array is sized to match and
                // shrinks if the user cancels the second shot.
                int times = (checkPage.IsChecked == true) ? 2 : 1;

                // 拍攝圖片存放處
                BitmapSource[] bitmapArray = new BitmapSource[times];
                // A null first capture ends the click right away, before any dialog is shown.
                bitmapArray[0] = TakePicture();

                num++;

                if (bitmapArray[0] == null)
                {
                    btnGrab.IsEnabled = true;
                    return;
                }

                // Each pass shows WinSnapshot modally. Confirming fills the next slot; any other
                // result lowers times and trims the array, which also ends the loop. Example with
                // two pages: confirming gives num 2 of 2, while cancelling gives times 1 and a
                // one-element array, so the merge below is skipped.
                while (num < times)
                {
                    // 可暫停流程
                    WinSnapshot wss = new WinSnapshot();
                    bool? r = wss.ShowDialog();

                    if (r == true)
                    {
                        bitmapArray[num] = TakePicture();
                        num++;
                    }
                    else
                    {
                        times--;
                        Array.Resize(ref bitmapArray, times);
                    }
                }

                // 如果影像剛好拍到一半就視窗關掉時的處理
                foreach (BitmapSource bitmapSource in bitmapArray)
                {
                    // The loop stores whatever TakePicture returns, so a failed second capture is
                    // caught here.
                    if (bitmapSource == null)
                    {
                        MessageBox.Show("TakePictureDisp is null");

                        btnGrab.IsEnabled = true;
                        return;
                    }
                }

                // 雙拍形式轉變：合倂成同一個Media影像
                if (checkPage.IsChecked == true && times > 1)
                {
                    // [全局設定] 橫向合倂 or 直向合倂
                    bitmapArray[0] = ImageTool.MergeImage(bitmapArray[0], bitmapArray[1], radioVer.IsChecked.Value, Brushes.White);
                }

                // 拍攝 & 生成Gallery區的影像資料
                if (enableGallery)
                {
                    // From here on only bitmapArray[0] is used: the merged image in two-page mode,
                    // otherwise the single capture.
                    string filePath = GetNewFileName();
                    PhotoData data = AddPhotoData(filePath, bitmapArray[0]);

                    // A null PhotoData stops the rest of the sequence: selection, MAC append,
                    // viewer, recognition and upload.
                    if (data == null)
                    {
                        btnGrab.IsEnabled = true;
                        return;
                    }

                    // 存檔完成後再進行啟動辨識功能
                    data.Select();

                    RefreshLabelSelect();
                    scrollGallery.ScrollToRightEnd();

                    // 檔案蓋上MAC
                    if (Model.FunAppendMac)
                    {
                        LightDXDLL.AD_AppendMac(hldxPtr, filePath);
                    }

                    // 是否在Viewer啟用檢視功能
                    if (grabAndView)
                    {
                        // Recognition runs only when the viewer is enabled, and each handler works
                        // from the saved file path. The barcode handler also receives the
                        // PhotoData, and a RecognitionType other than 1, 2 or 3 starts nothing.
                        GrabToViewer.Invoke(bitmapArray[0], !checkActivateViewer.IsChecked.Value, filePath);

                        switch (Model.RecognitionType)
                        {
                            // OCR
                            case 1:
                                DoOcrFromFile.Invoke(filePath);
                                break;

                            // Barcode
                            case 2:
                                DoBarcodeFromFile.Invoke(data, filePath);
                                break;

                            // ID影像分割
                            case 3:
                                DoIdRecognize.Invoke(filePath);
                                break;
                        }
                    }

                    // 是否啟用FTP影像上傳功能
                    if (checkFtpGrab.IsChecked == true)
                    {
                        // The upload comes after the MAC append, so the file sent is the one that
                        // step has already processed.
                        UploadFtp(filePath);
                    }
                }
                // 直接啟用Viewer檢視的拍照
                else if (grabAndView)
                {
                    GrabToViewer.Invoke(bitmapArray[0], !checkActivateViewer.IsChecked.Value, string.Empty);
                }
            }

            btnGrab.IsEnabled = true;
        }

        /// <summary>
        /// btnRecord stays disabled until sleepWorker finishes its two-second wait, and
        /// sleepWorker's completion handler then enables it again.
        /// </summary>
        private void btnRecord_Checked(object sender, RoutedEventArgs e)
        {
            // 錄影啟動時會有約2秒的緩衝時間加以配合，所以按下啟動時先禁用此按鈕
            btnRecord.IsEnabled = false;

            btnRecord.Content = btnRecord.Resources["stop"];
            btnRecord.ToolTip = FindResource("v_tipStop");

            // 計時器
            winTimer = new WinTimer();
            winTimer.Show();

            // 取得目前專案影片最大編號
            int num = listVideoData.Count + 1;

            // Takes the first free V#####.wmv name, starting from listVideoData.Count + 1. For
            // example, with 3 videos listed and V00004.wmv already on disk, the recording goes to
            // V00005.wmv.
            do
            {
                // V00001.wmv
                recordPath = Path.Combine(FolderPath, string.Format("V{0:00000}.wmv", num));
                num++;
            } while (File.Exists(recordPath));

            // 檢查路徑是否存在，沒有的話建立目錄
            if (!Directory.Exists(FolderPath))
            {
                Directory.CreateDirectory(FolderPath);
            }

            // 開始錄影
            try
            {
                // 每回的錄影行為都會換檔案路徑

                // 當啟動ScreenRecording DLL的[開始catch screen]動作時，每回都該要求新的操作身份
                if (csHandle != IntPtr.Zero)
                {
                    // Any earlier handle is released before a new one is created, so each
                    // recording gets its own capture handle.
                    CatchScreen.ReleaseCatchScreen(csHandle);
                }

                csHandle = CatchScreen.InitializeCatchScreen();

                CatchScreen.StartCaptureScreen(csHandle, 15, recordPath);

                // Tag holds the output path only when starting succeeded. The recording flag below
                // is derived from Tag, and the Unchecked handler uses both to decide whether to
                // add the movie.
                btnRecord.Tag = recordPath;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                btnRecord.Tag = null;
            }

            // After the flag is set, sleepWorker starts its two-second wait, after which the
            // button is enabled again.
            recording = btnRecord.Tag != null;

            // [防呆] 按下錄影後會有2秒鐘的緩衝時間，所以按下錄影時暫時禁用此按鈕

            sleepWorker.RunWorkerAsync();
        }

        private void btnRecord_Unchecked(object sender, RoutedEventArgs e)
        {
            btnRecord.IsEnabled = false;

            // 停止錄影
            try
            {
                // A failure to stop is only shown to the user; the button reset, the timer close
                // and the movie registration below still run.
                CatchScreen.StopCaptureScreen(csHandle);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            btnRecord.Content = btnRecord.Resources["start"];
            btnRecord.ToolTip = FindResource("v_tipRecord");

            // winTimer is the window opened by btnRecord_Checked.
            winTimer.Close();

            // 跳回主視窗才加入專案並複製檔案
            if (recording)
            {
                // The movie is added only when the start succeeded. Clearing recording afterwards
                // means a later stop without a successful start adds nothing.
                AddMovieData(btnRecord.Tag as string);
            }
            recording = false;

            // [防呆] 按下結束錄影後，必須有2秒鐘的緩衝時間處理檔案轉換問題

            sleepWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Capturing the mouse ensures the button still receives MouseLeftButtonUp when the pointer
        /// is released outside it, and the thicker border shows the pressed state.
        /// </summary>
        private void btnCamMode_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // 滑鼠按住時則必須啟動mouse capture事件
            btnCamMode.CaptureMouse();
            btnCamMode.BorderThickness = new Thickness(3);

            e.Handled = true;
        }

        /// <summary>
        /// The mode changes only if the release happens over the button, so dragging off before
        /// releasing cancels the switch. The border returns to 2 either way.
        /// </summary>
        private void btnCamMode_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // 鬆開時如果mouse capture為真
            if (btnCamMode.IsMouseCaptured)
            {
                // 釋放mouse capture事件
                btnCamMode.ReleaseMouseCapture();
                btnCamMode.BorderThickness = new Thickness(2);

                // 時如果為true才正常切換模式
                if (btnCamMode.IsMouseOver)
                {
                    ChangeModeIA();
                }
            }

            e.Handled = true;
        }

        #endregion Event

        #region ImageAnnotator

        /// <summary>
        /// Cycles the annotator mode, and does nothing without a camera. The old layout toggles
        /// between 0 and Drag, CustomVersion 4 toggles between Move and Drag, and any other layout
        /// goes Drag → 0, Move → Drag, and any other mode → Move.
        /// </summary>
        public void ChangeModeIA()
        {
            if (!hasCam)
            {
                return;
            }

            // 舊機版
            if (App.Version < (byte)layoutVersion.Briefing)
            {
                if (winCanvas.ObjMode == 0)
                {
                    ChangeModeIA((int)DrawingMode.Drag);
                }
                else
                {
                    ChangeModeIA(0);
                }
            }

            // 4.4版
            else if (App.CustomVersion == 4)
            {
                if (winCanvas.ObjMode == (int)DrawingMode.Move)
                {
                    ChangeModeIA((int)DrawingMode.Drag);
                }
                else
                {
                    ChangeModeIA((int)DrawingMode.Move);
                }
            }

            // 一般模式
            else
            {
                if (winCanvas.ObjMode == (int)DrawingMode.Drag)
                {
                    ChangeModeIA(0);
                }
                else if (winCanvas.ObjMode == (int)DrawingMode.Move)
                {
                    ChangeModeIA((int)DrawingMode.Drag);
                }
                else
                {
                    ChangeModeIA((int)DrawingMode.Move);
                }
            }
        }

        /// <summary>
        /// In the old layout only 0 and Drag are handled: the method starts the storyboard and sets
        /// the icon, tooltip and winCanvas.ObjMode itself, and ignores any other value. In other
        /// layouts it only checks the matching toolbar button and shows a message, leaving ObjMode
        /// to be set by that button's Checked handler.
        /// </summary>
        public void ChangeModeIA(int objMode)
        {
            if (!hasCam)
            {
                return;
            }

            // 舊機版
            if (App.Version < (byte)layoutVersion.Briefing)
            {
                if (objMode == (int)DrawingMode.Drag)
                {
                    (Resources["toMode2"] as System.Windows.Media.Animation.Storyboard).Begin();
                    btnCamMode.Child = btnCamMode.Resources["icon2"] as System.Windows.Controls.Image;
                    btnCamMode.ToolTip = tipDragMode;
                    winCanvas.ObjMode = (int)DrawingMode.Drag;
                    winCanvas.ShowMessage(msgDragMode);
                }
                else if (objMode == 0)
                {
                    (Resources["toMode1"] as System.Windows.Media.Animation.Storyboard).Begin();
                    btnCamMode.Child = btnCamMode.Resources["icon1"] as System.Windows.Controls.Image;
                    btnCamMode.ToolTip = tipMaskMode;
                    winCanvas.ObjMode = 0;
                    winCanvas.ShowMessage(msgMaskMode);
                }
            }

            // 一般模式
            else
            {
                switch (objMode)
                {
                    case 0:
                        btnCursor.IsChecked = true;
                        winCanvas.ShowMessage(msgMaskMode);
                        break;

                    case (int)DrawingMode.Drag:
                        btnDrag.IsChecked = true;
                        winCanvas.ShowMessage(msgDragMode);
                        break;

                    case (int)DrawingMode.Move:
                        btnMove.IsChecked = true;
                        winCanvas.ShowMessage(msgMoveMode);
                        break;
                }
            }
        }

        /// <summary>
        /// Passes nRotateIndex to the annotator, then maps rotateAngle, truncated to an int, onto
        /// winCanvas.Rotate in quarter turns: 90 → 1, 180 → 2, 270 → 3, and any other angle → 0.
        /// </summary>
        public void RotateCam()
        {
            LightDXDLL.AD_ANNOTATE_SetRotateFlipType(hldxPtr, videoProperty.nRotateIndex);

            switch ((int)videoProperty.rotateAngle)
            {
                case 90:
                    winCanvas.Rotate = 1;
                    break;

                case 180:
                    winCanvas.Rotate = 2;
                    break;

                case 270:
                    winCanvas.Rotate = 3;
                    break;

                default:
                    winCanvas.Rotate = 0;
                    break;
            }

            // 側翻影像時要重設Mask大小
            if (videoProperty.mirror == 1 || videoProperty.mirror == 2)
            {
                // When mirror is 1 or 2, the mask rectangle is set to zero size and the ROI is
                // reset to the full normalized frame (0, 0, 1, 1).
                winCanvas.rectangle.Width = 0;
                winCanvas.rectangle.Height = 0;
                UpdateRoi(new Rect(0, 0, 1, 1));
            }
        }

        /// <summary>
        /// Applies the same rotate/flip index as RotateCam but also resets the fit mode. It leaves
        /// the canvas rotation and the mask as they are.
        /// </summary>
        public void FlipCam()
        {
            LightDXDLL.AD_ANNOTATE_SetRotateFlipType(hldxPtr, videoProperty.nRotateIndex);
            LightDXDLL.AD_ANNOTATE_SetFitMode(hldxPtr, (int)ImageFitMode.OriginalRatioFillMax);
        }

        /// <summary>
        /// Records how long the capture took, in milliseconds, in Model.MsgDebug, and returns null
        /// when the capture fails. The watermark is added only when IsWatermarkChecked and
        /// HasWatermark are both set, and btnInvert's state is passed to the capture call.
        /// </summary>
        public BitmapSource TakePicture()
        {
            int ts = System.Environment.TickCount;

            BitmapSource bitmapSource = LightDXDLL.TakePictureH(hldxPtr, btnInvert.IsChecked.Value);//不要在C#內做統一鏡射翻轉，但在Canon E+GDII相機需要
            Model.MsgDebug = string.Format("TakePicture = {0}ms", System.Environment.TickCount - ts);

            if (bitmapSource == null) return null;

            // 貼浮水印
            if (Model.IsWatermarkChecked && Model.HasWatermark)
            {
                bitmapSource = AddWatermark(bitmapSource);
            }

            return bitmapSource;
        }

        #endregion ImageAnnotator

        #region Camera Control

        /// <summary>
        /// Checking this button enables the double-snapshot option and, when FunDoubleSnapshot is
        /// on, also ticks it. Unchecking only disables the option and leaves IsFunDsCheck as it is;
        /// the capture click needs both flags.
        /// </summary>
        private void btnAddCam_Checked(object sender, RoutedEventArgs e)
        {
            Model.IsFunDsEnable = true;

            // 啟動時force on
            if (Model.FunDoubleSnapshot)
            {
                Model.IsFunDsCheck = true;
            }
        }

        private void btnAddCam_Unchecked(object sender, RoutedEventArgs e)
        {
            Model.IsFunDsEnable = false;
        }

        /// <summary>
        /// 按下按鈕後會有2秒鐘緩衝時間
        /// </summary>
        private void sleepWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The wait runs on a worker thread so the UI is not blocked. The completed handler
            // then runs on the UI thread that started the worker, where it can touch btnRecord.
            Thread.Sleep(2000);
        }

        private void sleepWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            btnRecord.IsEnabled = true;
        }

        private void btnZoomIn_Click(object sender, RoutedEventArgs e)
        {
            ZoomIn();
        }

        private void btnZoomOut_Click(object sender, RoutedEventArgs e)
        {
            ZoomOut();
        }

        private void btnZoomBack_Click(object sender, RoutedEventArgs e)
        {
            ZoomBack();
        }

        /// <summary>
        /// 撐邊放大模式，確保轉入Mask再放大時不會有黑邊
        /// </summary>
        private void btnZoomOG_Click(object sender, RoutedEventArgs e)
        {
            // Scale becomes the larger of the two source-to-host ratios, with source width and
            // height swapped when rotated. Example: a 1920×1080 source in a 960×720 host at 0°
            // gives 1.5 for height and 2.0 for width, so Scale is 2.0. A host size of 0 or less
            // counts as 1 for that axis, and any angle other than 0 or 180 is treated as rotated.
            if (!hasCam)
            {
                return;
            }

            double ogZoomH;
            if (videoProperty.rotateAngle == 0 || videoProperty.rotateAngle == 180)
            {
                ogZoomH = (borderHost.ActualHeight <= 0) ? 1 : videoProperty.VideoSrc.Height / borderHost.ActualHeight;
            }
            else
            {
                ogZoomH = (borderHost.ActualHeight <= 0) ? 1 : videoProperty.VideoSrc.Width / borderHost.ActualHeight;
            }

            double ogZoomW;
            if (videoProperty.rotateAngle == 0 || videoProperty.rotateAngle == 180)
            {
                ogZoomW = (borderHost.ActualWidth <= 0) ? 1 : videoProperty.VideoSrc.Width / borderHost.ActualWidth;
            }
            else
            {
                ogZoomW = (borderHost.ActualWidth <= 0) ? 1 : videoProperty.VideoSrc.Height / borderHost.ActualWidth;
            }

            videoProperty.Scale = (ogZoomH > ogZoomW) ? ogZoomH : ogZoomW;

            // 代表全取
            SetRoi(new Rect(0, 0, 1, 1));
            // Shift goes back to the origin so the full-frame ROI is shown without panning before
            // SetScaling applies the new scale.
            winCanvas.Shift = new Point(0, 0);

            SetScaling();
        }

        #endregion Camera Control

        #region Function 4.1

        // =====================================
        // Function 4.1
        // =====================================

        private void btnRotateRight_Click(object sender, RoutedEventArgs e)
        {
            RotateRight();
        }

        private void btnRotateLeft_Click(object sender, RoutedEventArgs e)
        {
            RotateLeft();
        }

        /// <summary>
        /// Returns early while the button is disabled, so calls made from code obey the same
        /// enablement as clicks. The angle wraps into the 0 to 359 range, so 270 + 90 = 360 becomes
        /// 0.
        /// </summary>
        public void RotateRight()
        {
            if (!btnRotateRight.IsEnabled)
            {
                return;
            }

            videoProperty.rotateAngle += 90;
            if (videoProperty.rotateAngle >= 360)
            {
                videoProperty.rotateAngle -= 360;
            }

            RotateCam();
            UpdateSrcRect();

            winCanvas.ShowMessage(string.Format("{0} {1}°", msgRotate, videoProperty.rotateAngle));
        }

        public void RotateLeft()
        {
            if (!btnRotateLeft.IsEnabled)
            {
                return;
            }

            // The angle wraps the other way, so 0 − 90 = −90 becomes 270.
            videoProperty.rotateAngle -= 90;
            if (videoProperty.rotateAngle < 0)
            {
                videoProperty.rotateAngle += 360;
            }

            RotateCam();
            UpdateSrcRect();

            winCanvas.ShowMessage(string.Format("{0} {1}°", msgRotate, videoProperty.rotateAngle));
        }

        public void ZoomIn()//使 C# 也可呼叫ZoomIn 會有相同效果
        {
            if (!hasCam || !btnZoomIn.IsEnabled)
            {
                return;
            }

            // A 1×1 mask (full frame) or a 0×0 mask zooms by a fixed step. Otherwise the scale is
            // set so the mask's smaller side fills the view; for example, a 0.25 × 0.5 mask gives
            // Scale 4.
            if (videoProperty.Mask.Width == 1 && videoProperty.Mask.Height == 1 ||
                videoProperty.Mask.Width == 0 && videoProperty.Mask.Height == 0)
            {
                videoProperty.Scale += zoomDegree;
                SetScaling();
            }
            else
            {
                videoProperty.Scale = (videoProperty.Mask.Width < videoProperty.Mask.Height) ?
                    1 / videoProperty.Mask.Width : 1 / videoProperty.Mask.Height;
                SetScalingMask();
            }

            winCanvas.ShowMessage(string.Format("Zoom {0:0.0}x", videoProperty.Scale));
        }

        public void ZoomOut()//使 C# 也可呼叫ZoomOut 會有相同效果
        {
            if (!hasCam || !btnZoomOut.IsEnabled)
            {
                return;
            }

            // Zooming out always steps by zoomDegree and ignores the mask, unlike ZoomIn.
            videoProperty.Scale -= zoomDegree;
            SetScaling();

            winCanvas.ShowMessage(string.Format("Zoom {0:0.0}x", videoProperty.Scale));
        }

        public void ZoomBack()//使 C# 也可呼叫ZoomBack 會有相同效果
        {
            if (!hasCam || !btnZoomBack.IsEnabled)
            {
                return;
            }

            // Resets the scale to 1, the ROI to the full frame and the shift to zero, in that
            // order, before SetScaling.
            videoProperty.Scale = 1;

            // 代表全取
            SetRoi(new Rect(0, 0, 1, 1));
            winCanvas.Shift = new Point(0, 0);

            //震動異常修正
            SetScaling();

            winCanvas.ShowMessage(string.Format("Zoom {0:0.0}x", videoProperty.Scale));
        }

        #endregion Function 4.1

        #region Paint Control

        #region Gallery

        /// <summary>
        /// 刪除所有資料
        /// </summary>
        private void btnDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            List<string> fileList = new List<string>();

            // In multi-select mode only checked items whose files exist are deleted; the mode is
            // then turned off, the selection cleared and the gallery rebuilt. Otherwise a
            // confirmation dialog is shown, and its OK action deletes every existing file and
            // clears the gallery data.
            if (btnDelete.IsChecked.Value)
            {
                foreach (PhotoData data in listPhotoData)
                {
                    if (data.IsChecked)
                    {
                        if (File.Exists(data.filePath))
                        {
                            File.Delete(data.filePath);
                            fileList.Add(data.filePath);
                        }
                    }
                }

                btnDelete.IsChecked = false;
                PhotoData.currentSelection = null;

                UpdateGallery();
            }
            else
            {
                bool title = true;
                bool msg = true;
                string word = FindResource("v_msgAllClear") as string;

                Action okAction = () =>
                {
                    foreach (PhotoData data in listPhotoData)
                    {
                        if (File.Exists(data.filePath))
                        {
                            File.Delete(data.filePath);
                            fileList.Add(data.filePath);
                        }
                    }

                    ClearPhotoData();
                };

                WinMessage.ShowMessage(title, msg, word, okAction);
            }

            // Only paths whose files existed and were deleted are passed to the viewer; if nothing
            // was removed, the array is empty.
            DeleteViewerPhoto.Invoke(fileList.ToArray());
        }

        /// <summary>
        /// 開啟多選刪除模式
        /// </summary>
        private void btnDelete_Checked(object sender, RoutedEventArgs e)
        {
            foreach (PhotoData data in listPhotoData)
            {
                data.checkBox.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// 關閉多選刪除模式
        /// </summary>
        private void btnDelete_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (PhotoData data in listPhotoData)
            {
                data.IsChecked = false;
                data.checkBox.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 刪除某一檔案
        /// </summary>
        public void DeleteData(PhotoData data)
        {
            if (File.Exists(data.filePath))
            {
                File.Delete(data.filePath);
            }

            PhotoData.currentSelection = null;
            UpdateGallery();

            DeleteViewerPhoto.Invoke(new string[] { data.filePath });
        }

        #endregion Gallery

        // =====================================
        // 側邊攝影棚
        // =====================================

        private void TabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Switching to tab index 5 unchecks the five settings toggle buttons; any other index
            // changes nothing.
            int index = tabControl.SelectedIndex;

            // ViewImage tab
            if (index == 5)
            {
                btnSetDeskew.IsChecked = false;
                btnSetMerge.IsChecked = false;
                btnSetRecognition.IsChecked = false;
                btnSetFtp.IsChecked = false;
                btnSetMultiDeskew.IsChecked = false;
            }
        }

        // =====================================
        // 畫圖遮罩
        // =====================================

        private void btnCursor_Checked(object sender, RoutedEventArgs e)
        {
            // Each tool handler here writes a mode number into winCanvas.ObjMode. ChangeModeIA
            // shows the mask-mode message for 0.
            winCanvas.ObjMode = 0;
        }

        private void btnPen1_Checked(object sender, RoutedEventArgs e)
        {
            winCanvas.ObjMode = (int)DrawingMode.Pen1;
        }

        private void btnPen2_Checked(object sender, RoutedEventArgs e)
        {
            winCanvas.ObjMode = (int)DrawingMode.Pen2;
        }

        // =====================================
        // 副屏控制
        // =====================================

        private void btnDrag_Checked(object sender, RoutedEventArgs e)
        {
            winCanvas.ObjMode = (int)DrawingMode.Drag;
        }

        private void btnMove_Checked(object sender, RoutedEventArgs e)
        {
            winCanvas.ObjMode = (int)DrawingMode.Move;
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // winCanvas is checked for null only in this handler; the other handlers write to it
            // directly.
            if (winCanvas != null)
            {
                winCanvas.MarkClear();
            }
        }

        // =====================================
        // 標記圖形
        // =====================================

        private void btnLine_Checked(object sender, RoutedEventArgs e)
        {
            // These shape buttons set the fixed numbers 1 to 5 rather than DrawingMode members.
            // The matching ...2 click handlers below select a shape by checking one of these
            // buttons.
            winCanvas.ObjMode = 1;
        }

        private void btnRect_Checked(object sender, RoutedEventArgs e)
        {
            winCanvas.ObjMode = 2;
        }

        private void btnEllipse_Checked(object sender, RoutedEventArgs e)
        {
            winCanvas.ObjMode = 3;
        }

        private void btnPolygon_Checked(object sender, RoutedEventArgs e)
        {
            winCanvas.ObjMode = 4;
        }

        private void btnTriangle_Checked(object sender, RoutedEventArgs e)
        {
            winCanvas.ObjMode = 5;
        }

        private void btnText_Click(object sender, RoutedEventArgs e)
        {
            // The mode is set to 10 before the dialog opens, so it stays 10 even if the dialog is
            // cancelled. The text and its prototype are replaced only when the dialog returns
            // true.
            winCanvas.ObjMode = 10;

            NewTextDialog dlg = new NewTextDialog();

            if ((bool)dlg.ShowDialog())
            {
                winCanvas.textString = NewTextDialog.word;
                winCanvas.textBlockPrototype = NewTextDialog.textBlock;
            }
        }

        private void btnPolygon2_Click(object sender, RoutedEventArgs e)
        {
            btnPolygon.IsChecked = true;
        }

        private void btnEllipse2_Click(object sender, RoutedEventArgs e)
        {
            btnEllipse.IsChecked = true;
        }

        private void btnRectange2_Click(object sender, RoutedEventArgs e)
        {
            btnRect.IsChecked = true;
        }

        private void btnLine2_Click(object sender, RoutedEventArgs e)
        {
            btnLine.IsChecked = true;
        }

        private void btnTriangle2_Click(object sender, RoutedEventArgs e)
        {
            btnTriangle.IsChecked = true;
        }

        private void btnMenuOpen_Click(object sender, RoutedEventArgs e)
        {
            (sender as System.Windows.Controls.Button).ContextMenu.IsOpen = true;
        }

        private void MenuThick_Click(object sender, RoutedEventArgs e)
        {
            // The thickness comes from the clicked item's Tag, converted to a short; a Tag that is
            // not numeric makes Convert throw.
            winCanvas.DrawLength = Convert.ToInt16((sender as System.Windows.Controls.MenuItem).Tag);
        }

        private void btnColor1_Click(object sender, RoutedEventArgs e)
        {
            if (colorDialog.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
            {
                // checkFrame is ticked first, so opacity is 255 here and BrushColor1 is the chosen
                // colour, fully opaque. brush1 is built with FromRgb, which is also opaque.
                checkFrame.IsChecked = true;
                int opacity = (bool)checkFrame.IsChecked ? 255 : 0;

                brush1.Color = Color.FromRgb(colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
                winCanvas.BrushColor1 = Color.FromArgb((byte)opacity, brush1.Color.R, brush1.Color.G, brush1.Color.B);
            }
        }

        #endregion Paint Control
    }
}
