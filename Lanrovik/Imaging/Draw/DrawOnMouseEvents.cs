using System;
using System.Windows.Forms;

namespace Lanrovik.Imaging.Draw
{
    using Control = System.Windows.Forms.Control;

    public abstract partial class DrawOnMouseEvents
    {
        /// <summary>
        /// Keeps the control that the mouse events draw on.
        /// </summary>
        protected DrawOnMouseEvents(Control aControl)
        {
            coControl = aControl;
        }
    }
}
