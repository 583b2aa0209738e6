/*
 * Builds a PDF with one page per image file, sizing each page from the image's pixel size and
 * resolution. It opens the output stream, writer and document in that order. For each image, the
 * page size is set before a new page is started, and the image is placed there. Progress is
 * reported after each image, and the completion callback runs once the stream has been disposed.
 */
using iTextSharp.text;

using iTextSharp.text.pdf;

using System;

using System.IO;

namespace PelroLor
{
    /// <summary>
    /// 使用ITextSharp将图片文件合并为PDF
    /// </summary>
    internal class ITextSharp
    {
        /// <summary>
        /// 通过多个图片生成PDF文件
        /// </summary>
        /// <param name="dstFile">生成的PDF文件名</param>
        /// <param name="srcFiles">生成PDF的图片数组</param>
        /// <param name="progress">进度条</param>
        /// <param name="complete">完成后的回调</param>
        public static void CreatePdf (string dstFile, string[] srcFiles, Action<int> progress, Action complete)// 进度条
        {
            // FileMode.Create overwrites any existing file at dstFile.
            using (var fs = new FileStream(dstFile, FileMode.Create))
            {
                int num = 0; // 图片文件计数
                using (var document = new Document())
                {
                    // The writer must be bound to the document before Open so that content goes to
                    // fs.
                    var writer = PdfWriter.GetInstance(document, fs);
                    writer.Info.Remove(new PdfName("Producer"));

                    document.Open();

                    foreach (string file in srcFiles)
                    {
                        var image = iTextSharp.text.Image.GetInstance(file);

                        //需要注意的是image.Width的单位是常规的pixel，Bounds获得的是一个矩形的位置，这个矩形是点坐 

                        //标和后面两个分别是宽度和高度的，即矩形的宽度和高度，不是右下角的点坐标 

                        image.GetRectangle(0, 0);
                        // 获取图片的分辨率
                        int dpiX = 96, dpiY = 96;
                        // 如果DpiX、DpiY为0，表示图片显示的分辨率为0
                        // 使用分辨率为96
                        if (image.DpiX > 0 && image.DpiY > 0)
                        {
                            // Falls back to 96 dpi unless both axes report a positive resolution.
                            dpiX = image.DpiX;
                            dpiY = image.DpiY;
                        }
                        float[] size = new float[2];

                        // Converts pixels to points: a 960 px width at 96 dpi gives 2.54*960/96 =
                        // 25.4 cm, and 25.4/0.0353 ≈ 719.5 points.
                        size[0] = 2.54f * image.Width / dpiX / 0.0353f;
                        size[1] = 2.54f * image.Height / dpiY / 0.0353f;
                        iTextSharp.text.Rectangle pagesize = new iTextSharp.text.Rectangle(size[0], size[1]);

                        image.SetAbsolutePosition(0, 0);
                        // Position 0,0 is the page's bottom-left corner, and ScaleToFit keeps the
                        // image within the page's size.
                        image.ScaleToFit(size[0], size[1]);
                        // The size is set before NewPage so that the page receiving the image uses
                        // it.
                        document.SetPageSize(pagesize);
                        document.NewPage();
                        document.Add(image);

                        num++;
                        if (progress != null)
                        {
                            // With 3 of 4 images done, this reports 75.
                            progress((int)(100d * num / srcFiles.Length));
                        }

                    }



                    document.Close();
                }
            }

            if (complete != null)
            {
                // Runs after the using blocks have closed the document and the file.
                complete();
            }
            return;
        }
    }
}
