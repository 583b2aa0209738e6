/*
 * Converts between a System.Drawing image and a COM picture object by reusing the protected static
 * helpers that AxHost makes available only to subclasses.
 */
using System.Windows.Forms;
using System.Drawing;
using stdole;

namespace PelroLor
{
    class AxHostConverter : AxHost
    {
        private AxHostConverter() : base(string.Empty) { }

        public static stdole.IPictureDisp ImageToPictureDisp(Image image)
        {
            return (stdole.IPictureDisp)GetIPictureDispFromPicture(image);
        }

        public static Image PictureDispToImage(IPictureDisp pictureDisp)
        {
            return GetPictureFromIPicture(pictureDisp);
        }
    }
}
