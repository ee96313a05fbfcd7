using System;
using System.IO;
using System.Text.RegularExpressions;
using static Lanrovik.General.Chess;

namespace Lanrovik.Parsers {
	/// <summary> Parsers for chess data. 
	/// A simple parser for PGN file.
	/// For future development ,PGN components to be added here, such as
	/// syntactic and lexical analyzer for PGN, or transition graphs 
	/// for PGN.
	/// </summary>
	public interface IGameParser {
		/// <summary>
		/// Must be set before calling Parse.
		/// </summary>
		String Filename {get;set;} 
		/// <summary>
		/// The parser's position in the file, such as inside a header or among the moves.
		/// </summary>
		GameParserState.State State { get;set;}
		/// <summary>
		/// Tag and Value hold the header pair just read, for use inside TagParsed.
		/// </summary>
		String Tag {get;}
		String Value {get;}  
		/// <summary>
		/// Reads the file from start to end in one pass, raising events as it goes.
		/// </summary>
		void Parse();
		void AddEvents(IGameParserEvents ievents);
		void RemoveEvents(IGameParserEvents ievents);
	}

	/// <summary> This interace represents the reader of PGN(Portable
	/// Game Notation) format files. This interface is the reader of PGN file
	/// for chess. <note title="Contract">Provides a fast forward only, read
	/// only access to file.</note> It uses an IPlay interface for each 
	/// events.
	/// </summary>
	/// <remarks> 
	/// Recommended interesting article to read if it is needed
	/// http://www.cis.uab.edu/info/softwareengineering/transition/chapter_5.htm
	/// http://www.cs.ucsb.edu/oohandbook/Materials/interpreter.pdf
	/// Parser/Pattern->Interpreter/Pattern.
	/// http://erg.cs.uiuc.edu/tutorials/CSE498/slides/04-103-Making_and_Evaluating_Interpreters.html#(24)
	/// Simple lexical analysis for diagrams
	/// REGEX->NFA->DFA->CODE to C# source code! Edit this for compiling it. This is a tutorial 
	/// of simple prog. lang. compiler.
	/// Study Regex language
	///  http://www.cs.ucf.edu/courses/cop4020h/fund_hon/MiningActions2.4.pdf.
	/// </remarks>
	/// <version> 1.0. </version>
	public interface IGameParserEvents {
		/// <summary>Signals starting of a game.</summary> 
		void NewGame(IGameParser iParser);
		/// <summary> flag is in header in file.</summary>
		void ExitHeader(IGameParser iParser);
		/// <summary> Enter a variation or collapse.</summary>
		void EnterVariation(IGameParser iParser);
		/// <summary> Exit a variation or begin a variation.</summary>
		void ExitVariation(IGameParser iParser);
		/// <summary> Signals beginning of parsing. </summary>
		void Starting(IGameParser iParser);
		/// <summary> Signals finishing of parsing. </summary>
		void Finished(IGameParser iParser);
		/// <summary>Tag parsed </summary>
		void TagParsed(IGameParser iParser);
		/// <summary> Nag parsed. </summary>		
		void NagParsed(IGameParser iParser);
		/// <summary> Move parsed.</summary>
		void MoveParsed(IGameParser iParser);
		/// <summary> Comment parsed.</summary>
		void CommentParsed(IGameParser iParser);
		/// <summary> Marker for ending of a game </summary>
		void EndMarker(IGameParser iParser);
	}

	/// <summary> This interace represents the reader of FEN(Forsyth-Edwards
	/// Notation) file formats, which is a embeded section of PGN file format
	/// if it has fen version.This interface is the reader of FEN.
	/// <note title="Contract">No contract yet.</note> It uses an chess 
	/// listener for callbacks.
	/// </summary>
	/// <version> 1.0. </version>
	public interface IPosition { 
		/// <summary>
		/// The string holds a single FEN record.
		/// </summary>
		void Parse(String str); 
		/// <summary>
		/// Reads FEN text from a stream; this does not say who closes the stream.
		/// </summary>
		void Parse(Stream ioStream);
		/// <summary>
		/// Listeners get Starting, a PlacePiece call for each piece, the side, castling, en passant
		/// and counters, then Finished.
		/// </summary>
		void AddEvents(IPositionEvents ievents);
		void RemoveEvents(IPositionEvents ievents);
	}

	/// <summary> This interace represents the callback for IPosition parser.</summary>
	/// <version> 1.0. </version>
	public interface IPositionEvents {
		/// <summary> Callback for each piece to be places according to
		/// FEN notation.
		/// </summary>
		void PlacePiece(Pieces piece, int square);
		/// <summary> Callback for the color of side to make next move.</summary>
		void SetSideToMove(bool bColor);
		/// <summary> Callback for castling availability </summary>
		void SetCastling(bool WK, bool WQ, bool BK, bool BQ);
		/// <summary> Callback for having en passant square.</summary>
		void SetEnpassant(String Enpassant);
		/// <summary> Callback for number of half moves, which have
		/// been made since the last pawn advance or capture.
		/// </summary>
		void SetHalfMoves(int number);
		/// <summary> Callback for number of elapsed moves.</summary>
		void SetFullMoves(int number);
		/// <summary> The end of position is encountered. Usually it is followed by
		/// some other event(s).</summary>
		void Finished();
		/// <summary> The begining of the position. </summary>
		void Starting();
	}
}
