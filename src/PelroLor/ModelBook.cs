/*
 * Holds the state of a page-capture session for WPF data binding: the captured page files, the
 * folder they live in, the page numbering and the picture currently shown. In mode 0, pages are
 * numbered in two passes. The first pass steps through odd numbers. After IsOdd is set to false,
 * the second pass steps through even numbers downward or upward, and CurrentState shows FIN once
 * that pass runs past its end. AddPage and Undo move CurrentPage and add or delete files on disk,
 * while Rename, Clear and Reset move, replace or empty the session. Selecting a PageItem loads its
 * image and fits it to the last size given to AutoRatio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Media.Imaging;

namespace PelroLor
{
    public class ModelBook : INotifyPropertyChanged
    {
        /// <summary>
        /// -1 means no mode is chosen (IsModeSelect). The values 0, 1 and 2 are exposed as IsMode1,
        /// IsMode2 and IsMode3.
        /// </summary>
        private int mode = -1;
        private PageInfor pageItem;
        /// <summary>
        /// The number the next added page will take. In the even pass it can step to 0 or past
        /// maxPage, which CurrentState reports as FIN.
        /// </summary>
        private int currentPage = 1;
        private bool isReverse = true;
        private bool isReverseEnabled = true;
        /// <summary>
        /// True during the odd pass. It is cleared to start the even pass and set again by Clear,
        /// Reset or an Undo that lands on an odd index.
        /// </summary>
        private bool isOdd = true;
        private string folder;
        private string folderName;
        /// <summary>
        /// Highest page number an upward even pass may reach. It is taken from CurrentPage when
        /// IsOdd turns false.
        /// </summary>
        private int maxPage = 0;
        /// <summary>
        /// The settings from isPdfChecked down to fingerRange are only stored and announced to
        /// bindings; no code in this class reads them.
        /// </summary>
        private bool isPdfChecked = false;
        private bool isCorrectCurve = false;
        private bool isRemoveFinger = true;
        private bool isRemoveCLine = true;
        private int cLineWidth = 20;
        private int cCurveMode = 3;
        private double fingerDist = 0.5;
        private int fingerRed = 160;
        private int fingerBlue = 110;
        private int fingerRange = 30;
        private bool isVisible = true;
        private BitmapSource bitSource;
        /// <summary>
        /// Scale from source pixels to displayed size. The Ratio setter never stores a value below
        /// 0.01.
        /// </summary>
        private double ratio = 1;
        /// <summary>
        /// Last area size handed to AutoRatio(width, height). Both stay 0 until then, so
        /// AutoRatio() computes a ratio of 0, which Ratio ignores.
        /// </summary>
        public double ParentWidth;
        public double ParentHeight;
        /// <summary>
        /// Displayed size, recomputed as the source pixel size times ratio on each accepted Ratio
        /// change.
        /// </summary>
        private System.Windows.Size dstSize = new System.Windows.Size(0, 0);
        private int jpgQuailty = 70;

        /// <summary>
        /// Starts with an empty page list. Folder stays null until NewFolder or the Folder setter
        /// runs, so Root, GetFilename and Rename need one of them first.
        /// </summary>
        public ModelBook()
        {
            BookPages = new ObservableCollection<PageInfor>();
        }

        public int Mode
        {
            get { return mode; }
            set
            {
                mode = value;
                // Each IsMode flag is computed from mode, so a change must refresh all of them
                // together.
                OnPropertyChanged("Mode");
                OnPropertyChanged("IsMode1");
                OnPropertyChanged("IsMode2");
                OnPropertyChanged("IsMode3");
                OnPropertyChanged("IsModeSelect");
            }
        }

        public bool IsMode1
        {
            get { return mode.Equals(0); }
            set
            {
                // Assigning false does nothing, so only the flag being switched on changes Mode.
                // The same pattern holds for the other three flags.
                if (value)
                {
                    Mode = 0;
                }
            }
        }

        public bool IsMode2
        {
            get { return Mode.Equals(1); }
            set
            {
                if (value)
                {
                    Mode = 1;
                }
            }
        }

        public bool IsMode3
        {
            get { return Mode.Equals(2); }
            set
            {
                if (value)
                {
                    Mode = 2;
                }
            }
        }

        public bool IsModeSelect
        {
            get { return Mode.Equals(-1); }
            set
            {
                if (value)
                {
                    Mode = -1;
                }
            }
        }

        /// <summary>
        /// The setter raises no notification. The code here only clears and adds to the collection
        /// created in the constructor, which keeps existing bindings valid.
        /// </summary>
        public ObservableCollection<PageInfor> BookPages
        {
            get;
            set;
        }

        public int TotalPage
        {
            get
            {
                if (BookPages == null)
                    return 0;
                return BookPages.Count;
            }
        }

        public PageInfor PageItem
        {
            get
            {
                return pageItem;
            }
            set
            {
                pageItem = value;
                // A null item clears the picture and resets Ratio to 1, and an existing file is
                // loaded and fitted to the last area size. A non-null item whose file is missing
                // leaves the previous picture in place.
                if (pageItem == null)
                {
                    ClosePicture();
                }
                else if (File.Exists(pageItem.Fullname))
                {
                    OpenPicture(pageItem.Fullname);
                    AutoRatio();
                }
                OnPropertyChanged("PageItem");
                OnPropertyChanged("CurrentFilename");
                OnPropertyChanged("HasSelectedItem");
            }
        }

        public bool HasSelectedItem
        {
            get
            {
                return pageItem != null;
            }
        }

        public string Folder
        {
            get
            {
                return folder;
            }
            set
            {
                folder = value;
                OnPropertyChanged("Folder");
                // Root is derived from folder, so it is refreshed with it.
                OnPropertyChanged("Root");
            }
        }

        public string Root
        {
            get
            {
                // Parent directory of Folder, used as the base for Rename and Clear. It is null
                // when folder is null or a root path.
                return Path.GetDirectoryName(folder);
            }
        }

        public string FolderName
        {
            get { return folderName; }
            set
            {
                folderName = value;
                OnPropertyChanged("FolderName");
            }
        }

        public string CurrentFilename
        {
            get
            {
                if (pageItem == null)
                {
                    return string.Empty;
                }
                return pageItem.Fullname;
            }
        }

        public int CurrentPage
        {
            get
            {
                return currentPage;
            }
            set
            {
                currentPage = value;
                OnPropertyChanged("CurrentPage");
                // CurrentState depends on currentPage, so it is raised here as well.
                OnPropertyChanged("CurrentState");
            }
        }

        /// <summary>
        /// Only mode 0 steps by two: forward in the odd pass or in an upward even pass, backward in
        /// a reversed even pass. Other modes count by one. With currentPage 5, the odd pass gives 7
        /// and a reversed even pass gives 3.
        /// </summary>
        public int NextPageIndex
        {
            get
            {
                if (IsMode1)
                {
                    if (isOdd || isReverse.Equals(false))
                    {
                        return currentPage + 2;
                    }
                    else
                    {
                        return currentPage - 2;
                    }
                }
                else
                {
                    return currentPage + 1;
                }
            }
        }

        /// <summary>
        /// Uses the mode-0 stepping whatever Mode is. With currentPage 5, it gives 3 in the odd
        /// pass or an upward even pass, and 7 in a reversed even pass.
        /// </summary>
        public int PrePageIndex
        {
            get
            {
                if (isOdd || isReverse.Equals(false))
                {
                    return currentPage - 2;
                }
                else
                {
                    return currentPage + 2;
                }
            }
        }

        public bool IsOdd
        {
            get
            {
                return isOdd;
            }
            set
            {
                // Work happens only on a real change. After pages 1, 3 and 5, currentPage is 7, so
                // leaving the odd pass sets maxPage to 6 and starts the even pass at 6 when
                // reversed or at 2 otherwise, then locks the direction. Returning to the odd pass
                // only unlocks the direction.
                if (isOdd != value)
                {
                    if (isOdd.Equals(true))
                    {
                        maxPage = currentPage - 1;
                        if (isReverse.Equals(true))
                        {
                            CurrentPage = currentPage - 1;
                        }
                        else
                        {
                            CurrentPage = 2;
                        }
                        IsReverseEnabled = false;
                    }
                    else
                    {
                        IsReverseEnabled = true;
                    }
                }
                // Assigned even when unchanged, so the notifications below still fire.
                isOdd = value;
                OnPropertyChanged("IsOdd");
                OnPropertyChanged("IsOddEnabled");
            }
        }

        public bool IsOddEnabled
        {
            get
            {
                // True only while in the odd pass with at least one page captured.
                return isOdd && BookPages.Count != 0;
            }
        }

        public bool IsReverse
        {
            get
            {
                return isReverse;
            }
            set
            {
                isReverse = value;
                OnPropertyChanged("IsReverse");
                OnPropertyChanged("IsDirect");
            }
        }

        public bool IsReverseEnabled
        {
            get { return isReverseEnabled; }
            set
            {
                isReverseEnabled = value;
                OnPropertyChanged("IsReverseEnabled");
            }
        }

        public bool IsDirect
        {
            get
            {
                // Inverse of IsReverse. Its setter writes IsReverse, which raises both names.
                return IsReverse.Equals(false);
            }
            set
            {
                IsReverse = !value;
            }
        }

        public string CurrentState
        {
            get
            {
                // The odd pass always shows the number. The even pass shows FIN once the next
                // number falls to 0 or below when reversed, or above maxPage when upward. With
                // maxPage 6, upward stepping 2, 4, 6 reaches 8, which shows FIN.
                if (isOdd)
                {
                    return currentPage.ToString();
                }
                else
                {
                    if (isReverse)
                    {
                        if (currentPage <= 0)
                        {
                            return "FIN";
                        }
                        else
                        {
                            return currentPage.ToString();
                        }
                    }
                    else
                    {
                        if (currentPage > maxPage)
                        {
                            return "FIN";
                        }
                        else
                        {
                            return currentPage.ToString();
                        }
                    }
                }
            }
        }

        public bool IsStateFinish
        {
            get
            {
                // Compares against the literal CurrentState produces, so the two strings must stay
                // identical.
                return CurrentState.Equals("FIN");
            }
        }

        public bool IsPdfChecked
        {
            get
            {
                return isPdfChecked;
            }
            set
            {
                isPdfChecked = value;
                OnPropertyChanged("IsPdfChecked");
            }
        }


        public bool IsCorrectCurve
        {
            get
            {
                return isCorrectCurve;
            }
            set
            {
                isCorrectCurve = value;
                OnPropertyChanged("IsCorrectCurve");
            }
        }

        public bool IsRemoveFinger
        {
            get
            {
                return isRemoveFinger;
            }
            set
            {
                isRemoveFinger = value;
                OnPropertyChanged("IsRemoveFinger");
            }
        }

        public bool IsRemoveCLine
        {
            get
            {
                return isRemoveCLine;
            }
            set
            {
                isRemoveCLine = value;
                OnPropertyChanged("IsRemoveCLine");
            }
        }

        public int CLineWidth
        {
            get
            {
                return cLineWidth;
            }
            set
            {
                cLineWidth = value;
                OnPropertyChanged("CLineWidth");
            }
        }

        public int CCurveMode
        {
            get
            {
                return cCurveMode;
            }
            set
            {
                cCurveMode = value;
                OnPropertyChanged("CCurveMode");
            }
        }

        public double FingerDist
        {
            get
            {
                return fingerDist;
            }
            set
            {
                fingerDist = value;
                OnPropertyChanged("FingerDist");
            }
        }

        public int FingerRed
        {
            get
            {
                return fingerRed;
            }
            set
            {
                fingerRed = value;
                OnPropertyChanged("FingerRed");
            }
        }

        public int FingerBlue
        {
            get
            {
                return fingerBlue;
            }
            set
            {
                fingerBlue = value;
                OnPropertyChanged("FingerBlue");
            }
        }

        public int FingerRange
        {
            get
            {
                return fingerRange;
            }
            set
            {
                fingerRange = value;
                OnPropertyChanged("FingerRange");
            }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                OnPropertyChanged("IsVisible");
                OnPropertyChanged("IsVisibleV");
            }
        }

        public Visibility IsVisibleV
        {
            get
            {
                // False maps to Hidden rather than Collapsed, so the element keeps its layout
                // space. The setter treats Collapsed like Hidden.
                if (isVisible.Equals(false))
                {
                    return Visibility.Hidden;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            set
            {
                IsVisible = (value == Visibility.Visible);
            }
        }

        public string GetFilename(int index)
        {
            // Index 7 gives P0007 inside folder. Indexes above 9999 simply use more digits, and no
            // extension is added.
            string file = string.Format("P{0:0000}", index);
            return Path.Combine(folder, file);
        }

        public string GetNewFolder()
        {
            // The name is the local time as 14 digits, year through second, so two calls in the
            // same second return the same path. Unlike NewFolder, the path is placed inside folder
            // rather than beside it.
            DateTime date = DateTime.Now;
            string file = string.Format("{0:0000}{1:00}{2:00}{3:00}{4:00}{5:00}", date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
            return Path.Combine(folder, file);
        }

        /// <summary>
        /// Renames the session folder to FolderName under Root and gives each page the same file
        /// name in the new directory. It returns 0 with nothing moved when the target already
        /// exists, after restoring FolderName to the current folder's name. When Folder does not
        /// exist on disk, only Folder and the page paths change.
        /// </summary>
        public int Rename()
        {
            try
            {
                string path = Path.Combine(Root, folderName);
                if (Directory.Exists(Folder) == true)
                {
                    if (Directory.Exists(path) == true)
                    {
                        FolderName = Path.GetFileName(Folder);
                        return 0;
                    }
                    Directory.Move(folder, path);
                }

                Folder = path;
                foreach (var item in BookPages)
                {
                    item.Fullname = Path.Combine(path, Path.GetFileName(item.Fullname));
                }

                // 성공
                return 1;
            }
            catch (Exception e)
            {
                // Any exception restores FolderName to the last segment of Folder, so the bound
                // name matches the folder still in use.
                MessageBox.Show(e.Message);
                FolderName = Path.GetFileName(Folder);

                // 실패
                return -1;
            }
        }

        /// <summary>
        /// If dstFolder exists, page files are moved into it one by one, replacing same-named
        /// files, and the old directory stays behind. Otherwise the whole directory is moved.
        /// Folder becomes dstFolder in every successful case, including when the old directory is
        /// missing, but FolderName is not updated.
        /// </summary>
        public int Rename(string dstFolder)
        {
            try
            {
                string destPath;
                if (Directory.Exists(Folder) == true)
                {
                    if (Directory.Exists(dstFolder) == true)
                    {
                        Directory.CreateDirectory(dstFolder);
                        foreach (var item in BookPages)
                        {
                            destPath = Path.Combine(dstFolder, Path.GetFileName(item.Fullname));
                            if (File.Exists(destPath))
                            {
                                File.Delete(destPath);
                            }
                            File.Move(item.Fullname, destPath);
                            item.Fullname = destPath;
                        }
                    }
                    else
                    {
                        Directory.Move(folder, dstFolder);
                        foreach (var item in BookPages)
                        {
                            item.Fullname = Path.Combine(dstFolder, Path.GetFileName(item.Fullname));
                        }
                    }
                }

                Folder = dstFolder;
                return 1;
            }
            catch (Exception e)
            {
                // If a file move fails midway, pages moved before it keep their new Fullname while
                // Folder still names the old directory.
                MessageBox.Show(e.Message);
                FolderName = Path.GetFileName(Folder);
                return -1;
            }
        }

        public void NewFolder(string root)
        {
            // Only computes the path; no directory is created. FolderName receives the bare
            // 14-digit timestamp.
            DateTime date = DateTime.Now;
            string folderName = string.Format("{0:0000}{1:00}{2:00}{3:00}{4:00}{5:00}", date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
            Folder = Path.Combine(root, folderName);
            FolderName = folderName;
        }

        public void Clear()
        {
            // Drops the list without deleting any file. Root is read before Folder changes, so the
            // new timestamp folder shares the old parent. Mode and maxPage are kept.
            BookPages.Clear();
            NewFolder(Root);
            CurrentPage = 1;
            IsOdd = true;
            OnPropertyChanged("TotalPage");
        }

        public void Reset()
        {
            // Unlike Clear, deletes each page file that still exists and keeps the same Folder.
            foreach (var item in BookPages)
            {
                if (File.Exists(item.Fullname))
                    File.Delete(item.Fullname);
            }
            BookPages.Clear();
            CurrentPage = 1;
            IsOdd = true;
            OnPropertyChanged("TotalPage");
        }

        public PageInfor AddPage(string filename, int index)
        {
            // The caller's index is stored as given. CurrentPage then advances by NextPageIndex,
            // for example 1 to 3 in the odd pass of mode 0, or 1 to 2 in other modes.
            PageInfor page = new PageInfor(filename, index);
            BookPages.Add(page);
            CurrentPage = NextPageIndex;

            // The first added page is what makes IsOddEnabled true.
            OnPropertyChanged("IsOddEnabled");
            OnPropertyChanged("TotalPage");

            return page;
        }

        public void Undo()
        {
            // Modes other than 0 and 1 fall through the switch and remove nothing.
            if (BookPages.Count <= 0)
            {
                return;
            }

            switch (Mode)
            {
                case 0:
                    {
                        ModelBook.PageInfor page = BookPages.Last();
                        BookPages.Remove(page);
                        if (File.Exists(page.Fullname))
                        {
                            File.Delete(page.Fullname);
                        }
                        // The removed index becomes the next number to capture. Undoing page 6 in
                        // a reversed even pass makes 6 next again. Undoing page 5 right after
                        // switching passes gives an odd number, which returns to the odd pass and
                        // unlocks the direction.
                        CurrentPage = page.Index;
                        if ((CurrentPage % 2).Equals(1))
                        {
                            IsOdd = true;
                        }

                        break;
                    }
                case 1:
                    {
                        // Mode 1 removes pages in pairs. With pages 1 to 4, pages 4 and then 3 go,
                        // and CurrentPage becomes 3. With a single page the loop stops early and
                        // that page's index is used.
                        int index = 1;
                        for (int i = 0; i < 2; i++)
                        {
                            ModelBook.PageInfor page = BookPages.LastOrDefault();
                            if (page == null)
                            {
                                break;
                            }
                            index = page.Index;
                            BookPages.Remove(page);
                            if (File.Exists(page.Fullname))
                            {
                                File.Delete(page.Fullname);
                            }
                        }

                        CurrentPage = index;

                        break;
                    }
            }

            OnPropertyChanged("TotalPage");
        }

        /// <summary>
        /// Pixel width of the bitmap, or 0 with no picture. Ratio, TipSize and AutoRatio all scale
        /// from it.
        /// </summary>
        public double SrcWidth
        {
            get
            {
                return bitSource != null ? bitSource.PixelWidth : 0;
            }
        }

        public double SrcHeight
        {
            get
            {
                return bitSource != null ? bitSource.PixelHeight : 0;
            }
        }

        public System.Windows.Size DstSize
        {
            get
            {
                return dstSize;
            }
            set
            {
                dstSize = value;
                OnPropertyChanged("DstSize");
                OnPropertyChanged("DstWidth");
                OnPropertyChanged("DstHeight");
            }
        }

        public double DstWidth
        {
            get
            {
                return dstSize.Width;
            }
            set
            {
                // Writes into the dstSize struct field in place and raises only DstWidth, not
                // DstSize.
                dstSize.Width = value;
                OnPropertyChanged("DstWidth");
            }
        }

        public double DstHeight
        {
            get
            {
                return dstSize.Height;
            }
            set
            {
                dstSize.Height = value;
                OnPropertyChanged("DstHeight");
            }
        }

        public BitmapSource BitSource
        {
            get { return bitSource; }
            set
            {
                bitSource = value;
                OnPropertyChanged("BitSource");
                OnPropertyChanged("SrcHeight");
                OnPropertyChanged("SrcWidth");
                OnPropertyChanged("HasSource");
                OnPropertyChanged("DpiX");
                OnPropertyChanged("DpiY");
                OnPropertyChanged("TipSize");
            }
        }

        public double Ratio
        {
            get { return ratio; }
            set
            {
                // Values below 0.01 are ignored, including the 0 AutoRatio yields with no picture
                // or a zero area.
                if (value < 0.01)
                    return;

                ratio = value;
                // A 2000 by 1500 source at ratio 0.5 gives a 1000 by 750 display size.
                DstWidth = SrcWidth * ratio;
                DstHeight = SrcHeight * ratio;
                OnPropertyChanged("Ratio");
            }
        }

        public bool HasSource
        {
            get
            {
                return bitSource != null;
            }
        }

        public double DpiX
        {
            get
            {
                if (bitSource == null)
                    return 0;
                return bitSource.DpiX;
            }
        }

        public double DpiY
        {
            get
            {
                if (bitSource == null)
                    return 0;
                return bitSource.DpiY;
            }
        }

        public System.Windows.Size TipSize
        {
            get
            {
                Rect rc = new Rect(0, 0, SrcWidth, SrcHeight);
                if (rc.Width == 0 || rc.Height == 0)
                    return rc.Size;
                // Fits the source into an 80 by 62 box, keeping its aspect ratio and enlarging
                // small images too. For 1600 by 1200 the factors are 0.05 and about 0.0517, so
                // 0.05 is used and the result is 80 by 60.
                double width = 80 / rc.Width;
                double height = 62 / rc.Height;
                double min = width < height ? width : height;
                rc.Scale(min, min);
                return rc.Size;
            }
        }

        public void OpenPicture(string filename)
        {
            try
            {
                BitmapImage imgSource = new BitmapImage();
                imgSource.BeginInit();
                // Uri expects an absolute path. A relative one throws, which the catch below
                // handles.
                imgSource.UriSource = new Uri(filename);
                // OnLoad decodes the whole file during EndInit, so no stream stays open and the
                // file can later be moved or deleted. IgnoreImageCache makes a file rewritten
                // under the same path load anew.
                imgSource.CacheOption = BitmapCacheOption.OnLoad;
                imgSource.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                imgSource.EndInit();
                BitSource = imgSource;
            }
            catch (Exception e)
            {
                // The picture is cleared before the message, so a failed load does not leave the
                // previous page displayed.
                ClosePicture();
                MessageBox.Show(e.Message);
            }
        }

        public void ClosePicture()
        {
            BitSource = null;
            // Set after BitSource, so with no source DstSize becomes 0 by 0.
            Ratio = 1;
        }

        public void AutoRatio()
        {
            AutoRatio(ParentWidth, ParentHeight);
        }

        public void AutoRatio(double width, double height)
        {
            // Takes the smaller of the two factors so the whole image fits. A 1000 by 800 area and
            // a 2000 by 1000 image give 0.5 and 0.8, so 0.5 is used.
            double xratio = SrcWidth > 0 ? width / SrcWidth : 0;
            double yratio = SrcHeight > 0 ? height / SrcHeight : 0;

            Ratio = xratio < yratio ? xratio : yratio;

            // Stored for the parameterless overload, which the PageItem setter calls.
            ParentWidth = width;
            ParentHeight = height;
        }

        #region INotifyPropertyChanged No Util
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so callers outside this class can also raise notifications for derived
        /// properties.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// One captured page. Fullname is rewritten by Rename, while Index is fixed at construction
        /// and read by Undo to restore CurrentPage.
        /// </summary>
        public class PageInfor
        {
            public PageInfor(string filename, int index)
            {
                Fullname = filename;
                Index = index;
            }

            public string Fullname
            {
                get;
                set;
            }

            public string Filename
            {
                get
                {
                    return Path.GetFileNameWithoutExtension(Fullname);
                }
            }

            public int Index
            {
                get;
                private set;
            }

            /// <summary>
            /// Returns the name without folder or extension, for example P0007 for a file named
            /// P0007.jpg.
            /// </summary>
            public override string ToString()
            {
                return Filename;
            }
        }
    }
}
