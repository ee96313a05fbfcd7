namespace Lanrovik.Control.Chessboard
{
	using System.Drawing;

	public partial class ChessSurface
	{
		/// <summary>
		/// Fits the board inside the frame: the board square is the Square less the frame on
		/// each side, cut down to a whole multiple of 8; the frame and the squares are laid out
		/// again and redrawn.
		/// </summary>
		private void AdjustForBoarder()
		{
			int width = BoarderLayer.BoarderWidth;
			int side = (Square.Height - 2 * width) / 8 * 8;
			coBoardSquare = new Rectangle(Square.X + width, Square.Y + width, side, side);

			BoarderLayer.GenerateBoarders();
			GenerateBoard();

			IsRedraw = true;
			if (null != Control)
				Control.Invalidate();
		}
	}
}
