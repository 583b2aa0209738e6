/*
 * Declares P/Invoke bindings to the native LightDXDLLMain.dll camera library and turns a still
 * image captured by that library into a WPF BitmapSource. InitLightDX returns an IntPtr handle.
 * Each other import from LightDXDLLMain.dll takes an IntPtr as its first argument, and
 * RelaeseLightDX accepts the handle back. TakePictureH is the only managed method with logic on
 * the public surface. It fetches a memory block through the private TakePictureHGLOBAL, locks it,
 * and passes the pointer to CreateBitmapSource. That method reads a BITMAPINFOHEADER, steps past
 * the palette, copies the pixel rows into managed memory and wraps them with a matching
 * PixelFormat. Three small types at the end each hold a single SDK constant.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using stdole;
using System.Windows;
using System.Printing;
using System.Runtime.InteropServices;

namespace PelroLor
{
	/// <summary>
	/// Holds only static members and nested types. With no access modifier at namespace level the
	/// class is internal, so these bindings are reachable only from inside this assembly.
	/// </summary>
	class LightDXDLL
	{
        /// <summary>
        /// AD_ANNOTATE_SetFitMode 的模式
        /// </summary>
        public static class fitMode
        {
            /// <summary>
            /// Passed as the plain int fitMode argument of AD_ANNOTATE_SetFitMode; the compiler
            /// does not check that a caller uses one of these two values.
            /// </summary>
            public const int FIT = 2;
            public const int FIT_TO_CANAVS = 3;
        }

        /// <summary>
        /// Mirrors the Win32 BITMAPINFOHEADER field for field in the default sequential layout.
        /// Every field falls on its natural alignment, so the unmanaged size is 4+4+4+2+2+4×6 = 40
        /// bytes with no padding. PtrToStructure maps bytes by position, so the field order and
        /// types must not change.
        /// </summary>
        public struct BITMAPINFOHEADER
        {
            public UInt32 biSize;
            public Int32 biWidth;
            /// <summary>
            /// In the Win32 DIB format a negative height marks top-down row order.
            /// CreateBitmapSource uses only the absolute value.
            /// </summary>
            public Int32 biHeight;
            public UInt16 biPlanes;
            /// <summary>
            /// Selects both the WPF pixel format and the palette size that CreateBitmapSource
            /// assumes sits between the header and the pixels.
            /// </summary>
            public UInt16 biBitCount;
            public UInt32 biCompression;
            public UInt32 biSizeImage;
            /// <summary>
            /// Pixels per meter; CreateBitmapSource converts this and biYPelsPerMeter to dots per
            /// inch for BitmapSource.Create.
            /// </summary>
            public Int32 biXPelsPerMeter;
            public Int32 biYPelsPerMeter;
            public UInt32 biClrUsed;
            public UInt32 biClrImportant;
            /// <summary>
            /// Marshal.SizeOf on the boxed struct returns its unmanaged size, 40 here.
            /// CreateBitmapSource uses it as the byte offset where the palette starts.
            /// </summary>
            public Int32 GetSize()
            {
                return Marshal.SizeOf(this);
            }
        };
        /// <summary>
        /// Cdecl means the caller pops the arguments after each call. Every import below repeats
        /// this setting so that it matches the native exports.
        /// </summary>
        [DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr InitLightDX();
		/// <summary>
		/// No EntryPoint is given, so the export is looked up by the C# method name exactly as
		/// written. Renaming this method, or any other extern here, changes which native symbol is
		/// bound.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int RelaeseLightDX(System.IntPtr hand);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_SetupParentWindow(System.IntPtr hLDX, System.IntPtr hand);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_SetupVideo(System.IntPtr hLDX, int index, int nPipes);
        [DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int AD_SetupDShowVideo(System.IntPtr hLDX, int nCameraIndex, int nResIndex, int nPipes);
        /// <summary>
        /// CharSet.Unicode sends both strings as null-terminated UTF-16 pointers.
        /// </summary>
        [DllImport("LightDXDLLMain.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AD_SelectDShowSrc(System.IntPtr hLDX, string szVID, string szPID, int nPipes, int nThCamera, int nResIndex);
        /// <summary>
        /// Both AD_SelectNICapSrc overloads bind to the same export, one with four arguments and
        /// one with six. With cdecl the caller pushes and removes however many it passes.
        /// </summary>
        [DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_SelectNICapSrc(System.IntPtr hLDX,int nVID,int nPID,int nPipes);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_SelectNICapSrc(System.IntPtr hLDX,int nVID,int nPID,int nPipes,int nThCamera,int nResIndex);	
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SelectACamera(System.IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_DShowGetCameraIndex(System.IntPtr hLDX,string nVID,string nPID,int nth);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_SetVideoDownsizeFactor(System.IntPtr hLDX,double dScaleDownFactor);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_GetVideoDownsizeFactor(System.IntPtr hLDX,out double dScaleDownFactor);
		/// <summary>
		/// nSpriteMode defaults to 0 at the call site when omitted. A call that writes out for the
		/// third argument binds to the next overload instead.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_VideoLoopCommand(System.IntPtr hLDX,int nCmd,int nParam,int nSpriteMode = 0);
		/// <summary>
		/// The out int overload receives a value written by the native side. The caller's variable
		/// need not be initialized first.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_VideoLoopCommand(System.IntPtr hLDX,int nCmd,out int nParam);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int StartPreview(System.IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int StopPreview(System.IntPtr hLDX);		
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int VideoFit(IntPtr hLDX);	
		/// <summary>
		/// A C# bool in a P/Invoke signature marshals by default as a 4-byte Win32 BOOL, and any
		/// nonzero return reads as true. This applies to every bool parameter and result in this
		/// class.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetShowFps(System.IntPtr hLDX,bool bEnabled);
		[DllImport("LightDXDLLMain.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern int TakePicture(System.IntPtr hLDX,string szFileName);
		/// <summary>
		/// The result is marshaled as a COM IPictureDisp interface and wrapped in a runtime
		/// callable wrapper that holds the COM reference.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IPictureDisp TakePictureDisp(System.IntPtr hLDX);
        /// <summary>
        /// Private, so outside code reaches it only through TakePictureH, which locks, reads and
        /// frees the returned block.
        /// </summary>
        [DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr TakePictureHGLOBAL(System.IntPtr hLDX);		
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SetVideoColorMode(System.IntPtr hLDX,int nMode);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int ShowSrcFilterPropertyPage(System.IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SetRotateFlip(System.IntPtr hLDX,int nValue);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_SetRotateCenter(System.IntPtr hLDX, double dRotateAngle,int crColor);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_NICAP_SetMirroring(System.IntPtr hLDX,int nMirror);		
		/// <summary>
		/// The ref parameters pass the addresses of the caller's variables. C# requires them to be
		/// assigned before the call, and the native side may overwrite them.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_GetMaskRect(System.IntPtr hLDX,ref double dLeft,ref double dTop,ref double dRight,ref double dBottom,ref int crColor,ref double dAlpha);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_SetMaskRect(System.IntPtr hLDX,double dLeft,double dTop,double dRight,double dBottom,int crColor,double dAlpha);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_GetRcDst(System.IntPtr hLDX,ref int dLeft,ref int dTop,ref int dRight,ref int dBottom);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_GetRcSrc(System.IntPtr hLDX,ref int dLeft,ref int dTop,ref int dRight,ref int dBottom);
		/// <summary>
		/// Unlike the ref-based rectangle getters above, this one uses out, so the four variables
		/// need no prior value.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_GetRcVideo(System.IntPtr hLDX,out int dLeft,out int dTop,out int dRight,out int dBottom);		
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_GetDstRect(System.IntPtr hLDX,ref double dLeft,ref double dTop,ref double dRight,ref double dBottom);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_SetDstRect(System.IntPtr hLDX,double dLeft,double dTop,double dRight,double dBottom);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_GetSrcRect(System.IntPtr hLDX,ref double dLeft,ref double dTop,ref double dRight,ref double dBottom);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_SetSrcRect(System.IntPtr hLDX,double dLeft,double dTop,double dRight,double dBottom);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_WaitForNextPipeEvent(System.IntPtr hLDX,int nTimeout);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SetCameraFOV(System.IntPtr hLDX,float fx,float fy);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SetTargetDPI(System.IntPtr hLDX, float fDPI);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool GetDPI(System.IntPtr hLDX,ref float pfnWidth,ref float pfnHeight);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_SetDPIMode(System.IntPtr hLDX,int nDPIMode);
		/// <summary>
		/// The result is read as a 16-bit short.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern short AD_DEBUG_SetDebugLevel(IntPtr hLDX, int nLevel);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetDeskewEnable(System.IntPtr hLDX,bool bEnable);	
		/// <summary>
		/// A C# long is 64 bits, so nDeskewMethod is pushed as an 8-byte integer.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_SetDeskewMethod(System.IntPtr hLDX, long nDeskewMethod);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_ShowImageEnhancePropertyPage(System.IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr AD_GetVideoWindow(System.IntPtr hLDX);
		/// <summary>
		/// The marshaller allocates the native buffer from the StringBuilder's Capacity and copies
		/// the text back up to the first null. The caller must therefore size the builder before
		/// the call, and count arrives through out.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool ListAllCamerasByOrderW(System.IntPtr hLDX,System.Text.StringBuilder pBuffer, out int count);
		[DllImport("LightDXDLLMain.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool ListAllCamerasByOrder(System.IntPtr hLDX,System.Text.StringBuilder pBuffer, out int count);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SelectAResFormat(System.IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SelectSourceFormatByOrder(System.IntPtr hLDX,int nth,bool bIsCaptureBin);
		/// <summary>
		/// bIsCaptureBin is an int here but a bool in SelectSourceFormatByOrder; each is passed
		/// exactly as declared.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool ListAllSourceFormatByOrderW(System.IntPtr hLDX,int bIsCaptureBin,System.Text.StringBuilder pBuffer, out int count);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_SetEnableColorSpaceEnhancement(System.IntPtr hLDX,bool Enable,int nColorSpaceIndicator);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_GetEnableColorSpaceEnhancement(System.IntPtr hLDX,ref bool Enable,ref int nColorSpaceIndicator);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_SetColorCorrectionEnabled(System.IntPtr hLDX,bool Enable);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_GetColorCorrectionEnabled(System.IntPtr hLDX);
		/// <summary>
		/// The lookup byte array is blittable, so it is pinned and passed as a pointer to its first
		/// element. No length is passed with it.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_SetImageEnhance(System.IntPtr hLDX, bool enhance, int hue, int saturate, float contrast, int gain, float gamma, int sharp, float sharpScale, int smooth, float smoothSigma, byte[] lookup);
		/// <summary>
		/// Because the byte array is pinned rather than copied, values the native side writes into
		/// lookup appear directly in the caller's array. The ref scalars come back the same way.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_GetImageEnhance(System.IntPtr hLDX, ref bool enhance, ref int hue, ref int saturate, ref float contrast, ref int gain, ref float gamma, ref int sharp, ref float sharpScale, ref int smooth, ref float smoothSigma, byte[] lookup);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_GetImageEnhanceStill(System.IntPtr hLDX, ref int sharpStill, ref float sharpScaleStill, ref int smoothStill, ref float smoothSigmaStill);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_SetImageEnhanceStill(System.IntPtr hLDX, int sharpStill, float sharpScaleStill, int smoothStill, float smoothSigmaStill);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_SetImageEnhanceBilateral(System.IntPtr hLDX, bool enable, int nSigmaBilateral);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_GetImageEnhanceBilateral(System.IntPtr hLDX, ref bool enable, ref int nSigmaBilateral);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_SetImageEnhanceBilateralStill(System.IntPtr hLDX, bool enable, int nSigmaBilateralStill);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_GetImageEnhanceBilateralStill(System.IntPtr hLDX, ref bool enable, ref int nSigmaBilateralStill);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_SetImageEnhanceMedian(System.IntPtr hLDX, bool enable, int nKernelMedian);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_GetImageEnhanceMedian(System.IntPtr hLDX, ref bool enable, ref int nKernelMedian);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_SetImageEnhanceMedianStill(System.IntPtr hLDX, bool enable, int nKernelMedianStill);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_GetImageEnhanceMedianStill(System.IntPtr hLDX, ref bool enable, ref int nKernelMedianStill);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_NICAP_GetDeviceType(System.IntPtr hLDX);
		/// <summary>
		/// pCCM is pinned and passed as a float pointer without a length.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_SetColorCorrectionMatrix(System.IntPtr hLDX,float[] pCCM);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_SetPerspectiveTransform(System.IntPtr hLDX,bool enable);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_SetPerspectiveTransformParam(System.IntPtr hLDX,float nAX,float nAY,float nBX,float nBY,float nCX,float nCY,float nDX,float nDY);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_SetPostPerspectiveTransformParam(System.IntPtr hLDX,float fLambdaBegin,float fLambdaEnd);	
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_GetPostPerspectiveTransformParam(System.IntPtr hLDX,ref float fLambdaBegin,ref float fLambdaEnd);	
		/// <summary>
		/// These two name the handle pThis, but it is the same IntPtr handle as hLDX elsewhere.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_POST_SetStillPostProcMode(IntPtr pThis, int nMode);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_POST_GetStillPostProcMode(IntPtr pThis);	
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SetThresholdLow(IntPtr hLDX, int value);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SetThresholdHigh(IntPtr hLDX, int value);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SetShadeRemovalWindowX(IntPtr hLDX, int value);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SetShadeRemovalWindowY(IntPtr hLDX, int value);
		/// <summary>
		/// The only threshold-style setter here that takes a float rather than an int.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SetCopierClean(IntPtr hLDX, float value);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SetBinarizationMethod(IntPtr hLDX, int nMethod);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int GetBinarizationMethod(IntPtr hLDX);		
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_GetCurrentVIDPID(IntPtr hLDX,out uint nVID,out uint nPID);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_SetEnableVideoSilence(IntPtr hLDX,bool bEnable);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_GetEnableVideoSilence(IntPtr hLDX);
		/// <summary>
		/// Returns a double directly rather than a status code.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern double GetCurrentFrameRate(IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_SetEnableGrabWithAnnotation(System.IntPtr hLDX, bool bEnableGrabWithAnnotation);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_SetEnableAnnotate(System.IntPtr hLDX, bool bEnableAnnotation);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_SetMode(System.IntPtr hLDX, int nMode);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_AddDrawRect(System.IntPtr hLDX, double dLeft, double dTop, double dRight, double dBottom, int nShape, int nColor);
		/// <summary>
		/// Sends the annotation text as a null-terminated UTF-16 string.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_SetDrawTextW(System.IntPtr hLDX, string szText);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_BeginPolyoline(System.IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_AddPolylineVertex(System.IntPtr hLDX, float fx, float fy);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_EndPolyline(System.IntPtr hLDX, int nShape);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_GetRectSelectedDrawRectangle(System.IntPtr hLDX, out int nLeft, out int nTop, out int nRight, out int nBottom);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_SetSelectedDrawRect(System.IntPtr hLDX, double dX, double dY);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_MoveSelectedDrawRect(System.IntPtr hLDX, double dCenterX, double dCenterY);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_SetFixedMarkSizeX(System.IntPtr hLDX, double dFixedMarkSizeX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_SetFixedMarkSizeY(System.IntPtr hLDX, double dFixedMarkSizeY);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_DeleteSelectedDrawRect(System.IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_SetMarkOpaque(System.IntPtr hLDX, int nMarkOpaque);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_SetPenThickness(System.IntPtr hLDX, int nPenThickness);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_SetScaling(System.IntPtr hLDX, double dScaleX, double dScaleY);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_GetScaling(System.IntPtr hLDX, out double dScaleX, out double dScaleY);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_SetShift(System.IntPtr hLDX, double dShiftX, double dShiftY);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_GetShift(System.IntPtr hLDX, out double dShiftX, out double dShiftY);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_SetRotateFlipType(System.IntPtr hLDX, int nRotateFlipType);
		/// <summary>
		/// The IPictureDisp argument is marshaled as a COM interface pointer; passing null sends a
		/// null pointer.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_SetBrushAttributes(System.IntPtr hLDX, int nSelectionBrush, int nBrushType, int nColor1, int nOpaque1, int nColor2, int nOpaque2, int nHatchType, int nAngle, IPictureDisp pPicture);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_SetFitMode(System.IntPtr hLDX, int fitMode);
		/// <summary>
		/// nMode is declared as a float in both the setter and the getter below, and it is passed
		/// as a float.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_SetROIFloat(System.IntPtr hLDX, float fLeft, float fTop, float fRight, float fBottom, float nMode);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_GetROIFloat(System.IntPtr hLDX, out float fLeft, out float fTop, out float fRight, out float fBottom, out float nMode);
		/// <summary>
		/// No CharSet is set, so the DllImport default of CharSet.Ansi applies and the face name is
		/// converted to the system ANSI code page. The three style flags go across as single bytes.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_SetMarkTextLogfont(System.IntPtr hLDX, string IfFaceName, int IfHeight, byte ifItalic, byte IfStrikeOut, byte IfUnderLine, int IfWeight, int nTextAlignmentH, int nTextAlignmentV);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_SetFontColor(System.IntPtr hLDX, int nFontColor);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_SetDisableMouseInteraction(System.IntPtr hLDX, bool bDisableMouseInteraction);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_ZoomSelectedDrawRect(System.IntPtr hLDX, double dLeft, double dTop, double dRight, double dBottom);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_ANNOTATE_PopUpAnnotateDlg(System.IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetContrast(System.IntPtr hLDX, int nLevel);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int GetContrast(System.IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetAECLevel(System.IntPtr hLDX, int nLevel);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int GetAECLevel(System.IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetSharpnessLevel(System.IntPtr hLDX, int nLevel);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int GetSharpnessLevel(System.IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetDeNoiseLevel(System.IntPtr hLDX, int nLevel);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int GetDeNoiseLevel(System.IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetBrightness(System.IntPtr hLDX, int nLevel);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int GetBrightness(System.IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetSaturation(System.IntPtr hLDX, int nLevel);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int GetSaturation(System.IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetAEC(System.IntPtr hLDX, bool bEnable);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool GetAEC(System.IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SetExposure(System.IntPtr hLDX, int nExp);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int GetExposure(System.IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetAGC(System.IntPtr hLDX, bool bEnable);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool GetAGC(System.IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SetGain(System.IntPtr hLDX, double dGain);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern double GetGain(System.IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetAWB(System.IntPtr hLDX, bool bEnable);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool GetAWB(System.IntPtr hLDX);

		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SetThreeSensity(IntPtr hLDX, int nLEVEL);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int GetThreeSensity(System.IntPtr hLDX);

		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool IsNICapUSB(System.IntPtr hLDX);
		/// <summary>
		/// Both overloads bind to the same export; the second also passes bRestart as an int.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_PERSISTENCE_Load(System.IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_PERSISTENCE_Load(System.IntPtr hLDX,int bRestart);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_PERSISTENCE_Save(IntPtr hLDX);
		/// <summary>
		/// The file path is sent as UTF-16.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_PERSISTENCE_SetFilePath(IntPtr hLDX, string strFilePath);    
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_NOTIFY_SetUpNotifyWindow(System.IntPtr hLDX,IntPtr hWnd);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_SetEnableAdvancedCamCtrl(System.IntPtr hLDX,bool bEnableAdvancedCamCtrl);
		/// <summary>
		/// When nAppliedAt is omitted, the compiler inserts 1 at each call site.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_SetAdvancedCamCtrlMode(System.IntPtr hLDX,int AdvancedCamCtrlMode,int nAppliedAt = 1);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_SetAdvancedCamCtrlMode02Param(System.IntPtr hLDX,int nCellsPerSide,int nVideoChangeLowThresh,int nVideoChangeHighThresh);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_SetAdvancedCamCtrlMode04Param(System.IntPtr hLDX,int nMinStillRunLen,int nMinMotionRunLen,int nVideoTriggerHint,int nDiffMethod,int nUpperPercentMean,int nFirstStillExtra);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetDeskewHint(System.IntPtr hLDX, int nDeskewHint);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_GetAdvancedCamCtrlMode(System.IntPtr hLDX);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_SetAdvancedCamCtrlMode08Param(System.IntPtr hLDX,int nMode,double dDynamicStretchLow,double dDynamicStretchHigh,double dStaticStretchLow,double dStaticStretchHigh);		
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_GetAdvancedCamCtrlMode08Param(System.IntPtr hLDX,ref int nMode,ref double dDynamicStretchLow,ref double dDynamicStretchHigh,ref double dStaticStretchLow,ref double dStaticStretchHigh);		
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_SetAdvancedCamCtrlMode01TargetRange(System.IntPtr hLDX, int lowValAdvancedCamCtrl, int highValAdvancedCamCtrl);				
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_SetAdvancedCamCtrlMode01StopAfterGrab(System.IntPtr hLDX, bool bStop);				
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetDeskewBorderFillingEnable(System.IntPtr hLDX,bool bEnable);	
		/// <summary>
		/// All six tuning values have call-site defaults, so a call with only the handle sends 0,
		/// 1, 50, 128, 3 and 80.0.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetDeskewBorderFillingParams(System.IntPtr hLDX,int nDeskewFillBorderMode = 0,int nDeskewFillBorderThreshold = 1,int nDeskewFillBorderCannyLow = 50,int nDeskewFillBorderCannyHigh = 128,int nDeskewFillBorderFilling = 3,double dDeskewFillBorderBorderWidth = 80.0);	
		[DllImport("LightDXDLLMain.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_NICapGetCameraVIDPIDByFriendlyName(System.IntPtr hLDX,string szFriendlyName,out int nVid,out int nPid,int nTh);
		[DllImport("LightDXDLLMain.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_NICapGetCameraIndex(System.IntPtr hLDX,string szVID,string szPID,int nTh);
		/// <summary>
		/// The path is marshaled as ANSI by default. A void return means the native call reports no
		/// status here.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void AD_AppendMac(System.IntPtr hLDX, string szFilePath);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool AD_CheckMac(System.IntPtr hLDX, string szFilePath);
		/// <summary>
		/// The byte array is pinned and passed as a pointer, so native writes into szkeyIndex are
		/// visible to the caller afterwards.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool ReadMacKeyIndex(System.IntPtr hLDX, byte[] szkeyIndex);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool WriteMacKeyIndex(System.IntPtr hLDX, byte[] szkeyIndex);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void AD_AppendMacData(System.IntPtr hLDX, byte[] pData, int nLen);
		/// <summary>
		/// CharSet.Ansi is explicit here, so szKey is sent as a null-terminated ANSI string, and
		/// nLen is passed as the caller supplies it.
		/// </summary>
		[DllImport("LightDXDLLMain.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_SECURITY_SoftProtection(System.IntPtr hLDX, string szKey, int nLen);
		[DllImport("LightDXDLLMain.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int AD_SetEnableAsyncStillImageProcessing(System.IntPtr hLDX,bool bEnableAsyncStillImageProcessing);


        /// <summary>
        /// Returns a pointer to the first byte of a global memory block, or zero if the lock fails.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern IntPtr GlobalLock(IntPtr hMem);

        /// <summary>
        /// Releases one lock taken by GlobalLock on the same handle.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern bool GlobalUnlock(IntPtr handle);

        /// <summary>
        /// Reads a packed DIB laid out as header, palette, then pixel rows, all contiguous from
        /// MemPtr. Returns null for a zero pointer or an unsupported bit depth. The inverse option
        /// negates the colors in the managed copy only.
        /// </summary>
        private static BitmapSource CreateBitmapSource(IntPtr MemPtr, bool inverse = false)
        {
            // A zero pointer also covers a failed GlobalLock in TakePictureH, so that case yields
            // null instead of a read at address zero.
            if (MemPtr == IntPtr.Zero) return null;
            // Copies the first 40 bytes at MemPtr into the struct; the header fields drive every
            // size computed below.
            BITMAPINFOHEADER info = (BITMAPINFOHEADER)Marshal.PtrToStructure(MemPtr, typeof(BITMAPINFOHEADER));
            //Get Height Width
            int width = Math.Abs(info.biWidth);
            // The rows are handed to WPF in the order they lie in memory, and BitmapSource.Create
            // takes the first row as the top one.
            int height = Math.Abs(info.biHeight); //Height is usually negative value
            int pixelBit = info.biBitCount;
            // Rounds each row up to a multiple of 4 bytes, as DIB rows require. For a width of 101
            // at 24 bits, (2424+7)/8 = 303 bytes, then (303+3) & ~3 = 304. At 1 bit the same width
            // gives 13 bytes, rounded to 16.
            int stride = (((width * pixelBit) + 7) / 8 + 3) & ~3;
            // For a 304-byte stride and a height of 50, this gives 15,200 bytes of pixel data.
            int imageSize = stride * height;
            //Get Palette
            int headerSize = info.GetSize();
            // The palette size is computed from the bit depth alone, at 4 bytes per entry. 8 bits
            // gives 256 entries or 1,024 bytes, 1 bit gives 8 bytes, and more than 8 bits gives 0.
            int colorLength = (pixelBit <= 8 ? (1 << pixelBit) : 0) << 2;
            // The total number of bytes read from MemPtr, so the block must hold at least this
            // much. A 24-bit 101×50 image needs 40 + 0 + 15,200 = 15,240 bytes.
            int dataLength = headerSize + colorLength + imageSize;
            byte[] buffer = new byte[dataLength];
            byte[] header = new byte[headerSize];
            byte[] color = new byte[colorLength];
            byte[] pixel = new byte[imageSize];
            // One Marshal.Copy brings the whole block into managed memory. After this, nothing
            // below touches native memory, which is why TakePictureH can unlock and free it as
            // soon as this method returns.
            Marshal.Copy(MemPtr, buffer, 0, dataLength);
            Array.Copy(buffer, 0, header, 0, headerSize);
            Array.Copy(buffer, headerSize, color, 0, colorLength);
            // The pixel rows start right after the header and the assumed palette, at offset
            // headerSize + colorLength.
            Array.Copy(buffer, headerSize + colorLength, pixel, 0, imageSize);
            PixelFormat format;
            // This switch runs after the copy, so an unsupported depth still reads the full
            // computed length before returning null.
            switch (pixelBit)
            {
                // The palette is not applied: each bit becomes plain black for 0 or white for 1.
                case 1: format = PixelFormats.BlackWhite; break;
                // 8-bit data is shown as gray levels, one byte per pixel, regardless of the
                // palette's colors.
                case 8: format = PixelFormats.Gray8; break;
                case 24: format = PixelFormats.Bgr24; break;
                case 32: format = PixelFormats.Bgr32; break;
                // Any other depth, for example 4 or 16 bits, yields null instead of a bitmap.
                default: return null;
            }
            // Inversion works on the managed pixel array before the bitmap is created; the native
            // block is left unchanged.
            if (inverse)
            {
                // For 32-bit pixels only the blue, green and red bytes are negated. The fourth
                // byte of each group of four keeps its value.
                if (format == PixelFormats.Bgr32)
                    for (int i = 0; i < pixel.Length; i += 4)
                    {
                        pixel[i] = (byte)(255 - pixel[i]);
                        pixel[i + 1] = (byte)(255 - pixel[i + 1]);
                        pixel[i + 2] = (byte)(255 - pixel[i + 2]);
                    }
                else
                    for (int i = 0; i < pixel.Length; i += 1)
                    {
                        pixel[i] = (byte)(255 - pixel[i]);
                    }
            }
            // Pixels per meter become DPI by dividing by 100 for per centimeter and multiplying by
            // 2.54, so 3780 gives 96.012. The palette argument is null because none of the chosen
            // formats is indexed.
            BitmapSource source = BitmapSource.Create(width, height, info.biXPelsPerMeter / 100.0 * 2.54, info.biYPelsPerMeter / 100.0 * 2.54, format, null, pixel, stride);
            return source;
        }
        /// <summary>
        /// Captures a still through the native library and returns it as a BitmapSource, or null
        /// when the pointer is zero or the bit depth is unsupported. The native memory for the
        /// capture is released here, so callers own only the managed result.
        /// </summary>
        public static BitmapSource TakePictureH(IntPtr hldx, bool inverse = false)
        {
            IntPtr MemPtr = TakePictureHGLOBAL(hldx);
            // The lock gives a readable pointer to the block's contents. The pointer is valid only
            // until GlobalUnlock runs on the next line, by which point CreateBitmapSource has
            // copied everything it needs.
            BitmapSource result = CreateBitmapSource(GlobalLock(MemPtr), inverse);
            // Unlocking comes before freeing, and it happens even when the result is null.
            GlobalUnlock(MemPtr);
            // The handle, not the locked pointer, is passed to the free call.
            Marshal.FreeHGlobal(MemPtr);
            // The result may be null, so callers must check it before use.
            return result;
        }
    }

    // LightDX SDK constants used by the camera window (the SDK's own header is not in this repository)
    public static class Sharpen
    {
        public enum SharpenParam
        {
            /// <summary>
            /// The value 200 can be cast to int wherever a plain integer parameter expects it.
            /// </summary>
            Percent200 = 200
        }
    }

    public enum EVideoLoopCommand
    {
        /// <summary>
        /// Casting this member to int gives 17, which can be passed as the nCmd argument of
        /// AD_VideoLoopCommand.
        /// </summary>
        EGetGrabderIdle = 17
    }

    public enum ECommandReturn
    {
        /// <summary>
        /// Native calls here return a plain int, so a result is compared with
        /// (int)ECommandReturn.ECR_SUCCESS, which is 0.
        /// </summary>
        ECR_SUCCESS = 0
    }
}
