using System;
using System.Drawing;
using System.Windows.Forms;
using Lanrovik.Control.Chessboard;
using Lanrovik.General;
using Lanrovik.Validation;

namespace Chessboard
{
    /// <summary>
    /// The host's part of the chessboard control: a form that shows ChessSurface, forwards its
    /// mouse events, and resizes the board with the window. Moving a piece with the left button
    /// plays it through the validation; holding A, C, H or X draws an arrow, circle, highlight or
    /// x-mark instead, and Z clears the drawings.
    /// </summary>
    class ChessboardForm : Form
    {
        private ChessSurface coSurface;
        private Keys coKey = Keys.None;

        public ChessboardForm()
        {
            Text = "Chessboard";
            ClientSize = new Size(416, 416);
            DoubleBuffered = true;
            KeyPreview = true;

            coSurface = new ChessSurface(ClientRectangle, Color.White);
            coSurface.Control = this;
            coSurface.ChessImages = PlaceholderPieces();
            coSurface.Validation = new StandardValidation();
            coSurface.NewPosition();

            Paint += delegate (object sender, PaintEventArgs e)
            {
                using (Bitmap image = coSurface.ChessImage()) e.Graphics.DrawImage(image, 0, 0);
            };
            Resize += delegate { coSurface.Square = ClientRectangle; Invalidate(); };
            KeyDown += delegate (object sender, KeyEventArgs e) { coKey = e.KeyCode; };
            KeyUp += delegate { coKey = Keys.None; };
            MouseDown += delegate (object sender, MouseEventArgs e)
            {
                coSurface.TopDrawingLayer.CurrentKey = coKey;
                if (IsDrawingKey) coSurface.TopDrawingLayer.DownEvent(sender, e);
                else coSurface.PieceLayer.DownEvent(sender, e);
            };
            MouseMove += delegate (object sender, MouseEventArgs e) { coSurface.PieceLayer.MoveEvent(sender, e); };
            MouseUp += delegate (object sender, MouseEventArgs e)
            {
                if (IsDrawingKey) coSurface.TopDrawingLayer.UpEvent(sender, e);
                else coSurface.PieceLayer.UpEvent(sender, e);
            };
        }

        private bool IsDrawingKey
        {
            get { return coKey == Keys.A || coKey == Keys.C || coKey == Keys.H || coKey == Keys.X || coKey == Keys.Z; }
        }

        /// <summary>
        /// No piece art ships: each picture is the piece's FEN letter on a plain bitmap.
        /// </summary>
        private static ImageList PlaceholderPieces()
        {
            ImageList images = new ImageList();
            images.ColorDepth = ColorDepth.Depth32Bit;
            images.ImageSize = new Size(64, 64);
            using (Font font = new Font(FontFamily.GenericSansSerif, 36, FontStyle.Bold))
            {
                for (Chess.Pieces piece = Chess.Pieces.WhiteKing; piece <= Chess.Pieces.BlackPawn; piece++)
                {
                    Bitmap bitmap = new Bitmap(64, 64);
                    using (Graphics g = Graphics.FromImage(bitmap))
                    using (StringFormat center = new StringFormat())
                    {
                        center.Alignment = center.LineAlignment = StringAlignment.Center;
                        bool white = piece < Chess.Pieces.BlackKing;
                        g.Clear(Color.Magenta);
                        g.FillEllipse(white ? Brushes.White : Brushes.Black, 6, 6, 52, 52);
                        g.DrawString(Chess.PieceToFEN(piece).ToString(), font, white ? Brushes.Black : Brushes.White,
                            new RectangleF(0, 0, 64, 64), center);
                    }
                    images.Images.Add(bitmap, Color.Magenta);
                }
            }
            return images;
        }

        [STAThread]
        static void Main()
        {
            Application.Run(new ChessboardForm());
        }
    }
}
