/*
 * Holds the ink canvas settings (editing mode, pen color, pen shape and size, and two item
 * dimensions) and raises PropertyChanged after each change so bound views update. Pen color, width
 * and tip live in one DrawingAttributes object that is edited in place. For that reason the
 * setters announce DrawAttributes as changed even though the reference stays the same. PenType and
 * DrawLength work together: the pen type fixes the tip and the height-to-width ratio, and setting
 * the length reapplies that ratio.
 */
namespace PelroLor
{
    public class InkCanvasProperty : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Selects which item dimensions are halved on assignment: 1 halves the height, 2 halves
        /// the width, and 3 halves both. Any other value stores sizes unchanged.
        /// </summary>
        private byte itemMode;
        private double itemHeight;
        private double itemWidth;
        private System.Windows.Controls.InkCanvasEditingMode inkMode;
        private System.Windows.Media.Color colorPen;
        private System.Windows.Ink.DrawingAttributes drawAttributes = null;
        private byte penType = 0;

        public InkCanvasProperty(System.Windows.Controls.InkCanvasEditingMode value, System.Windows.Media.Color color)
        {
            // The default mode 3 halves both height and width.
            itemMode = 3;
            this.drawAttributes = new System.Windows.Ink.DrawingAttributes();
            this.drawAttributes.Color = color;
            this.colorPen = color;
            inkMode = value;
            this.penType = 0;
        }

        public byte ItemMode
        {
            get { return itemMode; }
            set
            {
                // Changing the mode does not recompute the stored height or width; it only affects
                // later assignments.
                itemMode = value;
                this.OnPropertyChanged("ItemMode");
            }
        }

        public double ItemHeight
        {
            get
            {
                return itemHeight;
            }
            set
            {
                // For example, in mode 3 assigning 400 stores 200, and reading returns 200, so a
                // get-then-set round trip halves the value again.
                if (itemMode == 1 || itemMode == 3)
                {
                    this.itemHeight = value / 2;
                }
                else
                {
                    this.itemHeight = value;
                }
                this.OnPropertyChanged("ItemHeight");
            }
        }

        public double ItemWidth
        {
            get
            {
                return itemWidth;
            }
            set
            {
                if (itemMode == 2 || itemMode == 3)
                {
                    this.itemWidth = value / 2;
                }
                else
                {
                    this.itemWidth = value;
                }
                this.OnPropertyChanged("ItemWidth");
            }
        }

        public System.Windows.Controls.InkCanvasEditingMode InkMode
        {
            get { return this.inkMode; }
            set
            {
                this.inkMode = value;
                this.OnPropertyChanged("InkMode");
            }
        }
        public System.Windows.Media.Color ColorPen
        {
            get
            {
                return this.colorPen;
            }
            set
            {
                this.colorPen = value;
                this.drawAttributes.Color = value;
                // The color is pushed into the shared attributes, so DrawAttributes is announced
                // as well as ColorPen.
                this.OnPropertyChanged("DrawAttributes");
                this.OnPropertyChanged("ColorPen");
            }
        }

        public System.Windows.Ink.DrawingAttributes DrawAttributes
        {
            get
            {
                return this.drawAttributes;
            }
            set
            {
                // A new object replaces the earlier color, width and tip; colorPen keeps its last
                // value and is not synced to the new object.
                this.drawAttributes = value;
                this.OnPropertyChanged("DrawAttributes");
            }
        }

        public double DrawLength
        {
            get { return this.drawAttributes.Width; }
            set
            {
                this.drawAttributes.Width = value;
                // Pen type 0 gives equal sides, and type 1 a height three times the width, so a
                // length of 4 gives 4 by 12. Any other type changes only the width.
                switch (this.penType)
                {
                    case 0:
                        this.drawAttributes.Height = value;
                        break;
                    case 1:
                        this.drawAttributes.Height = value * 3;
                        break;
                }

                this.OnPropertyChanged("DrawAttributes");
            }
        }
        public byte PenType
        {
            get { return this.penType; }
            set
            {
                this.penType = value;

                // An unknown pen type is stored but leaves the tip, highlighter flag and height
                // untouched.
                switch (value)
                {
                    case 0:
                        drawAttributes.StylusTip = System.Windows.Ink.StylusTip.Ellipse;
                        drawAttributes.IsHighlighter = false;
                        drawAttributes.Height = drawAttributes.Width;
                        break;
                    case 1:
                        drawAttributes.StylusTip = System.Windows.Ink.StylusTip.Rectangle;
                        drawAttributes.IsHighlighter = true;
                        drawAttributes.Height = drawAttributes.Width * 3;
                        break;
                }
                this.OnPropertyChanged("PenType");
                this.OnPropertyChanged("DrawAttributes");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string info)
        {
            // Copying the handler to a local means a concurrent unsubscribe between the null check
            // and the call cannot cause a null reference.
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(info));
        }
    }
}
