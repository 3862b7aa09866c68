/*
 * A label that is painted by its parent rather than being a control of its own: the owner calls
 * Draw from its paint code, and Invalidate or SetVisible to ask for repaints. The constructor
 * copies the part of the background under the label once, so each redraw only draws that copy, and
 * the text, over the area. TextFont and TextBrush are static and shared by every instance, so they
 * must be set before any Draw.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace BBPages {
    public class ProgressLabel {
        public static Brush TextBrush;
        public static Font TextFont;
        public string Text;
        private Rectangle Bounds;
        private Rectangle ClientBounds;
        private RectangleF TextBounds;
        private Bitmap Background;
        private Brush bkgBrush;
        private StringFormat Format;
        /// <summary>
        /// Starts false, so nothing is drawn until SetVisible(parent, true).
        /// </summary>
        private bool Visible;
        // A label drawn at (x, y) inside a sunken border, on the part of the page's background
        // that it covers, or on the colour (a window's when none is given) when there is no background.
        public ProgressLabel(string text, int x, int y, int width, int height, Bitmap background, Color backColor, StringFormat format) {
            Text = text;
            Bounds = new Rectangle(x, y, width, height);
            // This leaves a one-pixel ring for the border. For example, (10, 10, 100, 20) gives a
            // client area of (11, 11, 98, 18).
            ClientBounds = Rectangle.Inflate(Bounds, -1, -1);
            TextBounds = ClientBounds;
            if (background != null) {
                // The copy is taken from the same page coordinates, so it lines up with the page
                // when drawn back at ClientBounds.
                Background = new Bitmap(ClientBounds.Width, ClientBounds.Height);
                using (Graphics g = Graphics.FromImage(Background)) {
                    g.DrawImage(background, new Rectangle(Point.Empty, ClientBounds.Size), ClientBounds, GraphicsUnit.Pixel);
                }
            }
            // This brush is used only when no background bitmap was given.
            bkgBrush = new SolidBrush(backColor.IsEmpty ? SystemColors.Window : backColor);
            Format = format;
        }
        //---------------------------------------------------------------
        // FUNCTION: SetText
        // PURPOSE:
        //---------------------------------------------------------------
        public void SetText(string text) {
            // Setting the text does not repaint. The owner must call Invalidate afterwards.
            Text = text;
        }
        //---------------------------------------------------------------
        // FUNCTION: SetVisible
        // PURPOSE:
        //---------------------------------------------------------------
        public void SetVisible(Control parent, [MarshalAs(UnmanagedType.U1)]
		bool visible) {
            Visible = visible;
            // The full bounds, border included, are invalidated whether the label is being shown
            // or hidden.
            parent.Invalidate(Bounds);
        }
        //---------------------------------------------------------------
        // FUNCTION: Draw
        // PURPOSE:
        //---------------------------------------------------------------
        public void Draw([MarshalAs(UnmanagedType.U1)]
		bool progressUpdate, Graphics g) {
            if (Visible) {
                if (Background != null) {
                    g.DrawImage(Background, ClientBounds.X, ClientBounds.Y);
                } else {
                    g.FillRectangle(bkgBrush, ClientBounds);
                }
                // A progress update redraws only the inside, keeping the border already on screen.
                if (progressUpdate == false) {
                    ControlPaint.DrawBorder3D(g, Bounds, Border3DStyle.SunkenOuter);
                }
                g.DrawString(Text, TextFont, TextBrush, TextBounds, Format);
            }
        }
        //---------------------------------------------------------------
        // FUNCTION: Invalidate
        // PURPOSE:
        //---------------------------------------------------------------
        public void Invalidate(Control parent, [MarshalAs(UnmanagedType.U1)]
		bool progressUpdate) {
            if (Visible) {
                // Invalidating only the client area pairs with Draw skipping the border on
                // progress updates.
                if (progressUpdate) {
                    parent.Invalidate(ClientBounds);
                } else {
                    parent.Invalidate(Bounds);
                }
            }
        }
    }
}
