/*
 * Extends ListBox with its own multi-selection, focus and anchor, kept in fields and painted
 * through UserPaint instead of the native selection, and adds drag-and-drop of the selected items
 * between instances. Mouse and key handlers update mySelectedIndices, currentIndex and lastIndex
 * and then invalidate; OnPaint draws each item through OnDrawItem, which reads those fields. Setup
 * must run first, because the formats, id and allow flags it stores are what the drag and drop
 * handlers test against. A drag sends the selected items and the sender's id; the target inserts
 * copies, and the source removes the originals when the result is Move.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.InternalControl;


namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Internal
{
    public class MyListBox : ListBox
    {
        /// <summary>
        /// Selected indices in the order they were added, so they are not necessarily sorted; the
        /// drag payload and Transfer follow this order.
        /// </summary>
        internal IList<int> mySelectedIndices = new List<int>();

	/// <summary>
	/// Anchor for Shift range selection; -1 means none, and SelectRange then starts the range at 0.
	/// </summary>
	internal int lastIndex = -1;

        /// <summary>
        /// Pixel distance the mouse must move from the press point, on either axis, before a drag
        /// starts.
        /// </summary>
        private const int ZONE = 5;

        /// <summary>
        /// Half the height of the drop indicator bar, which is centred on the top or bottom edge of
        /// the target item.
        /// </summary>
        private const int INDICATOR_WIDTH = 3;

        private bool isSource;

        private string format;

        /// <summary>
        /// Separate from Control.AllowDrop, which Initialize sets to true so the drag events arrive
        /// at all; this flag decides whether a drop is accepted.
        /// </summary>
        private bool allowDrop;

        /// <summary>
        /// Deferred click set when an already selected item is pressed, so that pressing it can
        /// start a drag of the whole selection without first collapsing it. The click runs once on
        /// mouse up and is discarded on mouse leave or when a drag starts.
        /// </summary>
        private MouseEventHandler mouseUpEventHandler;

        private bool allowDrag;

        private bool allowSelfDrop;

        /// <summary>
        /// Set only when the press lands on an already selected item; while it is null, MouseMove
        /// never starts a drag.
        /// </summary>
        private Point? dragStartPosition;

        /// <summary>
        /// Focused item, drawn with a dotted frame and moved by the arrow keys; -1 means no focus.
        /// </summary>
        private int currentIndex = -1;

        /// <summary>
        /// Area where the drop indicator was last drawn, kept so that it can be invalidated and
        /// erased when the indicator moves or the drag leaves.
        /// </summary>
        private Rectangle lastIndicatorRect = Rectangle.Empty;

        /// <summary>
        /// Compared against the id carried in a drag to detect drops onto the same list box.
        /// </summary>
        private int id;

        private string idformat;

        /// <summary>
        /// UserPaint routes painting through OnPaint, which draws selection from mySelectedIndices
        /// rather than from the native list box state.
        /// </summary>
        public MyListBox()
        {
            this.Initialize();
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            this.DrawMode = DrawMode.OwnerDrawFixed;
        }

        /// <summary>
        /// Colours come from IsSelected, not from e.State, so the custom selection decides the
        /// highlight.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (this.Items.Count > 0)
            {
                if (e.Index >= 0)
                {
                    var item = this.Items[e.Index];
                    if (item != null)
                    {
                        if (this.IsSelected(e.Index))
                        {
                            e.Graphics.FillRectangle(new SolidBrush(SystemColors.Highlight), e.Bounds);
                            e.Graphics.DrawString(item.ToString(), this.Font, new SolidBrush(SystemColors.HighlightText), e.Bounds);
                        }
                        else
                        {
                            e.Graphics.FillRectangle(new SolidBrush(this.BackColor), e.Bounds);
                            e.Graphics.DrawString(item.ToString(), this.Font, new SolidBrush(this.ForeColor), e.Bounds);
                        }

                        if (e.Index == this.currentIndex)
                        {
                            var p = new Pen(this.IsSelected(e.Index) ? SystemColors.HighlightText : this.ForeColor);
                            p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                            // The frame is shrunk by one pixel because DrawRectangle covers width
                            // plus one pixels, and the full size would spill past the item's right
                            // and bottom edges.
                            e.Graphics.DrawRectangle(p, new Rectangle(e.Bounds.Location, new Size(e.Bounds.Width - 1, e.Bounds.Height - 1)));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the clip area with the background, then draws only the items whose rectangles
        /// intersect the clip. OnDrawItem ignores the state argument passed here and works out
        /// selection itself.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            var invalidatedRegion = new Region(e.ClipRectangle);
            e.Graphics.FillRegion(new SolidBrush(this.BackColor), invalidatedRegion);

            if (this.Items.Count > 0)
            {
                for (int i = 0; i < this.Items.Count; ++i)
                {
                    var itemRectangle = this.GetItemRectangle(i);

                    if (e.ClipRectangle.IntersectsWith(itemRectangle))
                    {
                        if ((this.SelectionMode == SelectionMode.One && this.SelectedIndex == i)
                            || (this.SelectionMode == SelectionMode.MultiSimple && this.mySelectedIndices.Contains(i))
                            || (this.SelectionMode == SelectionMode.MultiExtended && this.mySelectedIndices.Contains(i)))
                        {
                            this.OnDrawItem(new DrawItemEventArgs(e.Graphics, this.Font, itemRectangle, i, DrawItemState.Selected,
                                this.ForeColor, this.BackColor));
                        }
                        else
                        {
                            this.OnDrawItem(new DrawItemEventArgs(e.Graphics, this.Font, itemRectangle, i, DrawItemState.Default,
                                this.ForeColor, this.BackColor));
                        }
                        invalidatedRegion.Complement(itemRectangle);

                    }
                }
            }
        }

        /// <summary>
        /// Linear search through the selection list, called once or twice per drawn item.
        /// </summary>
        private bool IsSelected(int index)
        {
            return this.mySelectedIndices.Contains(index);
        }

        /// <summary>
        /// Sets the base AllowDrop to true so drag events reach the handlers; whether a drop is
        /// actually accepted is decided by the allowDrop field set in Setup.
        /// </summary>
        private void Initialize()
        {
            this.AllowDrop = true;
            this.MouseMove += this.ListBoxDD_MouseMove;
            this.DragEnter += this.ListBoxDD_DragEnter;
            this.DragDrop += this.ListBoxDD_DragDrop;
            this.DragOver += this.MyListBox_DragOver;
            this.DragLeave += this.MyListBox_DragLeave;
            this.MouseDown += this.MyListBox_MouseDown;
            this.MouseUp += this.MyListBox_MouseUp;
            this.MouseLeave += this.MyListBox_MouseLeave;
            this.KeyDown += this.MyListBox_KeyDown;
            this.SelectionMode = SelectionMode.MultiExtended;
        }

        /// <summary>
        /// Invalidating the last indicator area makes the next paint erase it, and resetting it
        /// makes the next DragOver draw the indicator anew.
        /// </summary>
        private void MyListBox_DragLeave(object sender, EventArgs e)
        {
            if (!this.lastIndicatorRect.IsEmpty)
            {
                this.Invalidate(this.lastIndicatorRect);
                this.lastIndicatorRect = Rectangle.Empty;
            }
        }

        /// <summary>
        /// Down and Up move the focus one item within bounds; Down from -1 focuses item 0, while Up
        /// at 0 or -1 does nothing. Shift selects the range from the anchor, Control moves only the
        /// focus, and a plain key selects the focused item alone and makes it the anchor. For
        /// example, with anchor 2 and focus 4, Shift+Down moves the focus to 5 and selects 2
        /// through 5. Space needs a focus: with Control it toggles that item and moves the anchor
        /// there. Home and End jump to the first or last item.
        /// </summary>
        private void MyListBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down)
            {
                if (this.currentIndex < this.Items.Count - 1)
                {
                    ++this.currentIndex;

                    if (e.Shift)
                    {
                        this.SelectRange(this.currentIndex);
                        this.ReDraw();
                    }
                    else if (e.Control)
                    {
                        this.ReDraw();
                    }
                    else
                    {
                        this.lastIndex = this.currentIndex;
                        this.mySelectedIndices.Clear();
                        this.mySelectedIndices.Add(this.currentIndex);
                        this.ReDraw();
                    }
                }
            }
            else if (e.KeyCode == Keys.Up)
            {
                if (this.currentIndex > 0)
                {
                    --this.currentIndex;
                    if (e.Shift)
                    {
                        this.SelectRange(this.currentIndex);
                        this.ReDraw();
                    }
                    else if (e.Control)
                    {
                        this.ReDraw();
                    }
                    else
                    {
                        this.lastIndex = this.currentIndex;
                        this.mySelectedIndices.Clear();
                        this.mySelectedIndices.Add(this.currentIndex);
                        this.ReDraw();
                    }
                }
            }
            else if (e.KeyCode == Keys.Space && this.currentIndex >= 0)
            {
                if (e.Shift)
                {
                    this.SelectRange(this.currentIndex);
                    this.ReDraw();
                }
                else if (e.Control)
                {
                    if (this.IsSelected(this.currentIndex))
                    {
                        this.mySelectedIndices.Remove(this.currentIndex);
                        this.ReDraw();
                    }
                    else
                    {
                        this.mySelectedIndices.Add(this.currentIndex);
                        this.ReDraw();
                    }
                    this.lastIndex = this.currentIndex;

                }
                else
                {
                    this.lastIndex = this.currentIndex;
                    this.mySelectedIndices.Clear();
                    this.mySelectedIndices.Add(this.currentIndex);
                    this.ReDraw();
                }
            }
            else if (e.KeyCode == Keys.Home && this.Items.Count > 0)
            {
                this.currentIndex = 0;

                if (e.Shift)
                {
                    this.SelectRange(this.currentIndex);
                    this.ReDraw();
                }
                else if (e.Control)
                {
                    this.ReDraw();
                }
                else
                {
                    
                    this.lastIndex = this.currentIndex;
                    this.mySelectedIndices.Clear();
                    this.mySelectedIndices.Add(this.currentIndex);
		    this.ReDraw();
                }
            }
            else if (e.KeyCode == Keys.End && this.Items.Count > 0)
            {
                this.currentIndex = this.Items.Count - 1;

                if (e.Shift)
                {
                    this.SelectRange(this.currentIndex);
                    this.ReDraw();
                }
                else if (e.Control)
                {
                    this.ReDraw();
                }
                else
                {
                    this.lastIndex = this.currentIndex;
                    this.mySelectedIndices.Clear();
                    this.mySelectedIndices.Add(this.currentIndex);
                    this.ReDraw();
                }
            }
        }

        /// <summary>
        /// Invalidates the whole control rather than just the items that changed.
        /// </summary>
        private void ReDraw()
        {
            this.Invalidate();
        }

        /// <summary>
        /// Leaving the control cancels a pending drag and the deferred click, so a release outside
        /// the list does not apply the click.
        /// </summary>
        private void MyListBox_MouseLeave(object sender, EventArgs e)
        {
            this.dragStartPosition = null;
            this.mouseUpEventHandler = null;
        }

        /// <summary>
        /// Runs the deferred click from MouseDown at most once.
        /// </summary>
        private void MyListBox_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.mouseUpEventHandler != null)
            {
                this.mouseUpEventHandler(sender, e);
                this.mouseUpEventHandler = null;
            }
        }

        /// <summary>
        /// The modifier keys are captured at press time for the deferred click, so keys pressed or
        /// released before mouse up do not change its effect. A press on empty space gives index
        /// -1, which clears the selection but keeps the focus and anchor. A press on an unselected
        /// item records no drag start, so dragging needs the item to be selected before the press.
        /// </summary>
        private void MyListBox_MouseDown(object sender, MouseEventArgs e)
        {
            var index = this.IndexFromPoint(new Point(e.X, e.Y));
            if (index >= 0)
            {
                if (this.IsSelected(index))
                {
                    this.dragStartPosition = e.Location;
                    var modifier = ModifierKeys;
                    if ((ModifierKeys & Keys.Shift) == Keys.Shift)
                    {
			this.currentIndex = index;
                        this.SelectRange(index);
                        this.ReDraw();
                    }
                    else
                    {
                        this.mouseUpEventHandler = (s, a) =>
                            {
                                // The click applies only if the release is on the pressed item.
                                var i = this.IndexFromPoint(new Point(a.X, a.Y));
                                if (index == i)
                                {
                                    if ((modifier & Keys.Control) == Keys.Control)
                                    {
                                        this.mySelectedIndices.Remove(index);
				        this.currentIndex = index;
                        		this.lastIndex = this.currentIndex;
                                    }
                                    else
                                    {
                                        this.currentIndex = index;
                        		this.lastIndex = this.currentIndex;
                                        this.mySelectedIndices.Clear();
                                        this.mySelectedIndices.Add(index);
                                    }
                                    this.ReDraw();
                                }
                                this.dragStartPosition = null;
                            };
                    }
                }
                else
                {
                    // Ctrl adds the item and moves the anchor there; Shift selects from the
                    // existing anchor without moving it; a plain press selects only this item.
                    if ((ModifierKeys & Keys.Control) == Keys.Control)
                    {
                        this.mySelectedIndices.Add(index);

			this.currentIndex = index;
                        this.lastIndex = this.currentIndex;
                        this.ReDraw();
                    }
                    else if ((ModifierKeys & Keys.Shift) == Keys.Shift)
                    {
                        this.currentIndex = index;
                        this.SelectRange(index);
                        this.ReDraw();
                    }
                    else
                    {
                        this.currentIndex = index;
                        this.lastIndex = this.currentIndex;
                        this.mySelectedIndices.Clear();
                        this.mySelectedIndices.Add(index);
                        this.ReDraw();
                    }
                }
            }
            else
            {
                this.mySelectedIndices.Clear();
                this.ReDraw();
            }
        }

        /// <summary>
        /// Replaces the selection with every index from the anchor to index inclusive and leaves
        /// the anchor unchanged. For example, anchor 5 and index 2 select 2, 3, 4 and 5; anchor -1
        /// and index 3 select 0 through 3.
        /// </summary>
        private void SelectRange(int index)
        {
            int range_start;
            int range_end;
            if(lastIndex < index)
            {
                range_start = this.lastIndex;
                range_end = index;
            }
            else
            {
                range_start = index;
                range_end = this.lastIndex;
            }

            this.mySelectedIndices.Clear();
            range_start = Math.Max(range_start, 0);
            for (var i = range_start; i <= range_end; ++i)
            {
                this.mySelectedIndices.Add(i);
            }
        }

        /// <summary>
        /// A drag needs the left button held, a recorded press point and allowDrag. With a press at
        /// (10,10), a move to (14,13) stays inside ZONE, while (15,10) starts the drag. DoDragDrop
        /// blocks until the drop finishes.
        /// </summary>
        private void ListBoxDD_MouseMove(object sender, MouseEventArgs e)
        {
            if (MouseButtons == MouseButtons.Left && this.dragStartPosition != null && this.allowDrag)
            {
                if (Math.Abs(e.Location.X - this.dragStartPosition.Value.X) < ZONE 
                    && Math.Abs(e.Location.Y - this.dragStartPosition.Value.Y) < ZONE)
                {
                    return;
                }
                else
                {
                    var data = new List<ConfigureColumnsDialog.Item>();
                    foreach (int i in this.mySelectedIndices)
                    {
                        data.Add((ConfigureColumnsDialog.Item)this.Items[i]);
                    }

                    // On Move the originals are removed by reference. For a drop onto the same
                    // list, the target has already inserted copies, so only the old positions
                    // disappear and the items end up reordered. The selection is cleared because
                    // its indices are stale.
                    if (this.StartDragDrop(data, DragDropEffects.Move) == DragDropEffects.Move)
                    {
                        foreach (var item in data)
                        {
                            this.Items.Remove(item);
                        }
                        this.ClearSelection();
                    }
                    // The drag took the button release, so no click and no further drag are pending.
                    this.dragStartPosition = null;
                    this.mouseUpEventHandler = null;
                }
            }
        }

        /// <summary>
        /// Resets the selection, anchor, focus and remembered indicator, but does not invalidate;
        /// the repaint is left to the caller or to the item changes around it.
        /// </summary>
        internal void ClearSelection()
        {
	    this.mySelectedIndices.Clear();
	    this.lastIndex = -1;
            this.lastIndicatorRect = Rectangle.Empty;
            this.currentIndex = -1;
        }

        /// <summary>
        /// A point below the item's midpoint means a drop after it. For example, with Top 30 and
        /// Height 13 the midpoint is 36: Y 37 gives itemIndex+1, and Y 36 gives itemIndex.
        /// </summary>
        private static int GetDropIndex(Rectangle itemRect, int itemIndex, Point position)
        {
            if (position.Y > itemRect.Top + itemRect.Height / 2)
            {
                return itemIndex + 1;
            }
            else
            {
                return itemIndex;
            }
        }

        /// <summary>
        /// The bar is twice INDICATOR_WIDTH tall and centred on the edge that GetDropIndex would
        /// pick. For example, Top 30 and Bottom 43 with the point in the lower half give a bar from
        /// Y 40 to 46.
        /// </summary>
        private static Rectangle GetIndicatorRect(Rectangle itemRect, Point position)
        {
            if (position.Y > itemRect.Top + itemRect.Height / 2)
            {
                return new Rectangle(itemRect.Left, itemRect.Bottom - INDICATOR_WIDTH, itemRect.Width, INDICATOR_WIDTH * 2);
            }
            else
            {
                return new Rectangle(itemRect.Left, itemRect.Top - INDICATOR_WIDTH, itemRect.Width, INDICATOR_WIDTH * 2);
            }
        }

        /// <summary>
        /// A drag counts as coming from this box when its carried id equals this box's id, so two
        /// boxes set up with the same id also count as one.
        /// </summary>
        private bool IsSelfDrop(IDataObject d)
        {
            if (d.GetDataPresent(this.idformat))
            {
                var id = (int)d.GetData(this.idformat);
                return id == this.id;
            }
            return false;
        }

        /// <summary>
        /// Accepts only data in this box's format while allowDrop is set, and drops from itself
        /// only when allowSelfDrop is set. The indicator is redrawn only when it moves to a
        /// different rectangle, and the old one is erased by invalidating its area. Over empty
        /// space below the items, no indicator is drawn but the drop is still accepted.
        /// </summary>
        private void MyListBox_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(this.format) && this.allowDrop)
            {
                if (this.IsSelfDrop(e.Data) ? this.allowSelfDrop : true)
                {
                    var index = this.IndexFromPoint(this.PointToClient(new Point(e.X, e.Y)));
                    if (index >= 0)
                    {
                        var itemRect = GetItemRectangle(index);
                        var dropIndicatorRect = GetIndicatorRect(itemRect, this.PointToClient(new Point(e.X, e.Y)));
                        if (dropIndicatorRect != this.lastIndicatorRect)
                        {
                            if (!this.lastIndicatorRect.IsEmpty)
                            {
                                this.Invalidate(this.lastIndicatorRect);
                            }
                            this.lastIndicatorRect = dropIndicatorRect;
                            NativeSysHeader32.DrawHalftoneBrush(this.Handle, this.Handle, dropIndicatorRect);
                        }
                    }
                    e.Effect = DragDropEffects.Move;
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Applies the same acceptance test as DragOver, so the cursor shows the right effect as
        /// soon as the drag enters.
        /// </summary>
        private void ListBoxDD_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(this.format) && this.allowDrop)
            {
                if (this.IsSelfDrop(e.Data) ? this.allowSelfDrop : true)
                {
                    e.Effect = DragDropEffects.Move;
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void ListBoxDD_DragDrop(object sender, DragEventArgs e)
        {
            // A drop raises no DragLeave, so the indicator is forgotten here for the next drag.
            this.lastIndicatorRect = Rectangle.Empty;
            if (e.Data.GetDataPresent(this.format) && this.allowDrop)
            {
                if (this.IsSelfDrop(e.Data) ? this.allowSelfDrop : true)
                {
                    // The payload is the List of items built in ListBoxDD_MouseMove and stored by
                    // StartDragDrop.
                    var data = (IList<ConfigureColumnsDialog.Item>)e.Data.GetData(this.format);
                    var index = this.IndexFromPoint(this.PointToClient(new Point(e.X, e.Y)));
                    if (index >= 0)
                    {
                        var itemRect = GetItemRectangle(index);
                        int dropIndex = GetDropIndex(itemRect, index, this.PointToClient(new Point(e.X, e.Y)));
                        // A drop in the lower half of the last item gives dropIndex equal to
                        // Count, which appends because Insert at that position is replaced by Add.
                        if (dropIndex == this.Items.Count)
                        {
                            for (int i = 0; i < data.Count; ++i)
                            {
                                this.Items.Add(new ConfigureColumnsDialog.Item(data[i]));
                            }
                        }
                        else
                        {
                            // Inserting in reverse at the same index keeps the payload order: for
                            // [A, B] dropped at 2, B is inserted at 2 and then A at 2, leaving A
                            // at 2 and B at 3. The inserted items are copies, so the source's
                            // removal of the originals leaves them alone.
                            for (int i = data.Count - 1; i >= 0; --i)
                            {
                                this.Items.Insert(dropIndex, new ConfigureColumnsDialog.Item(data[i]));
                            }
                            // Selection, focus and anchor below the drop point move down with their items.
                            for (int i = 0; i < this.mySelectedIndices.Count; ++i)
                                if (this.mySelectedIndices[i] >= dropIndex)
                                    this.mySelectedIndices[i] += data.Count;
                            // For example, with focus on 3 and two items dropped at 2, the focus
                            // moves to 5.
                            if (this.currentIndex >= dropIndex)
                                this.currentIndex += data.Count;
                            if (this.lastIndex >= dropIndex)
                                this.lastIndex += data.Count;
                        }
                    }
                    else
                    {
                        // A drop on empty space appends the copies to the end, in payload order.
                        for (int i = 0; i < data.Count; ++i)
                        {
                            this.Items.Add(new ConfigureColumnsDialog.Item(data[i]));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Packs the data under the item format and this box's id under the id format, then returns
        /// whichever effect the target chose. If data is null, no drag starts and the result is
        /// None.
        /// </summary>
        public DragDropEffects StartDragDrop(object data, DragDropEffects allowedEffects)
        {
            var dataObject = new DataObject();
            dataObject.SetData(this.format, data);
            dataObject.SetData(this.idformat, this.id);
            if (data != null)
            {
                return base.DoDragDrop(dataObject, allowedEffects);
            }
            return DragDropEffects.None;
        }

        /// <summary>
        /// Must be called before any drag or drop, since these values are read by every drag
        /// handler and by StartDragDrop.
        /// </summary>
        public void Setup(string format, bool allowDrop, bool allowDrag, bool allowSelfDrop, int id, string idformat)
        {
            this.format = format;
            this.allowDrop = allowDrop;
            this.allowDrag = allowDrag;
            this.allowSelfDrop = allowSelfDrop;
            this.id = id;
            this.idformat = idformat;
        }
    }
}
