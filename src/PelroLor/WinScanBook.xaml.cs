/*
 * Drives a book-scanning window on top of a ModelBook held in DataContext, using delegates passed
 * in by the caller for the camera work. GrabNextPage and Retake pick file names from the model,
 * call the single or split grab delegate, and record the results as pages. Finish hands the sorted
 * page files to the viewer delegate, can write a PDF in the background, and then closes. LoadState
 * and SaveState keep the mode, folder and current page in App.ConfigCam[camIndex], so an
 * unfinished book can resume. Closing only hides the window, so one instance is reused across
 * sessions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


using iTextSharp.text;
using iTextSharp.text.pdf;

namespace PelroLor
{
    /// <summary>
    /// Interaction logic for WinScanBook.xaml
    /// </summary>
    public partial class WinScanBook : Window
    {
        /// <summary>
        /// Last mouse position inside the viewer during a drag-pan; each move event reads it and
        /// then overwrites it, so each scroll step is relative to the previous event.
        /// </summary>
        private Point tempPoint;

        /// <summary>
        /// Selects which App.ConfigCam entry LoadState and SaveState read and write.
        /// </summary>
        int camIndex;

        GrabImage TakePicture; //for mode 1, 2, 3
        GrabImageSplit TakePictureSplit; //for mode 4, 5
        ShowBook ShowResult;
        GrabStart ContinuousGrabStart;
        GrabStop ContinuousGrabStop;

        /// <summary>
        /// Receives a target file name and a rotate flag, and returns false on failure; the
        /// produced file name comes back through outname.
        /// </summary>
        public delegate bool GrabImage(string fileName, bool rotate, out string outname);
        /// <summary>
        /// Captures once and yields two files, one per half, named from the two given names.
        /// </summary>
        public delegate bool GrabImageSplit(string fileName, string fileName2, out string outName, out string outName2);
        public delegate void ShowBook(string[] folder);
        /// <summary>
        /// GrabStart and GrabStop both get isTimer false from this window; GrabStart also gets
        /// isBook true.
        /// </summary>
        public delegate void GrabStart(bool isTimer, bool isBook);
        public delegate void GrabStop(bool isTimer);

        /// <summary>
        /// Returns null when DataContext is not a ModelBook, so every member that uses Model needs
        /// the binding set first.
        /// </summary>
        private ModelBook Model { get { return DataContext as ModelBook; } }
        private string STR_FolderError = "The folder already exists";
        private string STR_TipChange = "The scanned pages will be clear, Still want to continue?";


        /// <summary>
        /// The five delegates are stored for later use and are not called here; camIndex picks the
        /// config entry used by LoadState and SaveState.
        /// </summary>
        public WinScanBook(GrabImage Snapshot, ShowBook toViewer, GrabStart funStart, GrabStop funStop, GrabImageSplit Snapshot2, int camIndex)
        {
            // Runs before InitializeComponent, so the window's own XAML resources do not exist yet
            // and the lookup falls back to application resources; FindResource throws if the key
            // is absent, so the field defaults above only hold if this line is removed.
            this.STR_FolderError = this.FindResource("c_msgFolderExists") as string;
            this.STR_TipChange = this.FindResource("b_tipChange") as string;

            this.InitializeComponent();

            // Keeps the list ordered by page file name, whatever order pages are added in.
            this.BookList.Items.SortDescriptions.Add( new SortDescription("Filename", ListSortDirection.Ascending));


            this.viewer.SizeChanged += new SizeChangedEventHandler(viewer_SizeChanged);

            // Each wrapper is a new delegate over the same targets as the argument.
            this.TakePicture = new GrabImage(Snapshot);
            this.TakePictureSplit = new GrabImageSplit(Snapshot2);
            this.ShowResult = new ShowBook(toViewer);
            this.ContinuousGrabStart = new GrabStart(funStart);
            this.ContinuousGrabStop = new GrabStop(funStop);

            this.camIndex = camIndex;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores an unfinished book from the camera's config each time the window loads.
            this.LoadState();
        }

        /// <summary>
        /// Turning the toggle off raises its Unchecked handler, which calls the stop delegate, so
        /// continuous grabbing does not outlive the window.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // stop continuous record thread
            if (this.btnAutoGrab.IsChecked.Value)
            {
                this.btnAutoGrab.IsChecked = false;
            }

            // A finished book is cleared before SaveState, so the saved mode becomes "0" and it is
            // not restored next time.
            if (this.Model.IsStateFinish)
            {
                this.Model.Clear();
            }

            this.SaveState();

            // Cancelling the close keeps this instance alive for reuse; Finish also ends up here
            // through Close.
            this.Hide();
            e.Cancel = true;
        }

        /// <summary>
        /// grab next page
        /// </summary>
        /// <returns></returns>
        public void GrabNextPage()
        {
            // Once the model reports the book is finished, another grab request turns into Finish.
            if (this.Model.IsStateFinish)
            {
                this.Finish();
                return;
            }

            // create folder
            if (!System.IO.Directory.Exists(this.Model.Folder))
            {
                System.IO.Directory.CreateDirectory(this.Model.Folder);
            }

            switch (this.Model.Mode)
            {
                case 0: // manual 
                    // Manual mode takes one picture per page; rotate is the inverse of IsOdd, so
                    // pages captured while IsOdd is false are rotated.
                    string filename = this.Model.GetFilename(this.Model.CurrentPage);
                    string outname = null;
                    if (!this.TakePicture(filename, !this.Model.IsOdd, out outname))
                    {
                        MessageBox.Show("Null IPictureDisp", "ERROR");
                        return;
                    }
                    // Only the page returned here becomes PageItem, which drives the selection and
                    // the ScrollIntoView below.
                    this.Model.PageItem = this.Model.AddPage(outname, this.Model.CurrentPage);
                    break;
                case 1: // odd and even is continuous
                    {
                        // Split capture fills two pages at once, named for CurrentPage and
                        // CurrentPage + 1; e.g. with CurrentPage 5 they are the names for pages 5
                        // and 6.
                        string filenameA2 = this.Model.GetFilename(this.Model.CurrentPage);
                        string filenameB2 = this.Model.GetFilename(this.Model.CurrentPage + 1);
                        string outname2 = null;
                        string outname3 = null;
                        if (!this.TakePictureSplit(filenameA2, filenameB2, out outname2, out outname3))
                        {
                            MessageBox.Show("Null IPictureDisp", "ERROR");
                            return;
                        }
                        // Both AddPage calls read CurrentPage when they run, so the second call
                        // sees whatever value the first one left.
                        this.Model.AddPage(outname2, this.Model.CurrentPage);
                        this.Model.PageItem = this.Model.AddPage(outname3, this.Model.CurrentPage);
                    }
                    break;
                case 2:
                    { // vice versa of Case1
                        // Same as case 1 with the two names swapped, so the first half of the
                        // capture is stored under the higher page number.
                        string filenameA2 = this.Model.GetFilename(this.Model.CurrentPage + 1);
                        string filenameB2 = this.Model.GetFilename(this.Model.CurrentPage);
                        string outname2 = null;
                        string outname3 = null;
                        if (!this.TakePictureSplit(filenameA2, filenameB2, out outname2, out outname3))
                        {
                            MessageBox.Show("Null IPictureDisp", "ERROR");
                            return;
                        }
                        this.Model.AddPage(outname2, this.Model.CurrentPage);
                        this.Model.PageItem = this.Model.AddPage(outname3, this.Model.CurrentPage);
                    }
                    break;
            }

            // Keeps the newest page visible in the list.
            this.BookList.ScrollIntoView(this.Model.PageItem);

            // Stops auto-grab once the last page has been taken; unchecking the toggle calls the
            // stop delegate.
            if (this.btnAutoGrab.IsChecked.Value && this.Model.IsStateFinish)
            {
                this.btnAutoGrab.IsChecked = false;
            }
        }

        public void Retake()
        {
            // Retake needs a selected page; PageItem is that page.
            if (this.Model.HasSelectedItem == false)
            {
                return;
            }

            ModelBook.PageInfor curPage = this.Model.PageItem;

            switch (this.Model.Mode)
            {
                case 0: // manual 
                    {
                        // The extension is dropped and the name rebuilt in the current folder, so
                        // the grab delegate writes over the same page file.
                        string filename = System.IO.Path.GetFileNameWithoutExtension(curPage.Fullname);
                        filename = System.IO.Path.Combine(this.Model.Folder, filename);
                        string outname = null;
                        // Rotation here depends on whether the page index is even, not on the
                        // model's current IsOdd.
                        if (!this.TakePicture(filename, curPage.Index % 2 == 0, out outname))
                        {
                            MessageBox.Show("Null IPictureDisp", "ERROR");
                            return;
                        }
                    }
                    break;
                case 1:
                    { // odd and even is continuous
                        // Index seems to count from 1 while BookPages counts from 0, hence
                        // pairedIndex - 1; e.g. Index 4 is even, pairs with 3 and reads
                        // BookPages[2], while Index 3 pairs with 4 and reads BookPages[3].
                        bool isOdd = curPage.Index % 2 == 0;
                        int pairedIndex = isOdd ? curPage.Index - 1 : curPage.Index + 1;
                        string pairedFileName = System.IO.Path.GetFileNameWithoutExtension(curPage.Fullname);
                        ModelBook.PageInfor pairedPage = this.Model.BookPages[pairedIndex - 1];
                        string filenameA = pairedPage.Filename;
                        
                        pairedFileName = System.IO.Path.Combine(this.Model.Folder, pairedFileName);
                        filenameA = System.IO.Path.Combine(this.Model.Folder, filenameA);

                        string outname = null;
                        string outname2 = null;
                        bool isOK = false;
                        // For an even index the paired page comes first, so the first half of the
                        // capture goes to the lower-numbered page and the second half to the
                        // current one.
                        if (isOdd)
                        {
                            isOK = this.TakePictureSplit(filenameA, pairedFileName, out outname2, out outname);
                        }
                        else
                        {
                            isOK = this.TakePictureSplit(pairedFileName, filenameA, out outname2, out outname);
                        }

                        if (!isOK)
                        {
                            MessageBox.Show("Null IPictureDisp", "ERROR");
                            return;
                        }
                    }
                    break;
                case 2:
                    { // vice versa of Case1
                        bool isOdd = curPage.Index % 2 == 0;
                        int pairedIndex = isOdd ? curPage.Index - 1 : curPage.Index + 1;
                        string pairedFileName = System.IO.Path.GetFileNameWithoutExtension(curPage.Fullname);
                        ModelBook.PageInfor pairedPage = this.Model.BookPages[pairedIndex - 1];
                        string filenameA = pairedPage.Filename;
                      
                        pairedFileName = System.IO.Path.Combine(this.Model.Folder, pairedFileName);
                        filenameA = System.IO.Path.Combine(this.Model.Folder, filenameA);

                        // The returned names are not used; the files are replaced in place and the
                        // page list is left as it is.
                        string outname = null;
                        string outname2 = null;
                        bool isOK = false;
                        // The argument order is the reverse of case 1, matching the swapped halves
                        // GrabNextPage uses in this mode.
                        if (isOdd)
                        {
                            isOK = this.TakePictureSplit(pairedFileName, filenameA, out outname2, out outname);
                        }
                        else
                        {
                            isOK = this.TakePictureSplit(filenameA, pairedFileName, out outname2, out outname);
                        }

                        if (!isOK)
                        {
                            MessageBox.Show("Null IPictureDisp", "ERROR");
                            return;
                        }
                    }
                    break;
            }

            // reset current page to update viewer 
            this.Model.PageItem = curPage;
        }

        /// <summary>
        /// Viewer and PDF both get the full paths sorted by the short file name; with no pages,
        /// only the mode reset and Close run.
        /// </summary>
        public void Finish()
        {
            if (this.Model.BookPages.Count > 0)
            {
                // A deferred query, so each ToArray below runs it again over BookPages.
                var files =
                    from page in this.Model.BookPages
                    orderby page.Filename
                    select page.Fullname;
                this.ShowResult(files.ToArray());

                //generate PDF
                this.Model.PageItem = null;
                if (this.Model.IsPdfChecked)
                {
                    // The PDF goes into the book folder and is named after it, e.g. folder
                    // "Scans\Novel" gives "Scans\Novel\Novel.pdf".
                    string target = Path.Combine(this.Model.Folder, string.Format("{0}.pdf", this.Model.FolderName));
                    this.SaveAsPDF(target, files.ToArray());
                }
            }

            // auto change to select mode
            if (this.Model.IsMode2)
            {
                this.Model.Clear();
            }
            if (this.Model.IsMode3)
            {
                this.Model.Clear();
            }

            // Close is cancelled in Window_Closing, so the window is hidden and the state is
            // saved.
            this.Close();
        }

        #region save and restore state
        private void LoadState()
        {
            // Any missing key or unparsable value lands in the catch, which leaves mode 0 and
            // skips the restore.
            byte mode = 0;
            int curpage = 0;
            string folder = string.Empty;
            Dictionary<string, string> config = App.ConfigCam[camIndex];
            try
            {
                mode = Convert.ToByte(config["BookMode"]);
                curpage = Convert.ToInt32(config["BookPage"]);
                folder = config["BookFolder"];
            }
            catch
            {
                mode = 0;
            }

            if (mode == 0)
                return;

            // A saved folder that no longer exists is ignored and the model stays as it was.
            if (!Directory.Exists(folder))
            {
                return;
            }
            this.Model.Folder = folder;
            // Keeps FolderName in step with Folder; Finish uses it for the PDF name.
            this.Model.FolderName = Path.GetFileName(this.Model.Folder);

            // load files
            DirectoryInfo di = new DirectoryInfo(folder);
            // Only names starting with "P" are candidates; each page is then matched exactly by
            // name.
            FileInfo[] filelist = di.GetFiles("P*");

            switch (mode)
            {
                case 1: // odd and even
                    this.Model.IsMode1 = true;
                    // add page in order
                    while (curpage > this.Model.CurrentPage)
                    {
                        // Looks up the file for CurrentPage with a four-digit zero-padded name,
                        // e.g. page 7 matches "P0007" with any extension; a gap stops the restore
                        // there.
                        FileInfo file = filelist.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f.FullName).Equals(string.Format("P{0:0000}", this.Model.CurrentPage)));
                        if (file == null)
                            break;
                        this.Model.AddPage(file.FullName, this.Model.CurrentPage);
                        // odd, even will increase automatic
                    }
                    break;
                // First reloads the run of consecutive files from the starting page onward while a
                // match is found, then switches to non-reversed even pages and resumes up to the
                // saved page.
                case 2:
                    this.Model.IsMode1 = true;
                    // 1st page
                    FileInfo firstFile = filelist.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f.FullName).Equals(string.Format("P{0:0000}", this.Model.CurrentPage)));
                    while (firstFile != null)
                    {
                        this.Model.AddPage(firstFile.FullName, this.Model.CurrentPage);
                        firstFile = filelist.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f.FullName).Equals(string.Format("P{0:0000}", this.Model.CurrentPage)));
                    }
                    this.Model.IsReverse = false;
                    this.Model.IsOdd = false;
                    // add page in order
                    while (curpage > this.Model.CurrentPage)
                    {
                        FileInfo file = filelist.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f.FullName).Equals(string.Format("P{0:0000}", this.Model.CurrentPage)));
                        if (file == null)
                            break;
                        this.Model.AddPage(file.FullName, this.Model.CurrentPage);
                        // odd, even will increase automatic
                    }
                    break;
                case 3:
                    this.Model.IsMode1 = true;
                    // 1st page
                    FileInfo firstFile1 = filelist.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f.FullName).Equals(string.Format("P{0:0000}", this.Model.CurrentPage)));
                    while (firstFile1 != null)
                    {
                        this.Model.AddPage(firstFile1.FullName, this.Model.CurrentPage);
                        firstFile1 = filelist.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f.FullName).Equals(string.Format("P{0:0000}", this.Model.CurrentPage)));
                    }
                    this.Model.IsReverse = true;
                    this.Model.IsOdd = false;
                    // add page in order
                    while (curpage < this.Model.CurrentPage)
                    {
                        FileInfo file = filelist.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f.FullName).Equals(string.Format("P{0:0000}", this.Model.CurrentPage)));
                        if (file == null)
                            break;
                        this.Model.AddPage(file.FullName, this.Model.CurrentPage);
                        // odd, even will increase automatic
                    }
                    break;
                // Saved modes 4 and 5 restore IsMode2 and IsMode3; they add pages in plain order
                // until the saved page or the first missing file.
                case 4:
                    this.Model.IsMode2 = true;
                    // add page in order
                    while (curpage > this.Model.CurrentPage)
                    {
                        FileInfo file = filelist.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f.FullName).Equals(string.Format("P{0:0000}", this.Model.CurrentPage)));
                        if (file == null)
                            break;
                        this.Model.AddPage(file.FullName, this.Model.CurrentPage);
                    }
                    break;
                case 5:
                    this.Model.IsMode3 = true;
                    // add page in order
                    while (curpage > this.Model.CurrentPage)
                    {
                        FileInfo file = filelist.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f.FullName).Equals(string.Format("P{0:0000}", this.Model.CurrentPage)));
                        if (file == null)
                            break;
                        this.Model.AddPage(file.FullName, this.Model.CurrentPage);
                    }
                    break;
            }
        }

        public void SaveState()
        {
            var config = App.ConfigCam[camIndex];
            // Mode "0" means nothing to resume, so LoadState returns early; folder and page are
            // still written below.
            if (this.Model.IsStateFinish || this.Model.BookPages.Count == 0)
            {
                config["BookMode"] = "0";
            }
            else
            {
                // Maps the model flags back to the codes LoadState reads: odd gives 1, reverse
                // gives 3, otherwise 2; outside IsMode1, IsMode3 gives 5 and anything else gives
                // 4.
                if (this.Model.IsMode1)
                {
                    if (this.Model.IsOdd)
                    {
                        config["BookMode"] = "1";
                    }
                    else if (this.Model.IsReverse)
                    {
                        config["BookMode"] = "3";
                    }
                    else
                    {
                        config["BookMode"] = "2";
                    }
                }
                else
                {
                    config["BookMode"] = this.Model.IsMode3 ? "5" : "4";
                }
            }

            config["BookFolder"] = this.Model.Folder;
            // The page saved is the next page to grab; LoadState adds files until CurrentPage
            // reaches it.
            config["BookPage"] = this.Model.CurrentPage.ToString();
        }
        #endregion

        /// <summary>
        /// Writes the PDF on a BackgroundWorker so the UI stays responsive; the output path is
        /// fixed by the caller.
        /// </summary>
        private void SaveAsPDF(string target, string[] filenames)
        {
            // Background 
            var worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            
            worker.DoWork += delegate(object s, DoWorkEventArgs e)
            {
                // Progress values from the PDF writer go through ReportProgress, so listeners get
                // them on the UI side.
                Action<int> report = (i) => { worker.ReportProgress(i); };
                // Fills the result with the localized success message and the target path on a
                // second line; WinProcessing gets it when the work ends.
                Action complete = () => { e.Result = string.Format("{0}\n{1}",
                    System.Windows.Application.Current.Resources["c_msgSaveSuccess"] as string, target); };

                ITextSharp.CreatePdf(target, filenames, report, complete);
            };

            // The last argument is passed as false; its meaning is defined by WinProcessing.
            WinProcessing.RunProgress(worker, "Saving...", false);            
        }

        #region event handlers
        private void btnMode1_Click(object sender, RoutedEventArgs e)
        {
            this.Model.IsMode1 = true;
        }

        private void btnMode2_Click(object sender, RoutedEventArgs e)
        {
            this.Model.IsMode2 = true;
        }
        private void btnMode3_Click(object sender, RoutedEventArgs e)
        {
            this.Model.IsMode3 = true;
        }
        /// <summary>
        /// Going back to mode selection throws away scanned pages, so with any pages the user must
        /// confirm; Cancel leaves both pages and mode as they are.
        /// </summary>
        private void btnMode_Click(object sender, RoutedEventArgs e)
        {
            if (this.Model.BookPages.Count > 0)
            {
                if (MessageBox.Show(STR_TipChange, string.Empty, MessageBoxButton.OKCancel).Equals(MessageBoxResult.OK))
                {
                    this.Model.Reset();
                }
                else
                {
                    return;
                }
            }
            this.Model.IsModeSelect = true;
        }

        private void btnScan_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled while the grab runs, and Window_KeyDown checks IsEnabled,
            // so shortcuts do not start a second grab.
            this.btnScan.IsEnabled = false;
            this.GrabNextPage();
            this.btnScan.IsEnabled = true;
        }

        private void btnEvenPage_Click(object sender, RoutedEventArgs e)
        {
            // Switches the model to even pages; in manual mode GrabNextPage then passes rotate
            // true.
            this.Model.IsOdd = false;
        }

        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            this.Model.Undo();
        }

        private void btnRetake_Click(object sender, RoutedEventArgs e)
        {
            // Disabled during the retake so the button cannot be pressed again while the capture
            // runs.
            this.btnRetake.IsEnabled = false;
            this.Retake();
            this.btnRetake.IsEnabled = true;
        }

        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            this.Finish();
        }

        private void btnRename_Click(object sender, RoutedEventArgs e)
        {
            // A result of 0 from Rename is reported as the folder already existing.
            if (this.Model.Rename() == 0)
            {
                MessageBox.Show(STR_FolderError);
            }

            // reset current page to update file list
            this.Model.PageItem = null;
        }

        private void btnNewBook_Click(object sender, RoutedEventArgs e)
        {
            this.Model.Clear();
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // Uses the Windows Forms folder dialog, starting in the current book folder when it
            // exists.
            System.Windows.Forms.FolderBrowserDialog fld = new System.Windows.Forms.FolderBrowserDialog();
            fld.ShowNewFolderButton = true;

            if (Directory.Exists(this.Model.Folder))
            {
                fld.SelectedPath = this.Model.Folder;
            }

            if (fld.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // get old folder
                string temp = this.Model.Folder;

                // Picking the current folder again does nothing, so the folder is never renamed
                // onto itself.
                if (temp == fld.SelectedPath)
                { // same folder is not allowed
                    return;
                }

                // The book moves to the chosen folder; the old one is then removed only if it
                // holds no files.
                this.Model.Rename(fld.SelectedPath);

                if (Directory.Exists(temp))
                {
                    if (Directory.GetFiles(temp).Length <= 0)
                        Directory.Delete(temp);
                }
            }

        }

        private void btnAutoGrab_Checked(object sender, RoutedEventArgs e)
        {
            // Book Mode pass true
            this.ContinuousGrabStart(false, true);
        }

        private void btnAutoGrab_Unchecked(object sender, RoutedEventArgs e)
        {
            // Called whenever the toggle turns off, including from Window_Closing and
            // GrabNextPage.
            this.ContinuousGrabStop(false);
        }

        private void viewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Starting a drag: capturing the mouse keeps move and up events arriving even outside
            // the viewer, and the cursor override applies to the whole app until release.
            this.tempPoint = e.GetPosition(sender as ScrollViewer);
            (sender as ScrollViewer).CaptureMouse();
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.SizeAll;
            e.Handled = true;
        }

        private void viewer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if ((sender as ScrollViewer).IsMouseCaptured)
            {
                ScrollViewer scroll = sender as ScrollViewer;
                // The offset is the old position minus the new one, so the content follows the
                // pointer; e.g. moving from (100,50) to (90,60) gives (10,-10), scrolling right by
                // 10 and up by 10.
                Vector diff = Point.Subtract(tempPoint,
                    e.GetPosition(scroll));
                tempPoint = e.GetPosition(scroll);

                scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset + diff.X);
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset + diff.Y);
                e.Handled = true;
            }
        }

        private void viewer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if ((sender as ScrollViewer).IsMouseCaptured)
            {
                (sender as ScrollViewer).ReleaseMouseCapture();
                // Clearing the override restores normal cursors everywhere; it only happens when
                // this viewer held the capture.
                System.Windows.Input.Mouse.OverrideCursor = null;
                e.Handled = true;
            }
        }

        void viewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Passes the viewer's real size to the model after layout changes.
            this.Model.ParentWidth = this.viewer.ActualWidth;
            this.Model.ParentHeight = this.viewer.ActualHeight;
        }
        #endregion

        /// <summary>
        /// Ctrl+P and Alt+Enter both act like the Scan button, only when RadioCams.currentIndex is
        /// not negative and Scan is enabled; other keys return at once.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.P:
                    if (Keyboard.IsKeyDown(Key.RightCtrl) ||
                            Keyboard.IsKeyDown(Key.LeftCtrl))
                    {
                        // Passing null sender and args is fine, since btnScan_Click uses neither.
                        if (RadioCams.currentIndex < 0)
                            return;
                        if (!btnScan.IsEnabled)
                            return;
                        btnScan_Click(null, null);
                        e.Handled = true;
                    }
                    return;
                // While Alt is held, WPF reports keys as Key.System, so Alt+Enter arrives here and
                // the real keys are checked below.
                case Key.System:
                    break;
                default:
                    return;
            }
            // Both checks read the live keyboard state, so Alt and Enter must both be down when
            // this event fires.
            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
            if (Keyboard.IsKeyDown(Key.Enter))
            {
                if (RadioCams.currentIndex < 0)
                    return;
                if (!btnScan.IsEnabled)
                    return;
                btnScan_Click(null, null);
                e.Handled = true;
                return;
            }

        }


    }
}
