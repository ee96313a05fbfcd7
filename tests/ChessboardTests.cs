/*
 * Drives a ChessSurface through its public properties and its layers' mouse handlers, then checks
 * each result both as FEN text and as pixels of the rendered board image. Board builds each
 * surface with one solid-coloured 50 pixel picture per piece. Pixel samples the centre of a square
 * found by NotationSquare, so it can tell which piece, or which square colour, is drawn there.
 * Drag and Click send synthetic mouse events straight to a layer's DownEvent, MoveEvent and
 * UpEvent with a null sender. Shows scans a whole square for a colour, for drawings that may not
 * cover the centre.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Lanrovik.Control.Chessboard;
using Lanrovik.Validation;
using Xunit;
using static Lanrovik.General.Chess;

namespace Tests
{
    /// <summary>
    /// A 416 pixel board: an 8 pixel frame and 50 pixel squares. Each piece picture is one plain
    /// colour, so a pixel tells which piece stands on a square.
    /// </summary>
    public class ChessboardTests
    {
        /// <summary>
        /// The standard start position with castling rights, no en passant square, halfmove 0 and
        /// fullmove 1; the surface must report exactly this after NewPosition.
        /// </summary>
        const string Start = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";

        /// <summary>
        /// Green is fixed at 0 and blue at 255, while red is 20 times the enum value, so pieces
        /// with different values get different colours; Color.FromArgb throws if that product
        /// passes 255.
        /// </summary>
        static Color PieceColor(Pieces piece)
        {
            return Color.FromArgb(255, 20 * (int)piece, 0, 255);
        }

        /// <summary>
        /// With validation the surface reports full FEN with the side to move and the counters;
        /// without it only the drawn placement changes, as MovesPiecesWithTheMouse checks.
        /// </summary>
        static ChessSurface Board(bool validation)
        {
            ChessSurface surface = new ChessSurface(new Rectangle(0, 0, 416, 416), Color.White);
            surface.Control = new Control();
            ImageList images = new ImageList();
            // A 32-bit list keeps the colours without reducing them to a palette, and the exact
            // colour comparisons rely on that.
            images.ColorDepth = ColorDepth.Depth32Bit;
            images.ImageSize = new Size(50, 50);
            // One picture per piece, added in enum order from WhiteKing to BlackPawn, so a
            // picture's index follows the piece's place in that range.
            for (Pieces piece = Pieces.WhiteKing; piece <= Pieces.BlackPawn; piece++)
            {
                Bitmap bitmap = new Bitmap(50, 50);
                using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(PieceColor(piece));
                images.Images.Add(bitmap);
            }
            surface.ChessImages = images;
            if (validation)
                surface.Validation = new StandardValidation();
            // Sets the start position that every test begins from.
            surface.NewPosition();
            return surface;
        }

        static Point Center(ChessSurface surface, string square)
        {
            // On the 416 pixel board a1 is (8, 358, 50, 50), so its centre is (33, 383).
            Rectangle r = surface.NotationSquare(square);
            return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        static Color Pixel(ChessSurface surface, string square)
        {
            Point p = Center(surface, square);
            // The image from ChessImage is disposed as soon as the one pixel has been read.
            using (Bitmap image = surface.ChessImage()) return image.GetPixel(p.X, p.Y);
        }

        static void Drag(ChessSurface surface, string from, string to, MouseButtons button = MouseButtons.Left)
        {
            Point a = Center(surface, from), b = Center(surface, to);
            // A press, one move to the midpoint, then a release: the sequence a user's drag
            // produces.
            surface.PieceLayer.DownEvent(null, new MouseEventArgs(button, 1, a.X, a.Y, 0));
            surface.PieceLayer.MoveEvent(null, new MouseEventArgs(button, 0, (a.X + b.X) / 2, (a.Y + b.Y) / 2, 0));
            surface.PieceLayer.UpEvent(null, new MouseEventArgs(button, 1, b.X, b.Y, 0));
        }

        static void Click(DrawingLayer layer, ChessSurface surface, Keys key, string square)
        {
            Point p = Center(surface, square);
            // The key is set before the press so that the click draws the shape for that key.
            layer.CurrentKey = key;
            layer.DownEvent(null, new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            layer.UpEvent(null, new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
        }

        static bool Shows(Bitmap image, Rectangle area, Color color)
        {
            for (int x = area.Left; x < area.Right; x++)
                for (int y = area.Top; y < area.Bottom; y++)
                    if (image.GetPixel(x, y).ToArgb() == color.ToArgb()) return true;
            return false;
        }

        [Fact]
        public void SetsAndGetsThePosition()
        {
            ChessSurface surface = Board(true);
            // With validation FenNotation is the full FEN, while ImageFenNotation holds only the
            // placement field of what is drawn.
            Assert.Equal(Start, surface.FenNotation);
            Assert.Equal("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR", surface.ImageFenNotation);
            Assert.Equal(PieceColor(Pieces.WhiteQueen), Pixel(surface, "d1"));
            Assert.Equal(PieceColor(Pieces.BlackKnight), Pixel(surface, "g8"));

            surface.FenNotation = "4k3/8/8/8/8/8/8/4K2R w K - 3 40";
            Assert.Equal("4k3/8/8/8/8/8/8/4K2R w K - 3 40", surface.FenNotation);
            Assert.Equal("4k3/8/8/8/8/8/8/4K2R", surface.ImageFenNotation);
            // c1 is now empty and is a dark square, so its centre shows BlackColor.
            Assert.Equal(surface.BlackColor, Pixel(surface, "c1"));
            // FilterNotation makes FenNotation return only the placement field; ImageNotation
            // brings the full form back for the rest of the test.
            surface.FenFormat = "FilterNotation";
            Assert.Equal("FilterNotation", surface.FenFormat);
            Assert.Equal("4k3/8/8/8/8/8/8/4K2R", surface.FenNotation);
            surface.FenFormat = "ImageNotation";

            surface.ClearPosition();
            Assert.Equal("8/8/8/8/8/8/8/8 w - - 0 1", surface.FenNotation);
            Assert.Equal("8/8/8/8/8/8/8/8", surface.ImageFenNotation);

            // A new validation takes the old one's place.
            StandardValidation old = (StandardValidation)surface.Validation;
            // After the swap NewPosition reaches only the new validation, so the old one still
            // holds the empty board set by ClearPosition.
            surface.Validation = new StandardValidation();
            surface.NewPosition();
            Assert.Equal("8/8/8/8/8/8/8/8 w - - 0 1", old.FenNotation);
        }

        [Fact]
        public void MovesPiecesWithTheMouse()
        {
            ChessSurface surface = Board(true);
            Drag(surface, "e2", "e4");
            Assert.Equal("rnbqkbnr/pppppppp/8/8/4P3/8/PPPP1PPP/RNBQKBNR b KQkq - 0 1", surface.FenNotation);
            Assert.Equal("rnbqkbnr/pppppppp/8/8/4P3/8/PPPP1PPP/RNBQKBNR", surface.ImageFenNotation);
            Assert.Equal(PieceColor(Pieces.WhitePawn), Pixel(surface, "e4"));
            Assert.Equal(surface.WhiteColor, Pixel(surface, "e2"));

            // Each of these four drags must leave the board as it was: an illegal pawn move, the
            // right button, a move for black while the engine plays black, and a drag with piece
            // dragging off, checked at the assert after it.
            Drag(surface, "e7", "e3");                                   // illegal: nothing moves
            Drag(surface, "g8", "f6", MouseButtons.Right);               // not the left button
            surface.MoveInput = MoveGeneration.WhiteGUIvsBlackENG;       // the engine moves black
            Drag(surface, "g8", "f6");
            surface.MoveInput = MoveGeneration.WhiteGUIvsBlackGUI;
            surface.IsShowPieceDragging = false;
            Drag(surface, "g8", "f6");
            Assert.Equal("rnbqkbnr/pppppppp/8/8/4P3/8/PPPP1PPP/RNBQKBNR", surface.ImageFenNotation);
            surface.IsShowPieceDragging = true;
            Drag(surface, "g8", "f6");
            // The legal knight move gives the turn to white, raises the halfmove clock to 1 and
            // the fullmove number to 2.
            Assert.Equal("rnbqkb1r/pppppppp/5n2/8/4P3/8/PPPP1PPP/RNBQKBNR w KQkq - 1 2", surface.FenNotation);

            // Editing, or a board without validation, moves the pictures directly.
            surface.IsEditting = true;
            Drag(surface, "a1", "a5");
            // The rook picture reaches a5, but FenNotation still holds the last legal position, so
            // editing changes only the drawn pieces.
            Assert.Equal("rnbqkb1r/pppppppp/5n2/R7/4P3/8/PPPP1PPP/1NBQKBNR", surface.ImageFenNotation);
            Assert.Equal("rnbqkb1r/pppppppp/5n2/8/4P3/8/PPPP1PPP/RNBQKBNR w KQkq - 1 2", surface.FenNotation);
            ChessSurface plain = Board(false);
            Drag(plain, "d8", "d3");
            Assert.Equal("rnb1kbnr/pppppppp/8/8/8/3q4/PPPPPPPP/RNBQKBNR", plain.ImageFenNotation);
            // Without validation there is no FEN to report, only the drawn placement.
            Assert.Equal("", plain.FenNotation);
        }

        [Fact]
        public void FlipsAndLaysTheBoardOutAgain()
        {
            ChessSurface surface = Board(true);
            // Frame 8 and squares 50, so a1 starts 8 pixels in and 8 + 7 * 50 = 358 down; h8
            // mirrors it at the top right.
            Assert.Equal(new Rectangle(8, 358, 50, 50), surface.NotationSquare("a1"));
            Assert.Equal(new Rectangle(358, 8, 50, 50), surface.NotationSquare("h8"));
            // Flipping moves a1 to the top right, and the white rook's picture moves with it.
            surface.IsFlipped = true;
            Assert.Equal(new Rectangle(358, 8, 50, 50), surface.NotationSquare("a1"));
            Assert.Equal(PieceColor(Pieces.WhiteRook), Pixel(surface, "a1"));
            surface.IsFlipped = false;

            // A non-square area is cut to its smaller side, 216; squares are then (216 - 2 * 8) /
            // 8 = 25, so a1 sits at 8 + 7 * 25 = 183.
            surface.Square = new Rectangle(0, 0, 216, 300);
            Assert.Equal(new Rectangle(0, 0, 216, 216), surface.Square);
            Assert.Equal(new Rectangle(8, 183, 25, 25), surface.NotationSquare("a1"));
            using (Bitmap image = surface.ChessImage()) Assert.Equal(new Size(216, 216), image.Size);
            // A 20 pixel frame leaves 176 pixels, 22 per square, so a1 sits at 20 + 7 * 22 = 174;
            // the pieces are still drawn, here the black king on e8.
            surface.BoarderWidth = 20;
            Assert.Equal(new Rectangle(20, 174, 22, 22), surface.NotationSquare("a1"));
            Assert.Equal(PieceColor(Pieces.BlackKing), Pixel(surface, "e8"));
            // A name that is not a square gives an empty rectangle.
            Assert.Equal(new Rectangle(0, 0, 0, 0), surface.NotationSquare("z9"));
        }

        [Fact]
        public void ColoursTheFrameAndTheSquares()
        {
            ChessSurface surface = Board(true);
            surface.ColorBoarder(Color.Red);
            Assert.Equal(Color.Red, surface.BoarderColor);
            using (Bitmap image = surface.ChessImage())
            {
                // (3, 200) lies in the left frame, which ends at 8; (412, 412) lies beyond 408,
                // where the squares end in the bottom right.
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(3, 200).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(412, 412).ToArgb());
            }
            // At 500 pixels the squares are 60 wide and end at 488, where the frame begins.
            surface.Square = new Rectangle(0, 0, 500, 500);
            using (Bitmap image = surface.ChessImage())
            {
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(490, 250).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(250, 490).ToArgb());
            }

            // d4 is a dark square and e4 a light one, so ColorSquares takes the light colour first
            // and the dark one second.
            surface.ColorSquares(Color.Yellow, Color.Blue);
            Assert.Equal(Color.Yellow, surface.WhiteColor);
            Assert.Equal(Color.Blue.ToArgb(), Pixel(surface, "d4").ToArgb());
            Assert.Equal(Color.Yellow.ToArgb(), Pixel(surface, "e4").ToArgb());

            Bitmap light = new Bitmap(8, 8), dark = new Bitmap(8, 8);
            using (Graphics g = Graphics.FromImage(light)) g.Clear(Color.Lime);
            using (Graphics g = Graphics.FromImage(dark)) g.Clear(Color.Black);
            // Bitmaps used as textures replace the plain colours on the same squares.
            surface.ColorSquares(light, dark);
            Assert.Equal(Color.Black.ToArgb(), Pixel(surface, "d4").ToArgb());
            Assert.Equal(Color.Lime.ToArgb(), Pixel(surface, "e4").ToArgb());

            surface.ColorSquares(Color.Yellow, Color.Blue);
            surface.AttacksColor = Color.Red;
            // The bits from Attacks(true) mark the squares to recolour; in the start position d3
            // and e3 are among them and e4 is not.
            BitArray attacks = surface.Validation.Attacks(true);
            surface.AlternateColorSquares(attacks, surface.AttacksColor);
            // The surface keeps the very BitArray it was given, not a copy, as LastHighlights.
            Assert.Same(attacks, surface.LastHighlights);
            using (Bitmap image = surface.ChessImage())
            {
                // The whole square is scanned rather than its centre, so the check does not depend
                // on where inside the square the attack colour is drawn.
                Assert.True(Shows(image, surface.NotationSquare("e3"), Color.Red));
                Assert.True(Shows(image, surface.NotationSquare("d3"), Color.Red));
                Assert.False(Shows(image, surface.NotationSquare("e4"), Color.Red));
            }
        }

        [Fact]
        public void DrawsOnTheDrawingLayers()
        {
            ChessSurface surface = Board(true);
            // The drawing settings and shape calls below go to the top drawing layer while it is
            // the active one.
            surface.ActiveLayer = Layers.DrawTop;
            surface.DefaultDrawingColor = Color.Red;
            surface.DefaultPenWidth = 3;
            Assert.Equal(Color.Red, surface.TopDrawingLayer.PenColor);
            Assert.Equal(3, surface.DefaultPenWidth);
            surface.Highlight(Color.Red, 4, "e4");
            surface.Arrow(Color.Blue, 3, "e2", "e4");
            surface.Circle(Color.Lime, 2, "d5");
            surface.Xmarks(Color.Yellow, 2, "c6");
            // Items are separated by slashes and read kind, squares, colour name, pen width: h
            // highlight, a arrow from one square to another, c circle, x x-mark.
            string notation = "h:e4:Red:4/a:e2:e4:Blue:3/c:d5:Lime:2/x:c6:Yellow:2";
            Assert.Equal(notation, surface.LayerNotation);
            using (Bitmap image = surface.ChessImage())
                Assert.True(Shows(image, surface.NotationSquare("e4"), Color.Red));
            // With layers disabled the red highlight is no longer drawn, though the layer still
            // holds its drawings.
            surface.IsLayerEnabled = false;
            using (Bitmap image = surface.ChessImage())
                Assert.False(Shows(image, surface.NotationSquare("e4"), Color.Red));
            surface.IsLayerEnabled = true;

            // A transparent highlight on a square that is already highlighted removes that
            // highlight instead of adding one.
            surface.Highlight(Color.Transparent, 4, "e4");
            Assert.Equal("a:e2:e4:Blue:3/c:d5:Lime:2/x:c6:Yellow:2", surface.LayerNotation);
            surface.ClearLayer();
            Assert.Equal("", surface.LayerNotation);
            // Setting LayerNotation rebuilds the same four drawings from the text.
            surface.LayerNotation = notation;
            Assert.Equal(notation, surface.LayerNotation);
            surface.Balloon("Good move", 6, new Rectangle(100, 100, 100, 50));
            // The four drawings from the notation plus the balloon.
            Assert.Equal(5, surface.TopDrawingLayer.Count);

            // The mid layer keeps its own drawings; the surface takes balloons of its own.
            surface.ActiveLayer = Layers.DrawMid;
            Assert.Equal("", surface.LayerNotation);
            surface.Highlight(Color.Red, 2, "a1");
            Assert.Equal("h:a1:Red:2", surface.MidDrawingLayer.ToString());
            surface.ActiveLayer = Layers.Surface;
            // On the surface layer DefaultDrawingColor reads Transparent.
            Assert.Equal(Color.Transparent, surface.DefaultDrawingColor);
            surface.Balloon("Hello", 3, new Rectangle(20, 20, 100, 50));
            // surface.Count rises to 6 with the balloon, and ClearLayer on the surface layer
            // removes only that balloon, leaving 5.
            Assert.Equal(6, surface.Count);
            Color balloon;
            // (78, 53) lies inside the balloon's rectangle from (20, 20) to (120, 70), so that
            // pixel must change once the balloon is cleared.
            using (Bitmap image = surface.ChessImage()) balloon = image.GetPixel(78, 53);
            surface.ClearLayer();
            Assert.Equal(5, surface.Count);
            using (Bitmap image = surface.ChessImage()) Assert.NotEqual(balloon, image.GetPixel(78, 53));

            // The mouse keys: A arrow, C circle, H highlight, X x-mark, Z clear.
            DrawingLayer top = surface.TopDrawingLayer;
            top.Clear();
            Click(top, surface, Keys.H, "a1");
            Click(top, surface, Keys.C, "b2");
            Click(top, surface, Keys.X, "c3");
            Point from = Center(surface, "d4"), to = Center(surface, "f6");
            top.CurrentKey = Keys.A;
            // An arrow is drawn by pressing on its first square and releasing on its second, with
            // no move event between them.
            top.DownEvent(null, new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
            top.UpEvent(null, new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
            // Each click uses the pen set earlier on the surface: red, width 3.
            Assert.Equal("h:a1:Red:3/c:b2:Red:3/x:c3:Red:3/a:d4:f6:Red:3", top.ToString());
            // Z on any square clears the whole layer.
            Click(top, surface, Keys.Z, "h8");
            Assert.Equal("", top.ToString());
        }

        [Fact]
        public void HidesAndShowsPiecesByKindAndRegion()
        {
            ChessSurface surface = Board(true);
            // Each Hide call replaces the one before: hiding non-pawns in the west brings the
            // pawns back. North covers black's pawns on rank 7 but not white's on rank 2, and West
            // covers files a to d on both back ranks.
            surface.Hide(Pieces.AllPawns, CompassHeading.North);
            Assert.Equal("rnbqkbnr/8/8/8/8/8/PPPPPPPP/RNBQKBNR", surface.ImageFenNotation);
            Assert.Equal(surface.BlackColor, Pixel(surface, "e7"));
            surface.Hide(Pieces.AllNonPawns, CompassHeading.West);
            Assert.Equal("4kbnr/pppppppp/8/8/8/8/PPPPPPPP/4KBNR", surface.ImageFenNotation);
            surface.Hide(Pieces.AllMinors, CompassHeading.All);
            Assert.Equal("r2qk2r/pppppppp/8/8/8/8/PPPPPPPP/R2QK2R", surface.ImageFenNotation);
            // Only the white king on e1 falls in the south-east region, so only it is hidden.
            surface.Hide(Pieces.WhiteKing, CompassHeading.SouthEast);
            Assert.Equal("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQ1BNR", surface.ImageFenNotation);
            // Pieces.None hides nothing, so every picture shows again.
            surface.Hide(Pieces.None, CompassHeading.All);
            Assert.Equal("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR", surface.ImageFenNotation);

            surface.FenNotation = "8/8/1p6/4p3/3P4/2N5/8/K6k w - - 0 1";
            // SmallCenter hides the pawns on e5 and d4; BigCenter also takes the knight on c3;
            // BiggerCenter also takes b6, while the kings on a1 and h1 stay.
            surface.Hide(Pieces.All, CompassHeading.SmallCenter);
            Assert.Equal("8/8/1p6/8/8/2N5/8/K6k", surface.ImageFenNotation);
            surface.Hide(Pieces.All, CompassHeading.BigCenter);
            Assert.Equal("8/8/1p6/8/8/8/8/K6k", surface.ImageFenNotation);
            surface.Hide(Pieces.All, CompassHeading.BiggerCenter);
            Assert.Equal("8/8/8/8/8/8/8/K6k", surface.ImageFenNotation);
            // CompassHeading.None hides nothing, so the full position returns.
            surface.Hide(Pieces.All, CompassHeading.None);
            Assert.Equal("8/8/1p6/4p3/3P4/2N5/8/K6k", surface.ImageFenNotation);
        }
    }
}
