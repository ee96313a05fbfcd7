namespace Lanrovik.Control.Chessboard
{
	using System;
	using System.Drawing;
	using System.Text;
	using System.Windows.Forms;

	using Lanrovik.General;
	using static Lanrovik.General.Chess;
	using Lanrovik.General.Handle;
	using Lanrovik.Parsers;
	using Lanrovik.Validation;

	/// <summary>
	/// The pieces: it keeps their pictures in step with the position that a FEN record or the
	/// validation gives, and moves them with the mouse.
	/// </summary>
	public class PieceLayer : Layer, IPositionEvents, IValidationUIEvents, IMouseEvents
	{
		#region - class Variables

		private ChessSurface coSurface;
		private PieceSquare[] coSquares;
		private ImageList coChessImages;
		private IValidation coValidation;
		private bool coIsShowPieceDragging;

		// The piece taken by the mouse, and where the pointer is
		private PieceSquare coDragSquare;
		private Point coDragPoint;

		// The pieces hidden, and the region they are hidden in
		private Pieces coHidePieces;
		private CompassHeading coHideHeading;

		#endregion

		#region - class Construction

		public PieceLayer(ChessSurface surface, Rectangle rectangle, Color background) : base(rectangle, background)
		{
			coSurface = surface;
			coSquares = new PieceSquare[64];
			coIsShowPieceDragging = true;
		}

		#endregion

		#region - class Properties

		/// <summary>
		/// The twelve piece pictures, image (int)piece - 1 for WhiteKing..BlackPawn
		/// </summary>
		public ImageList ChessImages
		{
			get
			{
				return coChessImages;
			}
			set
			{
				coChessImages = value;
				IsRedraw = true;
			}
		}

		/// <summary>
		/// The validation whose board changes the pictures follow
		/// </summary>
		public IValidation Validation
		{
			get
			{
				return coValidation;
			}
			set
			{
				if (coValidation != null)
					coValidation.RemoveEvents((IValidationUIEvents)this);
				coValidation = value;
				if (coValidation != null)
					coValidation.AddEvents((IValidationUIEvents)this);
			}
		}

		/// <summary>
		/// Pieces are taken and dragged with the mouse
		/// </summary>
		public bool IsShowPieceDragging
		{
			get
			{
				return coIsShowPieceDragging;
			}
			set
			{
				coIsShowPieceDragging = value;
			}
		}

		public override bool IsDragging
		{
			get
			{
				return coDragSquare != null;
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
		/// Hides the pieces of that kind or group on the squares of that region; Pieces.None or
		/// CompassHeading.None shows all again
		/// </summary>
		public void Hide(Pieces pieces, CompassHeading heading)
		{
			coHidePieces = pieces;
			coHideHeading = heading;
			IsRedraw = true;
		}

		private bool IsHidden(PieceSquare ps)
		{
			if (coHidePieces == Pieces.None || coHideHeading == CompassHeading.None || ps.Piece == Pieces.None)
				return false;

			bool kind;
			char letter = Chess.PieceToNotation(ps.Piece);
			switch (coHidePieces)
			{
				case Pieces.All: kind = true; break;
				case Pieces.AllKings: kind = letter == 'K'; break;
				case Pieces.AllQueens: kind = letter == 'Q'; break;
				case Pieces.AllRooks: kind = letter == 'R'; break;
				case Pieces.AllBishops: kind = letter == 'B'; break;
				case Pieces.AllKnights: kind = letter == 'N'; break;
				case Pieces.AllPawns: kind = letter == 'P'; break;
				case Pieces.AllNonPawns: kind = letter != 'P' && letter != 'K'; break;
				case Pieces.AllMinors: kind = letter == 'B' || letter == 'N'; break;
				default: kind = ps.Piece == coHidePieces; break;
			}

			int row = ps.SquareIndex / 8;
			int colm = ps.SquareIndex % 8;
			bool north = row >= 4, east = colm >= 4;
			bool region;
			switch (coHideHeading)
			{
				case CompassHeading.North: region = north; break;
				case CompassHeading.South: region = !north; break;
				case CompassHeading.East: region = east; break;
				case CompassHeading.West: region = !east; break;
				case CompassHeading.NorthWest: region = north && !east; break;
				case CompassHeading.NorthEast: region = north && east; break;
				case CompassHeading.SouthWest: region = !north && !east; break;
				case CompassHeading.SouthEast: region = !north && east; break;
				case CompassHeading.SmallCenter: region = Within(row, colm, 3); break;
				case CompassHeading.BigCenter: region = Within(row, colm, 2); break;
				case CompassHeading.BiggerCenter: region = Within(row, colm, 1); break;
				default: region = true; break;
			}
			return kind && region;
		}

		private static bool Within(int row, int colm, int edge)
		{
			return row >= edge && row <= 7 - edge && colm >= edge && colm <= 7 - edge;
		}

		/// <summary>
		/// FEN piece placement of the pictures shown
		/// </summary>
		public override string ToString()
		{
			StringBuilder fen = new StringBuilder();
			for (int row = 7; row >= 0; row--)
			{
				int empty = 0;
				for (int colm = 0; colm < 8; colm++)
				{
					PieceSquare ps = coSquares[row * 8 + colm];
					if (ps == null || ps.Piece == Pieces.None || IsHidden(ps))
					{
						empty++;
						continue;
					}
					if (empty > 0)
						fen.Append(empty);
					empty = 0;
					fen.Append(Chess.PieceToFEN(ps.Piece));
				}
				if (empty > 0)
					fen.Append(empty);
				if (row > 0)
					fen.Append('/');
			}
			return fen.ToString();
		}

		protected override void RenderLayer(Graphics graphics)
		{
			if (coChessImages == null)
				return;

			foreach (PieceSquare ps in coSquares)
			{
				if (ps != null && ps.Piece != Pieces.None && ps != coDragSquare && !IsHidden(ps))
					DrawPiece(graphics, ps.Piece, ps.Square);
			}

			// The piece taken follows the pointer
			if (coDragSquare != null)
			{
				Rectangle r = coDragSquare.Square;
				r.X = coDragPoint.X - r.Width / 2;
				r.Y = coDragPoint.Y - r.Height / 2;
				DrawPiece(graphics, coDragSquare.Piece, r);
			}
		}

		private void DrawPiece(Graphics graphics, Pieces piece, Rectangle r)
		{
			int index = (int)piece - 1;
			if (index < coChessImages.Images.Count)
				coChessImages.Draw(graphics, r.X, r.Y, r.Width, r.Height, index);
		}

		private PieceSquare FindSquare(string name)
		{
			return coSurface.FindPiece(name);
		}

		private void Redraw()
		{
			IsRedraw = true;
			coSurface.IsRedraw = true;
			if (coSurface.Control != null)
				coSurface.Control.Invalidate();
		}

		#endregion

		#region - IPositionEvents Members

		public void Starting()
		{
			foreach (PieceSquare ps in coSquares)
			{
				if (ps != null)
					ps.Piece = Pieces.None;
			}
		}

		public void PlacePiece(Pieces piece, int square)
		{
			coSquares[square].Piece = piece;
		}

		public void SetSideToMove(bool bColor)
		{
		}

		public void SetCastling(bool WK, bool WQ, bool BK, bool BQ)
		{
		}

		public void SetEnpassant(string Enpassant)
		{
		}

		public void SetHalfMoves(int number)
		{
		}

		public void SetFullMoves(int number)
		{
		}

		public void Finished()
		{
			Redraw();
		}

		#endregion

		#region - IValidationUIEvents Members

		/// <summary>
		/// MOVE carries the piece from the first square to the second; ADD and Delete act on the
		/// first square
		/// </summary>
		public void UpdateBoard(Operation op, string FromSquare, string ToSquare, Pieces piece)
		{
			PieceSquare from = FindSquare(FromSquare);
			switch (op)
			{
				case Operation.MOVE:
					FindSquare(ToSquare).Piece = from.Piece;
					from.Piece = Pieces.None;
					break;
				case Operation.ADD:
					from.Piece = piece;
					break;
				case Operation.Delete:
					from.Piece = Pieces.None;
					break;
			}
			IsRedraw = true;
		}

		public void RedrawBoard()
		{
			Redraw();
		}

		#endregion

		#region - IMouseEvents Members

		public void EnterEvent(object sender, EventArgs e)
		{
		}

		public void LeaveEvent(object sender, EventArgs e)
		{
		}

		public void HoverEvent(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// The left button takes the piece below, unless the engine moves that side
		/// </summary>
		public void DownEvent(object sender, MouseEventArgs e)
		{
			if (!IsShowPieceDragging || e.Button != MouseButtons.Left)
				return;

			PieceSquare ps = coSurface.FindPiece(e.X, e.Y);
			if (ps == null || ps.Piece == Pieces.None)
				return;

			bool white = (int)ps.Piece < (int)Pieces.BlackKing;
			MoveGeneration input = coSurface.MoveInput;
			bool engine = white ? (input == MoveGeneration.WhiteENGvsBlackGUI || input == MoveGeneration.WhiteENGvsBlackENG)
			                    : (input == MoveGeneration.WhiteGUIvsBlackENG || input == MoveGeneration.WhiteENGvsBlackENG);
			if (!engine)
			{
				coDragSquare = ps;
				coDragPoint = new Point(e.X, e.Y);
			}
		}

		public void MoveEvent(object sender, MouseEventArgs e)
		{
			if (coDragSquare != null)
			{
				coDragPoint = new Point(e.X, e.Y);
				Redraw();
			}
		}

		/// <summary>
		/// The piece goes to the square below: through the validation when there is one and the
		/// board is not being edited, else directly
		/// </summary>
		public void UpEvent(object sender, MouseEventArgs e)
		{
			PieceSquare from = coDragSquare;
			coDragSquare = null;
			if (from == null)
				return;

			PieceSquare to = coSurface.FindPiece(e.X, e.Y);
			if (to != null && to != from)
			{
				if (Validation != null && !coSurface.IsEditting)
				{
					Validation.Move(from.Piece, from.Name, to.Name);
				}
				else
				{
					to.Piece = from.Piece;
					from.Piece = Pieces.None;
				}
			}
			Redraw();
		}

		#endregion
	}
}
