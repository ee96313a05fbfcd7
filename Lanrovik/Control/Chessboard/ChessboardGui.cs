using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using static Lanrovik.General.Chess;
using Lanrovik.General.Handle;
using Lanrovik.Imaging;
using Lanrovik.Imaging.Draw;
using Lanrovik.Parsers;

namespace Lanrovik.Control.Chessboard
{
	/// <summary>
	///   Represents the chessboard
	/// </summary>
	public interface IChessboardGui
	{
		/// <summary>
		/// Width in pixels of the frame around the squares; the spelling "Boarder" is part of the
		/// public contract, so renaming breaks every implementer.
		/// </summary>
		int BoarderWidth {get;set;}
		Color DefaultDrawingColor {get;set;}
		Color AttacksColor {get;set;}
		/// <summary>
		/// Read-only here; the square colors are changed through ColorSquares rather than by
		/// setting these.
		/// </summary>
		Color WhiteColor { get;}
		Color BlackColor { get;}
		/// <summary>
		/// Read-only here; ColorBoarder is the way to change it.
		/// </summary>
		Color BoarderColor { get;}
		int DefaultPenWidth {get;set;}

		/// <summary> Determines some aspects of move input such as
		/// color of active squares on piece dragging.
		/// See <see cref="Lanrovik.General.Chess.MoveGeneration"/> for a 
		/// list of move input types
		/// </summary>
		MoveGeneration MoveInput {get;set;}
		/// <summary>
		///   Determines if the chess board will be flipped
		///   The board will be flipped when this property is
		///   set to true, and the board will NOT be flipped
		///   when this property is set to false
		/// </summary>
		bool IsFlipped {get;set;} 
		/// <summary>
		///   Determines if the game or position will be redrawn each time a
		///   move is parsed from a PGN game file or position
		///   The game or position will redrawn each time a move is parsed if set 
		///   to true, and the game or position will NOT be redrawn each move if
		///   set to false. The user can decide if he would like to redraw the 
		///   game or position each move in the program by default in the options
		/// </summary>
		bool IsRedraw {get;set;}
		/// <summary>
		///   Deterimes if pieces can be edited manually on the board
		///   Pieces can be edited manually on board if set to true,
		///   it would not be possible to moved a piece ( attack, checkmate,
		///   promote, or forfeit ) if this property is set to false
		/// </summary>
		bool IsEditting {get;set;} 
		/// <summary>
		///   Determines if the user will be able to draw with the mouse or not
		///   ( ex. holding the right mouse down, the user will be able to draw an
		///   X mark over the square on the board, see also IsShowDragging )
		///   If the user sets this property to true, the user will be able to
		///   draw in the chessboard, The user will NOT be able to draw in the
		///   chessboard if this property is set to false
		/// </summary>
		bool IsDrawing {get;set;}
		/// <summary>
		///   Determines if the pieces will be dragged over the surface of the board
		/// <note>
		///   The user can move a piece around the board ( ex. holding the left mouse down,
		///   the user will be able to move a piece around the board ) if the user sets 
		///   this property to true, the user will NOT be able to move the pieces around
		///   the board when this property is set to false
		/// </note>
		///   If this property is set to true, and the arrows are dragging, when the user
		///   released the right mouse button, the color will be drawn to the corresponding
		///   square of the drop point (like other chessboard).
		/// </summary>
		bool IsShowPieceDragging {get;set;} // do drag and drop
		
		/// <summary> Current position of pieces on the board in FEN notation format
		/// <example>Example:
		/// <c>rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w - - 0 1</c>
		/// </example> 
		///</summary>
		string FenNotation {get;set;}
		/// <summary>Set the current format of FEN notation of board
		/// It has two options ImageNotation and FilterNotation. The Image
		/// notation determines FEN notation determines FEN notation how it
		/// formed for display purpose and the filter notation is formed with no
		/// empty squares.
		/// </summary>
		string FenFormat {get;set;}
		/// <summary>The current image notation.</summary>
		string ImageFenNotation {get;}
		/// <summary>
		/// Write-only: the board receives its piece pictures through this and callers cannot read
		/// them back.
		/// </summary>
		System.Windows.Forms.ImageList ChessImages { set;}		
		/// <summary>
		///   Initializes the position of the pieces on the board, this method will
		///   call validation class to initialize position at the start of the game
		/// </summary>
		void NewPosition();
		/// <summary>
		///   Clear all pieces of the board leaving the board empty
		/// </summary>
		void ClearPosition();
		
		/// <summary> 
		/// Provides access to Validation component of pieces. 
		/// On initializing it may be necessary to assign an dependable Validtion component
		/// to this property.
		/// </summary>
		Lanrovik.Validation.IValidation Validation {get;set;}
		
		/// <value>
		///   Determines if the user would like to add an image layer ( ex. which maybe a drawing,
		///   screen shot, etc ) in the chessboard
		/// </value>
		Lanrovik.Control.Chessboard.Layers ActiveLayer {get;set;}
		/// <summary>
		/// Turns drawing on the layer chosen by ActiveLayer on or off.
		/// </summary>
		bool IsLayerEnabled {get;set;}
		/// <summary>
		/// Read-only because it reflects mouse state during a drag, not a setting.
		/// </summary>
		bool IsLayerDragging {get;}
		/// <summary>
		/// Square notation, such as "e5", that layer drawing is aimed at.
		/// </summary>
		string LayerNotation {get;set;}
		/// <summary>
		/// Clears only the drawing on the active layer, not the pieces or position.
		/// </summary>
		void ClearLayer();

		/// <value>
		///   Highlighting a square in the chessboard
		/// </value>
		void Highlight(Color color,int width,string notation);
		/// <summary>
		/// Squares are given in algebraic notation, the arrow running from the first square to the
		/// second.
		/// </summary>
		void Arrow(Color color, int width, string from, string to);
		/// <summary>
		/// The width is the pen width in pixels, as with Highlight.
		/// </summary>
		void Circle(Color color,int width,string notation);
		void Xmarks(Color color,int width,string notation);
		/// <summary>
		/// The text is shown in a box placed within the given rectangle; orientation is an integer
		/// whose meaning is left to the implementer.
		/// </summary>
		void Balloon(string text,int orientation,Rectangle rect);
		void ColorBoarder(Color color);
		/// <summary>
		/// Plain colors for the light and dark squares; the overload below uses bitmaps instead.
		/// </summary>
		void ColorSquares(Color white,Color black);
		void ColorSquares( Bitmap colorWhite,Bitmap colorBlack);
		/// <summary>
		/// The bit array marks which squares get the extra color, one bit for each square.
		/// </summary>
		void AlternateColorSquares(BitArray squareArray, Color color);
		/// <summary>
		/// Squares set by the most recent highlight, in the same bit-per-square form as
		/// AlternateColorSquares.
		/// </summary>
		BitArray LastHighlights {get;}

		/// <summary>
		/// Returns a bitmap of the board as drawn.
		/// </summary>
		Bitmap ChessImage();
		/// <summary>
		/// Maps a square name such as "e5" to its pixel rectangle, which depends on IsFlipped.
		/// </summary>
		Rectangle NotationSquare(string notation);
		/// <summary>
		/// Hides the given pieces; the heading gives a compass direction for the hiding.
		/// </summary>
		void Hide(Pieces pieces,CompassHeading heading);
	}

	#region Chessboard namespace enumerations
	/// <summary> The layers of chessboard. Use it if you want to draw on one 
	/// of the layers of chessboard.  
	/// </summary>
	/// <example> This sample shows how to draw a circle in a square on the top 
	/// layer board.
	/// <code>
	/// this.AcmeChessboard.Circle(Color.Blue, 2, "e5");
	/// </code>
	/// </example>
	/// <see cref="Lanrovik.Control.Chessboard.IChessboardGui.Circle"/>
	/// <remarks>
	/// Better drawing can be achieved by setting the ActiveLayer property to any of 
	/// these values and then drawing appropriate figure to the board.
	/// </remarks>
	public enum Layers 
	{
		///<summary>The boarder of the chessboard control</summary>
		Boarder,
		/// <summary>The board with its squares and files and ranks legends</summary>
		Board, 
		/// <summary>A layer only for drawing, painting</summary>
		DrawMid, 
		/// <summary>The first layer of chess pieces</summary>
		Piece, 
		/// <summary>A layer only for drawing, painting</summary>
		DrawTop, 
		/// <summary>A layer only for drawing, painting</summary>
		Surface 
	}
	#endregion
}
