/*
 * Bundles the colors, bounds and stroke options for one drawing as public fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace Lanrovik.Imaging.Draw {
	/// <summary>
	/// Assignment copies all fields, so editing a copy leaves the original unchanged.
	/// </summary>
	public struct GraphicSettings
	{
		public Color BackColor;
		public Color ForeColor;
		public Color TextColor;
		public Color BorderColor;
		
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public int Orientation;
		public int PenWidth;
		public float Radius;
		public int AlphaBlending;
		public Boolean ApplyBorder;
	}
}
