/*
 * Checks the drawing helpers: SquareImageList's frame, two-colour and hatched square pictures,
 * each shape's Render onto a bitmap, and the drag sequence by which a DrawOnMouseEvents shape
 * builds its rectangle and calls DrawFinished. Results are judged by counting pixels of a given
 * colour, so the checks hold whatever exact strokes a shape draws. Mouse events go straight to
 * DownEvent, MoveEvent and UpEvent with a null sender.
 */
using System.Drawing;
using System.Windows.Forms;
using Lanrovik.Control.Chessboard;
using Lanrovik.Imaging.Draw;
using Xunit;

namespace Tests
{
    public class DrawingTests
    {
        /// <summary>
        /// Paints one ImageList entry over white, so any transparent part reads as white.
        /// </summary>
        static Bitmap Image(ImageList list, int index)
        {
            Bitmap bitmap = new Bitmap(list.ImageSize.Width, list.ImageSize.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                list.Draw(g, 0, 0, index);
            }
            return bitmap;
        }

        [Fact]
        public void SquareImageListMakesItsThreeKindsOfImages()
        {
            Size size = new Size(20, 20);
            // The float is the frame width: x = 2 lies inside the 4 pixel red edge, while the
            // centre stays transparent.
            using (SquareImageList frame = new SquareImageList(Color.Red, size, 4f))
            {
                Assert.Single(frame.SquareImages.Images);
                Bitmap image = Image(frame.SquareImages, 0);
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(2, 10).ToArgb());
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(10, 10).ToArgb());    // magenta is transparent
            }
            using (SquareImageList squares = new SquareImageList(Color.Yellow, Color.Blue, size))
            {
                Assert.Equal(2, squares.SquareImages.Images.Count);
                Assert.Equal(Color.Yellow.ToArgb(), Image(squares.SquareImages, 0).GetPixel(10, 10).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), Image(squares.SquareImages, 1).GetPixel(10, 10).ToArgb());
            }
            // A colour, the size, then a second colour give a plain image and a hatched one that
            // mixes both colours; the hatch is only checked to hold some pixels of each.
            using (SquareImageList hatched = new SquareImageList(Color.Yellow, size, Color.Blue))
            {
                Bitmap plain = Image(hatched.SquareImages, 0), hatch = Image(hatched.SquareImages, 1);
                int blue = 0, yellow = 0;
                for (int x = 0; x < 20; x++)
                    for (int y = 0; y < 20; y++)
                    {
                        Assert.Equal(Color.Yellow.ToArgb(), plain.GetPixel(x, y).ToArgb());
                        if (hatch.GetPixel(x, y).ToArgb() == Color.Blue.ToArgb()) blue++;
                        if (hatch.GetPixel(x, y).ToArgb() == Color.Yellow.ToArgb()) yellow++;
                    }
                Assert.True(blue > 0 && yellow > 0);
            }
        }

        [Fact]
        public void ShapesDrawOnAGraphics()
        {
            Control control = new Control();
            DrawOnMouseEvents[] shapes = {
                new DrawSquare(control, Color.Red, 2), new DrawCircle(control, Color.Red, 2),
                new DrawXmarks(control, Color.Red, 2), new DrawLine(control, Color.Red, 2),
                new DrawArrow(control, Color.Red, 2) };
            foreach (DrawOnMouseEvents shape in shapes)
            {
                shape.Square = new Rectangle(10, 10, 40, 40);
                using (Bitmap bitmap = new Bitmap(60, 60))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        g.Clear(Color.White);
                        shape.Render(g);
                    }
                    int red = 0;
                    for (int x = 0; x < 60; x++)
                        for (int y = 0; y < 60; y++)
                            if (bitmap.GetPixel(x, y).ToArgb() == Color.Red.ToArgb()) red++;
                    // More than 20 red pixels counts as drawn, and the type name in the message
                    // tells which shape failed.
                    Assert.True(red > 20, shape.GetType().Name);
                }
                shape.Dispose();
                // Dispose is expected to release the pen and leave Pen null.
                Assert.Null(shape.Pen);
            }
        }

        /// <summary>
        /// Records the rectangle at the moment DrawFinished runs, before the base drawing.
        /// </summary>
        class RecordedSquare : DrawSquare
        {
            public Rectangle Finished;
            public RecordedSquare(Control control) : base(control) { }
            public override void DrawFinished(Graphics g) { Finished = Square; base.DrawFinished(g); }
        }

        [Fact]
        public void MouseDragEndsInDrawFinishedOverTheDraggedRectangle()
        {
            using (Form form = new Form())
            {
                form.Show();
                RecordedSquare square = new RecordedSquare(form);
                // A release with no press before it must not finish a drawing.
                square.UpEvent(null, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));   // no drag yet
                Assert.Equal(Rectangle.Empty, square.Finished);
                square.DownEvent(null, new MouseEventArgs(MouseButtons.Left, 1, 10, 20, 0));
                Assert.True(square.IsDragging);
                square.MoveEvent(null, new MouseEventArgs(MouseButtons.Left, 0, 30, 40, 0));
                square.MoveEvent(null, new MouseEventArgs(MouseButtons.Left, 0, 50, 70, 0));
                square.UpEvent(null, new MouseEventArgs(MouseButtons.Left, 1, 50, 70, 0));
                Assert.False(square.IsDragging);
                // The box runs from the press at (10, 20) to the release at (50, 70), giving width
                // 40 and height 50; the earlier move to (30, 40) does not change it.
                Assert.Equal(new Rectangle(10, 20, 40, 50), square.Finished);

                // Drags up or left give the same box, which is hit, drawn, and handed to the
                // balloon's settings.
                DrawBalloon balloon = new DrawBalloon(form);
                balloon.Settings = new GraphicSettings { Radius = 5, PenWidth = 1, BackColor = Color.Yellow };
                DrawOnMouseEvents[] shapes = { square, new DrawCircle(form), balloon };
                foreach (DrawOnMouseEvents shape in shapes)
                {
                    // A press at the bottom left and a release at the top right give the same box,
                    // with its top left at (10, 20).
                    shape.DownEvent(null, new MouseEventArgs(MouseButtons.Left, 1, 10, 70, 0));
                    shape.MoveEvent(null, new MouseEventArgs(MouseButtons.Left, 0, 50, 20, 0));
                    shape.UpEvent(null, new MouseEventArgs(MouseButtons.Left, 1, 50, 20, 0));
                    Assert.Equal(new Rectangle(10, 20, 40, 50), shape.Square);
                    using (Bitmap bitmap = new Bitmap(60, 80))
                    {
                        using (Graphics g = Graphics.FromImage(bitmap))
                        {
                            g.Clear(Color.White);
                            shape.Render(g);
                        }
                        int drawn = 0;
                        for (int x = 0; x < 60; x++)
                            for (int y = 0; y < 80; y++)
                                if (bitmap.GetPixel(x, y).ToArgb() != Color.White.ToArgb()) drawn++;
                        // Any non-white pixel counts, since these shapes are built without a given
                        // colour.
                        Assert.True(drawn > 20, shape.GetType().Name);
                    }
                }
                // (30, 40) lies inside the box, so the square reports a hit.
                Assert.True(square.HitTest(new Point(30, 40)));
                // The balloon's settings take the position and size of the dragged box.
                Assert.Equal(new Rectangle(10, 20, 40, 50), new Rectangle(balloon.Settings.X, balloon.Settings.Y, balloon.Settings.Width, balloon.Settings.Height));
            }
        }
    }
}
