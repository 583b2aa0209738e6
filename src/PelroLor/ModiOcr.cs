/*
 * Reads field areas from an IdForm.ini model and assigns OCR words to them. SetModelPath must run
 * first, because it rebuilds the field list, with each area given as fractions of the page width
 * and height. DoIdOCR runs ModiTool on a picture. For each field, FieldText collects the words
 * whose centre lies in the field's area.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;

namespace PelroLor
{
    /// <summary>
    /// 證件表單辨識: 以 ModiTool 的 OCR 結果, 依 ModiModel 資料夾中的模型 (IdForm.ini)
    /// 取出每一欄位所在區域 (寬高的比例) 內的文字
    /// </summary>
    public class ModiOcr
    {
        public const string MODEL_FILE = "IdForm.ini";

        public class DataID
        {
            public string Field { get; set; }
            public string Text { get; set; }
        }

        private class FieldArea
        {
            public string name;
            public Rect area;
        }

        private readonly List<FieldArea> fields = new List<FieldArea>();

        public void SetModelPath(string path)
        {
            fields.Clear();
            string file = Path.Combine(path, MODEL_FILE);
            if (!File.Exists(file))
            {
                return;
            }
            // Field names come from the comma-separated Fields key of [Form], and each name is
            // also the section holding its bounds. Missing bounds default to 0, 0, 1, 1, which is
            // the whole page. Bounds are parsed with the invariant culture, so 0.5 reads the same
            // in every locale.
            foreach (string name in IniTool.Read("Form", "Fields", file).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Dictionary<string, string> bounds = new Dictionary<string, string> { { "Left", "0" }, { "Top", "0" }, { "Right", "1" }, { "Bottom", "1" } };
                IniTool.LoadIni(name.Trim(), bounds, file);
                double left = Convert.ToDouble(bounds["Left"], CultureInfo.InvariantCulture), top = Convert.ToDouble(bounds["Top"], CultureInfo.InvariantCulture);
                fields.Add(new FieldArea
                {
                    name = name.Trim(),
                    area = new Rect(left, top, Convert.ToDouble(bounds["Right"], CultureInfo.InvariantCulture) - left, Convert.ToDouble(bounds["Bottom"], CultureInfo.InvariantCulture) - top)
                });
            }
        }

        /// <summary>
        /// 辨識證件欄位; OCR 無法執行 (無 MODI 或語言錯誤) 時傳回空陣列
        /// </summary>
        public DataID[] DoIdOCR(string file)
        {
            ModiTool modi = new ModiTool(file);
            byte result = modi.DoOcr();
            // Only results 0 and 1 are used. Any other result gives an empty array instead of
            // fields with empty text.
            if (result != 1 && result != 0)
            {
                return new DataID[0];
            }
            return fields.Select(field => new DataID { Field = field.name, Text = FieldText(modi, field.area) }).ToArray();
        }

        private static string FieldText(ModiTool modi, Rect area)
        {
            List<int> words = new List<int>();
            for (int i = 0; i < modi.numOfText; i++)
            {
                Int32Rect rect = modi.wordRect[i];
                // The centre is divided by the picture size to match the fractional areas. For
                // example, a 50 x 20 word at (70, 10) on a 200 x 100 page has its centre at
                // (0.475, 0.2).
                Point center = new Point((rect.X + rect.Width / 2.0) / modi.width, (rect.Y + rect.Height / 2.0) / modi.height);
                if (area.Contains(center))
                {
                    words.Add(i);
                }
            }
            // Words are ordered by line, then left to right, and joined with single spaces. A
            // field with no words gets an empty string.
            return string.Join(" ", words.OrderBy(i => modi.wordLine[i]).ThenBy(i => modi.wordRect[i].X).Select(i => modi.wordText[i]));
        }
    }
}
