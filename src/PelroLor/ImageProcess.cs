using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Printing;

namespace PelroLor
{
    /// <summary>
    /// Pixel helpers for WPF BitmapSource images. The input is copied into a new WriteableBitmap,
    /// so it is never modified.
    /// </summary>
    class ImageProcess
    {
        /// <summary>
        /// Invert the Image by subtract 255
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        static BitmapSource Invert(BitmapSource image)
        {
            //Setup
            var newImage = new WriteableBitmap(image);
            var width = image.PixelWidth;
            var height = image.PixelHeight;
            // Bytes per row with no padding. A 100-pixel Bgra32 image gives 100 * ((32 + 7) / 8) =
            // 400.
            var stride = width * ((image.Format.BitsPerPixel + 7) / 8);
            var bits = new byte[height * stride];

            //Copy the image's pixels to a very long 1D array.
            newImage.CopyPixels(bits, stride, 0);

            //Negate each color value in each pixel. (42 -> 213)
            //This gives the negative color, but the alpha value ruins everything.
            if (newImage.Format == PixelFormats.Pbgra32 || newImage.Format == PixelFormats.Bgra32)
                for (int pixel = 0; pixel < bits.Length; pixel += 4)
                {
                    //Alpha should be ignored.
                    bits[pixel] = (byte)(255 - bits[pixel]);
                    // Bytes 0 to 2 of each 4-byte pixel are B, G and R. Byte 3 is alpha and keeps
                    // its value, so opacity survives the inversion.
                    bits[pixel + 1] = (byte)(255 - bits[pixel + 1]);
                    bits[pixel + 2] = (byte)(255 - bits[pixel + 2]);
                    //Skip alpha!
                }
            else
                for (int i = 0; i < bits.Length; i++)
                {
                    // Every other format is inverted byte by byte, so any padding or alpha byte it
                    // has is inverted too.
                    bits[i] = (byte)(255 - bits[i]);
                }
            //Write the pixels into the new image.
            newImage.WritePixels(new Int32Rect(0, 0, width, height), bits, stride, 0);
            // Frozen so the result cannot change and can be passed to other threads.
            newImage.Freeze();
            return newImage;
        }
    }
}
