/*
 * Wraps a native barcode-reading library. Each instance creates one native reader in its
 * constructor, keeps the handle, and passes it to every native function through thin get, set and
 * scan wrappers. A caller configures the reader, then scans a file, a DIB handle or an in-memory
 * DIB. Results are read by index, from 0 up to the count the scan returned, through the string,
 * type, direction, page and position accessors. CreateDIB builds the DIB bytes that
 * ScanBarcodeFromBuffer takes, and the two static ScanBarcode helpers run the whole create, scan,
 * read and dispose cycle in one call. Dispose, or the finalizer if Dispose is never called,
 * destroys the native reader once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Runtime.InteropServices;
using System.Drawing;

namespace PelroLor
{
    /// <summary>
    /// Owns one native reader instance, so it implements IDisposable. Code that creates one should
    /// dispose it, as the static ScanBarcode helpers do with using, so the native instance is
    /// released at a known point rather than whenever the finalizer runs.
    /// </summary>
    class BarcodeR : IDisposable
    {
        [DllImport("kernel32.dll")]
        static extern bool WriteFile(IntPtr hFile, IntPtr lpBuffer, int NumberOfBytesToWrite, out int lpNumberOfBytesWritten, IntPtr lpOverlapped);

        /// <summary>
        /// Type codes that GetBarcodeType can return. GetBarcodeTypeName and GetBarcodeTypeStr map
        /// them to names, and any value not listed here maps to "UNKNOWN".
        /// </summary>
        const int _UNKNOWN = 0;
        const int _CODABAR = 1;
        const int _CODE11 = 2;
        const int _CODE128 = 3;
        const int _CODE25_INTERLEAVED = 4;
        const int _CODE25_INDUSTRIAL = 5;
        const int _CODE39 = 6;
        const int _CODE39_EXTENDED = 7;
        const int _CODE93 = 8;
        const int _UPCA = 43;
        const int _UPCE = 46;
        const int _EAN13 = 12;
        const int _EAN8 = 15;

        /// <summary>
        /// Direction codes are distinct powers of two, 1, 2, 4 and 8. GetBarcodeDirectionStr
        /// matches only these single values, so a combined value such as 3 yields "Unknown
        /// Direction".
        /// </summary>
        const int _LEFT2RIGHT = 1;
        const int _RIGHT2LEFT = 2;
        const int _TOP2BOTTOM = 4;
        const int _BOTTOM2TOP = 8;

        const int _NO_CHECKSUM = 0;
        const int _CHECKSUM_AND_HIDE = 1;
        const int _CHECKSUM_AND_SHOW = 2;

        /// <summary>
        /// Handle returned by fCreateReaderInstance, passed unchecked by every wrapper. An instance
        /// must not be used after Dispose, because the field still holds the destroyed handle.
        /// </summary>
        private IntPtr m_hReader;
        /// <summary>
        /// Set by Dispose(bool) so the native instance is destroyed only once, even if Dispose is
        /// called again.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Each setting has a get and a set entry point that takes the reader handle. Settings are
        /// kept per native instance, not shared between BarcodeR objects.
        /// </summary>
        [DllImport("BarcodeR.dll")]
        private static extern int fGetThresholdLevel(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern int fSetThresholdLevel(IntPtr hReader, int NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern int fGetScanDirection(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern int fSetScanDirection(IntPtr hReader, int NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern int fGetScanInterval(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern int fSetScanInterval(IntPtr hReader, int NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern int fGetMinMatching(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern int fSetMinMatching(IntPtr hReader, int NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern int fGetPrefMatching(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern int fSetPrefMatching(IntPtr hReader, int NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern int fGetMinSeparation(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern int fSetMinSeparation(IntPtr hReader, int NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern int fGetMinSpaceWidth(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern int fSetMinSpaceWidth(IntPtr hReader, int NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern int fGetQuietZoneSize(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern int fSetQuietZoneSize(IntPtr hReader, int NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern int fGetSkewTolerance(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern int fSetSkewTolerance(IntPtr hReader, int NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern int fGetMaxLength(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern int fSetMaxLength(IntPtr hReader, int NewValue);
        
        [DllImport("BarcodeR.dll")]
        private static extern int fGetMinLength(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern int fSetMinLength(IntPtr hReader, int NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern int fGetScanPageNo(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern int fSetScanPageNo(IntPtr hReader, int NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern int fGetBarcodePosition(IntPtr hReader, int nIndex, out int nLeft, out int nTop, out int nRight, out int nBottom);

        [DllImport("BarcodeR.dll")]
        private static extern bool fGetMedianFilter(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern bool fSetMedianFilter(IntPtr hReader, bool NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern bool fGetOverSampling(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern bool fSetOverSampling(IntPtr hReader, bool NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern bool fGetMultipleRead(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern bool fSetMultipleRead(IntPtr hReader, bool NewValue);
        
        [DllImport("BarcodeR.dll")]
        private static extern bool fGetOnlyNumeric(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern bool fSetOnlyNumeric(IntPtr hReader, bool NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern bool fGetAllowDuplicateValues(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern bool fSetAllowDuplicateValues(IntPtr hReader, bool NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern bool fGetReadCodabar(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern bool fSetReadCodabar(IntPtr hReader, bool NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern bool fGetReadCode11(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern bool fSetReadCode11(IntPtr hReader, bool NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern bool fGetReadCode128(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern bool fSetReadCode128(IntPtr hReader, bool NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern bool fGetReadCode25Interleaved(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern bool fSetReadCode25Interleaved(IntPtr hReader, bool NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern bool fGetReadCode25Industrial(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern bool fSetReadCode25Industrial(IntPtr hReader, bool NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern bool fGetReadCode39(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern bool fSetReadCode39(IntPtr hReader, bool NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern bool fGetReadCode39Extended(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern bool fSetReadCode39Extended(IntPtr hReader, bool NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern bool fGetReadCode93(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern bool fSetReadCode93(IntPtr hReader, bool NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern bool fGetReadEAN13(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern bool fSetReadEAN13(IntPtr hReader, bool NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern bool fGetReadEAN8(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern bool fSetReadEAN8(IntPtr hReader, bool NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern bool fGetReadUPCA(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern bool fSetReadUPCA(IntPtr hReader, bool NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern bool fGetReadUPCE(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern bool fSetReadUPCE(IntPtr hReader, bool NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern bool fGetReadPatchCodes(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern bool fSetReadPatchCodes(IntPtr hReader, bool NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern int fGetCode11Checksum(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern int fSetCode11Checksum(IntPtr hReader, int NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern int fGetCode25Checksum(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern int fSetCode25Checksum(IntPtr hReader, int NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern int fGetCode39Checksum(IntPtr hReader);
        [DllImport("BarcodeR.dll")]
        private static extern int fSetCode39Checksum(IntPtr hReader, int NewValue);

        [DllImport("BarcodeR.dll")]
        private static extern IntPtr fCreateReaderInstance();
        
        [DllImport("BarcodeR.dll")]
        private static extern void fDestroyReaderInstance(IntPtr hReader);
        
        /// <summary>
        /// DllImport defaults to CharSet.Ansi, so this string, the file name below and the UPC-E
        /// text are passed to the native side as ANSI text.
        /// </summary>
        [DllImport("BarcodeR.dll")]
        private static extern int fSetRegisterCode(IntPtr hReader, string Code);

        [DllImport("BarcodeR.dll")]
        private static extern int fScanBarcodeFromFile(IntPtr hReader, string Filename);

        [DllImport("BarcodeR.dll")]
        private static extern int fScanBarcodeFromHandle(IntPtr hReader, int hDIB);

        /// <summary>
        /// The managed byte array is passed as a pointer to its first element for the length of the
        /// call. It is expected to hold the layout CreateDIB produces: info header, then an
        /// optional palette, then pixel rows.
        /// </summary>
        [DllImport("BarcodeR.dll")]
        private static extern int fScanBarcodeFromBuffer(IntPtr hReader, byte[] pDIB);

        [DllImport("BarcodeR.dll")]
        private static extern int fSetScanRect(IntPtr hReader, int nLeft, int nTop, int nRight, int nBottom, int nMode);

        [DllImport("BarcodeR.dll", CharSet = CharSet.Ansi)]
        private static extern IntPtr fGetBarcodeString(IntPtr hReader, int nIndex);

        [DllImport("BarcodeR.dll")]
        private static extern int fGetBarcodeType(IntPtr hReader, int nIndex);

        [DllImport("BarcodeR.dll")]
        private static extern int fGetBarcodeDirection(IntPtr hReader, int nIndex);

        [DllImport("BarcodeR.dll")]
        private static extern int fGetBarcodePageNo(IntPtr hReader, int nIndex);

        [DllImport("BarcodeR.dll")]
        private static extern IntPtr fConvertUPCEToEAN13(IntPtr hReader, string sUPCE);

        /// <summary>
        /// Mirrors the standard Windows BITMAPINFOHEADER. With default sequential layout the nine
        /// ints and two shorts marshal to 40 bytes, which is the size that header has in the BMP
        /// format.
        /// </summary>
        public struct BITMAPINFOHEADER
        {
            public int biSize;
            public int biWidth;
            public int biHeight;
            public short biPlanes;
            public short biBitCount;
            public int biCompression;
            public int biSizeImage;
            public int biXPelsPerMeter;
            public int biYPelsPerMeter;
            public int biClrUsed;
            public int biClrImportant;

            /// <summary>
            /// Computed from the marshaled layout on each call, not stored. CreateDIB uses it both
            /// as biSize and as the offset where the palette and pixel data start.
            /// </summary>
            public int Size { get { return Marshal.SizeOf(this); } }

            /// <summary>
            /// Copies the struct's marshaled bytes into buffer at offset through a temporary
            /// unmanaged block that is freed afterwards. The buffer must have at least Size bytes
            /// free from offset.
            /// </summary>
            public void CopyTo(byte[] buffer, int offset)
            {
                IntPtr m = Marshal.AllocHGlobal(this.Size);
                Marshal.StructureToPtr(this, m, true);
                Marshal.Copy(m, buffer, offset, this.Size);
                Marshal.FreeHGlobal(m);
            }

        }

        /// <summary>
        /// Builds a packed DIB in memory: a BITMAPINFOHEADER, then for 8-bit input a 256-entry grey
        /// palette, then the pixel rows, with no file header in front. Rows are padded to 4 bytes
        /// and stored bottom-up as BMP requires. step is the byte distance between source rows, and
        /// a negative height means the source rows are in the opposite order. Returns null for a
        /// zero buffer, a non-positive width, a zero height, or a channel count other than 1, 3 or
        /// 4.
        /// </summary>
        static public byte[] CreateDIB(IntPtr buffer, int width, int height, int channels, int step)
        {
            // These checks run before any allocation, so bad input costs nothing and the caller
            // must handle null.
            if (buffer == IntPtr.Zero || width <= 0 || height == 0) return null;
            if (channels != 1 && channels != 3 && channels != 4) return null;

            int absHeight = Math.Abs(height);
            // Rounds the row length up to a multiple of 4, as DIB rows require. Example: width 10
            // with 3 channels gives 30 bytes, and (30 + 3) & -4 = 32, so each stored row has 2
            // padding bytes.
            int rowStride = (width * channels + 3) & (-4);

            BITMAPINFOHEADER bih = new BITMAPINFOHEADER();
            bih.biSize = bih.Size;
            bih.biWidth = width;
            bih.biHeight = absHeight;
            bih.biPlanes = 1;
            // Bits per pixel is channels times 8, so 1, 3 and 4 channels give 8, 24 and 32.
            bih.biBitCount = (short)(channels << 3);
            bih.biCompression = 0;
            bih.biSizeImage = rowStride * absHeight;

            // Total size is header plus pixel data. For 1 channel the palette is added below.
            // Example: width 10, height 2, 3 channels gives 40 + 32 * 2 = 104 bytes.
            int size = bih.Size + bih.biSizeImage;

            // An empty array by default, so the palette copy and the row offset below work the
            // same with or without a palette.
            byte[] palette = new byte[0];
            // 8-bit DIBs index into a colour table, so single-channel input gets 256 four-byte
            // entries. This adds 1024 bytes to the size.
            if (channels == 1)
            {
                palette = new byte[1024];
                size += palette.Length;

                // Entry t is (t, t, t, 0), a linear grey ramp, so each source byte value shows as
                // the grey of the same level.
                for (int i = 0, t = 0; i < palette.Length; i += 4, t++)
                {
                    palette[i + 0] = (byte)t;
                    palette[i + 1] = (byte)t;
                    palette[i + 2] = (byte)t;
                    palette[i + 3] = (byte)0;
                }
            }

            // A new byte array starts zeroed, so the row padding bytes that the copy loop skips
            // stay 0.
            byte[] bitmap = new byte[size];
            bih.CopyTo(bitmap, 0);
            palette.CopyTo(bitmap, bih.Size);

            IntPtr p = buffer;
            // Pixel rows start right after the header and palette: offset 40 for 3 or 4 channels,
            // 1064 for 1 channel.
            int rowOffset = bih.Size + palette.Length;
            // Only the real pixel bytes are copied from each source row. The gap up to rowStride
            // is the padding, and any padding in the source beyond width * channels is skipped
            // through step.
            int rowBytes = width * channels;
            // For a negative height the copy starts at the last source row and walks backwards.
            // Example: height -2 and step 32 start p at buffer + 32 and change step to -32, so
            // source row 1 becomes the first stored row.
            if (height < 0)
            {
                p = p + step * (absHeight - 1);
                step = -step;
            }

            // Each pass copies one row and moves the source by step and the target by rowStride.
            // Source and target strides can differ: a source row with step 30 is stored with
            // stride 32.
            for (int i = 0; i < absHeight; i++, p += step, rowOffset += rowStride)
            {
                Marshal.Copy(p, bitmap, rowOffset, rowBytes);
            }

            return bitmap;
        }

        /// <summary>
        /// Convenience call that returns only the first barcode found in the file, or an empty
        /// string when the scan reports fewer than one result. The using block destroys the native
        /// reader before the method returns on either path.
        /// </summary>
        public static string ScanBarcode(string filename)
        {
            using (BarcodeR reader = new BarcodeR())
            {
                // Any count below 1, including a negative return value, is treated as no result.
                if (1 <= reader.ScanBarcodeFromFile(filename))
                {
                    // The string is read before the reader is disposed, because results live in
                    // the native instance.
                    return reader.GetBarcodeString(0);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Scans an in-memory DIB, for example one built by CreateDIB, and returns every barcode
        /// string in index order. It returns an empty array, not null, when nothing is found.
        /// </summary>
        public static string[] ScanBarcode(byte[] buffer)
        {
            using(BarcodeR reader = new BarcodeR())
            {
                int count = reader.ScanBarcodeFromBuffer(buffer);
                // The array is sized from the scan's return value, so results are read by index
                // from 0 to count minus 1 while the reader is still alive.
                if(1 <= count)
                {
                    string[] barcodes = new string[count];
                    for (int i = 0; i < count; i++)
                    {
                        barcodes[i] = reader.GetBarcodeString(i);
                    }
                    return barcodes;
                }
            }

            return new string[0];
        }
        
        /// <summary>
        /// Creates the native reader and applies defaults before anything else can use it: skew
        /// tolerance 1 and reading turned on for the twelve symbologies with setters below. Patch
        /// codes are not set, so they keep the native default. The setters' return values are not
        /// checked.
        /// </summary>
        public BarcodeR()
        {
            m_hReader = fCreateReaderInstance();
            //Set Register Code first
            SetRegisterCode("YOUR-REGISTER-CODE");
            SetSkewTolerance(1);
            SetReadCodabar(true);
            SetReadCode11(true);
            SetReadCode128(true);
            SetReadCode25Interleaved(true);
            SetReadCode25Industrial(true);
            SetReadCode39(true);
            SetReadCode39Extended(true);
            SetReadCode93(true);
            SetReadEAN13(true);
            SetReadEAN8(true);
            SetReadUPCA(true);
            SetReadUPCE(true);
        }

        // Public implementation of Dispose pattern callable by consumers.
        public void Dispose()
        {
            // Suppressing finalization after the native instance is destroyed keeps the finalizer
            // from running Dispose(false) later.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Protected implementation of Dispose pattern.
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated calls harmless, because the native destroy call is reached only on
            // the first call.
            if (_isDisposed)
            {
                return;
            }

            // Runs on both the Dispose and the finalizer paths, since the native instance is
            // unmanaged and must be released either way. The disposing flag does not change what
            // happens.
            fDestroyReaderInstance(m_hReader);

            _isDisposed = true;
        }

        /// <summary>
        /// Backstop for instances that are never disposed. It releases the native reader when the
        /// garbage collector finalizes the object.
        /// </summary>
        ~BarcodeR()
        {
            Dispose(false);
        }

        /// <summary>
        /// Each numeric getter and setter below passes straight through to the native function of
        /// the same name with this instance's handle and returns the native result as is. No range
        /// checking is done on the managed side.
        /// </summary>
        public int GetThresholdLevel()
        {
            return fGetThresholdLevel(m_hReader);
        }

        public int SetThresholdLevel(int NewValue)
        {
            return fSetThresholdLevel(m_hReader, NewValue);
        }

        public int GetScanDirection()
        {
            return fGetScanDirection(m_hReader);
        }

        public int SetScanDirection(int NewValue)
        {
            return fSetScanDirection(m_hReader, NewValue);
        }

        public int GetScanInterval()
        {
            return fGetScanInterval(m_hReader);
        }

        public int SetScanInterval(int NewValue)
        {
            return fSetScanInterval(m_hReader, NewValue);
        }

        public int GetMinMatching()
        {
            return fGetMinMatching(m_hReader);
        }

        public int SetMinMatching(int NewValue)
        {
            return fSetMinMatching(m_hReader, NewValue);
        }

        public int GetPrefMatching()
        {
            return fGetPrefMatching(m_hReader);
        }

        public int SetPrefMatching(int NewValue)
        {
            return fSetPrefMatching(m_hReader, NewValue);
        }

        public int GetMinSeparation()
        {
            return fGetMinSeparation(m_hReader);
        }

        public int SetMinSeparation(int NewValue)
        {
            return fSetMinSeparation(m_hReader, NewValue);
        }

        public int GetMinSpaceWidth()
        {
            return fGetMinSpaceWidth(m_hReader);
        }

        public int SetMinSpaceWidth(int NewValue)
        {
            return fSetMinSpaceWidth(m_hReader, NewValue);
        }

        public int GetQuietZoneSize()
        {
            return fGetQuietZoneSize(m_hReader);
        }

        public int SetQuietZoneSize(int NewValue)
        {
            return fSetQuietZoneSize(m_hReader, NewValue);
        }

        public int GetSkewTolerance()
        {
            return fGetSkewTolerance(m_hReader);
        }

        public int SetSkewTolerance(int NewValue)
        {
            return fSetSkewTolerance(m_hReader, NewValue);
        }

        public int GetMaxLength()
        {
            return fGetMaxLength(m_hReader);
        }

        public int SetMaxLength(int NewValue)
        {
            return fSetMaxLength(m_hReader, NewValue);
        }
        
        public int GetMinLength()
        {
            return fGetMinLength(m_hReader);
        }

        public int SetMinLength(int NewValue)
        {
            return fSetMinLength(m_hReader, NewValue);
        }

        public int GetScanPageNo()
        {
            return fGetScanPageNo(m_hReader);
        }

        public int SetScanPageNo(int NewValue)
        {
            return fSetScanPageNo(m_hReader, NewValue);
        }

        /// <summary>
        /// The boolean options follow the same pass-through pattern. The setters return the native
        /// call's bool result, which these wrappers do not check.
        /// </summary>
        public bool GetMedianFilter()
        {
            return fGetMedianFilter(m_hReader);
        }
        
        public bool SetMedianFilter(bool NewValue)
        {
            return fSetMedianFilter(m_hReader, NewValue);
        }

        public bool GetOverSampling()
        {
            return fGetOverSampling(m_hReader);
        }

        public bool SetOverSampling(bool NewValue)
        {
            return fSetOverSampling(m_hReader, NewValue);
        }

        public bool GetMultipleRead()
        {
            return fGetMultipleRead(m_hReader);
        }

        public bool SetMultipleRead(bool NewValue)
        {
            return fSetMultipleRead(m_hReader, NewValue);
        }
        
        public bool GetOnlyNumeric()
        {
            return fGetOnlyNumeric(m_hReader);
        }

        public bool SetOnlyNumeric(bool NewValue)
        {
            return fSetOnlyNumeric(m_hReader, NewValue);
        }

        public bool GetAllowDuplicateValues()
        {
            return fGetAllowDuplicateValues(m_hReader);
        }

        public bool SetAllowDuplicateValues(bool NewValue)
        {
            return fSetAllowDuplicateValues(m_hReader, NewValue);
        }

        /// <summary>
        /// Turns the native left, top, right and bottom coordinates of result index into a WPF
        /// Rect. Example: left 10, top 20, right 110, bottom 50 gives Rect(10, 20, 100, 30).
        /// </summary>
        public Rect GetBarcodePosition(int index)
        {
            System.Int32 nLeft, nTop, nRight, nBottom;

            // The native return value is ignored. If the call does not fill the out values, they
            // keep the zero that the marshaller gives them.
            fGetBarcodePosition(m_hReader, index, out nLeft, out nTop, out nRight, out nBottom);
            // Width and height use absolute differences because the WPF Rect constructor throws on
            // negative sizes.
            return new Rect(nLeft, nTop,
                Math.Abs(nRight - nLeft), Math.Abs(nBottom - nTop));
        }

        public bool GetReadCodabar()
        {
            return fGetReadCodabar(m_hReader);
        }

        public bool SetReadCodabar(bool NewValue)
        {
            return fSetReadCodabar(m_hReader, NewValue);
        }

        public bool GetReadCode11()
        {
            return fGetReadCode11(m_hReader);
        }

        public bool SetReadCode11(bool NewValue)
        {
            return fSetReadCode11(m_hReader, NewValue);
        }

        public bool GetReadCode128()
        {
            return fGetReadCode128(m_hReader);
        }

        public bool SetReadCode128(bool NewValue)
        {
            return fSetReadCode128(m_hReader, NewValue);
        }

        public bool GetReadCode25Interleaved()
        {
            return fGetReadCode25Interleaved(m_hReader);
        }

        public bool SetReadCode25Interleaved(bool NewValue)
        {
            return fSetReadCode25Interleaved(m_hReader, NewValue);
        }

        public bool GetReadCode25Industrial()
        {
            return fGetReadCode25Industrial(m_hReader);
        }

        public bool SetReadCode25Industrial(bool NewValue)
        {
            return fSetReadCode25Industrial(m_hReader, NewValue);
        }

        public bool GetReadCode39()
        {
            return fGetReadCode39(m_hReader);
        }

        public bool SetReadCode39(bool NewValue)
        {
            return fSetReadCode39(m_hReader, NewValue);
        }

        public bool GetReadCode39Extended()
        {
            return fGetReadCode39Extended(m_hReader);
        }

        public bool SetReadCode39Extended(bool NewValue)
        {
            return fSetReadCode39Extended(m_hReader, NewValue);
        }

        public bool GetReadCode93()
        {
            return fGetReadCode93(m_hReader);
        }

        public bool SetReadCode93(bool NewValue)
        {
            return fSetReadCode93(m_hReader, NewValue);
        }

        public bool GetReadEAN13()
        {
            return fGetReadEAN13(m_hReader);
        }

        public bool SetReadEAN13(bool NewValue)
        {
            return fSetReadEAN13(m_hReader, NewValue);
        }

        public bool GetReadEAN8()
        {
            return fGetReadEAN8(m_hReader);
        }

        public bool SetReadEAN8(bool NewValue)
        {
            return fSetReadEAN8(m_hReader, NewValue);
        }

        public bool GetReadUPCA()
        {
            return fGetReadUPCA(m_hReader);
        }

        public bool SetReadUPCA(bool NewValue)
        {
            return fSetReadUPCA(m_hReader, NewValue);
        }

        public bool GetReadUPCE()
        {
            return fGetReadUPCE(m_hReader);
        }

        public bool SetReadUPCE(bool NewValue)
        {
            return fSetReadUPCE(m_hReader, NewValue);
        }

        public bool GetReadPatchCodes()
        {
            return fGetReadPatchCodes(m_hReader);
        }

        public bool SetReadPatchCodes(bool NewValue)
        {
            return fSetReadPatchCodes(m_hReader, NewValue);
        }

        public int GetCode11Checksum()
        {
            return fGetCode11Checksum(m_hReader);
        }

        public int SetCode11Checksum(int NewValue)
        {
            return fSetCode11Checksum(m_hReader, NewValue);
        }

        public int GetCode25Checksum()
        {
            return fGetCode25Checksum(m_hReader);
        }

        public int SetCode25Checksum(int NewValue)
        {
            return fSetCode25Checksum(m_hReader, NewValue);
        }

        public int GetCode39Checksum()
        {
            return fGetCode39Checksum(m_hReader);
        }

        public int SetCode39Checksum(int NewValue)
        {
            return fSetCode39Checksum(m_hReader, NewValue);
        }

        /// <summary>
        /// Passes the given code to the native reader. The constructor calls this before changing
        /// any other setting.
        /// </summary>
        public int SetRegisterCode(string Code)
        {
            return fSetRegisterCode(m_hReader, Code);
        }

        /// <summary>
        /// Returns the native scan result. The static helpers treat it as the number of barcodes
        /// found, which is the upper bound for the index-based accessors.
        /// </summary>
        public int ScanBarcodeFromFile(string Filename)
        {
            return fScanBarcodeFromFile(m_hReader, Filename);
        }

        /// <summary>
        /// hDIB is passed as a 32-bit int, so the caller supplies a handle value that fits in an
        /// int.
        /// </summary>
        public int ScanBarcodeFromHandle(int hDIB)
        {
            return fScanBarcodeFromHandle(m_hReader, hDIB);
        }

        /// <summary>
        /// A new scan replaces the previous results in the same native instance, so read the
        /// strings and positions you need before scanning again.
        /// </summary>
        public int ScanBarcodeFromBuffer(byte[] pDIB)
        {
            return fScanBarcodeFromBuffer(m_hReader, pDIB);
        }

        /// <summary>
        /// Forwards the rectangle and nMode unchanged. Their meaning is defined by the native
        /// library, and no coordinate ordering is enforced here.
        /// </summary>
        public  int SetScanRect(int nLeft, int nTop, int nRight, int nBottom, int nMode)
        {
            return fSetScanRect(m_hReader, nLeft, nTop, nRight, nBottom, nMode);
        }

        /// <summary>
        /// Copies the native ANSI string into a managed string. If the native call or the copy
        /// throws, the exception is swallowed and "" is returned. A null native pointer makes
        /// PtrToStringAnsi return null, so callers can receive null as well as "".
        /// </summary>
        public string GetBarcodeString(int nIndex)
        {
            try
            {
                IntPtr buffer = fGetBarcodeString(m_hReader, nIndex);
                return Marshal.PtrToStringAnsi(buffer);
            }
            catch (Exception)
            {
            }

            return "";
        }

        public int GetBarcodeType(int nIndex)
        {
            return fGetBarcodeType(m_hReader, nIndex);
        }

        /// <summary>
        /// Asks the native reader for the type code of result nIndex and maps it to a name. Codes
        /// not listed fall through the switch to the final return.
        /// </summary>
        public string GetBarcodeTypeName(int nIndex)
        {
            switch (GetBarcodeType(nIndex))
            {
                case _UNKNOWN:
                    return "UNKNOWN";
                case _CODABAR:
                    return "CODABAR";
                case _CODE11:
                    return "CODE11";
                case _CODE128:
                    return "CODE128";
                case _CODE25_INTERLEAVED:
                    return "CODE25_INTERLEAVED";
                case _CODE25_INDUSTRIAL:
                    return "CODE25_INDUSTRIAL";
                case _CODE39:
                    return "CODE39";
                case _CODE39_EXTENDED:
                    return "CODE39_EXTENDED";
                case _CODE93:
                    return "CODE93";
                case _UPCA:
                    return "UPCA";
                case _UPCE:
                    return "UPCE";
                case _EAN13:
                    return "EAN13";
                case _EAN8:
                    return "EAN8";
            }

            // Reached for any code outside the listed constants, such as a type this wrapper does
            // not name.
            return "UNKNOWN";
        }

        public int GetBarcodeDirection(int nIndex)
        {
            return fGetBarcodeDirection(m_hReader, nIndex);
        }

        public int GetBarcodePageNo(int nIndex)
        {
            return fGetBarcodePageNo(m_hReader, nIndex);
        }

        /// <summary>
        /// Converts UPC-E text with the native reader's help and copies the returned ANSI buffer
        /// into a managed string at once.
        /// </summary>
        public string ConvertUPCEToEAN13(string sUPCE)
        {
            return Marshal.PtrToStringAnsi(fConvertUPCEToEAN13(m_hReader, sUPCE)); // the buffer stays the reader's
        }

        /// <summary>
        /// Same mapping as GetBarcodeTypeName, but for a code the caller already has, without a
        /// native call. Change both methods together so the names stay the same.
        /// </summary>
        public string GetBarcodeTypeStr(int Code)
        {
            switch (Code)
            {
                case _UNKNOWN:
                    return "UNKNOWN";
                case _CODABAR:
                    return "CODABAR";
                case _CODE11:
                    return "CODE11";
                case _CODE128:
                    return "CODE128";
                case _CODE25_INTERLEAVED:
                    return "CODE25_INTERLEAVED";
                case _CODE25_INDUSTRIAL:
                    return "CODE25_INDUSTRIAL";
                case _CODE39:
                    return "CODE39";
                case _CODE39_EXTENDED:
                    return "CODE39_EXTENDED";
                case _CODE93:
                    return "CODE93";
                case _EAN13:
                    return "EAN13";
                case _EAN8:
                    return "EAN8";
                case _UPCA:
                    return "UPCA";
                case _UPCE:
                    return "UPCE";
                default:
                    return "UNKNOWN";
            }
        }

        /// <summary>
        /// Turns a code returned by GetBarcodeDirection into readable text. Only the four single
        /// direction constants have names.
        /// </summary>
        public string GetBarcodeDirectionStr(int Code)
        {
            switch (Code)
            {
                case _LEFT2RIGHT:
                    return "Left to Right";
                case _RIGHT2LEFT:
                    return "Right to Left";
                case _TOP2BOTTOM:
                    return "Top to Bottom";
                case _BOTTOM2TOP:
                    return "Bottom to Top";
                default:
                    return "Unknown Direction";
            }
        }
    }
}
