/*
 * Owner-drawn list box that paints each ElementEntry as two matching columns, its Original on the
 * left and its Current on the right, each with a 32x32 image, a class line and a title. Every item
 * is first drawn into one reusable item-sized bitmap and then copied to the screen. The column
 * text width is recomputed whenever the control resizes. Colors and fonts are exposed as
 * properties that repaint on change, with reset and serialize helpers that compare against the
 * constructor defaults.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cartographer {
    public class ElementList : ListBox {
        /// <summary>
        /// Pixel gap used around images, between image and text, and at the item's outer edges.
        /// </summary>
        private const int Padding = 5;

        private Color defaultBackColor;
        private Color defaultSelectionColor;
        private Font defaultClassFont;
        private Font defaultTitleFont;

        /// <summary>
        /// Width of each text column, shared by both sides; set by HandleResize and read on every
        /// draw.
        /// </summary>
        private int textWidth;
        /// <summary>
        /// Pixel height of the class line, taken from the initial class font.
        /// </summary>
        private int classHeight;

        private Color selectionColor;
        private Font classFont, titleFont;
        private Brush classBrush, titleBrush;
        private Pen penD, penL;
        private StringFormat textFormat;
        private Bitmap buffer;
        private Graphics graphics;
        private static readonly Size ImageSize = new Size(32, 32);

        public ElementList() {
            base.DrawMode = DrawMode.OwnerDrawFixed;
            // Fixed row height is the image height plus padding above and below: 32 + 5 * 2 = 42.
            base.ItemHeight = ImageSize.Height + Padding * 2;
            // Column widths depend on the control width, so the whole control must repaint when it
            // resizes.
            ResizeRedraw = true;

            defaultBackColor = Color.Black;
            defaultSelectionColor = Color.FromArgb(32, 95, 121);
            defaultClassFont = new Font("Courier New", 9, FontStyle.Italic);
            defaultTitleFont = new Font("Courier New", 14, FontStyle.Bold);

            BackColor = defaultBackColor;
            selectionColor = defaultSelectionColor;
            classFont = defaultClassFont;
            titleFont = defaultTitleFont;
            classBrush = new SolidBrush(Color.FromArgb(40, 150, 255));
            titleBrush = new SolidBrush(Color.FromArgb(192, 223, 252));
            penD = new Pen(SystemColors.ControlDark);
            penL = new Pen(Color.White);

            textFormat = new StringFormat(StringFormatFlags.NoWrap);
            textFormat.LineAlignment = StringAlignment.Center;
            textFormat.Trimming = StringTrimming.EllipsisCharacter;
            // Fixes the class-line height at construction; the title area below it gets whatever
            // remains of the 32 px image height.
            classHeight = (int)classFont.GetHeight();

            HandleResize();
        }

        private void HandleResize() {
            // Each row is 5+32+5+w+10+32+5+w+5 = 94 + 2w wide, so w = (width - 94) / 2; for a 400
            // px client, w = 153. Clamped to 0 so narrow controls don't produce negative widths.
            int cx = (ClientSize.Width - (ImageSize.Width * 2 + 30)) / 2;
            textWidth = Math.Max(cx, 0);
        }

        /// <summary>
        /// Reallocates the off-screen bitmap only when the item size changes, so the same bitmap
        /// and Graphics are reused across draws.
        /// </summary>
        private void EnsureBuffer(Int32 Width, Int32 Height) {
            if(buffer == null || buffer.Width != Width || buffer.Height != Height) {
                // The Graphics is disposed before the bitmap it draws into.
                if(buffer != null) { graphics.Dispose(); buffer.Dispose(); }
                buffer = new Bitmap(Width, Height);
                graphics = Graphics.FromImage(buffer);
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e) {
            // Drawing can be requested for an index outside the item range, such as -1 when the
            // list is empty; such calls paint nothing.
            if(e.Index >= Items.Count || e.Index < 0) return;
            EnsureBuffer(e.Bounds.Width, e.Bounds.Height);

            // Items of any other type are skipped and leave their row unpainted.
            if(!(Items[e.Index] is ElementEntry)) return;
            ElementEntry entry = (ElementEntry)Items[e.Index];

            bool selected = ((e.State & DrawItemState.Selected) == DrawItemState.Selected);
            // Selected rows are filled with SelectionColor, others with BackColor; the clear also
            // wipes the previous item from the shared buffer.
            graphics.Clear(selected ? selectionColor : BackColor);

            // Coordinates are relative to the buffer, not to e.Bounds. With a width of 400 (w =
            // 153), the left image starts at x 5 and the left text at x 42.
            Rectangle imgRectL = new Rectangle(Padding, Padding, ImageSize.Width, ImageSize.Height);
            Rectangle classRectL = new Rectangle(imgRectL.Right + Padding, imgRectL.Top, textWidth, classHeight);
            // Title sits under the class line and takes the rest of the image height: 32 -
            // (classHeight + 5).
            Rectangle txtRectL = new Rectangle(classRectL.X, classRectL.Bottom + Padding, textWidth, ImageSize.Height - (classHeight + Padding));

            // The right column starts 10 px after the left text; with w = 153 that puts its image
            // at x 205 and its text at x 242.
            Rectangle imgRectR = new Rectangle(classRectL.Right + Padding * 2, imgRectL.Top, ImageSize.Width, ImageSize.Height);
            Rectangle classRectR = new Rectangle(imgRectR.Right + Padding, imgRectR.Top, textWidth, classHeight);
            Rectangle txtRectR = new Rectangle(classRectR.X, classRectR.Bottom + Padding, textWidth, txtRectL.Height);

            graphics.DrawImage(entry.Original.Image, imgRectL);
            graphics.DrawImage(entry.Current.Image, imgRectR);

            graphics.DrawString(entry.Original.Class.ToString(), classFont, classBrush, classRectL, textFormat);
            graphics.DrawString(entry.Current.Class.ToString(), classFont, classBrush, classRectR, textFormat);
            graphics.DrawString(entry.Original.Title, titleFont, titleBrush, txtRectL, textFormat);
            graphics.DrawString(entry.Current.Title, titleFont, titleBrush, txtRectR, textFormat);

            // The divider falls halfway in the 10 px gap: 195 + 5 = 200 in the 400 px example. A
            // dark line with a white line beside it gives a groove look.
            int midX = txtRectL.Right + Padding;
            graphics.DrawLine(penD, midX, 0, midX, e.Bounds.Height);
            graphics.DrawLine(penL, midX - 1, 0, midX - 1, e.Bounds.Height);

            // Same dark-and-white groove along the bottom edge separates consecutive rows.
            graphics.DrawLine(penD, 0, e.Bounds.Height - 1, e.Bounds.Width, e.Bounds.Height - 1);
            graphics.DrawLine(penL, 0, e.Bounds.Height - 2, e.Bounds.Width, e.Bounds.Height - 2);

            // Copies the finished row to the screen in one step at the item's position.
            e.Graphics.DrawImage(buffer, e.Bounds);
        }

        protected override void Dispose(bool disposing) {
            if(disposing) {
                if(buffer != null) { graphics.Dispose(); buffer.Dispose(); }
                // Only the default fonts created here are disposed; brushes, pens and the format
                // belong to this control.
                defaultClassFont.Dispose(); defaultTitleFont.Dispose();
                classBrush.Dispose(); titleBrush.Dispose(); penD.Dispose(); penL.Dispose(); textFormat.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnSizeChanged(EventArgs e) {
            HandleResize(); base.OnSizeChanged(e);
        }

        #region Overridden properties and methods
        /// <summary>
        /// Reports a custom back color only when it differs from the black default.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeBackColor { get { return BackColor != defaultBackColor; } }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override void ResetBackColor() { BackColor = defaultBackColor; }

        public override Color BackColor {
            get { return base.BackColor; }
            set {
                // Skipping equal values avoids needless repaints.
                if(value == BackColor) return;
                base.BackColor = value;
                base.Invalidate();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public bool ShouldSerializeSelectionColor { get { return SelectionColor != defaultSelectionColor; } }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetSelectionColor() { SelectionColor = defaultSelectionColor; }

        public Color SelectionColor {
            get { return selectionColor; }
            set {
                if(value == selectionColor) return;
                selectionColor = value;
                base.Invalidate();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public bool ShouldSerializeDrawMode { get { return false; } }

        /// <summary>
        /// The setter ignores every assignment, so OnDrawItem's fixed layout always applies.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override DrawMode DrawMode {
            get { return base.DrawMode; }
            set { }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public bool ShouldSerializeItemHeight { get { return false; } }

        /// <summary>
        /// Ignored setter keeps rows at the 42 px height the layout assumes.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override int ItemHeight {
            get { return base.ItemHeight; }
            set { }
        }
        #endregion

        #region Custom Properties
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public bool ShouldSerializeClassFont { get { return classFont != defaultClassFont; } }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetClassFont() { ClassFont = defaultClassFont; }

        public Font ClassFont {
            get { return classFont; }
            set {
                // The equality check runs first, so null is rejected whenever it differs from the
                // current font.
                if(value == classFont) return;

                if(value == null) throw new ArgumentNullException();
                classFont = value;
                base.Invalidate();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public bool ShouldSerializeTitleFont { get { return titleFont != defaultTitleFont; } }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetTitleFont() { TitleFont = defaultTitleFont; }

        public Font TitleFont {
            get { return titleFont; }
            set {
                // Same rule as ClassFont: an unchanged value returns early, and null throws.
                if(value == titleFont) return;

                if(value == null) throw new ArgumentNullException();
                titleFont = value;
                base.Invalidate();
            }
        }
        #endregion
    }
}
