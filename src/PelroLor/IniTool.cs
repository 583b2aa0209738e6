/*
 * Reads and writes key/value settings in an INI file through the Windows private-profile API, one
 * section at a time. LoadIni overwrites only those dictionary entries that have a non-empty value
 * in the file, and SaveINI writes every entry back. The shared static report dictionary maps item
 * names to a pass flag, and PrintReport formats it as a text listing. The class also declares
 * several user32 window functions for other code to call.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace PelroLor
{
    public class IniTool
    {
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern int WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);   

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

        /// <summary>
        /// Shared by every caller for the whole process; PrintReport lists its entries in the
        /// dictionary's enumeration order.
        /// </summary>
        public static Dictionary<String, Boolean> report;

        static IniTool()
        {
            report = new Dictionary<string, bool>();
        }

        public static String PrintReport()
        {
            StringBuilder sb = new StringBuilder();
            foreach (String item in report.Keys)
            { 
                if(report[item])
                {
                    sb.Append(item);
                    // Pads passing items with dashes out to column 24 before "OK". For example, a
                    // 20-character name gets 4 dashes. Names of 24 or more characters get none,
                    // because the loop does not run for a zero or negative count.
                    int spaceNum = 24 - item.Length;
                    for (int index = 0; index < spaceNum; index++)
                    {
                        sb.Append("-");
                    }
                    sb.AppendLine("OK");
                }
                else
                {
                    // Failing items are printed by name alone, with no status text.
                    sb.AppendLine(item);
                }
            }
            return sb.ToString();
        }

        public static void LoadIni(String section, Dictionary<String, String> outDictionary, String path)
        {
            // A missing file leaves every dictionary value at its preset default.
            if (!File.Exists(path))
            {
                return;
            }
            // The keys are copied to an array first because assigning to the dictionary while
            // enumerating its live key collection would throw.
            foreach (String key in outDictionary.Keys.ToArray())
            {
                String value = Read(section, key, path);
                // An empty read means either that the key is absent (Read passes an empty default)
                // or that its value is empty; in both cases the existing default is kept.
                if (!String.IsNullOrEmpty(value))
                {
                    outDictionary[key] = value;
                }
            }
        }

        public static void SaveINI(String section, Dictionary<String, String> outDictionary, String path)
        {
            String dir = Path.GetDirectoryName(path);
            // If creating the directory fails, the error is shown in a message box and the writes
            // below are still attempted.
            if (!(Directory.Exists(dir)))
            {
                try
                {
                    Directory.CreateDirectory(dir);
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);
                }
            }
            foreach (String key in outDictionary.Keys.ToArray())
            {
                Write(section, key, outDictionary[key], path);
            }
        }

        public static void Write(String Section, String Key, String Value, String iniFilePath)
        {
            WritePrivateProfileString(Section, Key, Value, iniFilePath);
        }


        public static String Read(String Section, String Key, String iniFilePath)
        {
            // Longer values are truncated to fit the 1024-character buffer, and a missing section
            // or key yields the empty default.
            StringBuilder buffer = new StringBuilder(1024);
            GetPrivateProfileString(Section, Key, string.Empty, buffer, 1024, iniFilePath);
            return buffer.ToString();
        }
        #region dllimport

        [System.Runtime.InteropServices.DllImport("User32", EntryPoint = "GetTopWindow")]
        public static extern IntPtr GetTopWindow(IntPtr hWnd);
        [System.Runtime.InteropServices.DllImport("User32", EntryPoint = "GetNextWindow")]
        public static extern IntPtr GetNextWindow(IntPtr hWnd, uint wCmd);
        [System.Runtime.InteropServices.DllImport("User32", EntryPoint = "GetDesktopWindow")]
        public static extern IntPtr GetDesktopWindow();

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "SetParent")]
        public static extern IntPtr SetParent(IntPtr hWnd, IntPtr hParent);
        #endregion
    }

}
