/*
 * Builds an ImageList of square tiles for a chessboard control, each sized to the given Size. The
 * constructor overload chosen sets the images. One builds a single highlight outline on a
 * transparent background. One builds a pair of solid light and dark squares. One builds a plain
 * square and a hatched copy. Dispose releases the list, which callers reach through the public
 * SquareImages field.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Lanrovik.Control.Chessboard
{
	public class SquareImageList : IDisposable
	{
		public SquareImageList(Color highlight, Size aSize, float width)
		{
			SquareImages = new ImageList();
			SquareImages.ImageSize = aSize;

			Bitmap bitmap = new Bitmap(aSize.Width, aSize.Height, PixelFormat.Format24bppRgb);
			Graphics g = Graphics.FromImage(bitmap);

			Brush brush = new SolidBrush( Color.Magenta );
			g.FillRectangle( brush, 0, 0, aSize.Width, aSize.Height );
			brush.Dispose();

			Pen pen = new Pen( highlight, width );
			int x = 0;
			int y = 0;
			int w = aSize.Width;
			int h = aSize.Height;

			// The pen is centred on the rectangle's edge, so wide pens are inset by half their
			// width; e.g. width 3 on 40x40 gives x = y = 1 and w = h = 37.
			if (width > 1.0f)
			{
				x = (int) (width / 2.0f);
				y = (int) (width / 2.0f);
				w -= (int) width;
				h -= (int) width;
			}
			g.DrawRectangle( pen, x, y, w, h );
			pen.Dispose();

			// Magenta is the mask colour, so everything except the outline draws as transparent.
			SquareImages.Images.Add( bitmap, Color.Magenta );
			g.Dispose();
		}

		public SquareImageList( Color white, Color black, Size aSize )
		{
			SquareImages = new ImageList();
			SquareImages.ImageSize = aSize;

			Bitmap bitmap = new Bitmap(aSize.Width, aSize.Height, PixelFormat.Format24bppRgb);
			Graphics g = Graphics.FromImage(bitmap);

			Brush brush = new SolidBrush( white );
			g.FillRectangle( brush, 0, 0, aSize.Width, aSize.Height );
			brush.Dispose();

			// The white square is index 0, and the black one added below is index 1.
			SquareImages.Images.Add( bitmap );
			g.Dispose();

			bitmap = new Bitmap(aSize.Width, aSize.Height, PixelFormat.Format24bppRgb);
			g = Graphics.FromImage(bitmap);
			brush = new SolidBrush( black );
			g.FillRectangle( brush, 0, 0, aSize.Width, aSize.Height );
			brush.Dispose();

			SquareImages.Images.Add( bitmap );
			g.Dispose();
		}

		public SquareImageList( Color square, Size aSize, Color hatch )
		{
			SquareImages = new ImageList();
			SquareImages.ImageSize = aSize;

			Bitmap bitmap = new Bitmap(aSize.Width, aSize.Height, PixelFormat.Format24bppRgb);
			Graphics g = Graphics.FromImage(bitmap);

			Brush brush = new SolidBrush( square );
			g.FillRectangle( brush, 0, 0, aSize.Width, aSize.Height );
			brush.Dispose();
			g.Dispose();

			SquareImages.Images.Add( bitmap );

			bitmap = new Bitmap(aSize.Width, aSize.Height, PixelFormat.Format24bppRgb);
			g = Graphics.FromImage(bitmap);

			brush = new HatchBrush( HatchStyle.BackwardDiagonal, hatch, square );
			g.FillRectangle( brush, 0, 0, aSize.Width, aSize.Height );
			brush.Dispose();
			g.Dispose();

			// Index 1 is the square hatched with backward diagonals in the hatch colour over the
			// square colour.
			SquareImages.Images.Add( bitmap );
		}

		public void Dispose()
		{
			SquareImages.Dispose();
		}

		public ImageList SquareImages;
	}
}
