/*
 * Wraps the native Zxing.dll decoder behind one handle, which the constructor creates and the
 * finalizer releases. Each decode call stores its results in that handle, and the text calls then
 * read them by index. A decode must therefore come before any text is read, and a later decode
 * replaces what is read. Barcode text comes back as an ANSI string, while QR code text comes back
 * as raw bytes decoded as UTF-8.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PelroLor
{
	class Zxing
	{
		[DllImport("Zxing.dll")]
		private static extern IntPtr CreateZxingStruct();

		[DllImport("Zxing.dll")]
		private static extern bool ReleaseZxingStruct(IntPtr hZxing);

		[DllImport("Zxing.dll")]
		private static extern int ZxingSingleBarcode(IntPtr hZxing, IntPtr data, int width, int height, int channels, int step);

		[DllImport("Zxing.dll", CharSet = CharSet.Unicode)]
		private static extern int ZxingSingleBarcodeF(IntPtr hZxing, string szFile);

		[DllImport("Zxing.dll", CharSet = CharSet.Ansi)]
		private static extern int ZxingBarcodeText(IntPtr hZxing, int nIndex, StringBuilder szText, int nBufsize);

		[DllImport("Zxing.dll")]
		private static extern int ZxingBarcodeTextLength(IntPtr hZxing, int nIndex);

		[DllImport("Zxing.dll", CharSet = CharSet.Unicode)]
		private static extern int ZxingMultipleQRcodeF(IntPtr hZxing, string szFile);

		[DllImport("Zxing.dll")]
		private static extern int ZxingQRcodeText(IntPtr hZxing, int nIndex, byte[] szText, int nBufsize);

		[DllImport("Zxing.dll")]
		private static extern int ZxingQRcodeTextLength(IntPtr hZxing, int nIndex);

		/// <summary>
		/// Native handle shared by every call on this instance.
		/// </summary>
		IntPtr handle;

		public Zxing()
		{
			handle = CreateZxingStruct();
		}

		~Zxing()
		{
			ReleaseZxingStruct(handle);
		}
		/// <summary>
		/// 從記憶體中的影像執行條碼解碼
		/// </summary>
		public int ZxingSingleBarcode(System.Drawing.Bitmap bImage)
		{
			// Zxing *p 的資料格式 24位元 Bitmap 沒有 Alignment
			System.Drawing.Imaging.BitmapData data = bImage.LockBits(new System.Drawing.Rectangle(0, 0, bImage.Width, bImage.Height),
				System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			int height, width, channels;
			height = bImage.Height;
			width = bImage.Width;
			channels = 3;
			int step = data.Stride;
			IntPtr vptr = data.Scan0;
			// 假如影像是 bottom-up DIB
			if (step < 0)
			{
				// With a negative stride the rows run upward in memory, so the pointer moves to
				// the last row, which is the lowest address, and the stride is made positive; e.g.
				// height 100 and stride -300 move it back 29700 bytes.
				vptr = (IntPtr)(vptr.ToInt64() + (long)step * (height - 1));
				step = -step;
			}
			int result = ZxingSingleBarcode(handle, vptr, width, height, channels, step);
			// Unlocked only after the native call, since that call reads the locked pixel memory.
			bImage.UnlockBits(data);
			return result;
		}
		/// <summary>
		/// 從檔案來源執行條碼解碼
		/// </summary>
		/// <param name="filename">影像檔案</param>
		/// <returns>解碼結果</returns>
		public string ZxingBarcodeFromFile(string filename)
		{
			int nCount = ZxingSingleBarcodeF(handle, filename);
			if (nCount <= 0)
			{
				return string.Empty;
			}
			// 取得解碼文字
			int index = 0;
			// One extra character leaves room for the terminating null.
			int bufsize = ZxingBarcodeTextLength(handle, index) + 1;
			StringBuilder sText = new StringBuilder(bufsize);
			ZxingBarcodeText(handle, index, sText, bufsize);
			return sText.ToString();
		}
		/// <summary>
		/// Reads the result at index from the most recent decode on this handle.
		/// </summary>
		public string GetZxingBarcodeText(int index)
		{
			int bufsize = ZxingBarcodeTextLength(handle, index) + 1;
			StringBuilder sText = new StringBuilder(bufsize);
			ZxingBarcodeText(handle, index, sText, bufsize);
			return sText.ToString();
		}
		/// <summary>
		/// 使用 ZxingQRcode 解碼影像檔中所有的 QRcode
		/// </summary>
		/// <param name="filename">影像正檔名稱 需含完整路徑</param>
		public string[] ZxingQRcodeFromFile(string filename)
		{
			int nCount = ZxingMultipleQRcodeF(handle, filename);
			// A count of zero gives an empty array.
			string[] rString = new string[nCount];
			for (int i = 0; i < nCount; i++)
			{
				int bufsize = ZxingQRcodeTextLength(handle, i);
				byte[] sText = new byte[bufsize + 1];
				ZxingQRcodeText(handle, i, sText, bufsize + 1);
				// Only bufsize bytes are decoded, so the extra terminator byte is left out.
				rString[i] = Encoding.UTF8.GetString(sText, 0, bufsize); // 依照 UTF8 進行轉碼
			}
			return rString;
		}
	}
}
