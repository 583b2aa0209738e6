/*
 * Checks that ITextSharp.CreatePdf makes one page per image, sized from the pixel count and the
 * dpi stored in the file, and that it reports progress and completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using iTextSharp.text.pdf;
using PelroLor;
using Xunit;

namespace PelroLor.Tests
{
    public class PdfExportTests
    {
        /// <summary>A white 24-bit BMP whose header carries the dpi.</summary>
        static string MakeBmp(string folder, string name, int width, int height, int dpi)
        {
            string path = Path.Combine(folder, name);
            // BMP rows are padded to a multiple of 4 bytes, so 300 pixels take 900 bytes and 96
            // pixels take 288. The header is 54 bytes: 14 for the file part and 40 for the info
            // part. The dpi is stored as pixels per metre, so 300 dpi becomes about 11811.
            int stride = (width * 3 + 3) / 4 * 4;
            int pelsPerMeter = (int)Math.Round(dpi / 0.0254);
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write((byte)'B'); writer.Write((byte)'M');
                writer.Write(54 + stride * height); writer.Write(0); writer.Write(54);
                writer.Write(40); writer.Write(width); writer.Write(height);
                writer.Write((short)1); writer.Write((short)24); writer.Write(0); writer.Write(stride * height);
                writer.Write(pelsPerMeter); writer.Write(pelsPerMeter); writer.Write(0); writer.Write(0);
                writer.Write(Enumerable.Repeat((byte)255, stride * height).ToArray());
            }
            return path;
        }

        [Fact]
        public void CreatePdf_makes_a_page_per_image_sized_by_pixels_and_dpi()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string[] images =
            {
                MakeBmp(folder, "a.bmp", 300, 150, 300),
                MakeBmp(folder, "b.bmp", 96, 192, 96),
            };
            string pdf = Path.Combine(folder, "book.pdf");
            var progress = new List<int>();
            bool completed = false;

            ITextSharp.CreatePdf(pdf, images, progress.Add, () => completed = true);

            var reader = new PdfReader(pdf);
            Assert.Equal(2, reader.NumberOfPages);
            // Pixels divided by dpi give inches, times 2.54 gives cm, and 0.0353 cm is about one
            // point. So a.bmp is 1 x 0.5 inches, about 72 x 36 points, and b.bmp is 1 x 2 inches,
            // about 72 x 144 points.
            Assert.Equal(2.54f * 300 / 300 / 0.0353f, reader.GetPageSize(1).Width, 0);
            Assert.Equal(2.54f * 150 / 300 / 0.0353f, reader.GetPageSize(1).Height, 0);
            Assert.Equal(2.54f * 96 / 96 / 0.0353f, reader.GetPageSize(2).Width, 0);
            Assert.Equal(2.54f * 192 / 96 / 0.0353f, reader.GetPageSize(2).Height, 0);
            reader.Close();
            // Progress is reported in percent after each of the two images.
            Assert.Equal(new[] { 50, 100 }, progress);
            Assert.True(completed);
            Directory.Delete(folder, true);
        }
    }
}
