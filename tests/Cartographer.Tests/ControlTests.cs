/*
 * Checks the owner-drawn element list and the picture button by rendering them into bitmaps and
 * reading pixels back. A nested subclass exposes the button's protected mouse and paint handlers,
 * so a test can step it through enter, down and up and then paint it. The list's protected draw
 * handler is reached through Ui.Call instead. Solid supplies one-colour pictures whose centre
 * pixel shows which picture was drawn, and HasBlue looks for blue-dominated drawing in a region.
 * Each test starts from the shipped catalogue that the WithCatalogue base class loads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;
using ButtonState = Cartographer.ButtonState;

namespace Cartographer.Tests
{
    public class ControlTests : WithCatalogue
    {
        /// <summary>
        /// Makes a 32 by 32 picture of one colour, the size the button test expects the button to
        /// take on.
        /// </summary>
        private static Bitmap Solid(Color color)
        {
            var bitmap = new Bitmap(32, 32);
            using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(color);
            return bitmap;
        }

        /// <summary>
        /// Reports whether any pixel in the area is strongly blue, meaning blue above 120 and more
        /// than 60 above red. Pure blue (0,0,255) matches and gray (128,128,128) does not.
        /// </summary>
        private static bool HasBlue(Bitmap bitmap, Rectangle area)
        {
            for (int x = area.Left; x < area.Right; x++)
                for (int y = area.Top; y < area.Bottom; y++)
                    if (bitmap.GetPixel(x, y) is Color c && c.B > 120 && c.B > c.R + 60) return true;
            return false;
        }

        private sealed class Button : ImageButton
        {
            /// <summary>
            /// Enter and Leave take plain EventArgs and the other steps take a left-button press at
            /// (40,40). The cast to object only gives the conditional a single type, because
            /// Ui.Call finds the handler by each argument's runtime type.
            /// </summary>
            public void Mouse(string step) => Ui.Call(this, "OnMouse" + step, step == "Enter" || step == "Leave" ? EventArgs.Empty : (object)new MouseEventArgs(MouseButtons.Left, 1, 40, 40, 0));

            public Bitmap Painted()
            {
                // Paints into a fresh bitmap the size of the button, so each call shows only the
                // current state.
                var bitmap = new Bitmap(Width, Height);
                using (Graphics g = Graphics.FromImage(bitmap)) OnPaint(new PaintEventArgs(g, ClientRectangle));
                return bitmap;
            }
        }

        [Fact]
        public void ElementListDrawsOriginalLeftAndCurrentRightWith32PixelPictures()
        {
            Map map = MapKeys.Maps[1];
            // The current element differs from the original, so each side of the row has different
            // text to find.
            var entry = new ElementEntry(map.Elements[0]) { Current = map.Elements[4] };
            using (var list = new ElementList { Size = new Size(400, 200) })
            using (var row = new Bitmap(400, list.ItemHeight))
            using (Graphics g = Graphics.FromImage(row))
            {
                list.Items.Add(entry);
                Assert.Equal((DrawMode.OwnerDrawFixed, 42), (list.DrawMode, list.ItemHeight));
                Ui.Call(list, "OnDrawItem", new DrawItemEventArgs(g, list.Font, new Rectangle(0, 0, 400, 42), 0, DrawItemState.None));
                // Width of each text column under the layout this test assumes. With a client
                // width of 394, text is 150, the right column is checked from x 239 and the
                // divider pixel is read at x 197.
                int text = (list.ClientSize.Width - 94) / 2;
                Assert.True(HasBlue(row, new Rectangle(42, 5, text, 12)), "original class on the left");
                Assert.True(HasBlue(row, new Rectangle(text + 89, 5, text, 12)), "current class on the right");
                // The picture area must not be drawn over by blue text.
                Assert.False(HasBlue(row, new Rectangle(5, 5, 32, 32)), "the picture keeps its 32 pixels");
                Assert.Equal(SystemColors.ControlDark.ToArgb(), row.GetPixel(text + 47, 20).ToArgb());
            }
        }

        [Fact]
        public void ImageButtonShowsThePictureOfItsMouseStateAndClicksOnlyWhenEnabled()
        {
            using (var button = new Button { NormalImage = Solid(Color.Red), OverImage = Solid(Color.Lime), PressedImage = Solid(Color.Blue), DisabledImage = Solid(Color.Gray) })
            {
                // The button takes the size of its pictures without being given one.
                Assert.Equal(new Size(32, 32), button.Size);
                Assert.Equal(Color.Red.ToArgb(), button.Painted().GetPixel(16, 16).ToArgb());
                button.Mouse("Enter");
                Assert.Equal(Color.Lime.ToArgb(), button.Painted().GetPixel(16, 16).ToArgb());
                button.Mouse("Down");
                Assert.Equal(ButtonState.Pressed, button.ButtonState);
                Assert.Equal(Color.Blue.ToArgb(), button.Painted().GetPixel(16, 16).ToArgb());
                button.Mouse("Up");
                Assert.Equal(ButtonState.Normal, button.ButtonState);

                int clicks = 0;
                button.Click += (s, e) => clicks++;
                // Of the two clicks, only the one made while enabled may reach the handler.
                button.PerformClick();
                button.Enabled = false;
                button.PerformClick();
                Assert.Equal(1, clicks);
                Assert.Equal(Color.Gray.ToArgb(), button.Painted().GetPixel(16, 16).ToArgb());
            }
        }

        [Fact]
        public void ImageButtonMovesItsCentredCaptionByTextOffsetOnlyWhilePressed()
        {
            using (var button = new Button { Text = "W", ForeColor = Color.Black, Size = new Size(40, 40) })
            {
                Func<Rectangle> caption = () =>
                {
                    Bitmap b = button.Painted();
                    int left = 40, top = 40;
                    for (int x = 0; x < 40; x++) for (int y = 0; y < 40; y++)
                        if (b.GetPixel(x, y).ToArgb() == Color.Black.ToArgb()) { left = Math.Min(left, x); top = Math.Min(top, y); }
                    return new Rectangle(left, top, 0, 0);
                };
                button.TextOffset = new Size(3, 2);
                Rectangle normal = caption();
                button.Mouse("Down");
                Rectangle pressed = caption();
                Assert.Equal(new Point(normal.X + 3, normal.Y + 2), pressed.Location);
                // A one-letter caption centred in 40 pixels should start near the middle.
                Assert.InRange(normal.X, 10, 20);
            }
        }
    }
}
