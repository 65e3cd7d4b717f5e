/*
 * Hosts a flat list of child controls on one WinForms parent and routes painting, mouse and
 * keyboard input to them. Painting clips each child to its bounds and hands it a graphics wrapper
 * anchored at its location, and mouse events are translated into child-local coordinates. A mouse
 * down on a child with a mouse receiver makes it the capture control, which then gets every move
 * and the next mouse up wherever the pointer is, after which capture is released.
 * lastMousePosition is shared between moves and leave checks so children can be told when the
 * pointer exits them. Invalidation requests from children are mapped back into parent coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Internal;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Exp
{
  public class Controls : IEnumerable<IControl>, IMouseReciever, IControlHost, IDisposable
  {
    /// <summary>
    /// Children in add order; painting, hit testing and keyboard routing all walk this order, so
    /// where bounds overlap, later children paint over earlier ones.
    /// </summary>
    private List<IControl> controls = new List<IControl>();

    /// <summary>
    /// The WinForms control that receives invalidations, supplies the font and graphics, and is the
    /// owner context menus are shown against.
    /// </summary>
    readonly Control parent;

    public Controls(Control parent)
    {
      this.parent = parent;
    }

    public void Add(IControl c)
    {
      controls.Add(c);
    }

    public void Clear()
    {
      controls.Clear();
    }

    public void Remove(IControl c)
    {
      controls.Remove(c);
    }

    public void Paint(PaintEventArgs args)
    {
      foreach (IControl c in controls)
      {
        Rectangle cb = c.Bounds;

        // Children whose bounds miss the invalidated area are skipped. For a child at
        // (10,10,50,20) and a clip of (0,0,30,30), the clip becomes (10,10,20,20) and the child
        // draws through a wrapper offset by (10,10); SetClip replaces the clip for each child.
        Rectangle clipBounds = Rectangle.Intersect(cb, args.ClipRectangle);
        if (!clipBounds.IsEmpty)
        {
          args.Graphics.SetClip(clipBounds);

          c.Paint(new ClientPaintEventArgs(new GraphicsWrapper(args.Graphics, cb.Location, clipBounds)));
        }
      }
    }

    #region IEnumerable Members

    public IEnumerator<IControl> GetEnumerator()
    {
      return controls.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return controls.GetEnumerator();
    }

    #endregion

    IMouseReciever MouseReciever
    {
      get { return this; }
    }

    /// <summary>
    /// Translates mouse event arguments to a given offset.
    /// </summary>
    /// <param name="e"></param>
    /// <param name="offset"></param>
    /// <returns></returns>
    public static MouseEventArgs TranslateMouseEventArgs(MouseEventArgs e, Point offset)
    {
      // Subtracting the child's origin turns parent coordinates into child-local ones, e.g. a
      // click at (120,40) on a child located at (100,30) arrives as (20,10).
      return new MouseEventArgs(e.Button, e.Clicks, e.X - offset.X, e.Y - offset.Y, e.Delta);
    }

    #region IMouseReciever Members

    public void OnMouseMove(MouseEventArgs e)
    {
      // While a control has capture, only it gets moves, even outside its bounds; otherwise every
      // child under the pointer gets the move, followed by leave checks.
      if (IsCapturing)
      {
        captureControl.MouseReciever.OnMouseMove(TranslateMouseEventArgs(e, captureControl.Bounds.Location));
      }
      else
      {
        foreach (IControl c in controls)
        {
          if (c.MouseReciever != null)
          {
            Rectangle cb = c.Bounds;

            if (cb.Contains(e.Location))
            {
              c.MouseReciever.OnMouseMove(TranslateMouseEventArgs(e, c.Bounds.Location));
            }

          }
        }
        CheckForMouseLeave(e);
      }
      // Recorded in both branches so that leave detection after capture ends compares against the
      // real last point.
      lastMousePosition = e.Location;
    }

    /// <summary>
    /// A child whose bounds held the previous pointer position but not the current one gets
    /// OnMouseLeave.
    /// </summary>
    private void CheckForMouseLeave(MouseEventArgs e){
      foreach (IControl c in controls)
      {
        if (c.MouseReciever != null)
        {
          Rectangle cb = c.Bounds;

          if (cb.Contains(lastMousePosition)){
            if( !c.Bounds.Contains(e.Location))
              c.MouseReciever.OnMouseLeave(EventArgs.Empty);
          }
        }
      }
    }

    /// <summary>
    /// Used when the pointer leaves the parent entirely: any child containing the last known
    /// position gets a leave.
    /// </summary>
    private void CheckForMouseLeave()
    {
      foreach (IControl c in controls)
      {
        if (c.MouseReciever != null)
        {
          if (c.Bounds.Contains(lastMousePosition))
            c.MouseReciever.OnMouseLeave(EventArgs.Empty);
        }
      }
    }

    public void OnMouseUp(MouseEventArgs e)
    {
      // A captured mouse up goes to the capture control and then ends capture, sending it a leave
      // if the release point lies outside it; without capture the up goes to each child under the
      // pointer.
      if (IsCapturing)
      {
        captureControl.MouseReciever.OnMouseUp(TranslateMouseEventArgs(e, captureControl.Bounds.Location));
        ReleaseCapture(e);
      }
      else
      {
        foreach (IControl c in controls)
        {
          Rectangle cb = c.Bounds;

          if (cb.Contains(e.Location))
          {
            if (c.MouseReciever != null)
              c.MouseReciever.OnMouseUp(TranslateMouseEventArgs(e, c.Bounds.Location));
          }
        }
      }
    }

    bool IsCapturing { get { return captureControl != null; } }

    /// <summary>
    /// The control that recieves mouse messages regardless of the mouse position.
    /// </summary>
    IControl captureControl;

    public void OnMouseDown(MouseEventArgs e)
    {
      // Right button first offers each child under the pointer a context menu; the first non-null
      // menu is shown at the parent-relative click point and the search stops. The down event is
      // still delivered below either way.
      if (e.Button == MouseButtons.Right) {
          foreach (IControl c in controls)
          {
              if (c.Bounds.Contains(e.Location))
              {
                  ContextMenuStrip contextMenu = c.OnContextMenu(TranslateMouseEventArgs(e, c.Bounds.Location));
                  if ( contextMenu != null)
                  {
                      contextMenu.Show(this.parent, e.Location);
                      break;
                  }
                  
              }
          }
      }

      // Every child under the pointer with a mouse receiver gets the down, and each in turn takes
      // capture after the previous one is released, so with overlapping children the last one in
      // list order holds capture.
      foreach (IControl c in controls)
      {
        Rectangle cb = c.Bounds;

        if (cb.Contains(e.Location))
        {
          if (c.MouseReciever != null)
          {
            c.MouseReciever.OnMouseDown(TranslateMouseEventArgs(e, c.Bounds.Location));

            if (IsCapturing)
              ReleaseCapture(e);

            captureControl = c;
          }
        }
      }
    }

    /// <summary>
    /// Keyboard events are broadcast to every child with a keyboard receiver, with no focus
    /// tracking or coordinate translation.
    /// </summary>
    public void OnKeyDown(KeyEventArgs e)
    {
      foreach (IControl c in controls)
      {
        if (c.KeyboardReciever != null)
        {
          c.KeyboardReciever.OnKeyDown(e);
        }
      }

    }

    public void OnKeyUp(KeyEventArgs e)
    {
      foreach (IControl c in controls)
      {
        if (c.KeyboardReciever != null)
        {
          c.KeyboardReciever.OnKeyUp(e);
        }
      }
    }

    public void OnKeyPressed(KeyEventArgs e)
    {
      foreach (IControl c in controls)
      {
        if (c.KeyboardReciever != null)
        {
          c.KeyboardReciever.OnKeyPressed(e);
        }
      }

    }

    /// <summary>
    /// Requires captureControl to be set; it gets a leave only when the release point is outside
    /// its bounds.
    /// </summary>
    private void ReleaseCapture(MouseEventArgs e)
    {
      if (!captureControl.Bounds.Contains(e.Location))
      {
        if (captureControl.MouseReciever != null)
        captureControl.MouseReciever.OnMouseLeave(EventArgs.Empty);
      }

      captureControl = null;
    }


    /// <summary>
    /// This member is called when the mouse leaves the client area (not an individual control).
    /// 
    /// In this instance we need to first work out if the mouse just moved outside the bounds
    /// of a control.
    /// </summary>
    /// <param name="e"></param>
    public void OnMouseLeave(EventArgs e)
    {
      // The leave check must run before lastMousePosition is cleared, because it tests children
      // against that position.
      CheckForMouseLeave();
      lastMousePosition = Point.Empty;

      if (captureControl != null)
      {
        if (captureControl.MouseReciever != null)
        {
          captureControl.MouseReciever.OnMouseLeave(EventArgs.Empty);
          captureControl = null;
        }
      }
    }

    #endregion

    Point lastMousePosition = Point.Empty;

    #region IControlHost Members

    public void Invalidate(IControl sender)
    {
      parent.Invalidate(sender.Bounds);
    }

    /// <summary>
    /// r is in the sender's local coordinates; it is shifted by the sender's location and clipped
    /// to its bounds, e.g. r (5,5,10,10) on a child at (100,30,50,20) invalidates (105,35,10,10) on
    /// the parent.
    /// </summary>
    public void Invalidate(IControl sender, Rectangle r)
    {
      Point cl = sender.Bounds.Location;
      r.Offset(cl.X, sender.Bounds.Location.Y);

      Rectangle ir = Rectangle.Intersect(sender.Bounds, r);
      parent.Invalidate(ir);
    }

    public Graphics CreateGraphics()
    {
      return parent.CreateGraphics();
    }

    public Keys ModifierKeys
    {
      get { return Control.ModifierKeys; }
    }

    public Font DefaultFont
    {
      get { return parent.Font; }
    }

    /// <summary>
    /// Runs the action on the parent's UI thread: through a synchronous Invoke when called from
    /// another thread, directly otherwise.
    /// </summary>
    public void Invoke(Action a)
    {
      if (parent.InvokeRequired)
        parent.Invoke(a);
      else
        a();
    }

    #endregion

    #region IDisposable Members

    /// <summary>
    /// Disposes every child; the list itself is left as it is.
    /// </summary>
    public void Dispose()
    {
      foreach (var control in controls)
      {
        control.Dispose();
      }
    }

    #endregion
  }
}
