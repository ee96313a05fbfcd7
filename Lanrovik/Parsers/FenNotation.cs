using System;
using System.Collections;
using System.IO;
using System.Text;
using Lanrovik.General;
using static Lanrovik.General.Chess;

namespace Lanrovik.Parsers {
	/// <summary> Reader and writer of FEN (Forsyth-Edwards Notation) records.
	/// As an IPosition it parses a record and raises the position's events to its listeners.
	/// As an IPositionEvents it collects a position that is replayed into it, and ToString
	/// writes that position in the chosen Format.
	/// </summary>
	public class FenNotation : IPosition, IPositionEvents {
		public const string ImageNotation = "ImageNotation";
		/// <summary> The piece placement alone. </summary>
		public const string FilterNotation = "FilterNotation";

		private ArrayList coListeners = new ArrayList();
		private string coFormat = ImageNotation;

		// The collected position
		private Pieces[] coPieces = new Pieces[64];
		private bool coSideToMove;
		private bool coWK, coWQ, coBK, coBQ;
		private string coEnpassant;
		private int coHalfMoves;
		private int coFullMoves;

		public FenNotation() {
			Starting();
		}

		/// <summary> "FilterNotation" writes the piece placement alone; any other value all
		/// six fields. </summary>
		public string Format {
			get { return coFormat; }
			set { coFormat = value; }
		}

		#region IPosition

		/// <summary> Fields missing at the end take the defaults w, -, -, 0 and 1. </summary>
		public void Parse(String str) {
			string[] fields = str.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			string side = fields.Length > 1 ? fields[1] : "w";
			string castling = fields.Length > 2 ? fields[2] : "-";
			string enpassant = fields.Length > 3 ? fields[3] : "-";
			int halfMoves = fields.Length > 4 ? int.Parse(fields[4]) : 0;
			int fullMoves = fields.Length > 5 ? int.Parse(fields[5]) : 1;
			IPositionEvents[] listeners = (IPositionEvents[])coListeners.ToArray(typeof(IPositionEvents));

			foreach (IPositionEvents ievents in listeners) ievents.Starting();

			// The placement runs from rank 8 down to rank 1, each rank from the a-file on.
			int row = 7;
			int colm = 0;
			foreach (char c in fields.Length > 0 ? fields[0] : "") {
				if (c == '/') {
					row--;
					colm = 0;
				}
				else if (Char.IsDigit(c)) {
					colm += c - '0';
				}
				else {
					Pieces piece = Chess.PieceFromFEN(c);
					if (piece != Pieces.None) {
						foreach (IPositionEvents ievents in listeners) ievents.PlacePiece(piece, row * 8 + colm);
					}
					colm++;
				}
			}

			foreach (IPositionEvents ievents in listeners) ievents.SetSideToMove(side == "w");
			foreach (IPositionEvents ievents in listeners)
				ievents.SetCastling(castling.IndexOf('K') >= 0, castling.IndexOf('Q') >= 0,
					castling.IndexOf('k') >= 0, castling.IndexOf('q') >= 0);
			foreach (IPositionEvents ievents in listeners) ievents.SetEnpassant(enpassant);
			foreach (IPositionEvents ievents in listeners) ievents.SetHalfMoves(halfMoves);
			foreach (IPositionEvents ievents in listeners) ievents.SetFullMoves(fullMoves);
			foreach (IPositionEvents ievents in listeners) ievents.Finished();
		}

		/// <summary> Parses the first line of the stream, which is left open. </summary>
		public void Parse(Stream ioStream) {
			string record = new StreamReader(ioStream).ReadLine();
			if (record != null)
				Parse(record);
		}

		public void AddEvents(IPositionEvents ievents) {
			coListeners.Add(ievents);
		}

		public void RemoveEvents(IPositionEvents ievents) {
			coListeners.Remove(ievents);
		}

		#endregion

		#region IPositionEvents

		public void PlacePiece(Pieces piece, int square) {
			coPieces[square] = piece;
		}

		public void SetSideToMove(bool bColor) {
			coSideToMove = bColor;
		}

		public void SetCastling(bool WK, bool WQ, bool BK, bool BQ) {
			coWK = WK;
			coWQ = WQ;
			coBK = BK;
			coBQ = BQ;
		}

		public void SetEnpassant(String Enpassant) {
			coEnpassant = Enpassant;
		}

		public void SetHalfMoves(int number) {
			coHalfMoves = number;
		}

		public void SetFullMoves(int number) {
			coFullMoves = number;
		}

		public void Finished() {
		}

		/// <summary> Clears what was collected; the en passant square is only announced when
		/// there is one. </summary>
		public void Starting() {
			Array.Clear(coPieces, 0, coPieces.Length);
			coSideToMove = true;
			coWK = coWQ = coBK = coBQ = false;
			coEnpassant = "-";
			coHalfMoves = 0;
			coFullMoves = 1;
		}

		#endregion

		/// <summary> Writes the collected position. </summary>
		public override string ToString() {
			StringBuilder fen = new StringBuilder();
			for (int row = 7; row >= 0; row--) {
				int empty = 0;
				for (int colm = 0; colm < 8; colm++) {
					Pieces piece = coPieces[row * 8 + colm];
					if (piece == Pieces.None) {
						empty++;
						continue;
					}
					if (empty > 0) fen.Append(empty);
					empty = 0;
					fen.Append(Chess.PieceToFEN(piece));
				}
				if (empty > 0) fen.Append(empty);
				if (row > 0) fen.Append('/');
			}
			if (coFormat == FilterNotation)
				return fen.ToString();

			string castling = (coWK ? "K" : "") + (coWQ ? "Q" : "") + (coBK ? "k" : "") + (coBQ ? "q" : "");
			fen.Append(coSideToMove ? " w " : " b ");
			fen.Append(castling.Length > 0 ? castling : "-");
			fen.Append(' ').Append(coEnpassant);
			fen.Append(' ').Append(coHalfMoves);
			fen.Append(' ').Append(coFullMoves);
			return fen.ToString();
		}
	}
}
