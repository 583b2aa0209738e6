/*
 * Shows a photo's properties in a window, taking them as eleven strings in a fixed order.
 */
using System.Windows;
using System.Windows.Controls;

namespace PelroLor
{
	/// <summary>
	/// WinPhotoDetail.xaml 的互動邏輯
	/// </summary>
	public partial class WinPhotoDetail : Window
	{
		public WinPhotoDetail( string[] values )
		{
			// With fewer than 11 values this returns before InitializeComponent, so the window
			// shows without its XAML content.
			if (values.Length < 11)
				return;

			InitializeComponent();

			// Values map by position, from index 0 width to index 10 file size, so the caller must
			// keep this order.
			textWidth.Text = values[0];
			textHeight.Text = values[1];
			textHorDPI.Text = values[2];
			textVerDPI.Text = values[3];
			textDepth.Text = values[4];
			textName.Text = values[5];
			textFormat.Text = values[6];
			textDirectory.Text = values[7];
			textCreateDate.Text = values[8];
			textModifyDate.Text = values[9];
			textFileSize.Text = values[10];
		}
	}
}
