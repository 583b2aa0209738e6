/*
 * Opens the mail program's compose window through Simple MAPI with the collected files attached.
 * AddAttachment queues paths, and SendMailPopup builds an ANSI message, packs one file descriptor
 * per queued path into a single unmanaged block and calls MAPISendMail. After the call returns or
 * throws, it frees the marshaled strings and the block. Nothing in the class empties the list, so
 * paths added before one send are attached again on the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace PelroLor
{
    /// <summary>
    /// 以 Windows 的 Simple MAPI (mapi32.dll) 開啟郵件程式的撰寫視窗, 並附上檔案
    /// </summary>
    public class MailAPI
    {
        /// <summary>
        /// Shows the MAPI logon dialog when a session is needed, since no session handle is passed.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x00000001;
        /// <summary>
        /// Opens the compose window for the user to edit and send instead of sending silently.
        /// </summary>
        private const int MAPI_DIALOG = 0x00000008;

        /// <summary>
        /// Field order and types must match the native MapiMessage layout. Because it is declared
        /// as a class, passing it to MAPISendMail passes a pointer to it, and the strings go out as
        /// ANSI char pointers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        /// <summary>
        /// Also written into unmanaged memory by StructureToPtr, so its layout must match the
        /// native MapiFileDesc.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        private readonly List<string> attachments = new List<string>();

        public void AddAttachment(string path)
        {
            attachments.Add(path);
        }

        /// <summary>
        /// 開啟撰寫視窗; 傳回 MAPI 的結果 (0 = 成功)
        /// </summary>
        public int SendMailPopup(string subject, string body)
        {
            MapiMessage message = new MapiMessage();
            message.subject = subject;
            message.noteText = body;

            // Stride between consecutive descriptors in the block.
            int size = Marshal.SizeOf(typeof(MapiFileDesc));
            // With no attachments there is no block: the loop does not run, fileCount stays 0 and
            // files stays zero.
            IntPtr files = (attachments.Count > 0) ? Marshal.AllocHGlobal(attachments.Count * size) : IntPtr.Zero;
            // Counts only the descriptors actually marshaled, so cleanup frees just their strings.
            // If StructureToPtr throws at index 2, written is 2.
            int written = 0;
            try
            {
                for (int i = 0; i < attachments.Count; i++, written++)
                {
                    MapiFileDesc file = new MapiFileDesc();
                    // A position of -1 tells MAPI not to place the attachment inside the body
                    // text.
                    file.position = -1;
                    file.path = attachments[i];
                    file.name = Path.GetFileName(attachments[i]);
                    // Element i sits at base + i * size. For example, index 2 is at base + 2 *
                    // size. fDeleteOld is false because the freshly allocated block holds nothing
                    // to free.
                    Marshal.StructureToPtr(file, new IntPtr(files.ToInt64() + i * size), false);
                }
                message.fileCount = attachments.Count;
                message.files = files;

                // A zero session and window handle are used. The MAPI code is returned only after
                // the finally block has freed the unmanaged memory.
                return MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_DIALOG | MAPI_LOGON_UI, 0);
            }
            finally
            {
                for (int i = 0; i < written; i++)
                {
                    // Releases the ANSI strings that StructureToPtr allocated for path and name.
                    Marshal.DestroyStructure(new IntPtr(files.ToInt64() + i * size), typeof(MapiFileDesc));
                }
                if (files != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(files);
                }
            }
        }
    }
}
