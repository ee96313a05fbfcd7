using System;
using System.Drawing;
using Lanrovik.Imaging.Draw;

namespace Lanrovik.Imaging {
	/// <summary> Drawable is interface to some classes which can be drawn and or scalled. </summary> 
	public interface IDrawable: IDisposable {
		// Properties
		String Name { get;}
		/// <summary>
		/// The pixel bounds used for both drawing and hit testing.
		/// </summary>
		Rectangle Square { get;set;}
		Boolean IsEnabled { get;set;}
		Boolean IsRedraw { get;set;}
		/// <summary>
		/// A locked item is meant to stay where it is.
		/// </summary>
		Boolean IsLocked { get;set;}
		Boolean IsDragging { get;set;}

		// Public Functions
		void Clear();
		/// <summary>
		/// Point is in the same pixel coordinates as Square.
		/// </summary>
		Boolean HitTest(Point point);
		void Render( Graphics graphics);
		/// <summary>
		/// Lets items nest; a null parent marks a top-level item.
		/// </summary>
		IDrawable Parent {get;set;}
	}
}
