/*
 * Shows a list of image files one at a time on a paper-sized preview and prints a chosen set of
 * them through System.Drawing.Printing. Picking a printer rebuilds the paper list and sets the
 * preview margins from the printable area. Paper, orientation and resize changes all end in
 * UpdateImage, which sizes the paper border and the canvas and shrinks the image to fit. Printing
 * turns the range text into one flag per file and points currentPage at the first flagged file;
 * PrintDocument then calls pd_PrintPage once per page, and each call moves currentPage to the next
 * flagged file.
 */
using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PelroLor
{
	/// <summary>
	/// WinPrintDialog.xaml 的互動邏輯
	/// </summary>
	public partial class WinPrintDialog : Window
	{
		/// <summary>
		/// Static, so it outlives the dialog: Window_Closing writes it and the next Window_Loaded
		/// selects it again if that printer is still installed.
		/// </summary>
		private static string lastPrinterName;
		/// <summary>
		/// Zero-based index of the file being printed, first set by PrintImage and then moved
		/// forward by pd_PrintPage.
		/// </summary>
		private int currentPage;
		private int selectPage;
		public Image[] images;
		public int intViewPage;
		private PrintProperty printSupport;
		private PrintDocument printDoc;
		private string[] filenames;
		/// <summary>
		/// One flag per entry of filenames, rebuilt on every print; index i stands for page i + 1.
		/// </summary>
		private bool[] printPage;
		/// <summary>
		/// WPF units per inch. The printing API measures in hundredths of an inch, so value * dpi /
		/// 100 converts it; for example, an A4 width of 827 becomes about 793.9.
		/// </summary>
		private double dpi = 96d;

		private int SelectedPage
		{
			get { return selectPage; }
			set
			{
				selectPage = value;
				// A negative index is stored without touching the preview text or image.
				if (selectPage >= 0)
				{
					textCurrentPage.Text = (selectPage + 1).ToString();
					SetImage(filenames[selectPage]);
				}
			}
		}

		public WinPrintDialog( string[] fileList )
		{
			InitializeComponent();
			filenames = fileList;
			mainScale.ScaleX = App.uiScale;
			mainScale.ScaleY = App.uiScale;
		}

		private void Window_Loaded( object sender, RoutedEventArgs e )
		{
			textTotalPages.Text = string.Format("/{0}", filenames.Length);
			// Runs SetImage before any printer is chosen, so img.Source already exists when
			// UpdateImage reads its size.
			SelectedPage = 0;

			// Attached before SelectedItem is set below, so that first selection already fills the
			// paper list and the margins.
			comboPrinter.SelectionChanged += comboPrinter_SelectionChanged;
			printDoc = new PrintDocument();
			printSupport = new PrintProperty();

			if (PrinterSettings.InstalledPrinters.Count <= 0)
				DialogResult = false;

			foreach (string printerName in PrinterSettings.InstalledPrinters)
				comboPrinter.Items.Add(printerName);

			if (lastPrinterName != null && comboPrinter.Items.Contains(lastPrinterName))
				comboPrinter.SelectedItem = lastPrinterName;
			else
				comboPrinter.SelectedItem = printDoc.PrinterSettings.PrinterName;

			printDoc.PrintPage += pd_PrintPage;

			comboPage.SelectionChanged += combo_SelectionChanged;
			btnDirectionH.Checked += radioButton_Checked;
			btnDirectionV.Checked += radioButton_Checked;
			btnDirectionRL.Checked += radioButton_Checked;
			btnDirectionUD.Checked += radioButton_Checked;
			btnOriginalSize.Checked += radioButton_Checked;
			btnResize.Checked += radioButton_Checked;
			btnResize.Checked += btnResize_Checked;
			btnResize.Unchecked += btnResize_Unchecked;
		}

		private void Window_Closing( object sender, CancelEventArgs e )
		{
			if (printDoc != null)
				lastPrinterName = printDoc.PrinterSettings.PrinterName;
		}

		private void comboPrinter_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			printDoc.PrinterSettings.PrinterName = comboPrinter.SelectedItem.ToString();

			// Detached while the list is rebuilt, so Clear and each SelectedItem change do not
			// call UpdateImage on a half-built list; UpdateImage runs once at the end instead.
			comboPaper.SelectionChanged -= combo_SelectionChanged;
			comboPaper.Items.Clear();
			foreach (PaperSize paper in printDoc.PrinterSettings.PaperSizes)
			{
				ComboBoxItem item = new ComboBoxItem();
				item.Content = paper.PaperName;
				item.Tag = paper;
				comboPaper.Items.Add(item);
				// The first item is taken as a fallback, and any item later in the list named A4
				// replaces it.
				if (paper.PaperName == "A4" || comboPaper.SelectedItem == null) // 沒有 A4 時用第一種紙張
					comboPaper.SelectedItem = item;
			}
			comboPaper.SelectionChanged += combo_SelectionChanged;

			System.Drawing.RectangleF area = printDoc.PrinterSettings.DefaultPageSettings.PrintableArea;
			Size size = new Size(area.Width * dpi / 100d, area.Height * dpi / 100d);
			Point offset = new Point(area.X * dpi / 100d, area.Y * dpi / 100d);

			// Swaps width and height so the long side is horizontal in landscape and vertical in
			// portrait, and swaps the offsets with them; for example, 794x1123 with landscape
			// checked becomes 1123x794.
			if (btnDirectionH.IsChecked.Value)
			{
				if (size.Width < size.Height)
				{
					double temp = size.Height;
					size.Height = size.Width;
					size.Width = temp;
					temp = offset.Y;
					offset.Y = offset.X;
					offset.X = temp;
				}
			}
			else if (size.Width > size.Height)
			{
				double temp = size.Height;
				size.Height = size.Width;
				size.Width = temp;
				temp = offset.Y;
				offset.Y = offset.X;
				offset.X = temp;
			}

			// The printable-area offset is used on both opposite sides, so the preview margins are
			// symmetric.
			canvas.Margin = new Thickness(offset.X, offset.Y, offset.X, offset.Y);

			printSupport.duplexing = printDoc.PrinterSettings.CanDuplex;
			checkDuplex.IsEnabled = printSupport.duplexing;
			if (printSupport.duplexing)
				checkDuplex.IsChecked = printDoc.PrinterSettings.Duplex != Duplex.Simplex;

			printSupport.color[0] = printDoc.PrinterSettings.SupportsColor;
			radioColor.IsEnabled = printSupport.color[0];
			// Grey is chosen whenever the default page settings are not in colour, and the colour
			// option is disabled if the printer cannot print colour.
			if (printDoc.DefaultPageSettings.Color)
				radioColor.IsChecked = true;
			else
				radioGray.IsChecked = true;

			UpdateImage();
		}

		private void radioButton_Checked( object sender, RoutedEventArgs e )
		{
			// Only the newly checked orientation button raises Checked, so each change of
			// direction swaps the margins exactly once.
			if (sender == btnDirectionH || sender == btnDirectionV) // 邊界隨紙張方向互換
				canvas.Margin = new Thickness(canvas.Margin.Top, canvas.Margin.Left, canvas.Margin.Bottom, canvas.Margin.Right);
			UpdateImage();
		}

		private void btnResize_Unchecked( object sender, RoutedEventArgs e )
		{
			panelResize.IsEnabled = false;
		}

		private void btnResize_Checked( object sender, RoutedEventArgs e )
		{
			panelResize.IsEnabled = true;
		}

		private void combo_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			UpdateImage();
		}

		private void Window_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
		{
			DragMove();
		}

		private void btnPrint_Click( object sender, RoutedEventArgs e )
		{
			PrintImage();
			DialogResult = true;
		}

		private void btnCancel_Click( object sender, RoutedEventArgs e )
		{
			DialogResult = false;
		}

		private void btnRange_Checked( object sender, RoutedEventArgs e )
		{
			textPage.IsEnabled = true;
		}

		private void btnRange_Unchecked( object sender, RoutedEventArgs e )
		{
			textPage.IsEnabled = false;
		}

		private void btnPagePre_Click( object sender, RoutedEventArgs e )
		{
			if (SelectedPage > 0)
				SelectedPage -= 1;
		}

		private void btnPageNext_Click( object sender, RoutedEventArgs e )
		{
			if (SelectedPage < filenames.Length - 1)
				SelectedPage += 1;
		}

		private void SetImage( string path )
		{
			BitmapImage bitmap = new BitmapImage();
			bitmap.BeginInit();
			bitmap.UriSource = new Uri(path);
			// OnLoad reads the whole file at EndInit, and IgnoreImageCache makes the file be read
			// again even if the same path was loaded before.
			bitmap.CacheOption = BitmapCacheOption.OnLoad;
			bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
			bitmap.EndInit();
			bitmap.Freeze();

			img.Source = bitmap;
			img.Height = bitmap.Height;
			img.Width = bitmap.Width;
			FitImageToCanvas();
		}

		private void UpdateImage()
		{
			// The Tag is the PaperSize stored when comboPrinter_SelectionChanged built the list.
			PaperSize paper = (comboPaper.SelectedItem as ComboBoxItem).Tag as PaperSize;
			Size size = new Size(paper.Width * dpi / 100d, paper.Height * dpi / 100d);

			if (btnDirectionH.IsChecked.Value)
			{
				if (size.Width < size.Height)
				{
					double temp = size.Height;
					size.Height = size.Width;
					size.Width = temp;
				}
			}
			else if (size.Width > size.Height)
			{
				double temp = size.Height;
				size.Height = size.Width;
				size.Width = temp;
			}

			border.Height = size.Height;
			border.Width = size.Width;
			// The canvas is the paper minus the margins and is the area the image must fit into.
			canvas.Height = size.Height - canvas.Margin.Top - canvas.Margin.Bottom;
			canvas.Width = size.Width - canvas.Margin.Left - canvas.Margin.Right;

			// Resets the image to its natural size before fitting, so it can grow again after a
			// switch to larger paper instead of staying at its old shrunken size.
			img.Height = img.Source.Height;
			img.Width = img.Source.Width;
			FitImageToCanvas();
		}

		/// <summary>
		/// Only shrinks, keeping the aspect ratio: width first, then height. For example, a
		/// 2000x1000 image on a 700x900 canvas becomes 700x350.
		/// </summary>
		private void FitImageToCanvas()
		{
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

		private void PrintImage()
		{
			ComboBoxItem paperItem = comboPaper.SelectedItem as ComboBoxItem;
			printDoc.DefaultPageSettings.PaperSize = paperItem.Tag as PaperSize;
			printDoc.DefaultPageSettings.Landscape = btnDirectionH.IsChecked.Value;
			if (printSupport.duplexing)
				printDoc.PrinterSettings.Duplex = checkDuplex.IsChecked.Value ? Duplex.Horizontal : Duplex.Simplex;
			printDoc.DefaultPageSettings.Color = radioColor.IsChecked.Value;

			printPage = new bool[filenames.Length];
			if (btnRangeAll.IsChecked.Value)
			{
				for (int i = 0; i < printPage.Length; i++)
					printPage[i] = true;
			}
			else
			{
				// Accepts 1-based entries separated by spaces or commas, such as "1,3 5-7". Pages
				// outside 1..file count are skipped without a message.
				string[] parts = textPage.Text.Split(new char[] { ' ', ',' });
				foreach (string part in parts)
				{
					if (part == string.Empty)
						continue;

					if (part.Contains('-'))
					{
						string[] range = part.Split(new char[] { '-' });
						// Entries like "5-" or "-3" leave an empty side, and Convert.ToInt16 then
						// throws, which shows the message and stops before anything prints.
						if (range.Length >= 2)
						{
							try
							{
								int from = Convert.ToInt16(range[0]);
								int to = Convert.ToInt16(range[1]);
								for (int page = from; page <= to; page++)
								{
									if (page <= printPage.Length && page > 0)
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
					else
					{
						try
						{
							int page = Convert.ToInt16(part);
							if (page <= printPage.Length && page > 0)
								printPage[page - 1] = true;
						}
						catch (Exception ex)
						{
							MessageBox.Show(ex.Message);
							return;
						}
					}
				}
			}

			// If no page is flagged, nothing is sent to the printer, though btnPrint_Click still
			// sets DialogResult to true.
			currentPage = -1;
			for (int i = 0; i < printPage.Length; i++)
			{
				if (printPage[i])
				{
					currentPage = i;
					break;
				}
			}
			if (currentPage < 0)
				return;

			try
			{
				// Print raises PrintPage again and again while the handler sets HasMorePages to
				// true.
				printDoc.Print();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString(), "列印失敗");
			}
		}

		private void pd_PrintPage( object sender, PrintPageEventArgs e )
		{
			System.Drawing.RectangleF bounds = e.Graphics.VisibleClipBounds;
			System.Drawing.Image image = System.Drawing.Image.FromFile(filenames[currentPage]);
			// Turns pixels into hundredths of an inch using the file's own resolution, the same
			// unit as the page bounds here; for example, 3000 pixels at 300 dpi becomes 1000,
			// which is 10 inches.
			System.Drawing.SizeF size = new System.Drawing.SizeF(image.Width / image.HorizontalResolution * 100f, image.Height / image.VerticalResolution * 100f);

			if (size.Width > bounds.Width)
			{
				size.Height = size.Height / size.Width * bounds.Width;
				size.Width = bounds.Width;
			}
			if (size.Height > bounds.Height)
			{
				size.Width = size.Width / size.Height * bounds.Height;
				size.Height = bounds.Height;
			}

			// The image is drawn at the top-left corner of the visible area, without centring.
			System.Drawing.RectangleF rect = new System.Drawing.RectangleF(new System.Drawing.PointF(0f, 0f), size);
			try
			{
				e.Graphics.DrawImage(image, rect);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			image.Dispose();

			// Leaves currentPage on the next flagged file, ready for the following PrintPage call;
			// when there is none, HasMorePages ends the job.
			currentPage++;
			bool hasMore = false;
			for (int i = currentPage; i < printPage.Length; i++)
			{
				if (printPage[i])
				{
					hasMore = true;
					currentPage = i;
					break;
				}
			}
			e.HasMorePages = hasMore;
		}
	}
}
