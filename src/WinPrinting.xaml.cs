/*
 * A WPF window that previews a list of image files one page at a time, adapts its print options to
 * the selected printer, and prints the chosen pages. The constructor stores the paths.
 * Window_Loaded shows the first page, lists the printers and selects one, then calls
 * UpdatePrinterInfo. UpdatePrinterInfo fills each option control from the printer's capabilities
 * and its current user ticket, and refreshes the preview. Print_Click uses ApplyTicket to turn
 * those controls into a print ticket, parses the page range, builds a FixedDocument with one image
 * per page and sends it through the PrintDialog. The static lastPrinterName carries the chosen
 * printer from one window to the next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace PelroLor
{
    /// <summary>
    /// WinPrinting.xaml 的互動邏輯
    /// </summary>
    public partial class WinPrinting : Window
    {
        /// <summary>
        /// Static, so it outlives this window: Window_Closing stores the queue's full name, and the
        /// next Window_Loaded preselects the printer with that same name.
        /// </summary>
        private static String lastPrinterName;
        /// <summary>
        /// Filled in enumeration order, with comboPrinter items added in the same order, so
        /// UpdatePrinterInfo can map comboPrinter.SelectedIndex straight to a queue here.
        /// </summary>
        private List<PrintQueue> printerList;
        /// <summary>
        /// One image path per page; page index i is shown to the user as page i+1.
        /// </summary>
        private String[] docList;
        private int selectPage;
        /// <summary>
        /// Rebuilt on each print with one flag per entry of docList; a true flag means that page is
        /// printed.
        /// </summary>
        private bool[] printPage;
        /// <summary>
        /// The setter stores the index, updates the page number text and loads that image. A
        /// negative value is stored without touching the UI. Callers keep the index below
        /// docList.Length.
        /// </summary>
        private int SelectedPage 
        { 
            get{ return selectPage;} 
            set 
            {
                selectPage = value;
                if (selectPage >= 0)
                {
                    textCurrentPage.Text = (selectPage + 1).ToString();
                    SetImage(docList[selectPage]);
                }
            } 
        }
        private List<String> fileList = new List<String>();
        /// <summary>
        /// Never shown as a dialog here; it only holds the chosen PrintQueue and the PrintTicket
        /// built by ApplyTicket, both used by PrintDocument.
        /// </summary>
        private PrintDialog printDialog = new PrintDialog();

        /// <summary>
        /// Filled by UpdatePrinterInfo and read by ApplyTicket, which only writes a ticket field
        /// when the matching capability flag is set.
        /// </summary>
        private PrintProperty printProperty = new PrintProperty();

        public WinPrinting(String[] fileList)
        {
            InitializeComponent();
            docList = fileList;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // With five files, for example, this reads "/5" next to the current page box.
            textTotalPages.Text = String.Format( "/{0}" , docList.Length);
            // The first image loads before any printer is known, so UpdateImageInfo returns early
            // here because comboPaper has no selection yet.
            SelectedPage = 0;
            CreatePrinterList();
            comboPrinter.Items.Clear();
            
            foreach(PrintQueue pq in printerList)
            {
                String printerName = pq.FullName;
                comboPrinter.Items.Add(printerName);
                // Restores the previously used printer by exact full-name match, and points the
                // dialog at it so the fallback below is skipped.
                if (printerName == lastPrinterName)
                {
                    comboPrinter.SelectedItem = lastPrinterName;
                    printDialog.PrintQueue = pq;
                }
            }
            // If nothing matched, the dialog's default queue is selected by its full name, which
            // must equal one of the names added above.
            if (comboPrinter.SelectedItem == null)
            {
                comboPrinter.SelectedItem = printDialog.PrintQueue.FullName;
            }
            // Hooked only after the initial selection, so setting SelectedItem above does not run
            // UpdatePrinterInfo; it is called once explicitly instead.
            comboPrinter.SelectionChanged += comboPrinter_SelectionChanged;
            UpdatePrinterInfo();
        }

        /// <summary>
        /// Errors from querying the newly chosen printer are shown to the user rather than ending
        /// the window.
        /// </summary>
        private void comboPrinter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                UpdatePrinterInfo();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void CreatePrinterList()
        {
            // Local covers printers installed on this machine; Connections covers connected
            // network printers.
            EnumeratedPrintQueueTypes[] enumerationFlags = { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections };
            // The server is disposed once enumeration ends; only the collected PrintQueue objects
            // are kept.
            using (LocalPrintServer printServer = new LocalPrintServer())
            {
                PrintQueueCollection printQueueCollection = printServer.GetPrintQueues(enumerationFlags);

                printerList = new List<PrintQueue>();
                foreach (PrintQueue pq in printQueueCollection)
                {
                    printerList.Add(pq);
                }
            }
        }


        /// <summary>
        /// Every option control is enabled only if the printer reports support, then preselected
        /// from the queue's user ticket. Combos are cleared and refilled on each call. When the
        /// ticket's value is not among the capabilities, a combo stays unselected, and ApplyTicket
        /// then keeps the ticket's original value.
        /// </summary>
        private void UpdatePrinterInfo()
        {
            printDialog.PrintQueue = printerList[comboPrinter.SelectedIndex];
            PrintTicket printTicket = printDialog.PrintQueue.UserPrintTicket;
            PrintCapabilities pc = printDialog.PrintQueue.GetPrintCapabilities();
            printProperty.collation = pc.CollationCapability.Contains(Collation.Collated);
            // Duplex is offered only when long-edge two-sided printing is supported; short-edge
            // duplex is not considered.
            printProperty.duplexing = pc.DuplexingCapability.Contains(Duplexing.TwoSidedLongEdge);
            // Index 0 is color, 1 is grayscale and 2 is monochrome, matching btnColor, btnGray and
            // btnMono.
            printProperty.color[0] = pc.OutputColorCapability.Contains(OutputColor.Color);
            printProperty.color[1] = pc.OutputColorCapability.Contains(OutputColor.Grayscale);
            printProperty.color[2] = pc.OutputColorCapability.Contains(OutputColor.Monochrome);
            printProperty.reverse = pc.PageOrderCapability.Contains(PageOrder.Reverse);
            printProperty.landscape = pc.PageOrientationCapability.Contains(PageOrientation.Landscape);
            printProperty.portrait = pc.PageOrientationCapability.Contains(PageOrientation.Portrait);
            printProperty.pageSize.Width = (double)pc.OrientedPageMediaWidth;
            printProperty.pageSize.Height = (double)pc.OrientedPageMediaHeight;

            checkCollation.IsEnabled = printProperty.collation;
            checkDuplex.IsEnabled = printProperty.duplexing;
            checkReverse.IsEnabled = printProperty.reverse;
            
            // The radio button follows the ticket's color mode; any other or unset value checks
            // grayscale.
            switch (printTicket.OutputColor)
            {
                case OutputColor.Color: btnColor.IsChecked = true; break;
                case OutputColor.Grayscale: btnGray.IsChecked = true; break;
                case OutputColor.Monochrome: btnMono.IsChecked = true; break;
                default: btnGray.IsChecked = true; break;
            }
            // Enabling happens after checking, so a button can stay checked while disabled if the
            // ticket's mode is unsupported.
            btnColor.IsEnabled = printProperty.color[0];
            btnGray.IsEnabled = printProperty.color[1];
            btnMono.IsEnabled = printProperty.color[2];
            
            comboQuality.Items.Clear();
            // An empty capability list leaves the combo disabled and empty, which makes
            // ApplyTicket skip this field.
            comboQuality.IsEnabled = pc.PhotoPrintingIntentCapability.Count != 0;
            foreach (PhotoPrintingIntent ppi in pc.PhotoPrintingIntentCapability)
            {
                comboQuality.Items.Add(ppi);
                if (ppi == printTicket.PhotoPrintingIntent)
                { comboQuality.SelectedItem = ppi; }
            }
            
            comboPaper.Items.Clear();
            comboPaper.IsEnabled = pc.PageMediaSizeCapability.Count != 0;
            foreach (PageMediaSize pms in pc.PageMediaSizeCapability)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                // The visible text is the media size name; Tag keeps the PageMediaSize itself for
                // UpdateImageInfo and ApplyTicket.
                String text = pms.PageMediaSizeName.ToString();
                cbi.Content = text;
                cbi.Tag = pms;
                comboPaper.Items.Add(cbi);
                // Matched by name only, so sizes with the same name but different dimensions count
                // as equal.
                if (pms.PageMediaSizeName == printTicket.PageMediaSize.PageMediaSizeName)
                { comboPaper.SelectedItem = cbi; }
            }
            
            btnLandscape.IsEnabled = printProperty.landscape;
            btnPortrait.IsEnabled = printProperty.portrait;
            // Any orientation other than Landscape, including an unset one, checks Portrait.
            if (printTicket.PageOrientation == PageOrientation.Landscape)
            { btnLandscape.IsChecked = true; }
            else
            { btnPortrait.IsChecked = true; }

            comboDPI.Items.Clear();
            comboDPI.IsEnabled = pc.PageResolutionCapability.Count != 0;
            foreach (PageResolution pr in pc.PageResolutionCapability)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                // The format rounds each axis to a whole number; 600 by 600 dpi becomes "600x600".
                // Items are compared to the ticket by this text, not as PageResolution objects.
                String text = String.Format("{0:0}x{1:0}", pr.X, pr.Y);
                cbi.Content = text;
                cbi.Tag = pr;
                comboDPI.Items.Add(cbi);
                if (text == String.Format("{0:0}x{1:0}", printTicket.PageResolution.X, printTicket.PageResolution.Y))
                { comboDPI.SelectedItem = cbi; }
            }

            comboNumPerPage.Items.Clear();
            comboNumPerPage.IsEnabled = pc.PagesPerSheetCapability.Count != 0;
            foreach (int i in pc.PagesPerSheetCapability)
            {
                comboNumPerPage.Items.Add(i);
                if (i == printTicket.PagesPerSheet)
                { comboNumPerPage.SelectedItem = i; }
            }

            comboSheet.Items.Clear();
            comboSheet.IsEnabled = pc.PagesPerSheetDirectionCapability.Count != 0;
            foreach (PagesPerSheetDirection ppsd in pc.PagesPerSheetDirectionCapability)
            {
                comboSheet.Items.Add(ppsd);
                if (ppsd == printTicket.PagesPerSheetDirection)
                { comboSheet.SelectedItem = ppsd; }
            }
            // Runs after comboPaper is refilled so the preview uses the new printer's paper
            // selection.
            UpdateImageInfo();
        }

        /// <summary>
        /// Sizes the preview border and canvas to the selected paper, then shrinks the image to fit
        /// while keeping its aspect ratio. It returns early when no paper is selected. The
        /// orientation and paper handlers call it too.
        /// </summary>
        private void UpdateImageInfo()
        {
            if (comboPaper.SelectedIndex < 0) 
            {
                return;
            }
            PageMediaSize pms = (comboPaper.SelectedItem as ComboBoxItem).Tag as PageMediaSize;
            Double height, width;
            // PageMediaSize dimensions are in WPF device-independent units (1/96 inch) and are
            // used directly as preview sizes.
            height = (Double)pms.Height;
            width = (Double)pms.Width;
            // Landscape swaps the dimensions so the preview page lies on its long side.
            if (btnLandscape.IsChecked.Value)
            {
                {
                    Double a = height;
                    height = width;
                    width = a;
                }
            }
            border.Height = height;
            border.Width = width;

            // Starts from the bitmap's natural size, then scales down only; smaller images are
            // never enlarged.
            img.Height = img.Source.Height;
            img.Width = img.Source.Width;
            
            canvas.Height = height;
            canvas.Width = width;
            // Width is fitted first, then height. For a 1000x500 image on an 800x1100 canvas:
            // height becomes 500/1000*800 = 400 and width 800, and the height check then leaves it
            // alone.
            if (img.Width > canvas.Width) 
            {
                img.Height = img.Height / img.Width * canvas.Width;
                img.Width = canvas.Width;
            }

            if (img.Height > canvas.Height)     
            {
                img.Width = img.Width / img.Height * canvas.Height;
                img.Height = canvas.Height;
            }
        }

        /// <summary>
        /// OnLoad decodes the whole file during EndInit, so the file is not kept open.
        /// IgnoreImageCache forces a fresh read even for a path loaded before. Freeze makes the
        /// bitmap immutable.
        /// </summary>
        private void SetImage(String path)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            // The Uri constructor needs an absolute path or URI; a relative path throws here.
            bitmap.UriSource = new Uri(path);
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            bitmap.EndInit();
            bitmap.Freeze();
            img.Source = bitmap;
            UpdateImageInfo();
        }

        /// <summary>
        /// The page range text box is editable only while the range option is checked.
        /// </summary>
        private void btnRange_Checked(object sender, RoutedEventArgs e)
        {
            textPage.IsEnabled = true;
        }

        private void btnRange_Unchecked(object sender, RoutedEventArgs e)
        {
            textPage.IsEnabled = false;
        }

        /// <summary>
        /// Custom button press: marking the event handled stops it bubbling, mouse capture keeps
        /// the release coming back here, and a zero shadow depth shows the pressed state.
        /// </summary>
        private void btnPagePre_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
            btnPagePre.CaptureMouse();
            (btnPagePre.Effect as System.Windows.Media.Effects.DropShadowEffect).ShadowDepth = 0;
        }

        private void btnPagePre_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a release that follows a press on this button counts as a click, because
            // capture is set only by the press handler.
            if (btnPagePre.IsMouseCaptured)
            {
                // Stops at the first page, so the index never goes below zero.
                if (SelectedPage > 0)
                {
                    SelectedPage--;
                }
                btnPagePre.ReleaseMouseCapture();
                (btnPagePre.Effect as System.Windows.Media.Effects.DropShadowEffect).ShadowDepth = 1;
            }
        }

        private void btnPageNext_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
            btnPageNext.CaptureMouse();
            (btnPageNext.Effect as System.Windows.Media.Effects.DropShadowEffect).ShadowDepth = 0;
        }

        private void btnPageNext_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (btnPageNext.IsMouseCaptured)
            {
                // Stops at the last page, so the index never reaches docList.Length.
                if (SelectedPage < docList.Length - 1)
                {
                    SelectedPage++;
                }
                btnPageNext.ReleaseMouseCapture();
                (btnPageNext.Effect as System.Windows.Media.Effects.DropShadowEffect).ShadowDepth = 1;
            }
        }

        /// <summary>
        /// Switching orientation swaps the preview page's width and height.
        /// </summary>
        private void btnPortrait_Checked(object sender, RoutedEventArgs e)
        {
            UpdateImageInfo();
        }

        private void btnLandscape_Checked(object sender, RoutedEventArgs e)
        {
            UpdateImageInfo();
        }

        /// <summary>
        /// A new paper size changes the preview page dimensions.
        /// </summary>
        private void comboPaper_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateImageInfo();
        }

        /// <summary>
        /// Works on a clone, so the queue's own UserPrintTicket is left unchanged. Fields whose
        /// capability flag is false, or whose combo is disabled or empty, keep the cloned value.
        /// The result is stored on printDialog for PrintDocument.
        /// </summary>
        private void ApplyTicket()
        {
            PrintTicket ticket = printDialog.PrintQueue.UserPrintTicket.Clone();
            
            if (printProperty.collation)
            {
                ticket.Collation = (checkCollation.IsChecked.Value) ? Collation.Collated : Collation.Uncollated;
            }
            if (printProperty.duplexing)
            {
                ticket.Duplexing = checkDuplex.IsChecked.Value ? Duplexing.TwoSidedLongEdge : Duplexing.OneSided;
            }
            // Color is written whatever the capability flags say, because one of the three buttons
            // is always preselected.
            if (btnColor.IsChecked.Value)
            {
                ticket.OutputColor = OutputColor.Color;
            }
            else if (btnGray.IsChecked.Value)
            {
                ticket.OutputColor = OutputColor.Grayscale;
            }
            else if (btnMono.IsChecked.Value)
            {
                ticket.OutputColor = OutputColor.Monochrome;
            }
            if (printProperty.reverse)
            {
                ticket.PageOrder = checkReverse.IsChecked.Value ? PageOrder.Reverse : PageOrder.Standard;
            }
            // The two orientation checks are independent: whichever button is checked and
            // supported sets the field, otherwise the cloned orientation stays.
            if (printProperty.landscape)
            {
                if (btnLandscape.IsChecked.Value)
                {
                    ticket.PageOrientation = PageOrientation.Landscape;
                }
            }
            if (printProperty.portrait)
            {
                if (btnPortrait.IsChecked.Value)
                {
                    ticket.PageOrientation = PageOrientation.Portrait;
                }
            }
            if (comboQuality.IsEnabled && comboQuality.SelectedItem != null)
            {
                ticket.PhotoPrintingIntent = (PhotoPrintingIntent)comboQuality.SelectedItem;
            }
            if (comboPaper.IsEnabled && comboPaper.SelectedItem != null)
            {
                ticket.PageMediaSize = (comboPaper.SelectedItem as ComboBoxItem).Tag as PageMediaSize;
            }
            if (comboDPI.IsEnabled && comboDPI.SelectedItem != null)
            {
                ticket.PageResolution = (comboDPI.SelectedItem as ComboBoxItem).Tag as PageResolution;
            }
            if (comboNumPerPage.IsEnabled && comboNumPerPage.SelectedItem != null) // 沒有符合的選項時保留原設定
            {
                ticket.PagesPerSheet = (int)comboNumPerPage.SelectedItem;
            }
            if (comboSheet.IsEnabled && comboSheet.SelectedItem != null)
            {
                ticket.PagesPerSheetDirection = (PagesPerSheetDirection)comboSheet.SelectedItem;
            }
            printDialog.PrintTicket = ticket;
        }
        
        /// <summary>
        /// Builds the ticket, marks pages, lays out one FixedPage per marked image and prints. A
        /// bad range entry shows a message and returns before printing. DialogResult is set after
        /// the print attempt, including one that failed, so the window closes.
        /// </summary>
        private void Print_Click(object sender, RoutedEventArgs e)
        {
            ApplyTicket();
            printPage = new bool[docList.Length];
            if (btnRangeAll.IsChecked.Value)
            {
                for (int i = 0; i < printPage.Length; i++)
                {
                    printPage[i] = true;
                }
            }
            else //ParsePageString
            {
                // The range text splits on spaces and commas. For example "1-3, 5" gives "1-3", ""
                // and "5", which mark pages 1, 2, 3 and 5.
                string[] text = textPage.Text.Split(new char[] { ' ', ',' });

                foreach (string t in text)
                {
                    if (t == String.Empty) continue;
                    else if (t.Contains('-'))
                    {
                        // "5-3" marks nothing because the loop does not run. In "2-" the second
                        // token is empty, so Parse throws and printing is aborted. Tokens after
                        // the second dash are ignored.
                        string[] token = t.Split(new char[] { '-' });
                        if (token.Length >= 2)
                        {
                            try
                            {
                                // Int16 parsing limits page numbers to 32767; larger or
                                // non-numeric values throw and abort the print.
                                Int16 start = Int16.Parse(token[0]);
                                Int16 end = Int16.Parse(token[1]);
                                for (int i = start; i <= end; i++)
                                {
                                    // Page numbers outside 1..docList.Length are silently ignored;
                                    // valid ones become zero-based indexes.
                                    if (i <= printPage.Length && i > 0)
                                    {
                                        printPage[i-1] = true;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message);
                                return;
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            Int16 page = Int16.Parse(t);
                            if (page <= printPage.Length && page > 0)
                            {
                                printPage[page - 1] = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                            return;
                        }
                    }
                }
            }

            FixedDocument docPrinter = new FixedDocument();
            PrintCapabilities printCaps = printDialog.PrintQueue.GetPrintCapabilities();
            double height, width, temp;
            // The page is sized to the printer's imageable area in device-independent units.
            height = printCaps.PageImageableArea.ExtentHeight;
            width = printCaps.PageImageableArea.ExtentWidth;
            // This swap makes width the longer side for landscape and the shorter side for
            // portrait, whatever the capabilities report.
            if (btnLandscape.IsChecked.Value)
            {
                if (height > width)
                {
                    temp = height;
                    height = width;
                    width = temp;
                }
            }
            else
            {
                if (width > height)
                {
                    temp = height;
                    height = width;
                    width = temp;
                }
            }
            for (int i = 0; i < docList.Length; i++)
            {
                if (printPage[i])
                {
                    String path = docList[i];
                    // Making the fixed page and sizing it to the printable area
                    PageContent pageContent = new PageContent();

                    FixedPage fixedPage = new FixedPage();

                    // Creating the image in the form of a child of the fixed page
                    Image childImage = new Image();
                    childImage.Source = ImageTool.LoadImage(path);
                    childImage.Width = childImage.Source.Width;
                    childImage.Height = childImage.Source.Height;
                    // The image is offset by the imageable area's origin so it starts at the
                    // printer's first printable point.
                    FixedPage.SetLeft(childImage, printCaps.PageImageableArea.OriginWidth);
                    FixedPage.SetTop(childImage, printCaps.PageImageableArea.OriginHeight);
                    // Same fit-to-page logic as UpdateImageInfo, applied against the imageable
                    // area instead of the preview canvas.
                    if (childImage.Width > width)
                    {
                        childImage.Height = childImage.Height / childImage.Width * width;
                        childImage.Width = width;
                    }
                    if (childImage.Height > height)
                    {
                        childImage.Width = childImage.Width / childImage.Height * height;
                        childImage.Height = height;
                    }

                    // Adding the child image to the fixed page
                    fixedPage.Width = width;
                    fixedPage.Height = height;
                    fixedPage.Children.Add(childImage);
                    Size pageSize = new Size(width, height);
                    // Measure, Arrange and UpdateLayout lay the page out at its final size before
                    // it goes into the document.
                    fixedPage.Measure(pageSize);
                    fixedPage.Arrange(new Rect(new Point(), pageSize));
                    fixedPage.UpdateLayout();

                    // Adding the fixed page to the fixed document
                    ((IAddChild)pageContent).AddChild(fixedPage);
                    docPrinter.Pages.Add(pageContent);
                    GC.Collect();
                }
            }

            // Sending the document to be printed
            try
            {
                // "NewImage" is the job description passed with the print job.
                printDialog.PrintDocument(docPrinter.DocumentPaginator, "NewImage");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Runs for every close, whether printed or cancelled, so the last selected printer is
        /// always remembered.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            lastPrinterName = printDialog.PrintQueue.FullName;
        }
    }

    /// <summary>
    /// Capability flags for the current printer, set by UpdatePrinterInfo and read by ApplyTicket.
    /// </summary>
    internal class PrintProperty
    {
        public bool collation;
        public bool duplexing;
        /// <summary>
        /// Three entries in the order color, grayscale, monochrome.
        /// </summary>
        public bool[] color = new bool[3];
        public bool reverse;
        public bool portrait;
        public bool landscape;
        /// <summary>
        /// Filled from the printer's oriented page media width and height.
        /// </summary>
        public Size pageSize = new Size();
    }
}
