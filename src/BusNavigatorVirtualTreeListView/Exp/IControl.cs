/*
 * Lightweight controls drawn inside a host rather than as windows. An IControl paints itself,
 * reports a preferred size, has settable bounds, may expose mouse and keyboard receivers, can
 * supply a context menu for a mouse event, and is disposable. IControlHost serves the control: it
 * invalidates the whole control or a rectangle, creates a Graphics, and reports modifier keys and
 * the default font. Its Invoke runs an action for the control.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Exp
{
    public interface IControl : IDisposable
    {
        void Paint(ClientPaintEventArgs args);
        Size GetPreferredSize(Size proposedSize);
        Rectangle Bounds { get; set; }

        IMouseReciever MouseReciever { get; }
        IKeyboardReciever KeyboardReciever { get; }

        ContextMenuStrip OnContextMenu(MouseEventArgs e);
    }

    public interface IControlHost
    {
        void Invalidate(IControl sender);
        void Invalidate(IControl sender, Rectangle r);
        Graphics CreateGraphics();
        Keys ModifierKeys { get; }
        Font DefaultFont { get; }
        void Invoke(Action a);
    }

    public interface IKeyboardReciever
    {
        void OnKeyDown(KeyEventArgs e);
        void OnKeyUp(KeyEventArgs e);
        void OnKeyPressed(KeyEventArgs e);
    }

    public interface IMouseReciever
    {
        void OnMouseMove(MouseEventArgs e);
        void OnMouseUp(MouseEventArgs e);
        void OnMouseDown(MouseEventArgs e);
        void OnMouseLeave(EventArgs e);
    }
}
