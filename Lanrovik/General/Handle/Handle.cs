using System;
using System.Windows.Forms;

namespace Lanrovik.General.Handle {
	/// <summary> Delegates for drag and drop. </summary>
	public interface IDragDropEvents {
		// Public Functions
		void DragDropEvent(Object sender, DragEventArgs e); 
		/// <summary>
		/// Called as a drag enters the control; e.Effect must be set here or the drop is refused.
		/// </summary>
		void DragEnterEvent(Object sender, DragEventArgs e); 
		/// <summary>
		/// Called when the drag leaves or is cancelled, so temporary drawing should be cleared
		/// here.
		/// </summary>
		void DragLeaveEvent(Object sender, EventArgs e); 
		/// <summary>
		/// Fires over and over while dragging, so work done here should stay light.
		/// </summary>
		void DragOverEvent(Object sender, DragEventArgs e); 
	}

	/// <summary> Delegates for mouse events. </summary>
	public interface IMouseEvents {
		// Public Functions
		void EnterEvent(Object sender, EventArgs e);
		/// <summary>
		/// Takes plain EventArgs, since no mouse position comes with leave or hover.
		/// </summary>
		void LeaveEvent(Object sender, EventArgs e);
		void HoverEvent(Object sender, EventArgs e);
		/// <summary>
		/// MouseEventArgs carries the button, which tells left-button piece moves from right-button
		/// drawing.
		/// </summary>
		void DownEvent(Object sender, MouseEventArgs e);
		void UpEvent(Object sender, MouseEventArgs e);
		/// <summary>
		/// Fires on each pointer move, which makes it the path for dragging pieces and drawing.
		/// </summary>
		void MoveEvent(Object sender, MouseEventArgs e);
	}

}
