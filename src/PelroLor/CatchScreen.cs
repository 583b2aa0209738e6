/*
 * Declares P/Invoke bindings to native screen-recording functions in CatchScreen.dll.
 * InitializeCatchScreen returns an opaque IntPtr handle, and the start, stop and release calls
 * take that kind of handle as their first argument.
 */
using System;
using System.Runtime.InteropServices;

namespace PelroLor
{
    public class CatchScreen
    {
        /// <summary>
        /// Cdecl must match how the native exports were built, or the stack is left unbalanced
        /// after each call.
        /// </summary>
        [DllImport("CatchScreen.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr InitializeCatchScreen();


        /****************************************/

        // 函数名称：StartCaptureScreen
        // 参数说明：
        //			 hScreen  -- CatchScreen实例
        //			 frameRate  -- 视频帧率
        //           filename -- 视频保存路径名称
        // 函数功能：开始录制视频
        //
        /****************************************/

        [DllImport("CatchScreen.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void StartCaptureScreen(IntPtr hScreen, int frameRate, string filename);

        [DllImport("CatchScreen.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void StopCaptureScreen(IntPtr hScreen);

        [DllImport("CatchScreen.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ReleaseCatchScreen(IntPtr hScreen);
    }
}
