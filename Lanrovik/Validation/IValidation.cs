using System;
using static Lanrovik.General.Chess;
using Lanrovik.Parsers;

namespace Lanrovik.Validation {
	/// <summary> Validation delegates for piece validation </summary>
	public interface IValidation {
		/// <summary>
		/// Returns false when the move is illegal; squares are in algebraic notation such as "e2".
		/// </summary>
		bool Move(Pieces piece, String fromSquare, String toSquare);
		/// <summary>
		/// Takes a single move in algebraic notation.
		/// </summary>
		bool Move(String algebraic);

		/// <summary>
		/// Listener to pass to a FEN parser so parsing sets this validator's position directly.
		/// </summary>
		Lanrovik.Parsers.IPositionEvents PositionEvents {get;}
		
		String Notation { get;}
		String FullNotation { get;}
		String FenNotation { get;set;}
		/// <summary>
		/// Write-only; chooses the form FenNotation returns.
		/// </summary>
		String FenFormat { set;}
		String MovedTo { get;set;}
		String MovedFrom { get;set;}
		/// <summary>
		/// True is taken to mean White, matching IsWhitesMove.
		/// </summary>
		Boolean SideToMove { get;set;}
		Boolean IsValidMove { get;set;}
		Boolean IsValidating {get;set;}
		
		 /// <summary>
		 /// Gives one bit per square, set where that side attacks.
		 /// </summary>
		 System.Collections.BitArray Attacks(Boolean sideToMove);
		 /// <summary>
		 /// The square is an index, unlike the square names used by Move.
		 /// </summary>
		 System.Collections.BitArray Moves(Lanrovik.General.Chess.Pieces piece,int square);
		void AddEvents(IValidationEvents ievents);
		void RemoveEvents(IValidationEvents ievents);
		void AddEvents(IValidationUIEvents ievents);
		void RemoveEvents(IValidationUIEvents ievents);
	}
	
	/// <summary> Validation delegates for UI occurance events</summary>
	public interface IValidationEvents { 
		/// <summary> This method is involked while capturing a piece on the promotion square </summary>
		void Promotion( Boolean color, String square, ref Pieces piece);
		/// <summary> King is mated</summary>
		void KingIsMated();
		/// <summary> King is in state of stalemate</summary>
		void KingIsStaleMated();
		/// <summary> King is in check</summary>
		void KingIsInCheck();
		/// <summary> King is in a safe condition</summary>
		void KingIsFree();
		/// <summary> While in validation, before moving a piece</summary>
		void BeforeMove(Pieces piece, String from, String to);
		/// <summary>
		/// Raised once the move has been made, following BeforeMove.
		/// </summary>
		void AfterMove(Pieces piece, String from, String to);
	}

	/// <summary> Validation delegates for board position changes </summary>
	public interface IValidationUIEvents
	{
		/// <summary>
		/// op says what kind of board change happened, so the board redraws only the squares
		/// affected.
		/// </summary>
		void UpdateBoard(Operation op, String FromSquare, String ToSquare, Pieces piece);
		/// <summary>
		/// Asks for a full redraw when the change is too wide for UpdateBoard.
		/// </summary>
		void RedrawBoard();
	}
}
