/*
 * Runs MODI OCR on an image file and regroups the recognised words into visual lines. DoOcr must
 * run first: it fills the per-word arrays (boxes, text, region and line ids) and the image size,
 * which ParseResult then reads. ParseResult paints each word's box onto a pixel grid and scans its
 * rows top to bottom to assign words to lines. It then orders each line's words by X and builds
 * the line text and bounding boxes. CreateOcrLanguage fills a combo box with MODI language names,
 * and the static mLang is the language that DoOcr passes to MODI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MODI;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;


namespace PelroLor
{
    public class ModiTool
    {
        //modi para
        public static MiLANGUAGES mLang = MiLANGUAGES.miLANG_ENGLISH;
        /// <summary>
        /// Static, so it is shared by all instances; once one Document has been constructed, later
        /// DoOcr calls skip the availability probe.
        /// </summary>
        public static bool hasModi = false;
        public int numOfText;
        public string contentText;
        public Int32Rect[] wordRect;
        public string[] wordText;
        /// <summary>
        /// Filled from each MODI word's RegionId and LineId in DoOcr.
        /// </summary>
        public int[] wordRegion;
        public int[] wordLine;
        public string filename;
        public bool autoWrap = true;
        public int width;
        public int height;

        public ModiTool(string value)
        {
            this.filename = value;
        }

        /// <summary>
        /// Returns the union bounding box of all rects, seeded from element 0, so mRects must hold
        /// at least one rect. Example: (L10,T5,R30,B20) and (L35,T6,R60,B22) give left 10, top 5,
        /// right 60, bottom 22, which becomes Int32Rect(10, 5, 50, 17).
        /// </summary>
        public static Int32Rect GetRegion(IMiRects mRects)
        {
            int left = ((IMiRect)mRects[0]).Left;
            int top = ((IMiRect)mRects[0]).Top;
            int right = ((IMiRect)mRects[0]).Right;
            int bottom = ((IMiRect)mRects[0]).Bottom;
            foreach (IMiRect rcWord in mRects)
            {
                left = (rcWord.Left < left) ? rcWord.Left : left;
                top = (rcWord.Top < top) ? rcWord.Top : top;
                right = (rcWord.Right > right) ? rcWord.Right : right;
                bottom = (rcWord.Bottom > bottom) ? rcWord.Bottom : bottom;
            }
            return new Int32Rect(left, top, right - left, bottom - top);
        }


        /// <summary>
        /// Display names drop the first underscore part and join the rest with '-', keeping the
        /// first letter and lowercasing the others, so miLANG_CHINESE_SIMPLIFIED shows as
        /// "Chinese-simplified". Only the first two parts after the prefix are kept. Tag keeps the
        /// full enum name so a selection can be mapped back to MiLANGUAGES.
        /// </summary>
        public static void CreateOcrLanguage(ComboBox cb)
        {
            List<string> langArray = new List<string>();
            foreach (MiLANGUAGES lang in Enum.GetValues(typeof(MiLANGUAGES)))
            {
                if (lang != MiLANGUAGES.miLANG_SYSDEFAULT)
                {
                    langArray.Add(lang.ToString());
                }
            }
            langArray.Sort();
            // English is preselected unless App.lang picks a Chinese variant; if no item matches,
            // index stays 0, the first name in sorted order.
            string tLang = MiLANGUAGES.miLANG_ENGLISH.ToString(); int index = 0;
            switch (App.lang)
            {
                case "zh-CN":
                    tLang = MiLANGUAGES.miLANG_CHINESE_SIMPLIFIED.ToString();
                    break;
                case "zh-TW":
                    tLang = MiLANGUAGES.miLANG_CHINESE_TRADITIONAL.ToString();
                    break;
            }
            foreach (string str in langArray)
            {
                string[] buf = str.Split('_');
                string showName = (buf.Length > 2) ? string.Format("{0}-{1}", buf[1], buf[2]) : buf[1];
                StringBuilder sb = new StringBuilder(showName.Length);

                sb.Append(showName[0]);
                for (int i = 1; i < showName.Length; i++)
                {
                    sb.Append(Char.ToLower(showName[i]));
                }
                ListBoxItem item = new ListBoxItem();
                item.Content = sb.ToString();
                item.Tag = str;
                cb.Items.Add(item);
                if (str == tLang)
                {
                    index = cb.Items.IndexOf(item);
                }
            }
            cb.SelectedIndex = (index >= 0) ? index : 0;
        }

        /// <summary>
        /// Do Ocr using Modi, return type: 1=success, 0=no text found
        /// 2=no reader, 3=bad language
        /// </summary>
        public byte DoOcr()
        {
            // Constructing a Document throws when MODI is not available, and that case is reported
            // as 2.
            if (!hasModi)
            {
                try
                {
                    new Document();
                }
                catch
                {
                    return 2;
                }
            }
            hasModi = true;
            Document doc = new Document();
            doc.Create(this.filename);
            // Only the first image (page) of the document is OCR'd.
            MODI.Image image = (MODI.Image)doc.Images[0];
            try
            {
                // The two true flags ask MODI to auto-orient and straighten the image before
                // recognition.
                image.OCR(mLang, true, true);
            }
            catch (Exception ex)
            {
                doc.Close();
                // A bad language is recognised only by this exact message text; any other OCR
                // failure is reported as 2.
                if (ex.Message.Equals("OCR: bad language"))
                {
                    return 3;
                }
                else
                {
                    return 2;
                }
            }
            this.numOfText = image.Layout.Words.Count;
            this.contentText = image.Layout.Text;
            this.width = image.PixelWidth;
            this.height = image.PixelHeight;
            // Arrays are reallocated even for zero words, so results from an earlier run never
            // linger; numOfText 0 later makes ParseResult return null.
            this.wordRect = new Int32Rect[numOfText];
            this.wordText = new string[numOfText];
            this.wordRegion = new int[numOfText];
            this.wordLine = new int[numOfText];

            if (numOfText == 0)
            {
                doc.Close();
                return 0;
            }
            for (int i = 0; i < numOfText; i++)
            {
                MODI.Word word = (MODI.Word)image.Layout.Words[i];
                // A word can span several rects; its box is their union.
                wordRect[i] = GetRegion((MODI.IMiRects)word.Rects);
                wordText[i] = word.Text;
                wordRegion[i] = word.RegionId;
                wordLine[i] = word.LineId;
            }
            doc.Close();
            return 1;
        }

        /// <summary>
        /// Returns null when DoOcr found no words. Each word is given a 1-based line number in
        /// lineIndex, or 0 if the row scan never reached it.
        /// </summary>
        public ModiResult ParseResult()
        {
            if (numOfText <= 0)
            {
                return null;
            }
            ModiResult result = new ModiResult();
            // Grid indexed [x, y]; each cell holds the index + 1 of the last word whose box covers
            // it, and 0 means no text. Where boxes overlap, the later word overwrites the earlier
            // one, and boxes are clipped to the image size.
            int[,] region = new int[width, height];
            //construct the image region
            for (int i = 0; i < numOfText; i++)
            {
                Int32Rect textRegion = wordRect[i];
                for (int j = textRegion.Y; j < textRegion.Y + textRegion.Height && j < height; j++)
                {
                    for (int k = textRegion.X; k < textRegion.X + textRegion.Width && k < width; k++)
                    {
                        //all the pixel in modi word bounding box are set to i+1, which is i's region value
                        region[k, j] = i + 1;
                    }
                }
            }
            // Each Point holds a line's start row in X and end row in Y.
            List<Point> lineBound = new List<Point>();
            bool inText = false;
            Point t = new Point();
            int emptyCount = 0;
            int lineIndex = 1;
            int lineHeightCount = 0;
            double lineHeightSum = 0;
            // A word is assigned only once, to the line open at the first row where its pixels
            // appear.
            bool[] visited = new bool[numOfText];//to eliminate the OCR's wrong line parse
            int[] lineIndexByText = new int[numOfText];
            // A row touching any word extends the current line, and a row with no word pixels
            // closes it. emptyCount counts rows of the open line after its first row.
            for (int j = 0; j < height; j++)
            {
                bool meetText=false;
                int thisText = 0;
                for (int i = 0; i < width; i++)
                {
                    if (region[i, j] > 0)
                    {
                        //word in the lines are set to line index
                        thisText = region[i, j] - 1;
                        if (!visited[thisText])
                        {
                            // Splits a line when a new word arrives late: the line has already run
                            // longer than its average word height, and that word's height plus
                            // those rows exceeds twice the average. Example: average 20, 25 rows
                            // elapsed and a new word 20 tall gives 25 > 20 and 45 > 40, so the
                            // line closes at this row. The word stays unvisited and starts the
                            // next line on the following row.
                            if (emptyCount!=0 && lineHeightCount!=0 && emptyCount > lineHeightSum / lineHeightCount && wordRect[thisText].Height + emptyCount > (2 * lineHeightSum) / lineHeightCount)
                            {
                                meetText = false;
                                break;
                            }
                            visited[thisText] = true;
                            lineIndexByText[thisText] = lineIndex;
                            // Running height sum and count give the current line's average word
                            // height for the split test.
                            lineHeightSum += wordRect[thisText].Height;
                            lineHeightCount++;
                        }
                        
                        meetText = true;
                    }
                }
                if (!inText && meetText != false)
                {
                    t.X = j;
                    inText = true;
                }
                else if (inText && !meetText)
                {
                    // Per-line statistics restart for the next line.
                    emptyCount = 0;
                    lineHeightSum = 0;
                    lineHeightCount = 0;
                    t.Y = j;
                    lineIndex++;
                    lineBound.Add(t);
                    inText = false;
                }
                else if (inText)
                {
                    emptyCount++;
                }
            }
            // A line still open at the bottom edge closes at the image height.
            if (inText)
            {
                t.Y = height;
                lineBound.Add(t);
                lineIndex++;
            }
            result.lineIndex = lineIndexByText;
            // lineIndex starts at 1 and grows once per closed line, so the count is lineIndex - 1.
            result.numOfLine = lineIndex - 1;
            Rect[] lineRect = new Rect[result.numOfLine];
            string[] lineContent = new string[result.numOfLine];
            List<int>[] linebyText = new List<int>[result.numOfLine];
            List<string>[] linebyString = new List<string>[result.numOfLine];
            Point[] lineMin = new Point[result.numOfLine];
            Point[] lineMax = new Point[result.numOfLine];
            for (int i = 0; i < result.numOfLine; i++)
            {
                // The min corner starts at the far corner and the max corner at the origin, so the
                // first word sets both.
                lineMin[i] = new Point(width, height);
                lineMax[i] = new Point();
                linebyText[i] = new List<int>();
                linebyString[i] = new List<string>();
            }
            for (int i = 0; i < numOfText; i++)
            {
                if (result.lineIndex[i] > 0)
                {
                    int j = result.lineIndex[i] - 1;
                    string wtext = wordText[i];
                    // Words made only of characters from one of the three ranges (the last being
                    // CJK ideographs) are joined without a space; all other words get a leading
                    // space, so such lines start with a space.
                    if (!(Regex.IsMatch(wtext, @"^[\uac00-\ud7ff]+$") || Regex.IsMatch(wtext, @"^[\u0800-\u4e00]+$") || Regex.IsMatch(wtext, @"^[\u4e00-\u9fa5]+$")))
                    {
                        wtext = " " + wtext;
                    }
                    if (linebyText[j].Count == 0)
                    {
                        linebyString[j].Add(wtext);
                        linebyText[j].Add(i);
                    }
                    else
                    {
                        // Insertion by X: scan from the right for the last word with a smaller X
                        // and insert after it, or at the front if none. Example: Xs [10, 50] with
                        // a new X 30 give cursor 1 and [10, 30, 50]. An equal X is placed before
                        // the existing word.
                        int cursor = 0;
                        for (int k = linebyText[j].Count - 1; k >= 0; k--)
                        {
                            int ltext = linebyText[j][k];
                            if (wordRect[i].X > wordRect[ltext].X)
                            {
                                cursor = k + 1;
                                break;
                            }
                        }
                        linebyString[j].Insert(cursor, wtext);
                        linebyText[j].Insert(cursor, i);
                    }
                    if (wordRect[i].X < lineMin[j].X)
                    {
                        lineMin[j].X = wordRect[i].X;
                    }
                    if (wordRect[i].Y < lineMin[j].Y)
                    {
                        lineMin[j].Y = wordRect[i].Y;
                    }
                    if (wordRect[i].X + wordRect[i].Width > lineMax[j].X)
                    {
                        lineMax[j].X = wordRect[i].X + wordRect[i].Width;
                    }
                    if (wordRect[i].Y + wordRect[i].Height > lineMax[j].Y)
                    {
                        lineMax[j].Y = wordRect[i].Y + wordRect[i].Height;
                    }
                }
            }

            for (int j = 0; j < result.numOfLine; j++)
            {
                StringBuilder sb = new StringBuilder();
                for (int k = 0; k < linebyString[j].Count; k++)
                {
                    sb.Append(linebyString[j][k]);
                }
                lineContent[j] = sb.ToString();
                // The line box spans the min and max corners of its words.
                lineRect[j] = new Rect(lineMin[j], lineMax[j]);
            }
            result.lineContent = lineContent;
            result.lineRect = lineRect;
            int height_total = 0;
            foreach (Int32Rect rect in wordRect)
            {
                height_total += rect.Height;
            }
            // The average covers every word, including ones left out of all lines.
            result.averageTextHeight = (numOfText != 0) ? height_total / (double)numOfText : 0;
            // Assigns the same array, so result.textRect and wordRect refer to one object.
            result.textRect = wordRect;
            return result;
        }

    }
}
