namespace Lanrovik.Control.Chessboard
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Resources;
	using System.Windows.Forms;

	using static Lanrovik.General.Chess;
	using Lanrovik.Parsers;
	using Lanrovik.Control.Helper;
	using Lanrovik.Validation;
	using Lanrovik.Imaging;
	using Lanrovik.Imaging.Draw;

	/// <summary>
	/// ChessSurface is a 
	///		Chessboard - which contains -
	///								   - Boarder
	///								   - Board squares
	///								   - Pieces
	///
	/// 		Layers		Drawings for highlighting, circles, xmarks, text and atttacking
	///									which also consist of - PlaneLayer
	///														  - and with coordinates over canvas TopLayer 
	/// 
	/// 		Surface				underneath everything encompassing all Layers
	/// 
	///	</summary>
	public partial class ChessSurface : Surface, IChessboardGui
	{
		#region - class Event Delegate

		/// <summary>
		/// Notifies that a board square has been generated
		/// </summary>
		/// <param name="ps">Generated square</param>
		/// <param name="create">True when the square was newly created</param>
		public delegate void SquareGenerated (PieceSquare ps, bool create);

		#endregion

		#region - class Variables

		private System.Windows.Forms.Control coControl;
		private System.Drawing.Color coAttacksColor;
		private System.Drawing.Rectangle coBoardSquare;
		private System.Collections.Hashtable coChessBoard;

		private FenNotation coFenNotation;

		// Board is flipped
		private bool coIsFlipped;

		// Layer variables
		private bool coIsEditting;
		private bool coIsDrawing;
		private Layers coLayers;

		private Layer coCurrentLayer;
		// Bottom layer
		private BoarderLayer coBoarderLayer;
		// Above Boarder
		private BoardLayer coBoardLayer;
		// Above boarder and board
		private DrawingLayer coMidDrawingLayer;
		// Above boarder, board and mid drawing layer
		private PieceLayer coPieceLayer;
		// Top with able to draw upon within the PieceCanvas
		private DrawingLayer coTopDrawingLayer;

		// Direct input into a certain color
		private MoveGeneration coMoveInput;

		// Delegate event for notify of each square created
		private SquareGenerated coSquareGenerated = null; 

		#endregion

		#region - class Properties

		/// <summary>
		/// Square dimensions
		/// </summary>
		/// <value>Square</value>
		/// <returns>Retrieve the square dimensions</returns>
		public override Rectangle Square 
		{
			get
			{
				return base.Square;
			}
			set
			{
				// The square is forced to equal sides using the smaller of width and height; for
				// example 600x480 becomes 480x480, and 300x500 becomes 300x300.
				Rectangle rectangle = new Rectangle(0, 0, 0, 0);
				{
					// width of chessboard is always slightly larger than the height due to bounds between the squares

					// "onDisplay" this seems more realistically sized on screen
					if (value.Height > value.Width)
					{
						rectangle.Height = value.Width; 
						rectangle.Width = value.Width;
					}
						// We don't have to worry about width being larger than height
						// because we resize only the height for the mouse event
					else
					{
						rectangle.Height = value.Height; 
						rectangle.Width = value.Height;
					}

					// A zero-sized input yields an empty rectangle, which is ignored so the layers
					// keep their last valid size.
					if (false == rectangle.IsEmpty)
					{
						// we are 100% positive that we have a valid square for the chessboard
						base.Square = rectangle;

						// must have resized before drawing
						if (Count > 4)
						{

							BoarderLayer.Square = rectangle;
							BoardLayer.Square = rectangle;
							PieceLayer.Square = rectangle;
							MidDrawingLayer.Square = rectangle;
							TopDrawingLayer.Square = rectangle;
							// The layer sizes must be set before AdjustForBoarder and before the
							// drawing layers rebuild, so that the drawings are placed on the
							// resized squares.
							AdjustForBoarder ();

							// Each drawing layer saves its drawings as notation, clears them and
							// replays them, so that highlights, arrows and marks move onto the
							// resized square rectangles.
							TopDrawingLayer.Resized();
							MidDrawingLayer.Resized();

						}
					}
				}
			}
		}

		/// <summary>
		/// board our object is bound to
		/// </summary>
		/// <value>Control</value>
		/// <returns>Retrieves the control </returns>
		public System.Windows.Forms.Control Control 
		{
			get
			{
				return coControl;
			}
			set
			{
				coControl = value;
			}
		}

		/// <summary>
		/// Border drawing properties
		/// </summary>
		public BoarderLayer BoarderLayer 
		{
			get
			{
				return this.coBoarderLayer;
			}
		}

		/// <summary>
		/// Board drawing properties
		/// </summary>
		public BoardLayer BoardLayer 
		{
			get
			{
				return this.coBoardLayer;
			}
		}

		/// <summary>
		/// ChessSurface
		/// </summary>
		public DrawingLayer MidDrawingLayer 
		{
			get
			{
				return this.coMidDrawingLayer;
			}
		}

		/// <summary>
		/// ChessSurface
		/// </summary>
		public PieceLayer PieceLayer 
		{
			get
			{
				return this.coPieceLayer;
			}
		}

		/// <summary>
		/// ChessSurface
		/// </summary>
		public DrawingLayer TopDrawingLayer 
		{
			get
			{
				return this.coTopDrawingLayer;
			}
		}

		#endregion

		#region - class Construction

		/// <summary>
		/// Constructor for ChessSurface
		/// </summary>
		/// <param name="rectangle">Rectangle dimension of layers</param>
		/// <param name="background">Color background of surface</param>
		public ChessSurface(Rectangle rectangle, Color background) : base(rectangle, background)
		{
			// user maybe on internet, when starts to move for opponent
			coMoveInput = MoveGeneration.WhiteGUIvsBlackGUI;

			coIsEditting = false;
			coIsDrawing = false;

			// bottom layer
			coBoarderLayer = new BoarderLayer(rectangle, Color.Magenta);
			coBoarderLayer.Name = "Boarder";

			// Above coBoarderLayer
			coBoardLayer = new BoardLayer(rectangle, Color.Magenta);
			coBoardLayer.Name = "Board";

			// Above boarder and board
			coMidDrawingLayer = new DrawingLayer(rectangle, Color.Magenta);
			coMidDrawingLayer.Name = "MidDrawingLayer";

			// Above boarder, board and mid drawing layer
			coPieceLayer = new PieceLayer(this, rectangle, Color.Magenta);
			coPieceLayer.Name = "PieceLayer";

			// Top with able to draw upon within the PieceCanvas
			coTopDrawingLayer = new DrawingLayer(rectangle, Color.Magenta);
			coTopDrawingLayer.Name = "TopDrawingLayer";

			// Initialisation
			coAttacksColor = Color.LightSteelBlue;

			// Layer creation sequence
			Layer (coBoarderLayer);
			Layer (coBoardLayer);
			Layer (coMidDrawingLayer);
			Layer (coPieceLayer);
			Layer (coTopDrawingLayer);

			// Provides us with easy informational and redraw access
			BoarderLayer.Parent = this;
			BoardLayer.Parent = this;
			PieceLayer.Parent = this;

			// SquareGenerated event
			coSquareGenerated += new SquareGenerated(PieceLayer.SquareGenerated);
			coSquareGenerated += new SquareGenerated(BoardLayer.SquareGenerated);

			MidDrawingLayer.Parent = this;
			TopDrawingLayer.Parent = this;

			coChessBoard = new Hashtable();
			// Setting Square here runs the resize path, because all five layers have been added by
			// this point.
			Square = rectangle;

			// Creates the Fen class from which we resolve position to
			coFenNotation = new FenNotation();
			// The FEN parser reports the parsed position to the piece layer. The Validation setter
			// adds and removes the validation's own position events separately.
			coFenNotation.AddEvents(PieceLayer);			

		}

		#endregion

		#region - class Methods

		/// <summary>
		/// create the squares
		/// </summary>
		private void GenerateBoard()
		{
			// Squares are laid out inside the border. Each side is one eighth of coBoardSquare's
			// height; for example a height of 400 gives 50 pixel squares.
			Rectangle squarePosition = new Rectangle (0, 0, 0, 0);
			squarePosition.Y = BoarderLayer.BoarderWidth;
			squarePosition.Width = coBoardSquare.Height / 8;
			squarePosition.Height = squarePosition.Width;
			PieceSquare ps;

			bool create = false;
			bool colorSquare = false;

			try
			{
				int index = 0;
				// Unflipped, the top-left square gets index 63 and the count goes down; flipped,
				// it gets 0 and the count goes up. Either way, the first square generated is drawn
				// at the right-hand column.
				int square = (IsFlipped) ? 0 : 63;

				squarePosition.X = BoarderLayer.BoarderWidth + (squarePosition.Width * 7);

				// Layout runs right to left within a rank and top to bottom across ranks. i only
				// counts the 64 cells; square holds the board index.
				for (int i = 63; i > -1; i--)
				{
					// Convert back to an AlphaNumeric 
					string squareId = BitboardSquare.SquareToAlpha(square);

					// If yes create structure then create
					if (coChessBoard.ContainsKey(squareId))
					{
						ps = (PieceSquare)coChessBoard[squareId];
						create = false;
					}
					else
					{
						ps = new PieceSquare();
						ps.Index = index++;
						ps.SquareIndex = square;
						ps.Name = squareId;
						coChessBoard.Add(squareId, ps);
						create = true;
						ps.Color = colorSquare;
					}

					// updates the board with calculated square placement
					ps.Square = new Rectangle (squarePosition.X, squarePosition.Y, squarePosition.Width, squarePosition.Height);

					// notify classes a square has been generated
					if (coSquareGenerated != null)
						coSquareGenerated(ps, create);

					// move 
					squarePosition.X -= squarePosition.Width;

					if (IsFlipped)
					{
						// clockwise 0, 1, 2,... to 63
						square++;
					}
					else
					{
						// anti-clockwise 63, 62, 61, ... to 0
						square--;
					}
				
					// The square colour alternates along a rank and is toggled once more at each
					// rank end. This keeps the first square of the next rank the same colour as
					// the last square of the rank before, so the pattern forms a checkerboard.
					colorSquare = !colorSquare;

					// After cells 56, 48, and so on down to 0 have been placed, the next cell
					// starts a new rank one row lower at the right-hand column.
					if (((i) % 8) == 0)
					{
						// next rank
						squarePosition.Y += squarePosition.Height;
						squarePosition.X = BoarderLayer.BoarderWidth + (squarePosition.Width * 7);
						colorSquare = !colorSquare;
					}
				}

				IsRedraw = true;
			}
			catch (Exception)
			{
				// Any exception during generation is swallowed, so a failure can leave the board
				// partly laid out.
			}
		}

		/// <summary>
		/// return a square
		/// </summary>
		/// <param name="square">Square alpha name</param>
		public PieceSquare FindPiece (string square)
		{
			// Hashtable indexing returns null for an unknown name, so callers must check for null.
			return (PieceSquare)coChessBoard[square];
		}

		/// <summary>
		/// return a square
		/// </summary>
		/// <param name="square">Square number</param>
		public PieceSquare FindPiece (int square)
		{
			return FindPiece (BitboardSquare.SquareToAlpha(square));
		}

		/// <summary>
		/// return a square
		/// </summary>
		/// <param name="square">coordinates x,y</param>
		public PieceSquare FindPiece (int x, int y)
		{
			// This is a linear search over the 64 squares. It returns null when the point falls on
			// the border or outside the board.
			PieceSquare findSquare = null;

			foreach (PieceSquare p in coChessBoard.Values)
			{
				if (p.Square.Contains(x, y))
				{
					findSquare = p;
					break;
				}
			}
			return findSquare;
		}

		#endregion

		#region - IChessSurface

		/// <summary>
		/// Event delegate to notify an interested party of squares drawn on the surface
		/// </summary>
		public event SquareGenerated EventSquareGenerated
		{
			// This is a hand-written event that shares its delegate with the two layer handlers
			// added in the constructor, so removing an external handler leaves those two in place.
			add   { coSquareGenerated = (SquareGenerated)System.Delegate.Combine(coSquareGenerated, value); }
			remove { coSquareGenerated = (SquareGenerated)System.Delegate.Remove(coSquareGenerated, value); }
		}

		/// <summary>
		/// Border width
		/// </summary>
		public int BoarderWidth 
		{
			get
			{
				return BoarderLayer.BoarderWidth;
			}
			set
			{
				BoarderLayer.BoarderWidth = value;

				// IChessboard to resize UI Control	
				AdjustForBoarder();
			}
		}

		/// <summary>
		/// Default drawing color
		/// </summary>
		public Color DefaultDrawingColor
		{
			get
			{
				// When the active layer is not a drawing layer, reads return Transparent and
				// writes are ignored.
				Color defaultColor = Color.Transparent;

				switch (coLayers)
				{
					case Layers.DrawMid:
					case Layers.DrawTop:
						// pen and width is determined by current layer
						defaultColor = ((DrawingLayer)coCurrentLayer).PenColor;
						break;
				}
				return defaultColor;
			}
			set
			{
				switch (coLayers)
				{
					case Layers.DrawMid:
					case Layers.DrawTop:
						// pen and width is determined by current layer
						((DrawingLayer)coCurrentLayer).PenColor = value;
						break;
				}

			}
		}

		/// <summary>
		/// GUI Move validation, not this can be taken from any available color
		/// </summary>
		public MoveGeneration MoveInput 
		{
			get
			{
				return coMoveInput;
			}
			set
			{
				coMoveInput = value;
			}
		}

		/// <summary>
		/// Default attacking square color
		/// </summary>
		/// <value>Attacks Color</value>
		/// <returns>Retrieves the attacking square color </returns>
		public Color AttacksColor
		{
			get
			{
				return coAttacksColor;
			}
			set
			{
				coAttacksColor = value;
			}
		}

		/// <summary>
		/// Default White square color
		/// </summary>
		/// <value>White Square Color</value>
		/// <returns>Retrieves the white square color </returns>
		public Color WhiteColor
		{
			get
			{
				return BoardLayer.WhiteColor;
			}
		}

		/// <summary>
		/// Default border color
		/// </summary>
		/// <value>Border Square Color</value>
		/// <returns>Retrieves the border square color </returns>
		public Color BoarderColor
		{
			get
			{
				return BoarderLayer.BoarderColor;
			}
		} 

		/// <summary>
		/// Default black square color
		/// </summary>
		/// <value>Black Square Color</value>
		/// <returns>Retrieves the black square color </returns>
		public Color BlackColor
		{
			get
			{
				return BoardLayer.BlackColor;
			}
		}

		/// <summary>
		/// Default drawing pen width
		/// </summary>
		public int DefaultPenWidth
		{
			get
			{
				// When the active layer is not a drawing layer, reads return 0 and writes are
				// ignored.
				int penWidth = 0;

				switch (coLayers)
				{
					case Layers.DrawMid:
					case Layers.DrawTop:
						// pen and width is determined by current layer
						penWidth = ((DrawingLayer)coCurrentLayer).PenWidth;
						break;
				}
				return penWidth;
			}
			set
			{
				switch (coLayers)
				{
					case Layers.DrawMid:
					case Layers.DrawTop:
						// pen and width is determined by current layer
						((DrawingLayer)coCurrentLayer).PenWidth = value;
						break;
				}
			}
		}

		/// <summary>
		/// Either draws the white pieces to the top or
		/// draws the black pieces to the top
		/// </summary>
		/// <value>IsFlipped</value>
		/// <returns>Boolean value 
		/// </returns>
		public bool IsFlipped
		{
			get
			{
				return coIsFlipped;
			}
			set
			{
				// flip for bottom black squares
				// flipped for bottom white squares
				coIsFlipped = value;

				// Borders must be regenerated before the squares, because GenerateBoard places
				// squares using the border width.
				BoarderLayer.GenerateBoarders ();
				BoarderLayer.IsRedraw = true;

				BoardLayer.IsRedraw = true;
				PieceLayer.IsRedraw = true;

				GenerateBoard();
				if (null != Control)
					Control.Invalidate();
			}
		}

		/// <summary>
		/// Is piece current dragging in motion
		/// </summary>
		public bool IsShowPieceDragging
		{
			get
			{
				return PieceLayer.IsShowPieceDragging;
			}
			set
			{
				PieceLayer.IsShowPieceDragging = value;
			}
		}

		/// <summary>
		/// Is the particular layer currently being dragged ?
		/// </summary>
		/// <value>Boolean value</value>
		/// <returns>If any layer is dragging</returns>
		public bool IsLayerDragging 
		{
			get
			{
				bool drag = false;
						
				foreach (IDrawable canvas in this)
				{
					if (canvas.IsDragging)
					{
						drag = true;
						break;
					}
				}
				return drag;
			}
		}  

		/// <summary>
		/// Get/set the fen notation which details board piece positions
		/// </summary>
		public string FenNotation
		{
			get
			{
				// Has to of moved a piece first
				if (PieceLayer.Validation == null)
					return "";

				return PieceLayer.Validation.FenNotation;
			}
			set
			{
				// blank string is ignored
				if (value.Length > 0)
				{
					coFenNotation.Parse(value);

					IsRedraw = true;
					if (null != Control)
						Control.Invalidate();
				}
			}
		}

		/// <summary>
		/// The fen notation format
		/// </summary>
		public string FenFormat
		{
			get
			{
				return coFenNotation.Format;
			}
			set
			{
				coFenNotation.Format = value;
				if (PieceLayer.Validation != null)
					PieceLayer.Validation.FenFormat = value;
				
			}
		}

		/// <summary>
		/// get the images as string notation
		/// </summary>
		public string ImageFenNotation
		{
			get
			{
				return PieceLayer.ToString();
			}
		}

		/// <summary>
		/// Pieces imagelist
		/// </summary>
		public ImageList ChessImages 
		{
			set 
			{
				PieceLayer.ChessImages = value;
			}
		}

		/// <summary>
		/// How to validate moves
		/// </summary>
		public IValidation Validation 
		{
			get
			{
				return PieceLayer.Validation;
			}
			set
			{
				// detach previous move validation
				if (PieceLayer.Validation != null)
					coFenNotation.RemoveEvents(PieceLayer.Validation.PositionEvents);

				PieceLayer.Validation = value;

				// this is the current validation object
				if (value != null)
					coFenNotation.AddEvents(PieceLayer.Validation.PositionEvents);
				
			}
		}

		/// <summary>
		/// Board editting is enabled
		/// </summary>
		public bool IsEditting
		{
			get
			{
				return coIsEditting;
			}
			set
			{
				coIsEditting = value;
			}
		}

		/// <summary>
		/// Board drawing is enabled
		/// </summary>
		public bool IsDrawing
		{
			get
			{
				return coIsDrawing;
			}
			set
			{
				coIsDrawing = value;
			}
		}
		#endregion

		#region - IChessboardGui

		/// <summary>
		/// Create a new initial position first up
		/// </summary>
		public void NewPosition()
		{
			// Rebuild from fen notation
			FenNotation = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";
		}

		/// <summary>
		/// Clear all the pieces
		/// </summary>
		public void ClearPosition()
		{
			// Rebuild from fen notation
			FenNotation = "8/8/8/8/8/8/8/8 w ----";
		}  

		/// <summary>
		/// Current layer for drawings, colors, highlights, circles, x-marks and such
		/// </summary>
		/// <value>Layers layer</value>
		/// <returns>Returns what layer is currently being used</returns>
		public Layers ActiveLayer
		{
			get
			{
				return coLayers;
			}
			set
			{
				coLayers = value;
				// Layers.Surface and any unlisted value leave no current layer. Layer-specific
				// members then do nothing, or return their defaults.
				coCurrentLayer = null;

				switch (coLayers)
				{
					case Layers.Board:
						coCurrentLayer = BoardLayer;
						break;
					case Layers.Boarder:
						coCurrentLayer = BoarderLayer;
						break;
					case Layers.DrawMid:
						coCurrentLayer = MidDrawingLayer;
						break;
					case Layers.DrawTop:
						coCurrentLayer = TopDrawingLayer;
						break;
					case Layers.Piece:
						coCurrentLayer = PieceLayer;
						break;
					case Layers.Surface:
						coCurrentLayer = null;
						break;
				}
			}
		}

		/// <summary>
		/// Is layer enabled
		/// </summary>
		public bool IsLayerEnabled
		{
			get
			{
				bool enabled = false;

				if (coCurrentLayer != null)
					enabled = coCurrentLayer.IsEnabled;

				return enabled;
			}
			set
			{
				if (coCurrentLayer != null)
					coCurrentLayer.IsEnabled = value;

			}
		}

		/// <summary>
		/// Notation for this current layer
		/// </summary>
		public string LayerNotation
		{
			get
			{
				string notation = null;

				if (coCurrentLayer != null)
					notation = coCurrentLayer.ToString();

				return notation;
			}
			set
			{
				if (coCurrentLayer != null)
					coCurrentLayer.FromString(value);
			}
		}

		/// <summary>
		/// Highlight a square in the current layer
		/// </summary>
		public void Highlight (Color color, int width, string notation)
		{
			// Chessboard drawing can only be done within mid and top layers
			switch (coLayers)
			{
				case Layers.DrawMid:
				case Layers.DrawTop:
					((DrawingLayer)coCurrentLayer).Highlight(color, width, notation);
					break;
			}
		}

		/// <summary>
		/// Draw an arrow from - to square in the current layer
		/// </summary>
		public void Arrow (Color color, int width, string from, string to)
		{			
			// Chessboard drawing can only be done within mid and top layers
			switch (coLayers)
			{
				case Layers.DrawMid:
				case Layers.DrawTop:
					((DrawingLayer)coCurrentLayer).Arrow(color, width, from, to);
					break;
			}
		}

		/// <summary>
		/// Draw an circle around a square in the current layer
		/// </summary>
		public void Circle (Color color, int width, string notation)
		{
			// Chessboard drawing can only be done within mid and top layers
			switch (coLayers)
			{
				case Layers.DrawMid:
				case Layers.DrawTop:
					((DrawingLayer)coCurrentLayer).Circle(color, width, notation);
					break;
			}
		}

		/// <summary>
		/// Draw 'X' marks over square in the current layer
		/// </summary>
		public void Xmarks (Color color, int width, string notation)
		{
			// Chessboard drawing can only be done within mid and top layers
			switch (coLayers)
			{
				case Layers.DrawMid:
				case Layers.DrawTop:
					((DrawingLayer)coCurrentLayer).Xmarks(color, width, notation);
					break;
			}
		}

		/// <summary>
		/// Draw a balloon message
		/// </summary>
		public void Balloon (string text, int orientation, Rectangle rect)
		{
			switch (coLayers)
			{
				// Chessboard drawing can only be done within mid and top layers
				case Layers.DrawMid:
				case Layers.DrawTop:
					((DrawingLayer)coCurrentLayer).Balloon(text, orientation, rect);
					break;

				case Layers.Surface:
					// Balloons can also be placed directly on the surface
					string notation = "b:" + rect.X + ":" + rect.Y + ":" + rect.Width + ":" + rect.Height;
					DrawBalloon db;

					if (orientation < 0)
					{
						Remove(notation);
					}
					else
					{
						Remove(notation);
						db = new DrawBalloon (Control);
						db.Settings = TopDrawingLayer.BalloonSettings;
						// Surface balloons are drawn half transparent, using an alpha of 128 out
						// of 255. They borrow the settings of the top drawing layer.
						db.AlphaBlending = 128;
						db.Orientation = orientation;
						db.Text = text;
						db.Square = rect;
						db.Name = notation;
						Add (db);
					}
					IsRedraw = true;
					break;
			}
		}

		/// <summary>
		/// Clear the contents of the current active layer
		/// </summary>
		public void ClearLayer()
		{
			switch (coLayers)
			{
				case Layers.Surface:
					// On the surface, only unlocked drawables are cleared, so the locked layers
					// stay in place.
					ClearUnlocked();
					break;
				default:
					if (coCurrentLayer != null)
						coCurrentLayer.Clear();
					break;
			}
		}

		/// <summary>
		/// Color to fill the boarder
		/// </summary>
		public void ColorBoarder(Color color)
		{
			BoarderLayer.Color = color;
		}

		/// <summary>
		/// Fill the squares with colors
		/// </summary>
		public void ColorSquares(Color white, Color black)
		{
			BoardLayer.ColorSquares(white, black);
		}

		/// <summary>
		/// Fill the squares with colors
		/// </summary>
		public void ColorSquares(Bitmap colorWhite, Bitmap colorBlack)
		{
			BoardLayer.ColorSquares(colorWhite, colorBlack);
		}

		/// <summary>
		/// AlternateColor squares
		/// </summary>
		public void AlternateColorSquares(BitArray squareArray, Color color)
		{
			BoardLayer.AlternateColorSquares(squareArray, color);
		}

		/// <summary>
		/// Retrieve the last alternate color squares array
		/// </summary>
		public BitArray LastHighlights
		{
			get
			{
				return BoardLayer.LastHighlights;
			}
		}

		/// <summary>
		/// Retrieve current surface as an image
		/// </summary>
		public Bitmap ChessImage()
		{
			// The surface is rendered first so the copy reflects any pending redraws. A clone is
			// returned so the caller owns a bitmap apart from the surface buffer.
			Render();
			return coBitmap.Clone() as Bitmap;
		}

		/// <summary>
		/// Retrieve the square rectangle by chess notation
		/// </summary>
		public Rectangle NotationSquare(string notation)
		{
			PieceSquare ps = FindPiece(notation);
			if (ps != null)
				return ps.Square;

			// An unknown notation gives an empty rectangle instead of null.
			return new Rectangle(0, 0, 0, 0);
		}
		/// <summary>
		/// Hide pieces
		/// </summary>
		public void Hide(Pieces pieces, CompassHeading heading)
		{
			PieceLayer.Hide(pieces, heading);
			if (null != Control)
				Control.Invalidate();
		}

		#endregion
	}
}
