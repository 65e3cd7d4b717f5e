using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Exp;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.TableModel;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.InternalControl
{
    /// <summary>
    /// The row area of a <see cref="VirtualTreeListView"/>: paints the lines of the table model that
    /// are in view, one cell per column of the column model, and handles plus/minus clicks and the
    /// selection.
    /// </summary>
    class Core : IControl, IMouseReciever
    {
        /// <summary>
        /// Width of one tree level; the plus/minus box and the tree lines of a level sit in the
        /// middle of its slot.
        /// </summary>
        const int indentWidth = 16;
        const int iconSize = 16;
        const int plusMinusSize = 9;
        const int textPadding = 3;

        private readonly Property<bool> showPlusMinus;
        private readonly Property<bool> allowSelection;
        private readonly Action itemToggled;
        private readonly IColumnModel columnModel;
        private readonly Property<int> itemCountPerPage;
        private readonly Property<int> horizontalOffset;
        private readonly Property<bool> showLines;
        private readonly Property<Func<string, Image>> imageProvider;
        private readonly IControlHost host;

        private ITableModel tableModel;
        private Rectangle bounds = Rectangle.Empty;

        /// <summary>
        /// Lines read by the last UpdateDisplayData; line i has the total position firstPosition + i.
        /// Painting uses only this cache, so it needs no lock on the table model.
        /// </summary>
        private List<ILineData> lines = new List<ILineData>();
        private int firstPosition;

        /// <summary>
        /// Selected rows by total position. anchorIndex is where a Shift range starts.
        /// </summary>
        private readonly HashSet<int> selectedIndices = new HashSet<int>();
        private int focusedIndex = -1;
        private int anchorIndex = -1;

        public Core(Property<bool> showPlusMinus, Property<bool> allowSelection, Action itemToggled,
                    IColumnModel columnModel, Property<int> itemCountPerPage, Property<int> horizontalOffset,
                    Property<bool> showLines, Property<Func<string, Image>> imageProvider, IControlHost host)
        {
            this.showPlusMinus = showPlusMinus;
            this.allowSelection = allowSelection;
            this.itemToggled = itemToggled;
            this.columnModel = columnModel;
            this.itemCountPerPage = itemCountPerPage;
            this.horizontalOffset = horizontalOffset;
            this.showLines = showLines;
            this.imageProvider = imageProvider;
            this.host = host;
        }

        /// <summary>
        /// A new model starts without selection and focus, as its positions name other rows.
        /// </summary>
        public ITableModel TableModel
        {
            get { return tableModel; }
            set
            {
                tableModel = value;
                ClearSelection();
                focusedIndex = -1;
            }
        }

        /// <summary>
        /// Height of one row: the font or an icon, whichever is higher, plus a pixel above and below.
        /// </summary>
        public int ItemHeight
        {
            get { return Math.Max(host.DefaultFont.Height, iconSize) + 2; }
        }

        /// <summary>
        /// The row with the keyboard focus, as a total position; -1 when no row has it. Setting it
        /// keeps it within the rows and selects that row alone.
        /// </summary>
        public int FocusedIndex
        {
            get { return focusedIndex; }
            set
            {
                int count = tableModel == null ? 0 : tableModel.Count;
                focusedIndex = Math.Max(Math.Min(value, count - 1), count > 0 ? 0 : -1);
                anchorIndex = focusedIndex;
                selectedIndices.Clear();
                if (focusedIndex >= 0)
                    selectedIndices.Add(focusedIndex);
                host.Invalidate(this);
            }
        }

        public void ClearSelection()
        {
            selectedIndices.Clear();
            anchorIndex = -1;
        }

        /// <summary>
        /// Reads the lines from verticalOffset on, as many as fit in the row area plus the partly
        /// shown one; the caller holds the model's SyncRoot.
        /// </summary>
        public void UpdateDisplayData(int verticalOffset, ITableModel model)
        {
            firstPosition = verticalOffset;
            int count = model.Count;
            if (count == 0 || verticalOffset >= count)
            {
                lines = new List<ILineData>();
                return;
            }
            int last = Math.Min(count - 1, verticalOffset + itemCountPerPage);
            lines = model.GetLineData(verticalOffset, last, columnModel.Select(c => c.ID).ToList());
        }

        /// <summary>
        /// Painting reads the offsets when it runs, so a scroll only has to repaint the rows.
        /// </summary>
        public void DoHorizontalScroll()
        {
            host.Invalidate(this);
        }

        public void DoVerticalScroll()
        {
            host.Invalidate(this);
        }

        #region Painting

        public void Paint(ClientPaintEventArgs args)
        {
            GraphicsWrapper g = args.Graphics;
            Rectangle client = this.GetClientRectangle();
            using (var background = new SolidBrush(SystemColors.Window))
                g.FillRectangle(background, client);

            int itemHeight = ItemHeight;
            int[] widths = columnModel.Select(c => c.Width).ToArray();
            int left = -horizontalOffset;
            int right = left + widths.Sum();
            Font font = host.DefaultFont;

            for (int row = 0; row < lines.Count && row * itemHeight < client.Height; row++)
            {
                ILineData line = lines[row];
                int position = firstPosition + row;
                int top = row * itemHeight;
                bool selected = allowSelection && selectedIndices.Contains(position);
                var rowRectangle = new Rectangle(left, top, right - left, itemHeight);

                if (selected)
                {
                    using (var highlight = new SolidBrush(SystemColors.Highlight))
                        g.FillRectangle(highlight, rowRectangle);
                }

                Color textColor = selected ? SystemColors.HighlightText
                                           : (line.Color.IsEmpty ? SystemColors.WindowText : line.Color);
                using (var textBrush = new SolidBrush(textColor))
                {
                    int x = left;
                    for (int column = 0; column < widths.Length; column++)
                    {
                        var cell = new Rectangle(x, top, widths[column], itemHeight);
                        x += widths[column];
                        if (cell.Right < 0 || cell.Left > client.Width)
                            continue;
                        g.SetClip(cell);
                        int textLeft = cell.Left;
                        // The tree part (levels, plus/minus, icon) is drawn in the first column.
                        if (column == 0)
                            textLeft = PaintTreePart(g, line, cell);
                        if (line.Values != null && column < line.Values.Length && line.Values[column] != null)
                        {
                            var textRectangle = new Rectangle(textLeft + textPadding, top,
                                                              cell.Right - textLeft - 2 * textPadding, itemHeight);
                            g.DrawString(line.Values[column], font, textBrush, textRectangle);
                        }
                        g.ResetClip();
                    }
                }

                if (allowSelection && position == focusedIndex)
                {
                    using (var focusPen = new Pen(selected ? SystemColors.HighlightText : SystemColors.WindowText))
                    {
                        focusPen.DashStyle = DashStyle.Dot;
                        g.DrawRectangle(focusPen, new Rectangle(rowRectangle.X, top, rowRectangle.Width - 1, itemHeight - 1));
                    }
                }
            }
        }

        /// <summary>
        /// Width of the tree part before the icon: one slot per level, and one for the row's own
        /// plus/minus and line where either is shown.
        /// </summary>
        private int TreeWidth(ILineData line)
        {
            return (line.Level + (showPlusMinus || showLines ? 1 : 0)) * indentWidth;
        }

        /// <summary>
        /// Draws tree lines, plus/minus and icon into the cell and returns where the text starts.
        /// </summary>
        private int PaintTreePart(GraphicsWrapper g, ILineData line, Rectangle cell)
        {
            int middleY = cell.Top + cell.Height / 2;
            int ownSlot = cell.Left + line.Level * indentWidth;
            int ownMiddleX = ownSlot + indentWidth / 2;

            if (showLines)
            {
                using (var linePen = new Pen(SystemColors.GrayText))
                {
                    linePen.DashStyle = DashStyle.Dot;
                    // A vertical line passes through every ancestor level whose line continues below.
                    bool[] parentLines = line.ParentLines ?? new bool[0];
                    for (int level = 0; level < line.Level && level < parentLines.Length; level++)
                    {
                        if (parentLines[level])
                        {
                            int x = cell.Left + level * indentWidth + indentWidth / 2;
                            g.DrawLine(linePen, x, cell.Top, x, cell.Bottom);
                        }
                    }
                    // The row's own connector: from above unless it is the very first root row, on
                    // down unless it is the last sibling, and across to the icon or text.
                    int upperY = line.FirstSibling && line.Level == 0 ? middleY : cell.Top;
                    int lowerY = line.LastSibling ? middleY : cell.Bottom;
                    g.DrawLine(linePen, ownMiddleX, upperY, ownMiddleX, lowerY);
                    g.DrawLine(linePen, ownMiddleX, middleY, ownSlot + indentWidth, middleY);
                }
            }

            if (showPlusMinus && line.IsExpandable)
            {
                var box = new Rectangle(ownMiddleX - plusMinusSize / 2, middleY - plusMinusSize / 2,
                                        plusMinusSize - 1, plusMinusSize - 1);
                g.FillRectangle(SystemBrushes.Window, box);
                g.DrawRectangle(SystemPens.GrayText, box);
                g.DrawLine(SystemPens.WindowText, box.Left + 2, middleY, box.Right - 2, middleY);
                if (!line.Expanded)
                    g.DrawLine(SystemPens.WindowText, ownMiddleX, box.Top + 2, ownMiddleX, box.Bottom - 2);
            }

            int textLeft = cell.Left + TreeWidth(line);
            Func<string, Image> provider = imageProvider;
            if (provider != null && !string.IsNullOrEmpty(line.IconName))
            {
                Image icon = provider(line.IconName);
                if (icon != null)
                {
                    g.DrawImage(icon, new Rectangle(textLeft + 1, middleY - iconSize / 2, iconSize, iconSize),
                                GraphicsUnit.Pixel, null);
                    textLeft += iconSize + 2;
                }
            }
            return textLeft;
        }

        #endregion

        #region IMouseReciever Members

        public void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || tableModel == null)
                return;
            int row = e.Y / ItemHeight;
            if (e.Y < 0 || row >= lines.Count)
                return;
            ILineData line = lines[row];
            int position = firstPosition + row;

            if (showPlusMinus && line.IsExpandable && IsOnPlusMinus(line, e.X))
            {
                Toggle(line, position);
                return;
            }

            if (allowSelection)
            {
                Keys modifiers = host.ModifierKeys;
                if ((modifiers & Keys.Control) == Keys.Control)
                {
                    if (!selectedIndices.Remove(position))
                        selectedIndices.Add(position);
                    anchorIndex = position;
                }
                else if ((modifiers & Keys.Shift) == Keys.Shift && anchorIndex >= 0)
                {
                    selectedIndices.Clear();
                    for (int i = Math.Min(anchorIndex, position); i <= Math.Max(anchorIndex, position); i++)
                        selectedIndices.Add(i);
                }
                else
                {
                    selectedIndices.Clear();
                    selectedIndices.Add(position);
                    anchorIndex = position;
                }
                focusedIndex = position;
                host.Invalidate(this);
            }
        }

        /// <summary>
        /// The plus/minus takes the row's own level slot in the first column.
        /// </summary>
        private bool IsOnPlusMinus(ILineData line, int x)
        {
            if (columnModel.Count == 0)
                return false;
            int slot = -horizontalOffset + line.Level * indentWidth;
            return x >= slot && x < slot + indentWidth && x < -horizontalOffset + columnModel[0].Width;
        }

        /// <summary>
        /// Expands or collapses the row and lets the view rebuild; selected rows below it move by
        /// the change in the row count, and selected rows that were folded away are dropped.
        /// </summary>
        private void Toggle(ILineData line, int position)
        {
            int delta;
            // Held so rows added by another thread meanwhile are not taken for the toggled ones.
            lock (tableModel.SyncRoot)
            {
                int oldCount = tableModel.Count;
                if (line.Expanded)
                    tableModel.Collapse(position);
                else
                    tableModel.Expand(position);
                delta = tableModel.Count - oldCount;
            }

            if (delta != 0)
            {
                var moved = new HashSet<int>();
                foreach (int index in selectedIndices)
                {
                    if (index <= position)
                        moved.Add(index);
                    else if (index > position - delta || delta > 0)
                        moved.Add(index + delta);
                }
                selectedIndices.Clear();
                selectedIndices.UnionWith(moved);
                if (focusedIndex > position)
                    focusedIndex = delta < 0 && focusedIndex <= position - delta ? position : focusedIndex + delta;
                if (anchorIndex > position)
                    anchorIndex = delta < 0 && anchorIndex <= position - delta ? position : anchorIndex + delta;
            }

            itemToggled();
            host.Invalidate(this);
        }

        public void OnMouseMove(MouseEventArgs e)
        {
        }

        public void OnMouseUp(MouseEventArgs e)
        {
        }

        public void OnMouseLeave(EventArgs e)
        {
        }

        #endregion

        #region IControl Members

        public Size GetPreferredSize(Size proposedSize)
        {
            int count = tableModel == null ? 0 : tableModel.Count;
            return new Size(columnModel.Sum(c => c.Width), count * ItemHeight);
        }

        public Rectangle Bounds
        {
            get { return bounds; }
            set { bounds = value; }
        }

        public IMouseReciever MouseReciever
        {
            get { return this; }
        }

        public IKeyboardReciever KeyboardReciever
        {
            get { return null; }
        }

        public ContextMenuStrip OnContextMenu(MouseEventArgs e)
        {
            return null;
        }

        public void Dispose()
        {
        }

        #endregion
    }
}
