using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;

namespace PelroLor
{
	/// <summary>
	/// Static helpers for GDI+ and WPF image conversion, merging and saving. Also holds calls into
	/// jpeg2pdf.dll and ImTool.dll, and an encrypted file format with a 41-byte header.
	/// </summary>
	class ImageTool
	{
		/// <summary>
		/// 삭제 Handle.
		/// </summary>
		[DllImport("gdi32.dll")]
		private static extern bool DeleteObject(IntPtr hObject);

		/// <summary>
		/// Jpeg2PDF DLL Function.
		/// </summary>
		/// <param name="pageWidth">width 크기(inch).</param>
		/// <param name="pageHeight">height 크기(inch).</param>
		/// <param name="pageMargins">margin 크기.</param>
		[DllImport("jpeg2pdf.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr jpeg2pdf_create(
			   double pageWidth, double pageHeight, double pageMargins);

		/// <summary>
		/// Jpeg2PDF DLL Function.
		/// </summary>
		/// <param name="hPdf">Jpeg2PDF_Create()에서 생성된 핸들.</param>
		/// <param name="szPdfFile">PDF 파일 경로.</param>
		/// <param name="szTitle">Title.</param>
		/// <param name="szAuthor">Author.</param>
		/// <param name="szKeyword">Keyword.</param>
		/// <param name="szSubject">Subject.</param>
		/// <param name="szCreator">Creator.</param>
		[DllImport("jpeg2pdf.dll", CharSet = CharSet.Unicode)]
		private static extern bool jpeg2pdf_close(IntPtr hPdf,
			string szPdfFile, string szTitle, string szAuthor, string szKeyword,
			string szSubject, string szCreator);

		/// <summary>
		/// Jpeg2PDF DLL Function.
		/// </summary>
		/// <param name="hPdf">Jpeg2PDF_Create()에서 생성된 핸들.</param>
		/// <param name="szJpegFile">추가할 Jpeg 파일.</param>
		[DllImport("jpeg2pdf.dll", CharSet = CharSet.Unicode)]
		private static extern bool jpeg2pdf_insert(IntPtr hPdf, string szJpegFile);

		/// <summary>
		/// Jpeg2PDF DLL Function.
		/// </summary>
		/// <param name="szJpegFile">이미지 경로.</param>
		/// <param name="width">출력 이미지의 Width 값.</param>
		/// <param name="height">출력 이미지의 Height 값.</param>
		/// <param name="dpiX">이미지 dpiX 값.</param>
		/// <param name="dpiY">이미지 dpiY 값.</param>
		[DllImport("jpeg2pdf.dll", CharSet = CharSet.Unicode)]
		private static extern bool jpeg2pdf_jpegsize(string szJpegFile,
			out int width, out int height, out double dpiX, out double dpiY);

		/// <summary>
		/// DLL Function.
		/// </summary>
		[DllImport("ImTool.dll", CharSet = CharSet.Unicode)]
		public static extern bool RemoveFinger(
				string szInFile, string szOutFile,
				float x, float y, float w, float h,
				Int32 color, Int32 binValue, Int32 minArea,
				bool binarize, float quality);

		/// <summary>
		/// DLL Function.
		/// </summary>
		[DllImport("ImTool.dll", CharSet = CharSet.Unicode)]
		public static extern int HoughDeskewF(
				string srcFile, string dstFile,
				bool bGrayscale, int nMergeDist,
				int nLargeSize, int nSmallSize, int nDownSize, int nGaussKernel, int nDilateKernel, int nReservX, int nReservY,
				int nCannyLow, int nCannyHigh, float nExclL, float nExclT, float nExclR, float nExclB);

		/// <summary>
		/// DLL=Function.초점값 획득.
		/// </summary>
		/// <param name="fileName">이미지 경로.</param>
		/// <param name="fovX">초점값 출력 변수.</param>
		/// <param name="fovY">초점값 출력 변수.</param>
		[DllImport("ImTool.dll", CharSet = CharSet.Unicode)]
		public static extern int CalcFovF(
				string fileName, out float fovX, out float fovY,
				bool binarize, float quality);

		/// <summary>
		/// DLL Function.초점값 계산.
		/// </summary>
		[DllImport("ImTool.dll")]
		public static extern int CalcFovF(
				byte[] data, int width, int height, int channels, int step,
				out float fovX, out float fovY);

		/// <summary>
		/// DLL Function.
		/// </summary>
		[DllImport("ImTool.dll", CharSet = CharSet.Unicode)]
		private static extern bool BookScanning(
				string szInFile, string szOutFile, float quality,
				int s_line, int f_blue, int f_red, int f_range,
				float f_dist, int c_mode);

		/// <summary>
		/// DLL Function.
		/// </summary>
		/// <param name="in_key">128비트</param>
		/// <param name="cx_enc">324 +w43</param>
		[DllImport("ImTool.dll")]
		public static extern int AesEncryptKey128(byte[] in_key, byte[] cx_enc);

		/// <summary>
		/// DLL Function.
		/// </summary>
		/// <param name="in_key">192비트</param>
		/// <param name="cx_enc">324 +w52</param>
		[DllImport("ImTool.dll")]
		public static extern int AesEncryptKey192(byte[] in_key, byte[] cx_enc);

		/// <summary>
		/// DLL Function.
		/// </summary>
		/// <param name="in_key">256비트</param>
		/// <param name="cx_enc">324 +w60</param>
		[DllImport("ImTool.dll")]
		public static extern int AesEncryptKey256(byte[] in_key, byte[] cx_enc);

		/// <summary>
		/// DLL Function.
		/// </summary>
		/// <param name="in_key">128, 192, 256비트 크기</param>
		/// <param name="key_len">128, 192, 256비트 크기</param>
		/// <param name="cx_enc">324 +w(44, 52, 60)</param>
		[DllImport("ImTool.dll")]
		public static extern int AesEncryptKey(byte[] in_key, Int32 key_len, byte[] cx_enc);

		/// <summary>
		/// DLL Function.
		/// </summary>
		/// <param name="in_blk">평문 입력 버퍼의 포인터</param>
		/// <param name="out_blk">암호문 출력 버퍼의 포인터</param>
		/// <param name="cx_enc">압축 테이블의 포인터</param>
		[DllImport("ImTool.dll")]
		public static extern int AesEncrypt(byte[] in_blk, byte[] out_blk, byte[] cx_enc);

		/// <summary>
		/// DLL Function.
		/// </summary>
		/// <param name="in_key">128비트</param>
		/// <param name="cx_dec">324 +w43</param>
		[DllImport("ImTool.dll")]
		public static extern int AesDecryptKey128(byte[] in_key, byte[] cx_dec);

		/// <summary>
		/// DLL Function.
		/// </summary>
		/// <param name="in_key">192비트</param>
		/// <param name="cx_dec">324 +w52</param>
		[DllImport("ImTool.dll")]
		public static extern int AesDecryptKey192(byte[] in_key, byte[] cx_dec);

		/// <summary>
		/// DLL Function.
		/// </summary>
		/// <param name="in_key">256비트</param>
		/// <param name="cx_dec">324 +w60</param>
		[DllImport("ImTool.dll")]
		public static extern int AesDecryptKey256(byte[] in_key, byte[] cx_dec);

		/// <summary>
		/// DLL Function.
		/// </summary>
		/// <param name="in_key">128, 192, 256비트 크기</param>
		/// <param name="key_len">128, 192, 256비트 크기</param>
		/// <param name="cx_dec">324 +w(44, 52, 60)</param>
		[DllImport("ImTool.dll")]
		public static extern int AesDecryptKey(byte[] in_key, Int32 key_len, byte[] cx_dec);

		/// <summary>
		/// DLL Function.
		/// </summary>
		/// <param name="in_blk">암호문 입력 버퍼의 포인터</param>
		/// <param name="out_blk">평문 출력 버퍼의 포인터</param>
		/// <param name="cx_dec">압축 테이블의 포인터</param>
		[DllImport("ImTool.dll")]
		public static extern int AesDecrypt(byte[] in_blk, byte[] out_blk, byte[] cx_dec);

		/// <summary>
		/// Drawing.Bitmap을 BitmapSource Image로 전환.
		/// </summary>
		public static BitmapSource CreateBitmapSourceFromBitmap(System.Drawing.Image dImg)
		{
			// Works on a new Bitmap we own, so LockBits and Dispose never touch the caller's
			// image.
			System.Drawing.Bitmap bmap = new System.Drawing.Bitmap(dImg);

			float xDpi = dImg.HorizontalResolution;
			float yDpi = dImg.VerticalResolution;
			// Gives the copy the source's resolution, so the BitmapSource gets the same DPI.
			bmap.SetResolution(xDpi, yDpi);

			System.Drawing.Imaging.BitmapData bitmapData = bmap.LockBits(
					new System.Drawing.Rectangle(0, 0, bmap.Width, bmap.Height),
					System.Drawing.Imaging.ImageLockMode.ReadOnly, bmap.PixelFormat);

			// BitmapSource.Create copies the locked buffer of Stride * Height bytes, e.g. 7500 *
			// 2000 = 15,000,000. That copy is why the bits can be unlocked and the bitmap disposed
			// right after. Formats other than the three in ConvertPixelFormat map to
			// default(PixelFormat).
			BitmapSource bSource = BitmapSource.Create(bmap.Width, bmap.Height, xDpi, yDpi,
					 ConvertPixelFormat(bmap.PixelFormat),
					 null, bitmapData.Scan0, bitmapData.Stride * bmap.Height, bitmapData.Stride);

			bmap.UnlockBits(bitmapData);
			bmap.Dispose();
			bSource.Freeze();
			return bSource;
		}

		public static BitmapSource CreateBitmapSource96FromBitmap(System.Drawing.Image dImg)
		{
			System.Drawing.Bitmap bmap = new System.Drawing.Bitmap(dImg);

			float xDpi = dImg.HorizontalResolution;
			float yDpi = dImg.VerticalResolution;
			bmap.SetResolution(xDpi, yDpi);
			IntPtr pIntPtr = bmap.GetHbitmap();

			BitmapSource bSource = Imaging.CreateBitmapSourceFromHBitmap(pIntPtr, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
			bSource.Freeze();
			bmap.Dispose();
			// GetHbitmap makes a GDI object the garbage collector never frees. It is deleted only
			// after CreateBitmapSourceFromHBitmap has read it.
			DeleteObject(pIntPtr);
			return bSource;
		}

		public static System.Windows.Media.Imaging.BitmapImage LoadImage(string filename)
		{
			System.Windows.Media.Imaging.BitmapImage rImg = new System.Windows.Media.Imaging.BitmapImage();
			rImg.BeginInit();
			rImg.UriSource = new Uri(filename);
			// OnLoad decodes the whole file inside EndInit, so the file is not held open
			// afterwards. IgnoreImageCache forces a fresh read when the same path is loaded again
			// after the file changed.
			rImg.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
			rImg.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache;
			rImg.EndInit();

			return rImg;
		}

		/// <summary>
		/// Image를 연결한다.
		/// </summary>
		/// <param name="imageArray"></param>
		/// <param name="isHor">수평 여부.( True : 수평, False : 수직 )</param>
		public static void MergeImage(System.Drawing.Image[] imageArray, bool isHor)
		{
			// The merged image replaces imageArray[0]; the image previously in that slot is not
			// disposed here. An empty array throws at imageArray[0]. Canvas size example: widths
			// 100 and 200 with heights 50 and 80 give 300 x 80, and uncovered areas stay
			// transparent.
			if(isHor)
			{
				// Width 최대 높이.
				int maxImgHeight = imageArray[0].Height;
				// 결합시킨 이미지의 Width(총합치)
				int overWidth = 0;

				for(int i = 0; i < imageArray.Length; i++)
				{
					overWidth += imageArray[i].Width;
					// 만약 현 이미지의 높이가 최대높이 보다 크다면 현 이미지의 높이로 대체
					if(imageArray[i].Height > maxImgHeight) maxImgHeight = imageArray[i].Height;
				}
				// 크기가 설정된 bitmap 이미지
				System.Drawing.Bitmap bitmapMerge = new System.Drawing.Bitmap(overWidth, maxImgHeight);
				// The canvas takes the first image's resolution.
				bitmapMerge.SetResolution(imageArray[0].HorizontalResolution, imageArray[0].VerticalResolution);
				// Graphics 개체 생성
				System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmapMerge);
				// 시작 지점
				System.Drawing.Point startPoint = new System.Drawing.Point(0, 0);
				foreach(System.Drawing.Image tmpBit in imageArray)
				{
					// DrawImage with only a point draws at the image's physical size. Each image
					// therefore covers exactly its pixel size only when its DPI matches the
					// canvas.
					g.DrawImage(tmpBit, startPoint);
					startPoint.X += tmpBit.Width;
				}

				// 첫번째 이미지에 다시 Merge 이미지를 대체
				imageArray[0] = bitmapMerge;
				g.Dispose();
			}
			else
			{
				// 이미지의 각 Height 총 합
				int overHeight = 0;
				// Width 최대 값.
				int maxImgWidth = imageArray[0].Width;

				for(int i = 0; i < imageArray.Length; i++)
				{
					overHeight += imageArray[i].Height;
					// 만약 현 이미지의 Width 가 최대Width보다 크다면 현 이미지의 Width로 대체
					if(imageArray[i].Width > maxImgWidth) maxImgWidth = imageArray[i].Width;
				}
				// 크기가 설정된 bitmap 이미지
				System.Drawing.Bitmap bitmapMerge = new System.Drawing.Bitmap(maxImgWidth, overHeight);
				bitmapMerge.SetResolution(imageArray[0].HorizontalResolution, imageArray[0].VerticalResolution);
				// Graphics 개체 생성
				System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmapMerge);
				// 시작 지점
				System.Drawing.Point startPoint = new System.Drawing.Point(0, 0);
				foreach(System.Drawing.Image tmpBit in imageArray)
				{
					g.DrawImage(tmpBit, startPoint);
					startPoint.Y += tmpBit.Height;
				}

				// 첫번째 이미지에 다시 Merge 이미지를 대체
				imageArray[0] = bitmapMerge;
				g.Dispose();
			}
		}

		/// <summary>
		/// Image를 연결한다.
		/// </summary>
		/// <param name="fileNames">파일 경로 리스트.</param>
		/// <param name="isHor">수평 여부.( True : 수평, False : 수직 )</param>
		/// <returns>결합된 이미지.</returns>
		public static System.Drawing.Image MergeImage(string[] fileNames, bool isHor)
		{
			System.Drawing.Image[] imageArray = new System.Drawing.Image[fileNames.Length];
			for(int i = 0; i < imageArray.Length; i++)
				imageArray[i] = System.Drawing.Image.FromFile(fileNames[i]);
			// Keeps references to every loaded image, because MergeImage overwrites slot 0.
			// Without this, the first file's image would never be disposed and its file would stay
			// locked.
			System.Drawing.Image[] loaded = (System.Drawing.Image[])imageArray.Clone();

			// 입력 이미지들을 결합한다. 결과는 첫번째 이미지에 저장됨 
			MergeImage(imageArray, isHor);

			// 불러온 이미지를 해제한다 (파일 잠금 해제)
			foreach(System.Drawing.Image img in loaded)
				img.Dispose();
			// The merged bitmap is new and owned by the caller; all loaded images are already
			// disposed.
			return imageArray[0];
		}

		/// <summary>
		/// Image를 연결한다.
		/// </summary>
		/// <param name="img1">첫번째 이미지.</param>
		/// <param name="img2">두번째 이미지.</param>
		/// <param name="isVertical">수직 여부.( True : 수직, False : 수평 )</param>
		/// <param name="brush">배경 색.</param>
		public static BitmapSource MergeImage(BitmapSource img1, BitmapSource img2, bool isVertical, Brush brush)
		{
			// 연결된 Source의 크기.
			Size fullSize = new Size();

			// Vertical example: 100 x 50 on top of 80 x 70 gives 100 x 120. Horizontal example:
			// the same pair gives 180 x 70.
			if(isVertical)
			{
				fullSize.Width = img1.PixelWidth > img2.PixelWidth ? img1.PixelWidth : img2.PixelWidth;
				fullSize.Height = img1.PixelHeight + img2.PixelHeight;
			}
			else
			{
				fullSize.Width = img1.PixelWidth + img2.PixelWidth;
				fullSize.Height = img1.PixelHeight > img2.PixelHeight ? img1.PixelHeight : img2.PixelHeight;
			}

			// render to drawingVisual
			DrawingVisual drawingVisual = new DrawingVisual();
			using(DrawingContext drawingContext = drawingVisual.RenderOpen())
			{
				// The brush fills the area the narrower or shorter image leaves uncovered.
				drawingContext.DrawRectangle(brush, null, new Rect(0, 0, fullSize.Width, fullSize.Height));
				// The target renders at 96 DPI, so one unit is one pixel. Each image is stretched
				// to its pixel size whatever its own DPI.
				drawingContext.DrawImage(img1, new Rect(new Point(0, 0), new Point(img1.PixelWidth, img1.PixelHeight)));

				if(isVertical)
					drawingContext.DrawImage(img2, new Rect(0, img1.PixelHeight, img2.PixelWidth, img2.PixelHeight));
				else
					drawingContext.DrawImage(img2, new Rect(img1.PixelWidth, 0, img2.PixelWidth, img2.PixelHeight));
			}

			// create RenderTargetBitmap
			RenderTargetBitmap target = new RenderTargetBitmap((int)fullSize.Width, (int)fullSize.Height, 96.0d, 96.0d, PixelFormats.Default);
			target.Render(drawingVisual);

			// convert RenderTargetBitmap to BitmapImage
			BitmapSource source = BitmapFrame.Create(target);
			source.Freeze();
			return source;
		}

		/// <summary>
		/// 픽셀 포맷 변경.
		/// </summary>
		/// <param name="sourceFormat">기존 포맷.</param>
		public static PixelFormat ConvertPixelFormat(System.Drawing.Imaging.PixelFormat sourceFormat)
		{
			// Only these three GDI+ formats have a WPF equivalent here; all others return
			// default(PixelFormat).
			switch(sourceFormat)
			{
				case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
					return PixelFormats.Bgr24;
				case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
					return PixelFormats.Bgra32;
				case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
					return PixelFormats.Bgr32;
				default:
					return default(PixelFormat);
			}
		}

		#region Image Convert 이전, 이후 소스 비교

		/// <summary>
		/// Exact, case-sensitive MIME match such as "image/jpeg". Returns null when no installed
		/// encoder has it.
		/// </summary>
		public static System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo(String mimeType)
		{
			int j;
			System.Drawing.Imaging.ImageCodecInfo[] encoders;
			encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
			for(j = 0; j < encoders.Length; ++j)
			{
				if(encoders[j].MimeType == mimeType)
					return encoders[j];
			}
			return null;
		}

		/// <summary>
		/// 이미지 인코더 정보.
		/// </summary>
		/// <param name="format">이미지 포맷.</param>
		public static System.Drawing.Imaging.ImageCodecInfo GetEncoder(System.Drawing.Imaging.ImageFormat format)
		{
			// Matches on the format GUID and returns null when nothing matches.
			System.Drawing.Imaging.ImageCodecInfo[] codecs = System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders();
			foreach(System.Drawing.Imaging.ImageCodecInfo codec in codecs)
			{
				if(codec.FormatID == format.Guid)
				{
					return codec;
				}
			}
			return null;
		}

		/// <summary>
		/// 이미지 저장.
		/// </summary>
		/// <param name="img">이미지.</param>
		/// <param name="filename">파일 경로.</param>
		/// <param name="imgFormat">이미지 포맷.</param>
		/// <param name="depth">이미지 비트.</param>
		/// <param name="jpgQuality">이미지 퀄리티.</param>
		public static void SaveImage(System.Drawing.Image img, string filename, System.Drawing.Imaging.ImageFormat imgFormat,
				int depth, int jpgQuality)
		{
			// ImageFormat.ToString() gives names like "Jpeg" only for built-in formats. Any other
			// format yields a GUID text and reaches the default branch.
			switch(imgFormat.ToString())
			{
				case "Bmp":
					// .Net Save Image Method Can't Save 1Bit Image.(현재 프로그램 미사용)
					BitmapSource bitmapBmp = CreateBitmapSourceFromBitmap(img);

					BmpBitmapEncoder bmpEncoder = new BmpBitmapEncoder();
					FormatConvertedBitmap bmpFCbmp = new FormatConvertedBitmap();
					bmpFCbmp.BeginInit();
					bmpFCbmp.Source = bitmapBmp;
					// Depth 1 gives BlackWhite and 8 gives Gray8, both dropping color. Any other
					// value, including 32, gives Bgr24.
					switch(depth)
					{
						case 1:
							bmpFCbmp.DestinationFormat = PixelFormats.BlackWhite;
							break;
						case 8:
							bmpFCbmp.DestinationFormat = PixelFormats.Gray8;
							break;
						case 24:
						default:
							bmpFCbmp.DestinationFormat = PixelFormats.Bgr24;
							break;
					}
					bmpFCbmp.EndInit();

					using(var fileStream = new FileStream(filename, FileMode.Create))
					{
						bmpEncoder.Frames.Add(BitmapFrame.Create(bmpFCbmp));
						bmpEncoder.Save(fileStream);
					}
					break;
				case "Png":
					// .Net Save Image Method Can't Save 1Bit Image.(현재 프로그램 미사용)
					BitmapSource bitmapPng = CreateBitmapSourceFromBitmap(img);

					PngBitmapEncoder PngEncoder = new PngBitmapEncoder();
					FormatConvertedBitmap pngFCbmp = new FormatConvertedBitmap();
					pngFCbmp.BeginInit();
					pngFCbmp.Source = bitmapPng;
					switch(depth)
					{
						case 1:
							pngFCbmp.DestinationFormat = PixelFormats.BlackWhite;
							break;
						case 8:
							pngFCbmp.DestinationFormat = PixelFormats.Gray8;
							break;
						case 24:
						default:
							pngFCbmp.DestinationFormat = PixelFormats.Bgr24;
							break;
					}
					pngFCbmp.EndInit();

					using(var fileStream = new FileStream(filename, FileMode.Create))
					{
						PngEncoder.Frames.Add(BitmapFrame.Create(pngFCbmp));
						PngEncoder.Save(fileStream);
					}
					break;
				case "Jpeg":
					BitmapSource bitmapJpg = CreateBitmapSourceFromBitmap(img);

					JpegBitmapEncoder jpgEncoder = new JpegBitmapEncoder();
					// JpegBitmapEncoder accepts 1 to 100 and throws outside that range.
					jpgEncoder.QualityLevel = jpgQuality;

					using(var fileStream = new FileStream(filename, FileMode.Create))
					{
						jpgEncoder.Frames.Add(BitmapFrame.Create(bitmapJpg));
						jpgEncoder.Save(fileStream);
					}
					break;
				case "Tiff":
					// .Net Save Image Method Can't Save 1Bit Image.(현재 프로그램 미사용)
					BitmapSource bitmapTif = CreateBitmapSourceFromBitmap(img);

					TiffBitmapEncoder TiffEncoder = new TiffBitmapEncoder();
					FormatConvertedBitmap TiffFCbmp = new FormatConvertedBitmap();
					TiffFCbmp.BeginInit();
					TiffFCbmp.Source = bitmapTif;
					switch(depth)
					{
						case 1:
							TiffFCbmp.DestinationFormat = PixelFormats.BlackWhite;
							break;
						case 8:
							TiffFCbmp.DestinationFormat = PixelFormats.Gray8;
							break;
						case 24:
						default:
							TiffFCbmp.DestinationFormat = PixelFormats.Bgr24;
							break;
					}
					TiffFCbmp.EndInit();

					using(var fileStream = new FileStream(filename, FileMode.Create))
					{
						TiffEncoder.Frames.Add(BitmapFrame.Create(TiffFCbmp));
						TiffEncoder.Save(fileStream);
					}
					break;
				case "Gif":
					// .Net Save Image Method Can't Save 1Bit Image.(현재 프로그램 미사용)
					BitmapSource gif = CreateBitmapSourceFromBitmap(img);

					GifBitmapEncoder gifEncoder = new GifBitmapEncoder();

					using(var fileStream = new FileStream(filename, FileMode.Create))
					{
						gifEncoder.Frames.Add(BitmapFrame.Create(gif));
						gifEncoder.Save(fileStream);
					}
					break;
				default:
					// Other formats use GDI+ defaults; depth and jpgQuality are ignored.
					img.Save(filename, imgFormat);
					break;
			}
		}

		/// <summary>
		/// 이미지 저장.
		/// </summary>
		/// <param name="image">이미지.</param>
		/// <param name="filename">파일 경로.</param>
		/// <param name="format">확장자.</param>
		/// <param name="depth">이미지 비트.</param>
		/// <param name="jpgQuality">이미지 퀄리티.</param>
		public static void SaveImage(BitmapSource image, string filename, string format,
				int depth, int jpgQuality)
		{
			// format must include the dot and is compared case-sensitively. Anything unmatched
			// below is written as JPEG.
			if(format == ".bmp")
			{
				FormatConvertedBitmap tmp = new FormatConvertedBitmap();
				tmp.BeginInit();
				tmp.Source = image;
				switch(depth)
				{
					case 1:
						tmp.DestinationFormat = System.Windows.Media.PixelFormats.BlackWhite;
						break;
					case 8:
						tmp.DestinationFormat = System.Windows.Media.PixelFormats.Gray8;
						break;
					case 24:
					default:
						tmp.DestinationFormat = PixelFormats.Bgr24;
						break;
				}
				tmp.EndInit();
				tmp.Freeze();
				// BMP goes through SaveBmp, which writes its own headers and grayscale palette for
				// 1-bit and 8-bit output.
				SaveBmp(tmp, filename);
			}
			else
			{
				using(var fileStream = new FileStream(filename, FileMode.Create))
				{
					BitmapEncoder encoder;
					switch(format)
					{
						case ".bmp":
						{
							encoder = new BmpBitmapEncoder();

							FormatConvertedBitmap tmp = new FormatConvertedBitmap();
							tmp.BeginInit();
							tmp.Source = image;
							switch(depth)
							{
								case 1:
									tmp.DestinationFormat = System.Windows.Media.PixelFormats.BlackWhite;
									break;
								case 8:
									tmp.DestinationFormat = System.Windows.Media.PixelFormats.Gray8;
									break;
								case 24:
								default:
									tmp.DestinationFormat = PixelFormats.Bgr24;
									break;
							}
							tmp.EndInit();
							tmp.Freeze();
							encoder.Frames.Add(BitmapFrame.Create(tmp));
							encoder.Save(fileStream);
							return;
						}
						case ".png":
							encoder = new PngBitmapEncoder();
							break;
						case ".tif":
						case ".tiff":
						{
							encoder = new TiffBitmapEncoder();
							FormatConvertedBitmap tmp = new FormatConvertedBitmap();
							tmp.BeginInit();
							tmp.Source = image;
							switch(depth)
							{
								case 1:
									tmp.DestinationFormat = System.Windows.Media.PixelFormats.BlackWhite;
									(encoder as TiffBitmapEncoder).Compression = TiffCompressOption.Ccitt4;  // G4 압축
									break;
								case 8:
									tmp.DestinationFormat = System.Windows.Media.PixelFormats.Gray8;
									break;
								case 24:
								default:
									tmp.DestinationFormat = PixelFormats.Bgr24;
									break;
							}
							tmp.EndInit();
							tmp.Freeze();
							encoder.Frames.Add(BitmapFrame.Create(tmp));
							encoder.Save(fileStream);
							return;
						}
						case ".gif":
							encoder = new GifBitmapEncoder();
							break;
						case ".jpg":
						case ".jpeg":
						default:
							encoder = new JpegBitmapEncoder();
							((JpegBitmapEncoder)encoder).QualityLevel = jpgQuality;
							break;
					}
					// PNG, GIF and JPEG encode the source pixels unchanged; depth does not apply
					// to them.
					encoder.Frames.Add(BitmapFrame.Create(image));
					encoder.Save(fileStream);
				}
			}
		}

		#endregion Image Convert 이전, 이후 소스 비교

		/// <summary>
		/// Jpeg를 영상 결합.
		/// </summary>
		/// <param name="filePDF">PDF 파일 경로.</param>
		/// <param name="filename">이미지 File들.</param>
		private static void Jpeg2PDF(string filePDF, string[] filename)
		{
			// An empty list creates no PDF at all.
			if(filename.Length <= 0) return;

			int width, height;
			double dpiX, dpiY;
			// Page size in inches comes from the first file only. For example, 2480 px at 300 dpi
			// gives 8.27 in.
			jpeg2pdf_jpegsize(filename[0], out width, out height, out dpiX, out dpiY);
			double pageWidth = width / dpiX;
			double pageHeight = height / dpiY;

			// Swapping keeps the page portrait (width <= height), and every page of the PDF uses
			// this one size.
			if(pageWidth > pageHeight)
			{
				double swap = pageWidth;
				pageWidth = pageHeight;
				pageHeight = swap;
			}

			IntPtr hPdf = jpeg2pdf_create(pageWidth, pageHeight, 0);
			foreach(string eachFile in filename)
			{
				// Missing files are skipped silently; the remaining pages are still added.
				if(!File.Exists(eachFile))
					continue;

				jpeg2pdf_insert(hPdf, eachFile);
			}
			// Empty strings are passed for all metadata fields.
			jpeg2pdf_close(hPdf, filePDF, "", "", "", "", "");
		}


		/// <summary>
		///  이미지 영상 정렬.
		/// </summary>
		public static string HoughDeskew(string srcName)
		{
			// 이미지 영상 정렬 후 저장 폴더.
			string folder = Path.GetTempPath();
			// Fixed folder under the temp path, shared by every call. The folder is returned, not
			// a file, because the output name passed on is a pattern.
			folder = Path.Combine(folder, "DeskewTempFolder");

			// 이미지 영상 정렬.
			HoughDeskew(srcName, folder, 0);
			return folder;
		}

		/// <summary>
		/// 이미지 영상 정렬.
		/// </summary>
		public static int HoughDeskew(string srcName, string dstName, int method)
		{
			//정렬 후 저장 폴더가 없다면
			if(!Directory.Exists(dstName))
			{
				//폴더 생성
				Directory.CreateDirectory(dstName);
			}

			// 이미지 영상 정렬.
			string dstFile = dstName + "\\P|%03d+1|" + Path.GetExtension(srcName);
			int result;

			// The file name part "P|%03d+1|" is handed to HoughDeskewF unchanged, plus the source
			// extension.
			switch(method)
			{
				case 1: // 이진화 정렬.
					// Method 1 differs from the default only in nDownSize 2, nDilateKernel 2 and
					// Canny thresholds 50/200. The default passes 0 for these.
					result = HoughDeskewF(srcName, dstFile, false, 0, 0, 20000, 2, 0, 2, 10, 10, 50, 200, 0.0f, 0.0f, 0.0f, 0.0f);
					break;
				default: // 원본 정렬.
					result = HoughDeskewF(srcName, dstFile, false, 0, 0, 20000, 0, 0, 0, 10, 10, 0, 0, 0.0f, 0.0f, 0.0f, 0.0f);
					break;
			}

			// The native result is returned unchecked.
			return result;
		}

		/// <summary>
		/// 이미지 영상 정렬.
		/// </summary>
		public static string HoughDeskewOne(string srcName, string dstFolder, int method)
		{
			//정렬 후 저장 폴더가 없다면
			if(!Directory.Exists(dstFolder))
			{
				//폴더 생성
				Directory.CreateDirectory(dstFolder);
			}

			// Fixed output name, so every call with the same folder targets the same file. The
			// native return value is discarded and the path is returned either way.
			string dstName = Path.Combine(dstFolder, "niresult.jpg");

			switch(method)
			{
				case 1: // 이진화 정렬.
					HoughDeskewF(srcName, dstName, false, 0, 0, 20000, 2, 0, 2, 10, 10, 50, 200, 0.0f, 0.0f, 0.0f, 0.0f);
					break;
				default: // 원본 정렬.
					HoughDeskewF(srcName, dstName, false, 0, 0, 20000, 0, 0, 0, 10, 10, 0, 0, 0.0f, 0.0f, 0.0f, 0.0f);
					break;
			}

			return dstName;
		}

		/// <summary>
		/// 책 스캐닝.
		/// </summary>
		public static void BookScanning(string szInFile, string szOutFile, int sline,
				int fBlue, int fRed, int fRange, double fDist, int cMode)
		{
			// Quality is fixed at 1.0, and fDist is narrowed to float.
			BookScanning(szInFile, szOutFile, 1.0f, sline, fBlue, fRed, fRange,
				(float)fDist, cMode);
		}

		/// <summary>
		/// AesSHA256 문자열변환.
		/// </summary>
		/// <param name="value">문자열.</param>
		public static string AesSHA256(string value)
		{
			// Encoding.Default is the system ANSI code page, so the same string can hash
			// differently under another code page. The result is always 44 Base64 characters.
			System.Security.Cryptography.SHA256 mySHA256 = new System.Security.Cryptography.SHA256CryptoServiceProvider();
			byte[] key = System.Text.Encoding.Default.GetBytes(value);
			byte[] hash = mySHA256.ComputeHash(key);
			return Convert.ToBase64String(hash);
		}

		/// <summary>
		/// AesSHA256 바이트변환.
		/// </summary>
		/// <param name="value">문자열.</param>
		public static byte[] AesSHA256Byte(byte[] value)
		{
			System.Security.Cryptography.SHA256 mySHA256 = new System.Security.Cryptography.SHA256CryptoServiceProvider();
			return mySHA256.ComputeHash(value);
		}

		/// <summary>
		/// 이미지 파일 암호화.
		/// </summary>
		/// <param name="filename">파일 경로.</param>
		/// <param name="outFile">출력 경로.</param>
		/// <param name="key">암호화 키 값.</param>
		public static bool Encryption(string filename, string outFile, string key)
		{
			try
			{
				using(FileStream fs = new FileStream(filename, FileMode.Open))
				{
					int inpSize = (int)fs.Length;
					// Rounds up to whole 16-byte blocks: 1000 becomes 1008, and 1008 stays 1008.
					// The extra bytes of bytesIn stay zero.
					int outLen = (inpSize + 15) & ~15;

					byte[] bytesIn = new byte[outLen];
					byte[] bytesOut = new byte[outLen];

					// aes 키(128비트)
					byte[] ckey = new byte[16];
					// 압축 테이블 버퍼
					byte[] ctbl = new byte[256];
					// 정보
					byte[] rInfo = new byte[41];

					// 블럭 카운트(블럭당 16바이트)
					int nBlock = outLen / 16;
					int readSize = 0;
					int sRead = 0;

					while(readSize < inpSize)
					{ // 이미지 바이트 확인.
						sRead = fs.Read(bytesIn, 0, inpSize);
						if(sRead < 0) break;
						readSize += sRead;
					}

					// The key's ASCII bytes fill ckey from the start, and shorter keys leave
					// zeros. More than 16 bytes makes CopyTo throw, which ends in the catch and
					// returns false.
					System.Text.Encoding.ASCII.GetBytes(key).CopyTo(ckey, 0);

					// 키 압축 테이블 얻기(블럭수가 많을 때는 미리 만들어 놓고 쓴다.)
					AesEncryptKey128(ckey, ctbl);

					// Each 16-byte block is encrypted on its own with the same key table and
					// written at the same offset in bytesOut.
					for(int i = 0; i < nBlock; i++)
					{
						// 블럭 처리
						byte[] buff = new byte[16];
						byte[] bout = new byte[16];
						Array.Copy(bytesIn, i * 16, buff, 0, 16);
						AesEncrypt(buff, bout, ctbl);
						Array.Copy(bout, 0, bytesOut, i * 16, 16);
					}

					// 파일 확장자
					string info = Path.GetExtension(filename);
					// ASCII of the extension including the dot, e.g. ".jpeg" is exactly 5 bytes.
					byte[] bInfo = System.Text.Encoding.ASCII.GetBytes(info);

					// 파일사이즈 복사.(4바이트.)
					Array.Copy(BitConverter.GetBytes(inpSize), rInfo, 4);
					// 확장자명 복사.(5바이트.)
					Array.Copy(bInfo, 0, rInfo, 4, bInfo.Length > 5 ? 5 : info.Length);
					// 파일이미지 Sha256 인증코드 복사.(32바이트.)
					Array.Copy(AesSHA256Byte(bytesIn), 0, rInfo, 9, 32);

					// Output layout: bytes 0-3 are the original length from BitConverter, bytes
					// 4-8 the extension, and bytes 9-40 the SHA-256 of the padded plaintext, then
					// the ciphertext. Decryption hashes its whole decrypted buffer, so both hashes
					// cover the same padded length.
					using(FileStream cfs = new FileStream(outFile, FileMode.Create))
					{
						//파일사이즈, 확장자, 인증코드 쓰기.(41바이트.)
						cfs.Write(rInfo, 0, rInfo.Length);
						//이미지 쓰기
						cfs.Write(bytesOut, 0, bytesOut.Length);
					}
				}
				return true;
			}
			catch(Exception ex)
			{
				// Errors surface only as a message box; the caller just sees false.
				MessageBox.Show(ex.Message);
				return false;
			}
		}


		/// <summary>
		/// 이미지 파일 복호화.
		/// </summary>
		/// <param name="filename">파일 경로.</param>
		/// <param name="folder">복호화 파일 저장 폴더.</param>
		/// <param name="key">복호화 키 값.</param>
		public static bool Decryption(string filename, string folder, string key)
		{
			// 파일 불러오기.
			try
			{
				using(FileStream filestream = new FileStream(filename, FileMode.Open))
				{
					// 41 header bytes plus at least one data byte. Shorter files are rejected
					// before anything is read.
					if(filestream.Length < 42)
					{//파일사이즈가 확장 정보보다 작다면 처리하지 않음.
						return false;
					}

					int readSize = 0;
					int inpSize = (int)filestream.Length;

					// Ciphertext length, e.g. a 1049-byte file holds 1008.
					int encSize = inpSize - 41;
					// 입력 값.
					byte[] bytesIn = new byte[inpSize];
					// 복호화 된 값.
					byte[] decData = new byte[encSize];
					// 복호화 이미지.
					byte[] bytesOut = new byte[encSize];
					// aes 키(128비트)
					byte[] ckey = new byte[16];
					// 압축 테이블 버퍼
					byte[] ctbl = new byte[256];
					// 원본 이이미지 사이즈.
					byte[] fileSize = new byte[4];
					// 원본 이미지 확장자.
					byte[] fileInfo = new byte[5];
					// 원본 이미지 Sha256 인증코드.
					byte[] bSha256 = new byte[32];

					// 블럭 카운트(블럭당 16바이트)
					int nBlock = encSize / 16;
					int sRead = 0;

					while(readSize < inpSize)
					{ // 이미지 바이트 확인.
						sRead = filestream.Read(bytesIn, 0, inpSize);
						if(sRead < 0) break;
						readSize += sRead;
					}

					// 파일정보 확장 (크기 : 4, 확장자 : 5, 사이즈바이트배열 : 32, ), 파일데이터 복사
					Array.Copy(bytesIn, fileSize, 4);
					Array.Copy(bytesIn, 4, fileInfo, 0, 5);
					Array.Copy(bytesIn, 9, bSha256, 0, 32);
					// Everything after the 41-byte header is ciphertext.
					Array.Copy(bytesIn, 41, decData, 0, inpSize - 41);
					// inpSize is reused from here on as the original length stored in the header.
					// It is later used to drop the padding.
					inpSize = BitConverter.ToInt32(fileSize, 0);

					System.Text.Encoding.ASCII.GetBytes(key).CopyTo(ckey, 0);

					// 키 압축 테이블 얻기(블럭수가 많을 때는 미리 만들어 놓고 쓴다.)
					AesDecryptKey128(ckey, ctbl);

					for(int i = 0; i < nBlock; i++)
					{
						// 블럭 처리
						byte[] buff = new byte[16];
						byte[] bout = new byte[16];
						Array.Copy(decData, i * 16, buff, 0, 16);
						AesDecrypt(buff, bout, ctbl);
						Array.Copy(bout, 0, bytesOut, i * 16, 16);
					}

					// 복호화된 데이터를 SHA 인코딩.
					byte[] bytes = AesSHA256Byte(bytesOut);

					// 인증코드 Encoding.
					// 파일 암호화/복호화 버그 검사.
					string storedHash = Convert.ToBase64String(bSha256);
					// Comparing the Base64 texts gives the same result as comparing the hash
					// bytes. A wrong key or changed data returns false and writes nothing.
					string decodedHash = Convert.ToBase64String(bytes);

					//인증코드가 다르다면
					if(!storedHash.Equals(decodedHash))
					{
						//처리하지 않음.
						return false;
					}

					// 파일 확장자 얻기.
					string info = System.Text.Encoding.ASCII.GetString(fileInfo);
					// Extensions shorter than 5 bytes were zero-filled in the header.
					info = info.Replace("\0", string.Empty);

					// 파일명 얻기.
					string fileName = Path.GetFileNameWithoutExtension(filename);

					// 복호화 경로 + 복호화 파일명 + 확장자.
					string fileDec = Path.Combine(folder, string.Format("{0}{1}", fileName, info));

					int count = 1;

					// 이미지 중복 검사.
					while(File.Exists(fileDec))
					{
						// Never overwrites an existing file: "scan.jpg" becomes "scan(1).jpg",
						// then "scan(2).jpg", and so on. The base name comes from the encrypted
						// file, not from the header.
						fileDec = Path.Combine(folder, string.Format("{0}({1}){2}", fileName, count, info));
						count++;
					}

					//디코딩된 데이타를 그대로 파일에 쓰고
					using(FileStream fs = new FileStream(fileDec, FileMode.Create))
					{
						// Writes only the original length, dropping the zero padding of the last
						// block.
						fs.Write(bytesOut, 0, inpSize);
					}

					return true;
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
				return false;
			}
		}

		/// <summary>
		/// 구조체 Byte 변환.
		/// </summary>
		/// <param name="obj">구조체.</param>
		private static byte[] PackObject(object obj)
		{
			byte[] data;
			// With Pack = 1 this is 14 for BITMAPFILEHEADER, 40 for BITMAPINFOHEADER and 4 for
			// RGBQUAD. The unmanaged buffer is freed once its bytes are copied.
			int size = Marshal.SizeOf(obj);
			IntPtr buffer = Marshal.AllocHGlobal(size);
			data = new byte[size];
			Marshal.StructureToPtr(obj, buffer, true);
			Marshal.Copy(buffer, data, 0, size);
			Marshal.FreeHGlobal(buffer);
			return data;
		}

		#region  C 함수.

		/// <summary>
		/// bitmap 구조체 확장 정의.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct BITMAPFILEHEADER
		{
			/// <summary>
			/// Pack = 1 keeps bfSize right after bfType. Default alignment would insert 2 bytes and
			/// shift every later field of the 14-byte header.
			/// </summary>
			public ushort bfType;
			public uint bfSize;
			public ushort bfReserved1;
			public ushort bfReserved2;
			public uint bfOffBits;
		};

		/// <summary>
		/// bitmap 구조체 확장 정의.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct BITMAPINFOHEADER
		{
			/// <summary>
			/// Marshals to exactly 40 bytes; biSize below is set from this size.
			/// </summary>
			public uint biSize;
			public Int32 biWidth;
			public Int32 biHeight;
			public ushort biPlanes;
			public ushort biBitCount;
			public uint biCompression;
			public uint biSizeImage;
			public Int32 biXPelsPerMeter;
			public Int32 biYPelsPerMeter;
			public uint biClrUsed;
			public uint biClrImportant;
		};

		/// <summary>
		/// bitmap 구조체 확장 정의.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct RGBQUAD
		{
			public byte rgbBlue;
			public byte rgbGreen;
			public byte rgbRed;
			public byte rgbReserved;
		};

		/// <summary>
		/// bitmap 저장.
		/// </summary>
		/// <param name="source">BitmapSource Image.</param>
		/// <param name="path">이미지 저장 경로.</param>
		public static bool SaveBmp(BitmapSource source, string path)
		{

			// Width 
			int width = source.PixelWidth;
			// Height
			int height = source.PixelHeight;
			// Format
			int bits = source.Format.BitsPerPixel;
			// 한줄 라인 계산
			// SourceImage는 항상 32bits 정렬이거나 8bits, 24bits임.
			int step = ((width * bits + 31) & ~31) >> 3;

			// 가로해상도
			float dpiX = (float)source.DpiX;
			// 세로해상도
			float dpiY = (float)source.DpiY;

			// BitmapSource의 데이타 버퍼.
			byte[] buffer = new byte[step * height];

			// Rows are copied at the 4-byte-aligned BMP stride. For example, width 101 at 24 bits
			// gives (2424 + 31) & ~31 = 2432 bits, which is 304 bytes.
			source.CopyPixels(buffer, step, 0);

			return SaveBmp(buffer, width, height, bits, step, dpiX, dpiY, path);
		}

		/// <summary>
		/// bitmap 저장.
		/// </summary>
		/// <param name="width">이미지 Width.</param>
		/// <param name="height">이미지 Height.</param>
		/// <param name="bits">이미지 bits.</param>
		/// <param name="dpiX">가로 해상도.</param>
		/// <param name="dpiY">세로 해상도.</param>
		/// <param name="path">경로.</param>
		public static bool SaveBmp(byte[] buffer, int width, int height, int bits,
				int step, float dpiX, float dpiY, string path)
		{
			BITMAPFILEHEADER fh = new BITMAPFILEHEADER();
			BITMAPINFOHEADER ih = new BITMAPINFOHEADER();

			// BMP 파일 청구에 8비트 이하의 bpp에서 Palette 필요.
			RGBQUAD[] rgbq = new RGBQUAD[bits <= 8 ? 1 << bits : 0];

			// bitmap 라인 바이트수 계산.
			int lineStep = ((width * bits + 31) & ~31) >> 3;
			int buffsize = lineStep * height;

			// 구조체의 크기.
			int fhSize = Marshal.SizeOf(fh);
			int ihSize = Marshal.SizeOf(ih);
			// Palette bytes: 8-bit is 256 * 4 = 1024, 1-bit is 2 * 4 = 8, and 24-bit or 32-bit is
			// 0.
			int qdSize = Marshal.SizeOf(new RGBQUAD()) * rgbq.Length;

			// Palette 초기화.
			for(int i = 0; i < rgbq.Length; i++)
			{
				// Gray ramp: for 8 bits entry i is i, and for 1 bit the two entries are 0 and 255.
				// 255 * i is computed first in int, so it cannot overflow.
				byte gray = (byte)(255 * i / (rgbq.Length - 1));
				rgbq[i].rgbBlue = gray;
				rgbq[i].rgbGreen = gray;
				rgbq[i].rgbRed = gray;
				rgbq[i].rgbReserved = 0;
			}

			// BITMAPINFOHEADER 구성.
			ih.biSize = (uint)Marshal.SizeOf(ih);
			ih.biWidth = width;
			ih.biHeight = height;
			ih.biPlanes = 1;                // biPlanes는 항상 1임.
			ih.biBitCount = (ushort)bits;   // 1~4(X), 8, 16, 24, 32 만 가능.
			ih.biCompression = 0;           // BI_RGB=0 , BI_RLE8=1 , BI_RLE4=2, BI_BITFIELDS=3, BI_JPEG=4 ,BI_PNG=5
			ih.biSizeImage = (uint)(lineStep * height);
			// 39.37 inches per meter, rounded. 96 dpi gives 3780 and 300 dpi gives 11811.
			ih.biXPelsPerMeter = (int)(dpiX * 39.37f + 0.5f);
			ih.biYPelsPerMeter = (int)(dpiY * 39.37f + 0.5f);

			// BITMAPFILEHEDER 구성.
			fh.bfType = 0x4D42;
			// Pixel data starts after all headers and the palette: 14 + 40 + 1024 = 1078 for
			// 8-bit, 54 for 24-bit.
			fh.bfOffBits = (uint)(fhSize + ihSize + qdSize);
			fh.bfSize = (uint)(fh.bfOffBits + buffsize);

			using(FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				// 파일 헤더 쓰기.
				byte[] data = PackObject(fh);
				fileStream.Write(data, 0, data.Length);

				// 정보 헤더 쓰기.
				data = PackObject(ih);
				fileStream.Write(data, 0, data.Length);

				// Palette 쓰기.
				for(int i = 0; i < rgbq.Length; i++)
				{
					data = PackObject(rgbq[i]);
					fileStream.Write(data, 0, data.Length);
				}

				// 비트맵 데이터 쓰기, BitmapSource에서 뒤집힘. 원래는 아래에서부터 올라감(bmp).
				data = new byte[lineStep];

				// Image Width, Source Width 중 작은 값.(생성 시, 메모리 손상안됨)
				int min = step < lineStep ? step : lineStep;

				// 뒤집힌 상황.
				for(int i = step * (height - 1); i >= 0; i -= step)
				{
					// BMP rows with a positive height run bottom-up while the buffer runs
					// top-down, so rows are written from last to first. min keeps the copy within
					// one row when step and lineStep differ; the rest of data stays zero.
					Array.Copy(buffer, i, data, 0, min);
					fileStream.Write(data, 0, data.Length);
				}
			}
			return true;
		}
		#endregion C 함수.
	}
}
