/*
 * Lets the user draw shapes on a Windows Forms control with the mouse. DownEvent records where a
 * drag begins, in client and screen coordinates; each MoveEvent erases and redraws a reversible
 * rubber-band line on the screen; UpEvent turns the drag into a box through Square, erases the
 * last rubber band and has the derived class draw the finished shape with DrawFinished. IsDragging
 * links the three handlers, so moves and releases do nothing until a press has started a drag.
 * Derived classes supply the finished shape and HitTest, the balloon building a rounded callout
 * into a cached bitmap, and pens are released in DisposeUnmanaged.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Lanrovik.General;
using Lanrovik.General.Handle;

namespace Lanrovik.Imaging.Draw
{
    using Control = System.Windows.Forms.Control;

    #region DrawingClass

    public abstract partial class DrawOnMouseEvents : Disposable, IMouseEvents, IDrawable
    {
        /// <summary>
        /// Owned by this object: derived constructors or DrawRoundRect create it and
        /// DisposeUnmanaged disposes it, so a pen handed in through the Pen property is disposed
        /// with the object too.
        /// </summary>
        protected Pen coPen;
        private   bool coDragging;
        private   bool coIsLocked;
        /// <summary>
        /// Control whose mouse events drive the drag; it supplies the Graphics for drawing and the
        /// mapping from client to screen points.
        /// </summary>
        private   Control coControl;
        private   Rectangle coRectangle;
        private   string coName;
        private   bool coIsEnabled;
        private   Point coStartPoint;
        private   Point coEndPoint;
        /// <summary>
        /// Screen copies of the drag points are kept because ControlPaint.DrawReversibleLine takes
        /// screen coordinates, while DrawFinished draws with the client points.
        /// </summary>
        private   Point coStartScreenPoint;
        private   Point coEndScreenPoint;
        private   IDrawable coParent;

        /// <summary>
        /// Draws the completed shape in client coordinates; called when a drag ends and again from
        /// Render.
        /// </summary>
        public abstract void DrawFinished(Graphics g);

        /// <summary>
        /// Receives a client point; each derived class decides what counts as a hit.
        /// </summary>
        public abstract bool HitTest(Point point);

        public Point StartPoint
        {
            get
            {
                return coStartPoint;
            }
            set
            {
                coStartPoint = value;
            }
        }


        /// <summary>
        /// Destination point (Client coordinates)
        /// </summary>
        public Point EndPoint
        {
            get
            {
                return coEndPoint;
            }
            set
            {
                coEndPoint = value;
            }
        }


        /// <summary>
        /// Source point (Screen coordinates)
        /// </summary>
        public Point StartScreenPoint
        {
            get
            {
                return coStartScreenPoint;
            }
            set
            {
                coStartScreenPoint = value;
            }
        }


        /// <summary>
        /// Destiantion point (Screen coordinates)
        /// </summary>
        public Point EndScreenPoint
        {
            get
            {
                return coEndScreenPoint;
            }
            set
            {
                coEndScreenPoint = value;
            }
        }


        public bool IsDragging
        {
            get
            {
                return coDragging;
            }
            set
            {
                coDragging = value;
            }
        }

        /// <summary>
        /// Current object's pen.
        /// </summary>
        public Pen Pen
        {
            get
            {
                return coPen;
            }
            set
            {
                coPen = value;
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

        #region Mouse Events

        public void DownEvent(object sender, MouseEventArgs e)
        {
            // A second press during a drag is ignored, so the original start point stays.
            if(!IsDragging)
            {
                StartPoint = new Point(e.X, e.Y);
                // The end starts equal to the start so that the first MoveEvent has a matching
                // line to erase.
                EndPoint = coStartPoint;

                StartScreenPoint = coControl.PointToScreen(StartPoint);
                EndScreenPoint = StartScreenPoint;

                IsDragging = true;
            }

        }


        /// <summary>
        /// The release position in e is not read: the box ends where the last MoveEvent left
        /// EndPoint.
        /// </summary>
        public void UpEvent(object sender, MouseEventArgs e)
        {
            if(IsDragging)
            {
                // Drawing through CreateGraphics is not kept by the control, so the finished shape
                // lasts only until the control repaints, unless Render is called again.
                Graphics g = coControl.CreateGraphics();

                // The dragged box, whichever way the drag went, goes through Square so that
                // overrides such as the balloon's see it; the points keep the drag's direction.
                // Example: start (50,50), end (20,80) gives X 20, Y 50, Width 30, Height 30.
                Point start = coStartPoint, end = coEndPoint;
                Square = new Rectangle(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y), Math.Abs(end.X - start.X), Math.Abs(end.Y - start.Y));
                // The Square setter rewrote both points to the box corners, (20,50) and (50,80) in
                // the example above; restoring them matters for shapes that read the points, such
                // as the arrow, whose head would otherwise sit at (50,80) instead of (20,80).
                StartPoint = start;
                EndPoint = end;

                // Square leaves the screen points untouched, so this erases exactly the last
                // rubber band drawn by MoveEvent before the final shape is painted.
                EraseMoving(g);

                DrawFinished(g);

                g.Dispose();

                // Clearing the flag last keeps later moves from drawing rubber bands until the
                // next press.
                IsDragging = false;
            }

        }

        /// <summary>
        /// Mouse move event called only inside a given control (coControl).
        /// </summary>
        public void MoveEvent(object sender, MouseEventArgs e)
        {
            if(IsDragging)
            {
                Graphics g = this.coControl.CreateGraphics();

                // The old line is erased before EndPoint changes; erasing after the update would
                // draw a second line instead of removing the first.
                EraseMoving(g);

                EndPoint = new System.Drawing.Point(e.X, e.Y);
                // The screen end is recomputed from the new client point so the two stay in step.
                EndScreenPoint = this.coControl.PointToScreen(EndPoint);

                DrawMoving(g);
                g.Dispose();
            }
        }


        /// <summary>
        /// Mouse enter event called only when the mouse enters in a given control.
        /// </summary>
        public void EnterEvent(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Mouse leave event  calls only when the mouse has just left a given control.
        /// </summary>
        public void LeaveEvent(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Mouse hover event called only when the mouse already entered a given control.
        /// </summary>
        public void HoverEvent(object sender, EventArgs e)
        {
        }

        #endregion

        #region Virtual methods

        /// <summary>
        /// Erases the current line when the mouse has licked on the given control's surface (coControl)
        /// </summary>
        /// <param name="g">Control's graphic context</param>
        public virtual void EraseMoving(Graphics g)
        {
            // A reversible line inverts the pixels it covers, so drawing the same line twice
            // restores the screen; erasing and drawing therefore use the same call, and each erase
            // must use the points of the previous draw. This draws straight onto the screen rather
            // than through g.
            ControlPaint.DrawReversibleLine(StartScreenPoint, EndScreenPoint, Color.Black);
        }


        /// <summary>
        /// Draws the current line when the mouse has licked on the given control's surface (coControl)
        /// </summary>
        /// <param name="g">Control's graphic context</param>
        public virtual void DrawMoving(Graphics g)
        {
            ControlPaint.DrawReversibleLine(StartScreenPoint, EndScreenPoint, Color.Black);
        }

        #endregion

        /// <summary>
        /// Graphic obect's unique name 
        /// </summary>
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


        /// <summary>
        /// Drawable object's square area.
        /// Client's reference point.
        /// </summary>
        public virtual Rectangle Square
        {
            // Filled from the drag in UpEvent, in client coordinates, with a width and height
            // that are not negative.
            get
            {
                return coRectangle;
            }
            // Setting the box also moves StartPoint to its top-left and EndPoint to its
            // bottom-right corner. Example: a box at (20,50) sized 30 by 30 sets the points to
            // (20,50) and (50,80).
            set
            {
                coRectangle = value;
                StartPoint = new Point(coRectangle.X, coRectangle.Y);
                EndPoint = new Point(coRectangle.X + coRectangle.Width, coRectangle.Y + coRectangle.Height);
            }
        }


        public void Clear()
        {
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

        /// <summary>
        /// The getter returns true on every read and the setter keeps nothing.
        /// </summary>
        public bool IsRedraw
        {
            get
            {
                return true;
            }
            set
            {
            }
        }


        /// <summary>
        /// Redraws the finished shape on a caller's Graphics from the stored points, without any
        /// rubber band.
        /// </summary>
        public void Render(Graphics graphics)
        {
            DrawFinished(graphics);
        }


        #region Disposable Overrides

        protected override void DisposeManaged()
        {
        }

        /// <summary>
        /// The IsDisposed check skips a repeated call, and the field is nulled so nothing later
        /// uses the disposed pen.
        /// </summary>
        protected override void DisposeUnmanaged()
        {
            if (!IsDisposed)
            {
                if (coPen != null)
                {
                    coPen.Dispose();
                    coPen = null;
                }
            }
        }

        #endregion
    }
    #endregion


    #region Derived classes

    public class DrawArrow : DrawOnMouseEvents
    {
        public DrawArrow(Control aControl) : base(aControl)
        {
            this.coPen = new Pen(Color.Blue, 1);
            this.coPen.EndCap = System.Drawing.Drawing2D.LineCap.Custom;
            // A filled head 3 wide and 3 long; with EndCap set to Custom it sits at EndPoint, so
            // the arrow points to where the drag ended.
            this.coPen.CustomEndCap = new AdjustableArrowCap(3, 3, true);
        }

        public DrawArrow(Control aControl, Color color, int width) : base(aControl)
        {
            this.coPen = new Pen(color, width);
            this.coPen.EndCap = System.Drawing.Drawing2D.LineCap.Custom;
            this.coPen.CustomEndCap = new AdjustableArrowCap(3, 3, true);
        }

        public override void EraseMoving(Graphics g)
        {
            ControlPaint.DrawReversibleLine(StartScreenPoint, EndScreenPoint, Color.Black);
        }

        public override void DrawMoving(Graphics g)
        {
            ControlPaint.DrawReversibleLine(StartScreenPoint, EndScreenPoint, Color.Black);
        }
        public override void DrawFinished(Graphics g)
        {
            g.DrawLine(this.coPen, this.StartPoint, this.EndPoint);
        }

        /// <summary>
        /// Every point counts as a hit for an arrow.
        /// </summary>
        public override bool HitTest(Point point)
        {
            return true;
        }
    }


    /// <summary>
    /// Draws a rounded box with an optional pointer and centred text; its geometry and colours come
    /// from the GraphicSettings in coSettings.
    /// </summary>
    public class DrawBalloon : DrawOnMouseEvents
    {
        private GraphicSettings coSettings;
        /// <summary>
        /// Cached image of the balloon, sized to the box plus an 8-pixel margin on each side so a
        /// pointer that sticks out of the box still fits.
        /// </summary>
        private Bitmap          coDrawing;
        private Font            coTextFont;
        private String          coText;

        #region Properties

        public GraphicSettings Settings
        {
            get
            {
                return coSettings;
            }
            set
            {
                coSettings = value;
            }
        }

        public String Text
        {
            get
            {
                return coText;
            }
            set
            {
                coText = value;
            }
        }

        public int Orientation
        {
            get
            {
                return coSettings.Orientation;
            }
            set
            {
                coSettings.Orientation = value;
            }
        }

        public int AlphaBlending
        {
            set
            {
                coSettings.AlphaBlending = value;
            }
        }

        public Font TextFont
        {
            get
            {
                return coTextFont;
            }
            set
            {
                coTextFont = value;
            }
        }


        /// <summary>
        /// Copies the dragged box into coSettings so the next DrawFinished builds the balloon at
        /// that position and size.
        /// </summary>
        public override Rectangle Square
        {
            get
            {
                return base.Square;
            }
            set
            {
                this.IsRedraw = true;

                base.Square = value;
                coSettings.X = value.X;
                coSettings.Y = value.Y;

                coSettings.Height = value.Height;
                coSettings.Width  = value.Width;
            }
        }


        #endregion
        
		/// <summary>
		/// No pen is created here; DrawRoundRect makes one from the settings on first use.
		/// </summary>
		public DrawBalloon(Control aControl) : base(aControl) 
        {
            coTextFont = new Font("Arial", 10);
            coText = "default";
        }
        

        /// <summary>
        /// Traces the outline clockwise from the top-left: top edge, top-right arc, right edge,
        /// bottom-right arc, bottom edge, bottom-left arc, left edge, top-left arc. The edge chosen
        /// by settings.Orientation gets a triangular pointer, and the closed path is then filled,
        /// outlined with Pen and given the text.
        /// </summary>
        public void DrawRoundRect(Graphics g, GraphicSettings settings)
        {
            Brush br = null;

            // A zero or negative alpha becomes fully opaque; this writes back into the settings
            // object passed in.
            if (settings.AlphaBlending <= 0)
                settings.AlphaBlending = 0xff; // Opaque

            // The pen is built once, from the border colour if ApplyBorder is set or else the back
            // colour, with the settings' alpha; later changes to those colours do not reach an
            // existing pen.
            if (this.Pen == null)
            {
                if (settings.ApplyBorder)
                    br = new SolidBrush(Color.FromArgb((int)settings.AlphaBlending, settings.BorderColor));
                else
                    br = new SolidBrush(Color.FromArgb((int)settings.AlphaBlending, settings.BackColor));

                this.Pen = new Pen(br, settings.PenWidth);
                br.Dispose();
            }


            GraphicsPath gp = new GraphicsPath();
            Rectangle rect = new Rectangle(settings.X, settings.Y, settings.Width, settings.Height);

            // Example: X 8, Y 8, Width 100, Height 50, Radius 10 gives yAxis 18, xAxis 18, maxX
            // 98, diam 20, xCrv 40 and yCrv 15; xCrv and yCrv are the straight length from the end
            // of a corner arc to the middle of an edge.
            float yAxis = settings.Y + settings.Radius;
            float xAxis = settings.X + settings.Radius;
            float maxX  = rect.Right - settings.Radius;
            float diam  = settings.Radius * 2.0f;

            float xCrv = (rect.Width - diam) / 2.0f;
            float yCrv = (rect.Height - diam) / 2.0f;

            // Extension is how far the pointer's tip reaches out of the box, in pixels, and
            // ExtValue is the width of its base along the edge.
            int Extension = 8;
            int ExtValue = 6;


            #region Drawing

            // Orientation 1 to 3 puts the pointer on the top edge, 4 to 6 on the right, 7 to 9 on
            // the bottom and 10 to 12 on the left; any other value gives a plain rounded box. Each
            // of the four switches handles one edge.
            switch (settings.Orientation)
            {
                case 1:     // Upper left corner
                    gp.AddLine(xAxis, settings.Y, xAxis - Extension, settings.Y - Extension);
                        gp.AddLine(xAxis - Extension, settings.Y - Extension, xAxis + ExtValue, settings.Y);
                    gp.AddLine(xAxis + ExtValue, settings.Y, maxX, settings.Y);
                    break;

                case 2:     // Top
                    // ExtValue / 2 is integer division, giving 3. With the example numbers the top
                    // pointer's base runs from x 55 to 61, with its tip at (58, 0), 8 pixels above
                    // the box and centred on it.
                    gp.AddLine(xAxis, settings.Y, xAxis + xCrv - ExtValue / 2, settings.Y);
                        gp.AddLine(xAxis + xCrv - ExtValue / 2, settings.Y, xAxis + xCrv, settings.Y - Extension);
                        gp.AddLine(xAxis + xCrv, settings.Y - Extension, xAxis + xCrv + ExtValue / 2, settings.Y);
                    gp.AddLine(xAxis + xCrv + ExtValue / 2, settings.Y, maxX, settings.Y);
                    break;

                case 3:     // Upper right corner
                    gp.AddLine(xAxis, settings.Y, maxX - ExtValue, settings.Y);
                        gp.AddLine(maxX - ExtValue, settings.Y, maxX + Extension, settings.Y - Extension);
                        gp.AddLine(maxX + Extension, settings.Y - Extension, maxX, settings.Y);
                    break;

                default:    // No extension
                    gp.AddLine(xAxis, rect.Y, rect.Right - diam, rect.Y);
                    break;
            }


            // Arcs take their start and sweep angles in degrees clockwise from the x-axis;
            // GraphicsPath joins each to the previous segment with a straight line.
            gp.AddArc(rect.Right - diam, rect.Y, diam, diam, 270, 90);


            switch (settings.Orientation)
            {
                case 4:     // Right corner, upper
                    gp.AddLine(rect.Right, rect.Top + settings.Radius, rect.Right + Extension, rect.Top + settings.Radius - Extension);
                        gp.AddLine(rect.Right + Extension, rect.Top + settings.Radius - Extension, rect.Right, rect.Top + settings.Radius + ExtValue);
                    gp.AddLine(rect.Right, rect.Top + settings.Radius + ExtValue, rect.Right, rect.Bottom - settings.Radius);
                    break;

                case 5:     // Right
                    gp.AddLine(rect.Right, rect.Top + settings.Radius, rect.Right, rect.Top + settings.Radius + yCrv - ExtValue / 2);
                        gp.AddLine(rect.Right, rect.Top + settings.Radius + yCrv - ExtValue / 2, rect.Right + Extension, rect.Top + settings.Radius + yCrv);
                        gp.AddLine(rect.Right + Extension, rect.Top + settings.Radius + yCrv, rect.Right, rect.Top + settings.Radius + yCrv + ExtValue / 2);
                        gp.AddLine(rect.Right, rect.Top + settings.Radius + yCrv + ExtValue / 2, rect.Right, rect.Bottom - settings.Radius);
                    break;

                case 6:     // Right ground corner
                    gp.AddLine(rect.Right, rect.Top + settings.Radius, rect.Right, rect.Bottom - settings.Radius - ExtValue);
                        gp.AddLine(rect.Right, rect.Bottom - settings.Radius - ExtValue, rect.Right + Extension, rect.Bottom - settings.Radius + Extension);
                        gp.AddLine(rect.Right + Extension, rect.Bottom - settings.Radius + Extension, rect.Right, rect.Bottom - settings.Radius);
                    break;

                default:    // No extension

                    gp.AddLine(rect.Right, yAxis, rect.Right, rect.Bottom - settings.Radius);
                    break;
            }


            gp.AddArc(rect.Right - diam, rect.Bottom - diam, diam, diam, 0, 90);


            switch (settings.Orientation)
            {
                case 7:     // ground corner, right
                    gp.AddLine(maxX, rect.Bottom, maxX + Extension, rect.Bottom + Extension);
                        gp.AddLine(maxX + Extension, rect.Bottom + Extension, maxX - ExtValue, rect.Bottom);
                    gp.AddLine(maxX - ExtValue, rect.Bottom, xAxis, rect.Bottom);
                    break;

                case 8:     // Ground
                    gp.AddLine(maxX, rect.Bottom, maxX - xCrv + ExtValue / 2, rect.Bottom);
                        gp.AddLine(maxX - xCrv + ExtValue / 2, rect.Bottom, maxX - xCrv, rect.Bottom + Extension);
                        gp.AddLine(maxX - xCrv, rect.Bottom + Extension, xAxis + xCrv - ExtValue / 2, rect.Bottom);
                    gp.AddLine(xAxis + xCrv - ExtValue / 2, rect.Bottom, xAxis, rect.Bottom);
                    break;

                case 9:     // Ground corner, left
                    gp.AddLine(maxX, rect.Bottom, xAxis + ExtValue, rect.Bottom);
                        gp.AddLine(xAxis + ExtValue, rect.Bottom, xAxis - ExtValue, rect.Bottom + Extension);
                        gp.AddLine(xAxis - ExtValue, rect.Bottom + Extension, xAxis, rect.Bottom);
                    break;

                default:    // No extension
                    gp.AddLine(rect.Right - settings.Radius, rect.Bottom, xAxis, rect.Bottom);
                    break;
            }


            gp.AddArc(rect.X, rect.Bottom - diam, diam, diam, 90, 90);

            switch (settings.Orientation)
            {
                case 10:     // Left corner, lower
                    gp.AddLine(rect.Left, rect.Bottom - settings.Radius, rect.Left - Extension, rect.Bottom - settings.Radius + Extension);
                        gp.AddLine(rect.Left - Extension, rect.Bottom - settings.Radius + Extension, rect.Left, rect.Bottom - settings.Radius - ExtValue);
                    gp.AddLine(rect.Left, rect.Bottom - settings.Radius - ExtValue, rect.Left, rect.Top + settings.Radius);
                    break;

                case 11:     // Left
                    gp.AddLine(rect.Left, rect.Bottom - settings.Radius, rect.Left, rect.Bottom - settings.Radius - yCrv + ExtValue / 2);
                        gp.AddLine(rect.Left, rect.Bottom - settings.Radius - yCrv + ExtValue / 2, rect.Left - Extension, rect.Bottom - settings.Radius - yCrv);
                        gp.AddLine(rect.Left - Extension, rect.Bottom - settings.Radius - yCrv, rect.Left, rect.Top + settings.Radius + yCrv - ExtValue / 2);
                        gp.AddLine(rect.Left, rect.Top + settings.Radius + yCrv - ExtValue / 2, rect.Left, rect.Top + settings.Radius);
                    break;

                case 12:     // Left corner
                    gp.AddLine(rect.Left, rect.Bottom - settings.Radius, rect.Left, rect.Top + settings.Radius + ExtValue);
                        gp.AddLine(rect.Left, rect.Top + settings.Radius + ExtValue, rect.Left - Extension, rect.Top + settings.Radius - Extension);
                        gp.AddLine(rect.Left - Extension, rect.Top + settings.Radius - Extension, rect.Left, rect.Top + settings.Radius);
                    break;

                default:    // No extension

                    gp.AddLine(rect.Left, rect.Bottom - settings.Radius, rect.Left, yAxis);
                    break;
            }

            gp.AddArc(rect.X, rect.Y, diam, diam, 180, 90);

            #endregion

            // Closing joins the end of the top-left arc back to the start of the top edge.
            gp.CloseFigure();

            // The fill uses the back colour with the settings' alpha, while the text below is
            // always fully opaque.
            br = new SolidBrush(Color.FromArgb((int)settings.AlphaBlending, settings.BackColor));

            g.CompositingQuality = CompositingQuality.GammaCorrected;
            g.FillPath(br, gp);
            br.Dispose();

            g.DrawPath(Pen, gp);


            // Text is centred in the box, not counting any pointer, and cut with an ellipsis when
            // it does not fit.
            if (coText != null && coText.Length > 0)
            {
                SolidBrush brushText = new SolidBrush(Color.FromArgb(0xff, settings.TextColor));
                StringFormat frmString = new StringFormat();

                frmString.Alignment = StringAlignment.Center;
                frmString.Trimming = StringTrimming.EllipsisCharacter;
                frmString.LineAlignment = StringAlignment.Center;

                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                g.DrawString(coText, coTextFont, brushText, rect, frmString);

                brushText.Dispose();
                frmString.Dispose();
            }

            gp.Dispose();
        }


        /// <summary>
        /// Since the base IsRedraw getter returns true, the bitmap is rebuilt on every call and
        /// then drawn at coSettings.X and coSettings.Y.
        /// </summary>
        public override void DrawFinished(Graphics g)
        {
            if (IsRedraw)
            {
                if (coDrawing != null)
                {
                    coDrawing.Dispose();
                }

                // The 16 extra pixels give 8 on each side for a pointer, which reaches Extension
                // (8) pixels outside the box.
                coDrawing = new Bitmap(coSettings.Width + 16, coSettings.Height + 16);
                Graphics drawingGraphics = Graphics.FromImage(coDrawing);

                int x = coSettings.X, y = coSettings.Y;
                // DrawRoundRect reads the position from the settings, so they are moved to (8,8)
                // inside the bitmap and restored afterwards; the balloon's body therefore appears
                // 8 pixels right of and below coSettings.X and coSettings.Y.
                coSettings.X = 8;
                coSettings.Y = 8;

                DrawRoundRect(drawingGraphics, this.coSettings);

                coSettings.X = x;
                coSettings.Y = y;
                drawingGraphics.Dispose();
                IsRedraw = false;
            }

            if (coDrawing != null)
                g.DrawImage(coDrawing, coSettings.X, coSettings.Y);
        }

        public override bool HitTest(Point point)
        {
            return false;
        }


        /// <summary>
        /// The base call frees the pen, then the cached bitmap is released.
        /// </summary>
        protected override void DisposeUnmanaged()
        {
            if (!IsDisposed)
            {
                base.DisposeUnmanaged();
                if (coDrawing != null)
                {
                    coDrawing.Dispose();
                    coDrawing = null;
                }
            }
        }

    }


    public class DrawCircle : DrawOnMouseEvents
    {
        public DrawCircle(Control aControl) : base(aControl)
        {
            this.coPen = new Pen(Color.Blue, 1);
            // Inset alignment keeps wide strokes inside the dragged box instead of centred on its
            // edge.
            this.coPen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
        }

        public DrawCircle(Control aControl, Color color, int width) : base(aControl)
        {
            this.coPen = new Pen(color, width);
            this.coPen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
        }

        public override void DrawFinished(Graphics g)
        {
            // Only a drag toward the lower right takes this branch. Every other direction is
            // drawn in the box between the two points.
            if(this.EndPoint.X > this.StartPoint.X)
            {
                if(this.EndPoint.Y > this.StartPoint.Y)
                {
                    g.DrawEllipse(this.coPen, this.StartPoint.X, this.StartPoint.Y, this.EndPoint.X - this.StartPoint.X, this.EndPoint.Y - this.StartPoint.Y);
                    return;
                }
            }
            // Example: start (40,30), end (10,10) gives an ellipse at (10,10) sized 30 by 20, the
            // same as a drag from (10,10) to (40,30).
            g.DrawEllipse(this.coPen, Math.Min(this.StartPoint.X, this.EndPoint.X), Math.Min(this.StartPoint.Y, this.EndPoint.Y), Math.Abs(this.StartPoint.X - this.EndPoint.X), Math.Abs(this.StartPoint.Y - this.EndPoint.Y));
        }

        public override bool HitTest(Point point)
        {
            return false;
        }

    }


    /// <summary>
    /// Class that represents a draw graphic in MSPaint style.
    /// </summary>
    public class DrawLine : DrawOnMouseEvents
    {
        /// <summary>
        /// Draws a straight line from the drag's start to its end, using the base rubber band while
        /// dragging.
        /// </summary>
        public DrawLine(Control aControl) : base(aControl)
        {
			this.coPen = new Pen(Color.Blue, 1);
        }

        public DrawLine(Control aControl, Color color, int width) : base(aControl)
        {
            this.coPen = new Pen(color, width);
        }

        public override void EraseMoving(Graphics g)
        {
            ControlPaint.DrawReversibleLine(this.StartScreenPoint, this.EndScreenPoint, Color.Black);
        }

        public override void DrawMoving(Graphics g)
        {
            ControlPaint.DrawReversibleLine(this.StartScreenPoint, this.EndScreenPoint, Color.Black);
        }

        public override void DrawFinished(Graphics g)
        {
            g.DrawLine(this.coPen, this.StartPoint, this.EndPoint);
        }

        public override bool HitTest(Point point)
        {
            return true;
        }

    }


    public class DrawSquare : DrawOnMouseEvents
    {
        public DrawSquare(Control aControl) : base(aControl)
        {
			this.coPen = new Pen(Color.Blue, 1);
            this.coPen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
        }

        public DrawSquare(Control aControl, Color color, int width) : base(aControl)
        {
            this.coPen = new Pen(color, width);
            this.coPen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
        }

        public override void DrawFinished(Graphics g)
        {
            // Example: start (10,10), end (40,30) takes the first branch and draws at (10,10)
            // sized 30 by 20; any other direction reaches the same box through Math.Min and
            // Math.Abs.
            if(this.EndPoint.X > this.StartPoint.X)
            {
                if(this.EndPoint.Y > this.StartPoint.Y)
                {
                    g.DrawRectangle(this.coPen, this.StartPoint.X, this.StartPoint.Y, this.EndPoint.X - this.StartPoint.X, this.EndPoint.Y - this.StartPoint.Y);
                    return;
                }
            }
            g.DrawRectangle(this.coPen, Math.Min(this.StartPoint.X, this.EndPoint.X), Math.Min(this.StartPoint.Y, this.EndPoint.Y), Math.Abs(this.StartPoint.X - this.EndPoint.X), Math.Abs(this.StartPoint.Y - this.EndPoint.Y));
        }

        public override bool HitTest(Point point)
        {
            // Uses the box set when the drag ended, in client coordinates; Rectangle.Contains
            // counts the left and top edges but not the right and bottom.
            return this.Square.Contains(point);
        }

    }


    /// <summary>
    /// Class that represents a draw graphic in MSPaint style.
    /// </summary>
    public class DrawXmarks : DrawOnMouseEvents
    {
        public DrawXmarks(Control aControl) : base(aControl)
        {
			this.coPen = new Pen(Color.Blue, 1);
        }

        public DrawXmarks(Control aControl, Color color, int width) : base(aControl)
        {
            this.coPen = new Pen(color, width);
        }


        public override void DrawFinished(Graphics g)
        {
            g.DrawLine(this.coPen, this.StartPoint, this.EndPoint);
            // The second stroke joins the two other corners of the box between the points, so
            // together with the first stroke it crosses the dragged box.
            Point startPoint = new Point(this.EndPoint.X, this.StartPoint.Y);
            // Example: start (10,10), end (40,30): the first stroke runs from (10,10) to (40,30),
            // the second from (40,10) to (10,30).
            Point endPoint = new Point(this.StartPoint.X, this.EndPoint.Y);
            g.DrawLine(this.coPen, startPoint, endPoint);
        }

        public override bool HitTest(Point point)
        {
            return true;
        }
    }

    #endregion
}
