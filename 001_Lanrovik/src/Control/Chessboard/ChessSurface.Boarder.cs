namespace Lanrovik.Control.Chessboard
{
	using System.Drawing;

	public partial class ChessSurface
	{
		/// <summary>
		/// Fits the board inside the frame: the board square is the Square less the frame on
		/// each side; the frame and the squares are laid out again and redrawn.
		/// </summary>
		private void AdjustForBoarder()
		{
			int width = BoarderLayer.BoarderWidth;
			coBoardSquare = new Rectangle(Square.X + width, Square.Y + width, Square.Width - 2 * width, Square.Height - 2 * width);

			BoarderLayer.GenerateBoarders();
			GenerateBoard();

			IsRedraw = true;
			if (null != Control)
				Control.Invalidate();
		}
	}
}
