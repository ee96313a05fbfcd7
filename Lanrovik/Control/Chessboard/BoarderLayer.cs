namespace Lanrovik.Control.Chessboard
{
	using System.Drawing;

	/// <summary>
	/// The frame around the squares
	/// </summary>
	public class BoarderLayer : Layer
	{
		#region - class Variables

		private int coBoarderWidth;
		private Color coColor;
		private Rectangle[] coBoarders;

		#endregion

		#region - class Construction

		public BoarderLayer(Rectangle rectangle, Color background) : base(rectangle, background)
		{
			coBoarderWidth = 8;
			coColor = Color.SaddleBrown;
			GenerateBoarders();
		}

		#endregion

		#region - class Properties

		/// <summary>
		/// Width of the frame in pixels
		/// </summary>
		public int BoarderWidth
		{
			get
			{
				return coBoarderWidth;
			}
			set
			{
				coBoarderWidth = value;
			}
		}

		/// <summary>
		/// Colour of the frame
		/// </summary>
		public Color Color
		{
			get
			{
				return coColor;
			}
			set
			{
				coColor = value;
				IsRedraw = true;
			}
		}

		public Color BoarderColor
		{
			get
			{
				return coColor;
			}
		}

		#endregion

		#region - class Methods

		/// <summary>
		/// Lays the frame out again for the current Square and width: top, bottom, left, right.
		/// The frame lies around eight whole squares, so any remainder of Square is left outside.
		/// </summary>
		public void GenerateBoarders()
		{
			Rectangle s = Square;
			int w = coBoarderWidth;
			int side = (s.Height - 2 * w) / 8 * 8 + 2 * w;
			s.Size = new Size(side, side);
			coBoarders = new Rectangle[] {
				new Rectangle(s.X, s.Y, s.Width, w),
				new Rectangle(s.X, s.Bottom - w, s.Width, w),
				new Rectangle(s.X, s.Y, w, s.Height),
				new Rectangle(s.Right - w, s.Y, w, s.Height)
			};
			IsRedraw = true;
		}

		protected override void RenderLayer(Graphics graphics)
		{
			if (coBoarderWidth > 0)
			{
				using (Brush brush = new SolidBrush(coColor))
					graphics.FillRectangles(brush, coBoarders);
			}
		}

		#endregion
	}
}
