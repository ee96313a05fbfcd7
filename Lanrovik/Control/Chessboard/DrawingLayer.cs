namespace Lanrovik.Control.Chessboard
{
	using System;
	using System.Drawing;
	using System.Resources;
	using System.Windows.Forms;
	using Lanrovik.Imaging;
	using Lanrovik.Imaging.Draw;
	using Lanrovik.General.Handle;

	/// <summary>
	/// A layer for drawing
	/// </summary>
	public class DrawingLayer : Layer, IMouseEvents
	{

		#region - class Variables

		private Keys coKey;
		private int coPenWidth;
		private Color coCurrentColor;
		private GraphicSettings coBalloonSettings;

		private PieceSquare coFirstSquare;

		#endregion

		#region - class Properties

		/// <summary>
		/// Default button for no chessboard effects
		/// </summary>
		public Keys CurrentKey
		{
			get
			{
				return coKey;
			}
			set
			{
				coKey = value;
			}
		}

		/// <summary>
		/// Default drawing color
		/// </summary>
		public Color PenColor
		{
			get
			{
				return coCurrentColor;
			}
			set
			{
				coCurrentColor = value;
			}
		}

		/// <summary>
		/// Default drawing pen width
		/// </summary>
		public int PenWidth
		{
			get
			{
				return coPenWidth;
			}
			set
			{
				coPenWidth = value;
			}
		}  

		/// <summary>
		/// Default drawing balloon
		/// </summary>
		public GraphicSettings BalloonSettings
		{
			get
			{
				return coBalloonSettings;
			}
			set
			{
				coBalloonSettings = value;
			}
		}  
		#endregion

		#region - class Constructors

		/// <summary>
		/// Initial start up 
		/// </summary>
		public DrawingLayer (Rectangle rectangle, Color background) : base(rectangle, background)
		{
			// NumPad0 matches none of the mouse cases, so no drawing happens on a click until
			// CurrentKey is set.
			coKey = Keys.NumPad0;
			PenColor = Color.DarkBlue;
			PenWidth = 4;

			// create with default settings
			coBalloonSettings = new GraphicSettings();
			this.coBalloonSettings.BackColor = Color.LightYellow;
			this.coBalloonSettings.BorderColor = Color.Red;
			this.coBalloonSettings.X = 25;
			this.coBalloonSettings.Y = 25;
			this.coBalloonSettings.PenWidth = 1;
			this.coBalloonSettings.Radius = 5.0f;
			this.coBalloonSettings.Height = 50;
			this.coBalloonSettings.Width = 100;
			this.coBalloonSettings.TextColor = Color.DarkGreen;
			this.coBalloonSettings.ApplyBorder = true;
			this.coBalloonSettings.Orientation = 6;
		}
		#endregion

		#region - class Methods

		/// <summary>
		/// Notation of the drawings on this layer
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder notation = new System.Text.StringBuilder();
			bool append = false;
			
			DrawOnMouseEvents drawing;
			
			foreach (IDrawable canvas in this)
			{
				drawing = canvas as DrawOnMouseEvents;

				// empty by default
				if (drawing != null)
				{
					// Entries are separated by '/' and have the form name:#html-colour:penwidth,
					// for example "h:e4:#00008B:4". The name already carries the type and the
					// squares, which FromString depends on.
					if (append)
						notation.Append ("/");
					else
						append = true;

					// Highlight colors
					notation.Append (drawing.Name);
					notation.Append (":");
					notation.Append (ColorTranslator.ToHtml(drawing.Pen.Color));
					notation.Append (":");
					notation.Append (drawing.Pen.Width);
				}
			}

			return notation.ToString();
		}

		/// <summary>
		/// Load surface
		/// </summary>
		public override void FromString(string str)
		{
			string[] layerDetail;
			string[] drawingDetail;

			// Entry kinds are told apart by the first field. Arrow entries have one more square
			// field, so their colour and width are shifted by one position. Unknown kinds are
			// skipped.
			layerDetail = str.Split('/');
			foreach (string s in layerDetail)
			{
				drawingDetail = s.Split(':');
				switch (drawingDetail[0])
				{
					case "h":
						// Highlight squares
						Highlight(
							ColorTranslator.FromHtml (drawingDetail[2]),
							Convert.ToInt16(drawingDetail[3]),
							drawingDetail[1]
							);
						break;

					case "c":
						// Circle squares
						Circle (
							ColorTranslator.FromHtml (drawingDetail[2]),
							Convert.ToInt16(drawingDetail[3]),
							drawingDetail[1]
							);
						break;

					case "x":
						// Xmarks
						Xmarks (
							ColorTranslator.FromHtml (drawingDetail[2]),
							Convert.ToInt16(drawingDetail[3]),
							drawingDetail[1]
							);
						break;

					case "a":
						// arrowed
						Arrow (
							ColorTranslator.FromHtml (drawingDetail[3]),
							Convert.ToInt16(drawingDetail[4]),
							drawingDetail[1],
							drawingDetail[2]
							);
						break;

					case "b":
						// balloon

						// ignore x:y:width:height
						break;
				}
			}

			// Picture mode ready to save
			IsRedraw = true;
			// Parent must already be set, or this line throws; ChessSurface sets it in its
			// constructor.
			Parent.IsRedraw = true;
		}  

		/// <summary>
		/// Resizing of board
		/// </summary>
		public void Resized ()
		{
			// The drawings are saved as notation before Clear, because they are rebuilt from
			// square names that map to the new rectangles.
			string drawing = ToString();
			this.Clear ();

			FromString (drawing);
		}

		/// <summary>
		/// Highlight square colour
		/// </summary>
		/// <param name="color">Graphic object color</param>
		/// <param name="width">Pen width</param>
		/// <param name="notation">Square notation</param>
		public void Highlight (Color color, int width, string notation)
		{
			// parent has sorted all squares
			// surface is totally responsible for display of board squares
			ChessSurface surface = (ChessSurface) Parent;
			string drawingName = "h:" + notation;

			// compute parent's surface
			PieceSquare ps = surface.FindPiece (notation);

			if (ps != null)
			{
				// Passing Transparent as the colour erases the mark on that square rather than
				// drawing an invisible one.
				if (Color.Transparent == color)
				{
					this.Remove (drawingName);
				}
				else
				{
					// Prevent overlapP
					// place in drawing canvas collections based on square
					this.Remove (drawingName);

					DrawSquare ds = new DrawSquare (surface.Control, color, width);
					ds.Square = ps.Square;
					ds.Name = drawingName;
					this.Add(ds);
				}

				// tells surface this canvas has been drawn on
				this.IsRedraw = true;

				// tells the surface it needs to be redrawn
				surface.IsRedraw = true;
			}
		}  

		/// <summary>
		/// Draw arrow notations
		/// </summary>
		/// <param name="color">Graphic object color</param>
		/// <param name="width">Pen width</param>
		/// <param name="from">Notation square to arrow from</param>
		/// <param name="to">Notation square to arrow to</param>
		public void Arrow (Color color, int width, string from, string to)
		{
			// parent has sorted all squares
			// surface is totally responsible for display of board squares
			ChessSurface surface = (ChessSurface) Parent;

			// compute parent's surface
			PieceSquare psFrom = surface.FindPiece (from);
			PieceSquare psTo = surface.FindPiece (to);
			// Arrows are keyed by their direction, so an arrow from e2 to e4 and one from e4 to e2
			// are two separate drawings.
			string drawingName = "a:" + from + ":" + to;

			if (psFrom != null && psTo != null)
			{
				if (Color.Transparent == color)
				{
					this.Remove (drawingName);
				}
				else
				{
					// Prevent overlapP
					// place in drawing canvas collections based on square
					this.Remove (drawingName);

					// move point to center of square for a nice mathematical center
					DrawArrow ds = new DrawArrow (surface.Control, color, width);
					// The arrow runs from the centre of one square to the centre of the other; for
					// a 50 pixel square at (20,20), the centre is (45,45).
					ds.StartPoint = new Point (psFrom.Square.X + (psFrom.Square.Width / 2),
										 psFrom.Square.Y + (psFrom.Square.Height / 2));
					ds.EndPoint = new Point (psTo.Square.X + (psTo.Square.Width / 2),
										 psTo.Square.Y + (psTo.Square.Height / 2));
					ds.Name = drawingName;
					this.Add(ds);
				}


				// tells surface this canvas has been drawn on
				this.IsRedraw = true;

				// tells the surface it needs to be redrawn
				surface.IsRedraw = true;
			}
		}

		/// <summary>
		/// Draw circle around square notations
		/// </summary>
		/// <param name="color">Graphic object color</param>
		/// <param name="width">Pen width</param>
		/// <param name="notation">Square notation</param>
		public void Circle (Color color, int width, string notation)
		{
			// parent has sorted all squares
			// surface is totally responsible for display of board squares
			ChessSurface surface = (ChessSurface) Parent;

			// compute parent's surface
			PieceSquare ps = surface.FindPiece (notation);
			string drawingName = "c:" + notation;

			if (ps != null)
			{
				if (Color.Transparent == color)
				{
					this.Remove(drawingName);
				}
				else
				{
					// Prevent overlap
					// place in drawing canvas collections based on square
					this.Remove(drawingName);

					DrawCircle dc = new DrawCircle (surface.Control, color, width);
					dc.Square = ps.Square;
					dc.Name = drawingName;
					this.Add(dc);
				}

				// tells surface this canvas has been drawn on
				this.IsRedraw = true;

				// tells the surface it needs to be redrawn
				surface.IsRedraw = true;
			}
		}  

		/// <summary>
		/// Marks a 'X' over square(s)
		/// </summary>
		/// <param name="color">Graphic object color</param>
		/// <param name="width">Pen width</param>
		/// <param name="notation">Square notation</param>
		public void Xmarks (Color color, int width, string notation)
		{
			ChessSurface surface = (ChessSurface) Parent;

			// compute parent's surface
			PieceSquare ps = surface.FindPiece (notation);
			string drawingName = "x:" + notation;

			if (ps != null)
			{
				if (Color.Transparent == color)
				{
					this.Remove(drawingName);
				}
				else
				{
					// Prevent overlap
					// place in drawing canvas collections based on square
					this.Remove(drawingName);

					DrawXmarks dc = new DrawXmarks (surface.Control, color, width);
					dc.Square = ps.Square;
					dc.Name = drawingName;
					this.Add(dc);
				}

				// tells surface this canvas has been drawn on
				this.IsRedraw = true;

				// tells the surface it needs to be redrawn
				surface.IsRedraw = true;
			}
		}

		/// <summary>
		/// Display a message with arrow which discusses the chessboard position/move/action
		/// </summary>
		public void Balloon (string text, int orientation, Rectangle rect)
		{
			ChessSurface surface = (ChessSurface) Parent;
			string notation = "b:" + rect.X + ":" + rect.Y + ":" + rect.Width + ":" + rect.Height;
			DrawBalloon db;

			if (orientation < 0)
			{
				Remove(notation);
			}
			else
			{
				Remove(notation);
				db = new DrawBalloon (surface.Control);
				db.Settings = BalloonSettings;
				db.Orientation = orientation;
				db.Text = text;
				db.Square = rect;
				db.Name = notation;
				Add (db);
			}
			// tells surface this canvas has been drawn on
			this.IsRedraw = true;
			
			// tells the surface it needs to be redrawn
			surface.IsRedraw = true;
		}

		#endregion

		#region - IMouseEvents Members

		/// <summary>
		/// Mouse move into is the chessboard area
		/// </summary>
		public void EnterEvent(object sender, EventArgs e) 
		{
		}

		/// <summary>
		/// Mouse left the area
		/// </summary>
		public void LeaveEvent(object sender, EventArgs e) 
		{
		}

		/// <summary>
		/// Mouse hovering
		/// </summary>
		public void HoverEvent(object sender, EventArgs e) 
		{
		}

		/// <summary>
		/// Mouse left button has been pressed down
		/// </summary>
		public void DownEvent(object sender, MouseEventArgs e)
		{
			// each move will determination certain chess functions, for instance
			// Double click could be for highlights :- for user's that of a left handed persuasion
			// Ctrl key could be for Xmarks :- another convenient way for some to remember their key functions

			// chess board surface
			ChessSurface surface = (ChessSurface) Parent;
			// The pressed square is remembered for UpEvent. Pressing outside the board stores
			// null, which cancels any arrow.
			coFirstSquare = surface.FindPiece (e.X, e.Y);
			
			// make sure we hit a square
			if (coFirstSquare != null)
			{

				switch (coKey)
				{
					// The A, B, W and Y keys do nothing on press. Of these, only A draws an arrow,
					// and it does so on release in UpEvent.
					case Keys.A:
					case Keys.B:
					case Keys.W:
					case Keys.Y:
						// Arrows in motion therefore nothing to do with first square
						break;

					case Keys.C:
						// Circle square
						Circle (PenColor, PenWidth, coFirstSquare.Name);
						surface.Control.Invalidate();
						break;

					case Keys.H:
					case Keys.V:
						// Highlight
						Highlight (PenColor, PenWidth, coFirstSquare.Name);
						surface.Control.Invalidate();
						break;

					case Keys.X:
						// Square me in
						Xmarks (PenColor, PenWidth, coFirstSquare.Name);
						surface.Control.Invalidate();
						break;

					// Pressing Z on any square clears every drawing on this layer.
					case Keys.Z:
						// clear
						Clear();
						surface.Control.Invalidate();
						break;
				}
			}
		}

		/// <summary>
		/// Mouse button has been released
		/// </summary>
		public void UpEvent(object sender, MouseEventArgs e)
		{
			// chess board surface
			ChessSurface surface = (ChessSurface) Parent;
			PieceSquare secondSquare = surface.FindPiece (e.X, e.Y);
			
			// make sure we hit a square
			if (secondSquare != null && coFirstSquare != null)
			{
				// make sure it differs from the first square
				if (!secondSquare.Name.Equals(coFirstSquare.Name))
				{
					switch (coKey)
					{
						case Keys.A:
							// Draw arrow 
							Arrow (PenColor, PenWidth, coFirstSquare.Name, secondSquare.Name);
							surface.Control.Invalidate();
							break;

						default:
							break;
					}
				}
			}
		}

		/// <summary>
		/// Mouse moved while enclosed in the area
		/// </summary>
		public void MoveEvent(object sender, MouseEventArgs e)
		{
		}
		
		#endregion
	}
}
