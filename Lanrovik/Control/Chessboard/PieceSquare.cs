namespace Lanrovik.Control.Chessboard
{
	using System.Drawing;

	using static Lanrovik.General.Chess;

	/// <summary>
	/// One square of the board as ChessSurface lays it out
	/// </summary>
	public class PieceSquare
	{
		#region - class Variables

		private string coName;
		private int coIndex;
		private int coSquareIndex;
		private Rectangle coSquare;
		private bool coColor;
		private Pieces coPiece;

		#endregion

		#region - class Properties

		/// <summary>
		/// Square name, such as "e4"
		/// </summary>
		public string Name { get { return coName; } set { coName = value; } }

		/// <summary>
		/// Order of creation
		/// </summary>
		public int Index { get { return coIndex; } set { coIndex = value; } }

		/// <summary>
		/// Square number 0..63, a1 = 0
		/// </summary>
		public int SquareIndex { get { return coSquareIndex; } set { coSquareIndex = value; } }

		/// <summary>
		/// Pixel rectangle of the square
		/// </summary>
		public Rectangle Square { get { return coSquare; } set { coSquare = value; } }

		/// <summary>
		/// True for a light square
		/// </summary>
		public bool Color { get { return coColor; } set { coColor = value; } }

		/// <summary>
		/// Piece standing on the square
		/// </summary>
		public Pieces Piece { get { return coPiece; } set { coPiece = value; } }

		#endregion
	}
}
