namespace Lanrovik.Control.Helper
{
	using System.Drawing;

	using Lanrovik.Control.Chessboard;

	/// <summary>
	/// The layer under everything: it holds the layers, locked, and drawables such as balloons,
	/// and renders all of them over its background into one bitmap.
	/// </summary>
	public class Surface : Layer
	{
		#region - class Variables

		/// <summary>
		/// The rendered surface, of the Square's size
		/// </summary>
		protected Bitmap coBitmap;

		#endregion

		#region - class Construction

		public Surface(Rectangle rectangle, Color background) : base(rectangle, background)
		{
		}

		#endregion

		#region - class Methods

		/// <summary>
		/// Adds a layer, locked so that ClearUnlocked keeps it
		/// </summary>
		public void Layer(Layer layer)
		{
			layer.IsLocked = true;
			Add(layer);
		}

		/// <summary>
		/// Paints the background and every layer and drawable, in the order added, into coBitmap
		/// </summary>
		public void Render()
		{
			if (coBitmap == null || coBitmap.Size != Square.Size)
			{
				if (coBitmap != null)
					coBitmap.Dispose();
				coBitmap = new Bitmap(Square.Width, Square.Height);
			}

			using (Graphics graphics = Graphics.FromImage(coBitmap))
			{
				graphics.Clear(Background);
				Render(graphics);
			}
		}

		#endregion
	}
}
