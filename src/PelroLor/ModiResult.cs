/*
 * Holds per-line boxes, text and word-to-line indexes built by ModiTool.ParseResult.
 */
using System.Windows;

namespace PelroLor
{
    public class ModiResult
    {
        public int numOfLine;
        public double averageTextHeight;
        public Rect[] lineRect;
        public Int32Rect[] textRect;
        public string[] lineContent;
        public int[] lineIndex;
    }
}
