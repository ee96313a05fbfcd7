namespace Lanrovik.Control.Chessboard
{
	using System;
	using System.Collections;
	using System.Drawing;

	using Lanrovik.Imaging;

	/// <summary>
	/// A drawable that holds named drawables; it draws its own content and then its drawables,
	/// in the order they were added.
	/// </summary>
	public class Layer : IDrawable, IEnumerable
	{
		#region - class Variables

		private string coName;
		private Rectangle coSquare;
		private Color coBackground;
		private IDrawable coParent;
		private bool coIsEnabled;
		private bool coIsRedraw;
		private bool coIsLocked;
		private bool coIsDragging;
		private ArrayList coDrawables;

		#endregion

		#region - class Construction

		/// <summary>
		/// Layers are created with Color.Magenta, the colour that is treated as transparent.
		/// </summary>
		public Layer(Rectangle rectangle, Color background)
		{
			// The drawables exist before Square is set, because a derived Square may count them.
			coDrawables = new ArrayList();
			coBackground = background;
			coIsEnabled = true;
			coIsRedraw = true;
			Square = rectangle;
		}

		#endregion

		#region - class Properties

		public string Name
		{
			get
			{
				return coName;
			}
			set
			{
				coName = value;
			}
		}

		public virtual Rectangle Square
		{
			get
			{
				return coSquare;
			}
			set
			{
				coSquare = value;
			}
		}

		/// <summary>
		/// Background colour the layer was created with
		/// </summary>
		public Color Background
		{
			get
			{
				return coBackground;
			}
		}

		public IDrawable Parent
		{
			get
			{
				return coParent;
			}
			set
			{
				coParent = value;
			}
		}

		/// <summary>
		/// A layer that is not enabled draws nothing
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				return coIsEnabled;
			}
			set
			{
				coIsEnabled = value;
			}
		}

		public bool IsRedraw
		{
			get
			{
				return coIsRedraw;
			}
			set
			{
				coIsRedraw = value;
			}
		}

		public bool IsLocked
		{
			get
			{
				return coIsLocked;
			}
			set
			{
				coIsLocked = value;
			}
		}

		public virtual bool IsDragging
		{
			get
			{
				return coIsDragging;
			}
			set
			{
				coIsDragging = value;
			}
		}

		/// <summary>
		/// Number of drawables held
		/// </summary>
		public int Count
		{
			get
			{
				return coDrawables.Count;
			}
		}

		#endregion

		#region - class Methods

		/// <summary>
		/// Adds a drawable and becomes its parent
		/// </summary>
		public void Add(IDrawable drawable)
		{
			drawable.Parent = this;
			coDrawables.Add(drawable);
			IsRedraw = true;
		}

		/// <summary>
		/// Removes and disposes the drawable of that name; an unknown name does nothing
		/// </summary>
		public void Remove(string name)
		{
			foreach (IDrawable drawable in coDrawables)
			{
				if (drawable.Name == name)
				{
					coDrawables.Remove(drawable);
					drawable.Dispose();
					IsRedraw = true;
					break;
				}
			}
		}

		/// <summary>
		/// Removes and disposes the drawables that are not locked
		/// </summary>
		public void ClearUnlocked()
		{
			foreach (IDrawable drawable in coDrawables.ToArray())
			{
				if (!drawable.IsLocked)
				{
					coDrawables.Remove(drawable);
					drawable.Dispose();
				}
			}
			IsRedraw = true;
		}

		/// <summary>
		/// Removes and disposes every drawable
		/// </summary>
		public virtual void Clear()
		{
			foreach (IDrawable drawable in coDrawables)
				drawable.Dispose();
			coDrawables.Clear();
			IsRedraw = true;
		}

		/// <summary>
		/// Loads the layer from its notation; a layer without a notation ignores it
		/// </summary>
		public virtual void FromString(string str)
		{
		}

		public bool HitTest(Point point)
		{
			return Square.Contains(point);
		}

		/// <summary>
		/// Draws the layer's own content, then its drawables; nothing while not enabled
		/// </summary>
		public void Render(Graphics graphics)
		{
			if (IsEnabled)
			{
				RenderLayer(graphics);
				foreach (IDrawable drawable in coDrawables)
					drawable.Render(graphics);
			}
			IsRedraw = false;
		}

		/// <summary>
		/// The layer's own content, drawn below its drawables
		/// </summary>
		protected virtual void RenderLayer(Graphics graphics)
		{
		}

		public IEnumerator GetEnumerator()
		{
			return coDrawables.GetEnumerator();
		}

		public virtual void Dispose()
		{
			Clear();
		}

		#endregion
	}
}
