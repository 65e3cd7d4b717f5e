using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;

using System.Windows.Forms;

using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Exp;
using GraphicsWrapper = torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Exp.GraphicsWrapper;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Header
{
    /// <summary>
    /// Provides a header control for <see cref="VirtualTreeListView" />. 
    /// </summary>
    public class HeaderControl : IControl, IDisposable, IMouseReciever
    {
        /// <summary>
        /// Provides sort marks for columns.
        /// </summary>
        public enum SortMark
        {
            /// <summary>
            /// No mark, no sorting.
            /// </summary>
            None = 0,
            /// <summary>
            /// Columnt is sorted in ascending order.
            /// </summary>
            Ascending = 1,
            /// <summary>
            /// Columnt is sorted in descending order.
            /// </summary>
            Descending = 2
        }

        /// <summary>
        /// Represents a column in a <see cref="HeaderControl"/>.
        /// </summary>
        public class Column
        {
            private int width;
            private string text;

            private SortMark mark;
            /// <summary>
            /// Gets the mark (sort indicator).
            /// </summary>
            /// <value>The mark.</value>
            public SortMark Mark
            {
                get { return mark; }
                internal set { mark = value; }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="Column"/> class.
            /// </summary>
            /// <param name="text">The text.</param>
            /// <param name="width">The width.</param>
            public Column(string text, int width)
            {
                this.width = width;
                this.text = text;
            }

            /// <summary>
            /// Gets the text of this column.
            /// </summary>
            /// <value>The text.</value>
            public string Text
            {
                get { return text; }
            }

            /// <summary>
            /// Gets the width of the column.
            /// </summary>
            /// <value>The width.</value>
            public int Width
            {
                get { return width; }
                internal set { width = value; }
            }
        }

        #region Data members

        /// <summary>
        /// List order is display order. Widths are summed left to right in this order to get each
        /// column's pixel position, so reordering a column moves every column after it.
        /// </summary>
        IList<Column> columns = new List<Column>();

        /// <summary>
        /// A press or hover closer than this many pixels to a cell edge counts as a grab on the
        /// resize edge, not on the column body.
        /// </summary>
        const int columnResizeArea = 5;
        /// <summary>
        /// The mouse must travel more than this many pixels horizontally before a press becomes a
        /// resize or a drag. This keeps a plain click as a sort click.
        /// </summary>
        const int dragArea = 3;
        const int minColumnWidth = 5;
        const int textPadding = 3;

        /// <summary>
        /// Gets all columns added to this header control.
        /// </summary>
        /// <value>The columns.</value>
        public IEnumerable<Column> Columns
        {
            get { return columns; }
        }

		protected readonly IControlHost host;

		private readonly Property<int> horizontalOffset;

		private Image dragImage;
		private bool resizing = false;
		private bool dragging = false;
		private Rectangle dragImageRect = Rectangle.Empty;
		private Rectangle indicatorRect = Rectangle.Empty;
		/// <summary>
		/// Point.Empty here means no resize is pending. A press at exactly (0,0) cannot start a
		/// resize for the same reason.
		/// </summary>
		private Point resizeStart = Point.Empty;
		private int resizingColumn = -1;
		/// <summary>
		/// Point.Empty here means no drag is pending. The same (0,0) limit applies as for
		/// resizeStart.
		/// </summary>
		private Point dragStart = Point.Empty;

		private int draggedColumn = -1;
		private int hotColumn = -1;
		private int pressedColumn = -1;

        private readonly IHeaderRenderer stdHeaderRenderer;
        private VisualStyleHeaderRenderer vsHeaderRenderer;

		private Rectangle bounds = Rectangle.Empty;

		#endregion Data members

        /// <summary>
        /// Initializes a new instance of the <see cref="HeaderControl"/> class.
        /// </summary>
        /// <param name="host">The host.</param>
		public HeaderControl(IControlHost host, Property<int> horizontalOffset)
		{
			this.host = host;
			this.horizontalOffset = horizontalOffset;

			this.stdHeaderRenderer = new StandardHeaderRenderer();
            if (VisualStyleHeaderRenderer.Available)
            {
                this.vsHeaderRenderer = new VisualStyleHeaderRenderer();
            }
		}

        private IHeaderRenderer HeaderRenderer
        {
            get
            {
                // Availability is checked again on every access because visual styles can be
                // switched off while the program runs. If they are, drawing falls back to the
                // standard renderer.
                if (this.vsHeaderRenderer != null && VisualStyleHeaderRenderer.Available)
                {
                    return this.vsHeaderRenderer;
                }
                else
                {
                    return this.stdHeaderRenderer;
                }
            }
        }

		/// <summary>
		/// Adds a new column.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="width">The width.</param>
		/// <returns>the column</returns>
		public Column AddColumn(string text, int width)
		{
			Column c = new Column(text, width);
			columns.Add(c);

			return c;
		}

		/// <summary>
		/// Inserts a new column.
		/// </summary>
		/// <param name="index">The index. Use <code>0</code> as first column index.</param>
		/// <param name="text">The text.</param>
		/// <param name="width">The width.</param>
		/// <returns></returns>
		public Column InsertColumn(int index, string text, int width)
		{
			Column c = new Column(text, width);
			columns.Insert(index, c);
			return c;
		}

		/// <summary>
		/// Sets the width of a column.
		/// </summary>
		/// <param name="c">The column..</param>
		/// <param name="width">The width.</param>
		public void SetColumnWidth(Column c, int width)
		{
			c.Width = width;
            this.host.Invalidate(this);
		}

		/// <summary>
		/// Gets the preferred size.
		/// </summary>
		/// <param name="proposedSize">Size of the proposed.</param>
		/// <returns>the size</returns>
		public Size GetPreferredSize(Size proposedSize)
		{
			int width = 0;
			foreach(var c in Columns)
			{
				width += c.Width;
			}

			// A graphics object from the host is used only to measure the renderer's preferred
			// height.
			using(var g = host.CreateGraphics())
				return new Size(width, this.HeaderRenderer.GetPreferredHeight(new GraphicsWrapper(g)));
		}

		/// <summary>
		/// Removes a column.
		/// </summary>
		/// <param name="c">The column.</param>
		/// <returns>the column</returns>
		public bool RemoveColumn(Column c)
		{
			int idx = columns.IndexOf(c);
			if(idx >= 0) 
			{
				columns.RemoveAt(idx);
				// The hot index may now be past the end or name another column.
				hotColumn = -1;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Clears this header control.
		/// </summary>
		public void Clear()
		{
			columns.Clear();
			hotColumn = -1;
			this.host.Invalidate(this);
		}

        /// <summary>
        /// Called when a sort mark has been added to a column.
        /// </summary>
        /// <param name="columnIndex">Index of the column.</param>
        /// <param name="m">The m.</param>
        protected virtual void OnSortMark(int columnIndex, SortMark m)
		{
			SetSortMark(columns[columnIndex], m);
		}

        /// <summary>
        /// Sets the sort mark of a column.
        /// </summary>
        /// <param name="c">The c.</param>
        /// <param name="m">The m.</param>
        public void SetSortMark(Column c, SortMark m)
		{
			c.Mark = m;
			InvalidateColumn(c);
		}

		private void InvalidateColumn(Column c)
		{
			// Cell rectangles are in unscrolled content coordinates. They are shifted by the
			// scroll offset before invalidating so the repaint hits the area actually on screen.
			var rect = GetCellRectangle(0, columns.IndexOf(c));
			rect.Offset(-horizontalOffset, 0);
			host.Invalidate(this, rect);
		}

		/// <summary>
		/// The drop indicator is a 3-pixel bar drawn over the nearer edge of the hovered cell. The
		/// method returns the insertion index. On the left half of column 2 it returns 2; on the
		/// right half it returns 3.
		/// </summary>
		private int SetIndicator(Rectangle cellRectangle, MouseEventArgs e, int columnIndex)
		{
			if(e.X < cellRectangle.X + cellRectangle.Width/2)
			{
				indicatorRect = new Rectangle(cellRectangle.Left - 1, cellRectangle.Y, 3, cellRectangle.Height);
				return columnIndex;
			}
			else
			{
				indicatorRect = new Rectangle(cellRectangle.Right - 1, cellRectangle.Y, 3, cellRectangle.Height);
				return columnIndex + 1;
			}
		}

        /// <summary>
        /// Called when the mouse is moving.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
		public void OnMouseMove(MouseEventArgs e)
		{
			// All positions below are in content coordinates. This lets them be compared directly
			// with the results of GetCellRectangle and FindContainingCell.
			e = Controls.TranslateMouseEventArgs(e, new Point(-horizontalOffset, 0));

			if(resizing) 
			{
				// The new width is the pointer's distance from the column's left edge, and it
				// never drops below minColumnWidth. For example, a left edge at 100 with the mouse
				// at 102 gives 5, not 2.
				OnColumnResized(resizingColumn, Math.Max(e.X - GetCellRectangle(0, resizingColumn).Left, minColumnWidth));
				
			}
			else if(resizeStart != Point.Empty)
			{
				if(Math.Abs(e.X - resizeStart.X) > dragArea) 
				{
					resizing = true;
					OnColumnResized(resizingColumn, Math.Max(e.X - GetCellRectangle(0, resizingColumn).Left, minColumnWidth));
				}
			}
			else if(dragging)
			{
				var col = GetCellRectangle(0, draggedColumn);
				// The drag image moves by the horizontal mouse travel only. It stays at the
				// header's top whatever the vertical position.
				dragImageRect = new Rectangle(col.Left + (e.X - dragStart.X), col.Top, col.Width, col.Height);
				
				CellInfo info;
                if (FindContainingCell(e.Location, out info))
                {
                    this.SetIndicator(info.Rectangle, e, info.Position.X);
                }
                else
                {
					indicatorRect = Rectangle.Empty;
				}

                host.Invalidate(this);
			}
			else if(dragStart != Point.Empty)
			{
				if(Math.Abs(e.X - dragStart.X) > dragArea) 
				{
					dragging = true;
					
					var col = GetCellRectangle(0, draggedColumn);
					// The snapshot is taken once, when the drag starts. After that the image keeps
					// the column's look from that moment.
					dragImage = GetHeaderScreenshot(draggedColumn);
					dragImageRect = new Rectangle(col.Left + (e.X - dragStart.X), col.Top, col.Width, col.Height);

                    CellInfo info;
                    if (FindContainingCell(e.Location, out info))
                    {
                        this.SetIndicator(info.Rectangle, e, info.Position.X);
                    }
                    else
                    {
                        indicatorRect = Rectangle.Empty;
                    }

                    host.Invalidate(this);
				}
			}
			else
			{
				CellInfo info;
				if(FindContainingCell(e.Location, out info))
				{
					if(info.Position.X != hotColumn)
					{
						int oldHotColumn = hotColumn;
						hotColumn = info.Position.X;

						if(oldHotColumn >= 0)
						{
							Rectangle rect = GetCellRectangle(0, oldHotColumn);
							rect.Offset(-horizontalOffset, 0);
							host.Invalidate(this, rect);
						}

						{
							Rectangle rect = info.Rectangle;
							rect.Offset(-horizontalOffset, 0);
							host.Invalidate(this, rect);
						}
					}

					Rectangle cell = info.Rectangle;
					// Only the cursor shape changes here. Whether a resize actually starts is
					// decided again in OnMouseDown.
					if(Math.Abs(cell.Left - e.X) < columnResizeArea || Math.Abs(info.Rectangle.Right - e.X) < columnResizeArea)  
						Cursor.Current = Cursors.VSplit;
				}
				else
				{
					Cursor.Current = Cursors.Default;
					int oldHotColumn = hotColumn;
					hotColumn = -1;

					if(oldHotColumn >= 0)
					{
						InvalidateColumn(columns[oldHotColumn]);
					}
				}
			}
		}

        /// <summary>
        /// Called when a column is resized.
        /// </summary>
        /// <param name="columnIndex">Index of the column.</param>
        /// <param name="size">The size.</param>
		protected virtual void OnColumnResized(int columnIndex, int size)
		{
			SetColumnWidth(columns[columnIndex], size);
			host.Invalidate(this);
		}

        /// <summary>
        /// Called when a column is dropped.
        /// </summary>
        /// <param name="draggedIndex">Index of the dragged column.</param>
        /// <param name="columnIndex">Index of the column.</param>
        protected virtual void OnColumnDropped(int draggedIndex, int columnIndex)
        {
            // columnIndex is an insertion slot in the range 0 to Count, as SetIndicator returns.
            // It is not a target column. A slot equal to draggedIndex means the column did not move.
            if (draggedIndex != columnIndex && columnIndex >= 0 && columnIndex <= columns.Count)
            {
                var c = columns[draggedIndex];
                if (columnIndex < draggedIndex)
                {
                    columns.Remove(c);
                    columns.Insert(columnIndex, c);
                }
                else if (columnIndex == columns.Count)
                {
                    // A slot equal to Count means drop after the last column, so the column is
                    // appended.
                    columns.Remove(c);
                    columns.Add(c);
                }
                else
                {
                    // The column comes from before the slot. Removing it shifts the later columns
                    // left by one, so the slot drops by one. Moving column 0 to slot 2 puts it at
                    // index 1.
                    columns.Remove(c);
                    columns.Insert(columnIndex - 1, c);
                }

                // The widths themselves stay the same. Each one is set again only so the host is
                // invalidated.
                UpdateColumnWidths();
                this.host.Invalidate(this);
            }
        }

        private void UpdateColumnWidths()
        {
            foreach (Column c in Columns)
            {
                SetColumnWidth(c, c.Width);
            }
        }

        /// <summary>
        /// Called when a mouse button is released.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
		public void OnMouseUp(MouseEventArgs e)
		{
			e = Controls.TranslateMouseEventArgs(e, new Point(-horizontalOffset, 0));

			if(dragging)
			{
				CellInfo info;
                if (FindContainingCell(e.Location, out info))
                {
                    int to = SetIndicator(info.Rectangle, e, info.Position.X);
                    OnColumnDropped(draggedColumn, to);
                }

				// The drag state is cleared even when the drop lands outside every cell. In that
				// case the order stays unchanged.
				ClearDragging();
				this.host.Invalidate(this);
			}
			else if(resizing)
			{
				ClearResizing();
			}
			else
			{
				this.ClearResizing();
				this.ClearDragging();

				CellInfo info;
				if(e.Button == MouseButtons.Left && FindContainingCell(e.Location, out info))
				{
					var c = columns[info.Position.X];
					// A click cycles the mark None, Ascending, Descending, then back to None. The
					// modulo 3 depends on the enum having exactly three values numbered 0 to 2.
					this.OnSortMark(info.Position.X, (SortMark) (((int) c.Mark + 1) % 3));
				}
			}

			int oldPressed = pressedColumn;
			ClearPressed();

			// The bounds check guards against a drop or column removal that has changed the list
			// since the press.
			if(oldPressed >= 0 && oldPressed < columns.Count)
			{
				InvalidateColumn(columns[oldPressed]);
			}
		}

		private void ClearResizing()
		{
			resizeStart = Point.Empty;
			resizing = false;
			resizingColumn = -1;
		}

		private void ClearDragging()
		{
			dragStart = Point.Empty;
			dragging = false;
			draggedColumn = -1;
			if(dragImage != null)
				dragImage.Dispose();
			dragImage = null;
		}

		private void ClearPressed()
		{
			pressedColumn = -1;
		}

        /// <summary>
        /// Called when a mouse button is pressed.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
		public void OnMouseDown(MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left) 
			{
				e = Controls.TranslateMouseEventArgs(e, new Point(-horizontalOffset, 0));
				
				CellInfo info;
				if(FindContainingCell(e.Location, out info))
				{
					Rectangle cell = info.Rectangle;
					// Grabbing a column's left edge resizes the column before it. Column 0 has no
					// column before it, so its left edge falls through to dragging.
					if(Math.Abs(cell.Left - e.X) < columnResizeArea && info.Position.X > 0)
					{
						Cursor.Current = Cursors.VSplit;
						resizeStart = e.Location;
						resizingColumn = info.Position.X - 1;
					} 
					else if(Math.Abs(info.Rectangle.Right - e.X) < columnResizeArea)
					{
						Cursor.Current = Cursors.VSplit;
						resizeStart = e.Location;
						resizingColumn = info.Position.X;
					}
					else 
					{
						Cursor.Current = Cursors.Default;
						ClearResizing();
						dragStart = e.Location;

						draggedColumn = info.Position.X;
						pressedColumn = info.Position.X;

						InvalidateColumn(columns[info.Position.X]);
					}
				}
			}
		}

        /// <summary>
        /// Called when the mouse left this control.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        public void OnMouseLeave(EventArgs e)
        {
            var oldHotColumn = this.hotColumn;
            this.hotColumn = -1;

            if (oldHotColumn >= 0)
            {
                Rectangle rect = this.GetCellRectangle(0, oldHotColumn);
                rect.Offset(-this.horizontalOffset, 0);
                this.host.Invalidate(this, rect);
            }

            Cursor.Current = Cursors.Default;
            // A pending resize is dropped when the mouse leaves. A pending drag is kept.
            this.ClearResizing();

            if (!dragImageRect.IsEmpty)
            {
                Rectangle rect = dragImageRect;
                rect.Offset(-this.horizontalOffset, 0);
                this.host.Invalidate(this, rect);
            }
        }

		#region Painting

        /// <summary>
        /// Paints this control.
        /// </summary>
        /// <param name="e">The <see cref="torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Exp.ClientPaintEventArgs"/> instance containing the event data.</param>
		public void Paint(ClientPaintEventArgs e)
		{
			e.Graphics.TranslateTransform(-horizontalOffset, 0);

			int offset = 0;
			int colIdx = 0;

			// The scrolled transform is saved once. It is restored after each cell so every
			// per-column translate starts from the same base and does not add up.
			Matrix matrix = e.Graphics.Transform;
			foreach(var c in Columns) 
			{
				e.Graphics.TranslateTransform(offset, 0);

				var rect = new Rectangle(0, 0, c.Width, GetRowHeight(0));
				OnCellPaint(e.Graphics, colIdx, rect);
				colIdx++;
				
				offset += c.Width;
				e.Graphics.Transform = matrix;
			}

			if(dragImage != null)
			{
				ColorMatrix cm = new ColorMatrix();
				// The alpha scale of 0.7 draws the dragged column at 70% opacity.
				cm.Matrix33 = 0.7f;

				ImageAttributes ia = new ImageAttributes();
				ia.SetColorMatrix(cm);
				
				e.Graphics.DrawImage(dragImage, dragImageRect, GraphicsUnit.Pixel, ia);
				ia.Dispose();

				using(var b = new SolidBrush(Color.DeepSkyBlue))
				{
					e.Graphics.FillRectangle(b, indicatorRect);
				}
			}
		}

		private void OnCellPaint(GraphicsWrapper graphics, int column, Rectangle cellRectangle)
		{
			if(column >= 0 && column < columns.Count)
			{
                this.HeaderRenderer.RenderHeader(
                    graphics,                     
                    cellRectangle, 
                    columns[column].Text,
                    textPadding, 
                    column == hotColumn, 
                    column == pressedColumn, 
                    columns[column].Mark
                    );
			}
		}

        /// <summary>
        /// Sets the size of a column in the given <see cref="System.Windows.Forms.TableLayoutPanel"/>.
        /// </summary>
        /// <param name="t">The table layout panel.</param>
        /// <param name="columnIndex">Index of the column.</param>
        /// <param name="size">The size.</param>
        public static void SetColumnWidth(TableLayoutPanel t, int columnIndex, int size)
        {
            t.ColumnStyles[columnIndex] = new ColumnStyle(SizeType.Absolute, size);
        }

        /// <summary>
        /// Gets the height of the row.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        /// <returns></returns>
		public int GetRowHeight(int rowIndex)
		{
			// The header has a single row, so every row index gives the full height of the
			// control.
			return this.Bounds.Height;
		}

		/// <summary>
		/// The snapshot uses the current hot and pressed state, so the drag image looks like the
		/// pressed column.
		/// </summary>
		private Image GetHeaderScreenshot(int columnIndex)
		{
			var column = columns[columnIndex];
			Image screenshot = new Bitmap(column.Width, this.GetRowHeight(0));
			using(var g = Graphics.FromImage(screenshot))
			{
				var rect = new Rectangle(0, 0, column.Width, GetRowHeight(0));
                this.HeaderRenderer.RenderHeader(
                    new GraphicsWrapper(g, new Point(0, 0), Rectangle.Empty),
                    rect,
                    columns[columnIndex].Text,
                    textPadding, 
                    (columnIndex == hotColumn), 
                    (columnIndex == pressedColumn), 
                    columns[columnIndex].Mark
                    );
			}

			return screenshot;
		}

		private Rectangle GetCellRectangle(int row, int column)
		{
			int top = 0;
			for(int i = 0; i < row; i++)
			{
				top += GetRowHeight(i);
			}
			
			int left = 0;
			for(int i = 0; i < column; i++)
			{
				left += GetColumnWidth(i);
			}

			return new Rectangle(left, top, GetColumnWidth(column), GetRowHeight(row));
		}


		private int GetColumnWidth(int columnIndex)
		{
			return columns[columnIndex].Width;
		}

		/// <summary>
		/// Gets the cell at a specified location.
		/// </summary>
		/// <param name="at">Location.</param>
		/// <param name="cellInfo">The cell info.</param>
		/// <returns>true if a cell item was found at the given location, otherwise false</returns>
		protected bool FindContainingCell(Point at, out CellInfo cellInfo)
		{
			int offset = 0;
			int rowIdx = 0;
			// Only row 0 exists. A point below the header's height returns false, and the row
			// counting after this block has no effect on the result.
			if(at.Y >= offset && at.Y <= offset + GetRowHeight(0))
			{
				int colOffset = 0;
				int colIdx = 0;
			
				foreach(var colWidth in from c in columns select c.Width)
				{
					// Both edges are inclusive. A point exactly on a shared border is matched by
					// the left column first.
					if(at.X >= colOffset && at.X <= colOffset + colWidth)
					{
						cellInfo = new CellInfo(new Rectangle(colOffset, offset, colWidth, GetRowHeight(0)), new Point(colIdx, rowIdx));
						return true;
					}

					colIdx++;
					colOffset += colWidth;
				}

				cellInfo = new CellInfo();
				return false;
			}

			rowIdx++;
			offset += GetRowHeight(0);
			
			cellInfo = new CellInfo();
			return false;
		}

		protected struct CellInfo
		{
			private Rectangle rectangle;
			private Point position;

			public CellInfo(Rectangle rectangle, Point position)
			{
				this.rectangle = rectangle;
				this.position = position;
			}

			public Rectangle Rectangle
			{
				get { return rectangle; }
			}

			public Point Position
			{
				get { return position; }
			}

			/// <summary>
			/// IsValid is true for a default CellInfo too, since its position is (0,0).
			/// </summary>
			public bool IsValid
			{
				get { return position.X >= 0 && position.Y >= 0;}
			}
		}

		#endregion Painting

		#region IControl Members

        /// <summary>
        /// Gets the mouse receiver.
        /// </summary>
        /// <value>The mouse receiver.</value>
        public IMouseReciever MouseReciever
		{
			get { return this; }
		}

        /// <summary>
        /// Gets or sets the bounds rectangle of this control.
        /// </summary>
        /// <value>The bounds.</value>
        public Rectangle Bounds
		{
			get
			{
				return bounds;
			}

			set
			{
				bounds = value;
			}
		}


        /// <summary>
        /// Gets the keyboard reciever.
        /// </summary>
        /// <value>The keyboard reciever.</value>
        public IKeyboardReciever KeyboardReciever
		{
			get { return null; }
		}

        /// <summary>
        /// Called when the context menu is requested by the user.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        /// <returns>null</returns>
		public virtual ContextMenuStrip OnContextMenu(MouseEventArgs e)
		{
            return null;
		}

        /// <summary>
        /// Disposes this instance.
        /// </summary>
		public void Dispose()
		{
		}

        #endregion
    }
}
