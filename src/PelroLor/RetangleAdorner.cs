/*
 * Draws a filled square, 8 units on a side, on the adorned element, centred on a point picked by
 * the location byte. The point is recomputed from the element's render size on every render.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace PelroLor
{
    public class RetangleAdorner : Adorner
    {
        private double length = 8;
        private byte locationType;
        public byte LocationType { get { return locationType; } }
        private Brush renderBrush;
        private Color color;

        public RetangleAdorner(UIElement adornedElement, byte locateValue)
            : base(adornedElement)
        {
            locationType = locateValue;
            color = Colors.SpringGreen;
            renderBrush = new SolidColorBrush(color);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Rect rect = new Rect(AdornedElement.RenderSize);
            // Values 1 to 7 pick top-centre, top-right, left-middle, right-middle, bottom-left,
            // bottom-centre and bottom-right; any other value keeps the top-left corner. For
            // example, value 4 on a 100x50 element gives (100,25).
            switch (locationType)
            {
                case 1: rect.X = rect.Width / 2; break;
                case 2: rect.X = rect.Right; break;
                case 3: rect.Y = rect.Height / 2; break;
                case 4: rect.Y = rect.Height / 2; rect.X = rect.Right; break;
                case 5: rect.Location = rect.BottomLeft; break;
                case 6: rect.Y = rect.Bottom; rect.X = rect.Width / 2; break;
                case 7: rect.Location = rect.BottomRight; break;
            }
            Size size = new Size(length, length);
            // Shifting by half the size centres the square on the point, so (100,25) becomes a
            // square starting at (96,21).
            rect.Offset(-size.Width / 2, -size.Height / 2);
            rect.Size = size;

            drawingContext.DrawRectangle(renderBrush, null, rect);
        }
    }
}
