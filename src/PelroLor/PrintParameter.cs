/*
 * Holds process-wide print settings as static state: a table of paper sizes in centimetres, a
 * page-range string, a page count and two order/orientation flags. GetPaperResolution turns a
 * named paper size into pixels for a given dpi. GetNumOfPage parses the range string into a sorted
 * list of distinct page numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PelroLor
{
    public static class PrintParameter
    {
        private const double cmPerInch = 2.54;
        public static Dictionary<String, System.Windows.Size> paperType;
        private static String printRange = "All";
        public static int numOfPage = 1;
        public static Boolean orderUpDown = true;
        public static Boolean directVertical = true;
        static PrintParameter()
        {
            paperType = new Dictionary<string, Size>();
            // Sizes are width by height in centimetres, portrait.
            paperType.Add("A3",     new System.Windows.Size(29.7, 42));
            paperType.Add("A4",     new System.Windows.Size(21, 29.7));
            paperType.Add("A5",     new System.Windows.Size( 14.8, 21));
            paperType.Add("A6",     new System.Windows.Size( 10.5, 14.8));
            paperType.Add("B4",     new System.Windows.Size( 25.7, 36.4));
            paperType.Add("B5",     new System.Windows.Size( 18.2, 25.7));
            paperType.Add("Letter", new System.Windows.Size( 21.6, 27.9));
        }

        public static double GetResolutionFromCm(double cm,double dpi)
        {
            // For example, 21 cm at 300 dpi gives 21 * 300 / 2.54, which is about 2480.3 pixels.
            return (cm*dpi)/cmPerInch;
        }
        public static System.Windows.Size GetPaperResolution(double dpi,string typeName)
        {
            System.Windows.Size result;
            if(!paperType.ContainsKey(typeName))
            {
                // An unknown paper name returns Size.Empty rather than throwing.
                return System.Windows.Size.Empty;
            }
            // Size is a struct, so this is a copy and converting it leaves the table in
            // centimetres.
            result = paperType[typeName];
            result.Height = GetResolutionFromCm(result.Height, dpi);
            result.Width = GetResolutionFromCm(result.Width, dpi);
            return result;
        }

        public static String PrintRange
        {
            set { printRange = value; }
            get { return printRange; }
        }

        public static int[] GetNumOfPage()
        {
            List<int> numOfList = new List<int>();
            // "All" returns an empty array, as does a range with no valid entries, so an empty
            // result stands for every page.
            if(PrintRange =="All")
            {
                return numOfList.ToArray();
            }
            String[] ranges = printRange.Split(',');
            
            foreach(String range in ranges)
            {
                if (range.Contains('-'))
                {
                    String[] bounds = range.Split('-');
                    // For example, "3-5" adds 3, 4 and 5, "5-3" adds nothing, and "1-2-3" is
                    // skipped.
                    if(bounds.Length !=2)
                    {
                        continue;
                    }
                    int min, max, rangeLen;
                    try
                    {
                        // Surrounding spaces are accepted, so "2, 4" parses. Empty, non-numeric or
                        // out-of-range bounds throw and the whole entry is skipped.
                        min = Convert.ToInt16(bounds[0]);
                        max = Convert.ToInt16(bounds[1]);
                    }
                    catch
                    {
                        continue;
                    }
                    rangeLen = max - min;
                    if (rangeLen >= 0)
                    {
                        for (int index = 0; index <= rangeLen; index++)
                        {
                            if (!numOfList.Contains(min + index))
                            {
                                numOfList.Add(min + index);
                            }
                        }
                    }
                }
                else
                {
                    int now;
                    try
                    {
                        now = Convert.ToInt16(range);
                        if (!numOfList.Contains(now))
                        {
                            numOfList.Add(now);
                        }
                    }
                    catch{}
                }
            }
            // Duplicates were already filtered by the Contains checks, and sorting puts pages in
            // ascending order whatever order they were written in.
            numOfList.Sort();
            return numOfList.ToArray();
        }
    }
}
