/*
 * Shows a delayed tooltip painted inside a host-drawn control rather than in a window of its own.
 * Mouse moves restart a one-second timer; when it fires, the text is taken from a fixed string or
 * a position callback, measured, placed to fit the parent's client rectangle and marked active,
 * and its area is invalidated so the parent's paint pass calls Paint. Moving the pointer or
 * calling DeActivate erases the tip by invalidating its last bounds. In dynamic mode Paint
 * invalidates its own area again, so the text is re-read and redrawn while the tip is showing.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Exp;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Internal
{
    public class MyToolTip
    {
        /// <summary>
        /// A position callback, when present, overrides the fixed text; the fixed-text constructor
        /// leaves the callback null.
        /// </summary>
        string GetText(System.Drawing.Point position)
        {
            if (positionToString != null)
                return positionToString(position);
            else return text;
        }

        /// <summary>
        /// Fixed-text tooltip; dynamic stays false.
        /// </summary>
        public MyToolTip(IControlHost host, IControl parent, String text) {
          this.host = host;
          this.parent = parent;
          this.text = text;

          toolTipTimer = new Timer();
          toolTipTimer.Interval = toolTipDelayTime;

          toolTipTimer.Tick += new EventHandler(toolTipTimer_Tick);
        }
        public MyToolTip(IControlHost host, IControl parent, Func<System.Drawing.Point,string> positionToString, bool dynamic)
        {
          this.host = host;
          this.parent = parent;
          this.positionToString = positionToString;
          this.text = null;

          toolTipTimer = new Timer();
          toolTipTimer.Interval = toolTipDelayTime;

          toolTipTimer.Tick += new EventHandler(toolTipTimer_Tick);

          this.dynamic = dynamic;
        }

        void toolTipTimer_Tick(object sender, EventArgs e)
        {
          // Runs once per pause: the timer is stopped so it will not tick again until the next
          // move.
          toolTipTimer.Stop();
          timerRunning = false;

          String text = GetText(toolTipPosition);
          // Null or empty text shows nothing.
          if (!string.IsNullOrEmpty(text))
          {
            System.Drawing.Graphics gr = host.CreateGraphics();
            if (gr != null)
            {
              Rectangle tipBounds = new Rectangle(new Point(toolTipPosition.X, toolTipPosition.Y + 25), MeasureSize(sender, text, new GraphicsWrapper(gr)));
              gr.Dispose();

              //check the tooltip is visible
              Rectangle cr = parent.GetClientRectangle();

              // Placement tries below the pointer (25 px down), then above, left, and above-left,
              // and falls back to below if none fits; e.g. a 100x20 tip at pointer (50,190) in a
              // 200x200 area at the origin fails below (top 215) and goes above at y 160.
              if (!cr.Contains(tipBounds))
              {
                //try placing above the mouse tip instead
                tipBounds.Location = new Point(toolTipPosition.X, toolTipPosition.Y - 10 - tipBounds.Height);

                if (!parent.GetClientRectangle().Contains(tipBounds))
                {
                  tipBounds.Location = new Point(toolTipPosition.X - 10 - tipBounds.Width, toolTipPosition.Y);

                  if (!parent.GetClientRectangle().Contains(tipBounds))
                  {
                    tipBounds.Location = new Point(toolTipPosition.X - 10 - tipBounds.Width, toolTipPosition.Y - 10 - tipBounds.Height);

                    if (!parent.GetClientRectangle().Contains(tipBounds))
                    {
                      tipBounds.Location = new Point(toolTipPosition.X, toolTipPosition.Y + 25);
                    }
                  }
                }
              }

              lastToolTipBounds = tipBounds;

              active = true;

              host.Invalidate(parent, lastToolTipBounds);
            }
          }
        }     

        readonly Func<Point, string> positionToString;
        readonly string text = string.Empty;
        readonly IControlHost host;
        readonly IControl parent;

        public void OnMouseMove(MouseEventArgs e)
        {
          // Repeated events at the same point are ignored so they do not restart the countdown; a
          // real move erases any shown tip, records the point and restarts the countdown with the
          // tip hidden.
          if (!e.Location.Equals(toolTipPosition))
          {
            if (!lastToolTipBounds.IsEmpty)
            {
              host.Invalidate(parent, lastToolTipBounds);
              lastToolTipBounds = Rectangle.Empty;
            }

            toolTipPosition = e.Location;

            if (timerRunning)
              toolTipTimer.Stop();

            toolTipTimer.Start();
            timerRunning = true;
            active = false;
          }
        }

        bool timerRunning = false;

        /// <summary>
        /// A Windows Forms timer, so ticks arrive on the UI thread.
        /// </summary>
        Timer toolTipTimer;

        /// <summary>
        /// Pause in milliseconds before the tip appears.
        /// </summary>
        const int toolTipDelayTime = 1000;

        Point toolTipPosition = Point.Empty;

        /// <summary>
        /// Empty while no tip is placed; used both for painting and for invalidating the area to
        /// erase it.
        /// </summary>
        Rectangle lastToolTipBounds = Rectangle.Empty;

        bool active = false;

        /// <summary>
        /// Dynamic tips re-read their text on every paint and invalidate their area again right
        /// away.
        /// </summary>
        bool dynamic;


        /// <summary>
        /// Uses the themed tooltip background with centred single-line text when the style is
        /// defined, otherwise an info-coloured box with a border and plain text.
        /// </summary>
        private void PaintToolTip(string text, Rectangle bounds, ClientPaintEventArgs e)
        {
          if (VisualStyleRenderer.IsSupported && VisualStyleRenderer.IsElementDefined(VisualStyleElement.ToolTip.Standard.Normal))
          {
            var renderer = new VisualStyleRenderer(VisualStyleElement.ToolTip.Standard.Normal);
            
            
            renderer.DrawBackground(e.Graphics, bounds);
            renderer.DrawText(e.Graphics, bounds, text, false, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
                 
          }
          else
          {

            using (var brush = new SolidBrush(SystemColors.Info))
            {
              using (var pen = new Pen(SystemColors.ActiveBorder))
              {
                e.Graphics.FillRectangle(brush, bounds);
                e.Graphics.DrawRectangle(pen, bounds);
              }
            }

            using (var brush = new SolidBrush(SystemColors.InfoText))
            {
              e.Graphics.DrawString(text, SystemFonts.DialogFont, brush, bounds);
            }
          }
        }

        private Size MeasureSize(object sender, String text, GraphicsWrapper g)
        {
          if (VisualStyleRenderer.IsSupported && VisualStyleRenderer.IsElementDefined(VisualStyleElement.ToolTip.Standard.Normal))
          {
            var renderer = new VisualStyleRenderer(VisualStyleElement.ToolTip.Standard.Normal);
            
            Rectangle r = renderer.GetTextExtent(g, text, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            Size s = r.Size;
            // Themed size is the text extent plus 6 pixels of width; the fallback measures with
            // the message box font and adds 2 pixels of height.
            return new Size(s.Width + 6, s.Height);
          }
          else {
            Size s = g.MeasureString(text, SystemFonts.MessageBoxFont);

            return new Size(s.Width, s.Height + 2);
          }
        }


        public void Paint(ClientPaintEventArgs e)
        {
          if (this.active)
          {
            if (dynamic)
            {
              // Null text from the callback is drawn as empty.
              PaintToolTip(GetText(toolTipPosition) ?? string.Empty, lastToolTipBounds, e);
              // Invalidating from inside paint queues another paint, which keeps a dynamic tip
              // refreshing while it is active.
              host.Invalidate(parent, lastToolTipBounds);
            }
            else
              PaintToolTip(GetText(toolTipPosition), lastToolTipBounds, e);
          }
        }

        public void DeActivate()
        {
          // Position is reset, with a tip placed or not, so a later move to the same point still
          // restarts the timer.
          if (!lastToolTipBounds.IsEmpty)
          {
            host.Invalidate(parent, lastToolTipBounds);
            lastToolTipBounds = Rectangle.Empty;
          }
          toolTipPosition = Point.Empty;

          toolTipTimer.Stop();
          timerRunning = false;
          active = false;
        }
    }
}
