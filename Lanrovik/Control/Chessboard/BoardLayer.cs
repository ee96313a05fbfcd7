namespace Lanrovik.Control.Chessboard
{
	using System.Collections;
	using System.Drawing;

	/// <summary>
	/// The squares of the board
	/// </summary>
	public class BoardLayer : Layer
	{
		#region - class Variables

		private PieceSquare[] coSquares;
		private Color coWhiteColor;
		private Color coBlackColor;
		private Bitmap coWhiteBitmap;
		private Bitmap coBlackBitmap;
		private BitArray coLastHighlights;
		private Color coHighlightColor;

		// Images of the current square size, made again when the size or a colour changes
		private SquareImageList coSquareImages;
		private SquareImageList coWhiteHighlights;
		private SquareImageList coBlackHighlights;

		#endregion

		#region - class Construction

		public BoardLayer(Rectangle rectangle, Color background) : base(rectangle, background)
		{
			coSquares = new PieceSquare[64];
			// Colours that the square images keep as they are
			coWhiteColor = Color.FromArgb(255, 204, 153);
			coBlackColor = Color.FromArgb(204, 153, 51);
			coLastHighlights = new BitArray(64);
		}

		#endregion

		#region - class Properties

		public Color WhiteColor
		{
			get
			{
				return coWhiteColor;
			}
		}

		public Color BlackColor
		{
			get
			{
				return coBlackColor;
			}
		}

		/// <summary>
		/// The squares marked by the last AlternateColorSquares
		/// </summary>
		public BitArray LastHighlights
		{
			get
			{
				return coLastHighlights;
			}
		}

		#endregion

		#region - class Methods

		/// <summary>
		/// Keeps each square as ChessSurface generates it
		/// </summary>
		public void SquareGenerated(PieceSquare ps, bool create)
		{
			coSquares[ps.SquareIndex] = ps;
			IsRedraw = true;
		}

		/// <summary>
		/// Plain colours for the light and dark squares
		/// </summary>
		public void ColorSquares(Color white, Color black)
		{
			coWhiteColor = white;
			coBlackColor = black;
			coWhiteBitmap = null;
			coBlackBitmap = null;
			DisposeImages();
		}

		/// <summary>
		/// Bitmaps drawn as the light and dark squares
		/// </summary>
		public void ColorSquares(Bitmap colorWhite, Bitmap colorBlack)
		{
			coWhiteBitmap = colorWhite;
			coBlackBitmap = colorBlack;
			IsRedraw = true;
		}

		/// <summary>
		/// Hatches the squares whose bit is set; bit i is bit i of the bitboard, where square s
		/// is bit 8 * (s / 8) + 7 - s % 8
		/// </summary>
		public void AlternateColorSquares(BitArray squareArray, Color color)
		{
			coLastHighlights = squareArray;
			coHighlightColor = color;
			DisposeImages();
		}

		private void DisposeImages()
		{
			foreach (SquareImageList images in new SquareImageList[] { coSquareImages, coWhiteHighlights, coBlackHighlights })
			{
				if (images != null)
					images.Dispose();
			}
			coSquareImages = coWhiteHighlights = coBlackHighlights = null;
			IsRedraw = true;
		}

		protected override void RenderLayer(Graphics graphics)
		{
			if (coSquares[0] == null)
				return;

			Size size = coSquares[0].Square.Size;
			if (coSquareImages == null || coSquareImages.SquareImages.ImageSize != size)
			{
				DisposeImages();
				coSquareImages = new SquareImageList(coWhiteColor, coBlackColor, size);
				coWhiteHighlights = new SquareImageList(coWhiteColor, size, coHighlightColor);
				coBlackHighlights = new SquareImageList(coBlackColor, size, coHighlightColor);
			}

			foreach (PieceSquare ps in coSquares)
			{
				int bit = 8 * (ps.SquareIndex / 8) + 7 - ps.SquareIndex % 8;
				Rectangle r = ps.Square;
				if (coLastHighlights[bit])
				{
					(ps.Color ? coWhiteHighlights : coBlackHighlights).SquareImages.Draw(graphics, r.X, r.Y, r.Width, r.Height, 1);
				}
				else if (coWhiteBitmap != null && coBlackBitmap != null)
				{
					graphics.DrawImage(ps.Color ? coWhiteBitmap : coBlackBitmap, r);
				}
				else
				{
					coSquareImages.SquareImages.Draw(graphics, r.X, r.Y, r.Width, r.Height, ps.Color ? 0 : 1);
				}
			}
		}

		#endregion
	}
}
