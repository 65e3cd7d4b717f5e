/*
 * Implements a virtual list control with tree rows over a shared table model, and builds display
 * data only for the rows that the vertical scroll position exposes. Painting, mouse input and key
 * input go to a set of sub-controls holding a row area (core) and a column header. This class owns
 * the two scroll bars and lays out the whole control. Initialize(tableModel, source, columns) must
 * run before refreshes, layout or scrolling do real work, because it builds the columns once and
 * resets the view. Every path that asks core for display data first locks the table model's
 * SyncRoot, and ExternalRefresh lets other threads queue a refresh on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Exp;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.InternalControl;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.TableModel;
using Core = torneTec.BusNavigator.BusNavigatorVirtualTreeListView.InternalControl.Core;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView
{
    /// <summary>
    /// The control draws nothing itself: OnPaint and the mouse handlers forward to subControls,
    /// while the scroll bars are real child controls added in InitializeComponent.
    /// </summary>
    public class VirtualTreeListView : Control
    {
        /// <summary>
        /// Chooses where ResetView puts the vertical bar and how RecalcScrollBars moves it when the
        /// row count changes; Tail is the field's default.
        /// </summary>
        public enum ScrollMode
        {
            Head, // typical case: a list gets filled from an input source, scroll bar is increased if necessary. 
            // The list view is scrolled to the top.
            // Typical example: a FIFO buffer
            Tail // ("autoscroll mode") typical case: a list gets filled from an input source, scroll bar is increased if necessary. 
            // The list view is scrolled to the bottom
        }


        // ReSharper disable once UnusedMember.Global
        // ReSharper disable once MemberCanBePrivate.Global
        public IColumnModel ColumnModel
        {
            get
            {
                return columnModel;
            }
        }

        // ReSharper disable once UnusedMember.Global
        public ScrollMode ScrollModeFlag
        {
            get
            {
                return scrollMode;
            }
            set
            {
                scrollMode = value;
            }
        }

        #region membervariables

        /// <summary>
        /// Row area: it receives the table model, builds display data for a vertical offset, and
        /// holds the focused index and the item height.
        /// </summary>
        private Core core;
        private HeaderAdapter headerWrapper;
        private HScrollBar horizontalScroll;
        private VScrollBar verticalScroll;
        private IColumnModel columnModel;
        private VirtualTreeListViewInterfaces.IColumnSource columnSource;
        private VirtualTreeListViewProperties properties;
        private DataModel.ITableModel tableModel;
        /// <summary>
        /// Row count the vertical bar was last built for; InternalRefresh rebuilds the bars only
        /// when the count differs from it.
        /// </summary>
        private int lastCount;
        private ScrollMode scrollMode = ScrollMode.Tail;
        /// <summary>
        /// Backing delegate for SetColumnsConfigurationAsDefault, changed only through the
        /// compare-and-swap loops below.
        /// </summary>
        private EventHandler setColumnsConfigurationAsDefaultEventHandler;
        private Func<string, Image> imageProvider;
        private Exp.Controls subControls;
        /// <summary>
        /// Header height measured once in InitializeComponent and reused by every layout pass.
        /// </summary>
        private int columnHeaderHeight;
        private int requestedHeight = -1;

        #endregion

        #region initializing

        /// <summary>
        /// Initialize must run first, because it creates properties, subControls and columnModel,
        /// which InitializeComponent hands to the row area and the header.
        /// </summary>
        public VirtualTreeListView()
        {
            Initialize();
            InitializeComponent();
        }

        public event EventHandler SetColumnsConfigurationAsDefault
        {
            add
            {
                // Combines the handler into a new delegate and swaps it in only if the field still
                // holds the value read; if another thread changed it meanwhile, the loop retries
                // with that newer value.
                EventHandler preValue;
                EventHandler current = setColumnsConfigurationAsDefaultEventHandler;
                do
                {
                    preValue = current;
                    var newValue = (EventHandler)Delegate.Combine(preValue, value);
                    current = Interlocked.CompareExchange(ref setColumnsConfigurationAsDefaultEventHandler, newValue, preValue);
                } while (current != preValue);
            }

            remove
            {
                // Same retry loop as add, using Delegate.Remove; removing a handler that is not
                // subscribed leaves the delegate unchanged.
                EventHandler preValue;
                var current = setColumnsConfigurationAsDefaultEventHandler;
                do
                {
                    preValue = current;
                    var newValue = (EventHandler)Delegate.Remove(preValue, value);
                    current = Interlocked.CompareExchange(ref setColumnsConfigurationAsDefaultEventHandler, newValue, preValue);
                } while (current != preValue);
            }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public void OnSetColumnsConfigurationAsDefault(EventArgs e)
        {
            // Copied to a local so that a handler removed on another thread after the null check
            // cannot turn this into a call on null.
            var handler = setColumnsConfigurationAsDefaultEventHandler;
            if (handler != null)
                handler(this, e);
        }

        private void Initialize()
        {
            properties = new VirtualTreeListViewProperties(true, BorderStyle.FixedSingle, true, true, true);
            subControls = new Exp.Controls(this);

            // The column model belongs to this control; Initialize(tableModel, ...) later casts it
            // back to DefaultColumnModel, which holds because it is created here.
            columnModel = new DefaultColumnModel();

            columnModel.ColumnsChanged += columnModel_ColumnsChanged;
            columnModel.ColumnSortingChanged += columnModel_ColumnSortingChanged;
        }

        /// <summary>
        /// Sorting changes row order but not column widths, so only the vertical bar may need
        /// rebuilding.
        /// </summary>
        private void columnModel_ColumnSortingChanged(object sender, ColumnSortingEventArgs args)
        {
            InternalRefresh(false);
        }

        #endregion

        #region Event Methods

        /// <summary>
        /// All drawing is done by the sub-controls; the base OnPaint is not called, so no Paint
        /// event is raised.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            subControls.Paint(e);
        }


        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            subControls.OnMouseDown(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            subControls.OnMouseLeave(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            subControls.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            subControls.OnMouseUp(e);
        }

        /// <summary>
        /// Detaches the handlers attached in Initialize() and disposes the sub-controls, but only
        /// on an explicit dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                subControls.Dispose();
                columnModel.ColumnsChanged -= columnModel_ColumnsChanged;
                columnModel.ColumnSortingChanged -= columnModel_ColumnSortingChanged;
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Column changes alter the header width, so the horizontal bar is rebuilt too.
        /// </summary>
        private void columnModel_ColumnsChanged(object sender, EventArgs e)
        {
            InternalRefresh(true);
        }

        #endregion

        #region ExternalInterface

        /// <summary>
        /// While the lock is held, the count, the bars and core's display data all come from one
        /// state of the model. The bars are rebuilt only when asked or when the count has moved
        /// since the last rebuild; with 100 rows and lastCount 100, the rebuild is skipped and only
        /// the visible rows are refreshed.
        /// </summary>
        private void InternalRefresh(bool recalcHorizontalBar = false)
        {
            bool gotLock = false;
            try
            {
                // unfortunately Blocking.
                Monitor.Enter(TableModel.SyncRoot, ref gotLock);
                int newCount = TableModel.Count;
                var countChanged = newCount != lastCount;
                if (recalcHorizontalBar || countChanged)
                    RecalcScrollBars(recalcHorizontalBar, countChanged);
                core.UpdateDisplayData(VerticalOffset, TableModel);
                // Recorded after the rebuild, so the next refresh compares against the count the
                // bars now reflect.
                lastCount = newCount;
                Invalidate(true);
            }
            finally
            {
                if (gotLock)
                    Monitor.Exit(TableModel.SyncRoot);
            }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public void ExternalRefresh()
        {
            // From a non-UI thread, the refresh is queued to the UI thread and this method returns
            // without waiting; on the UI thread it runs at once.
            if (InvokeRequired)
            {
                Action refreshAction = () => InternalRefresh();

                BeginInvoke(refreshAction);
                return;
            }
            InternalRefresh();
        }


        /// <summary>
        /// Lets a lambda typed as Action be passed to Control.BeginInvoke, which queues it on the
        /// thread that owns the window handle.
        /// </summary>
        private void BeginInvoke(Action method)
        {
            base.BeginInvoke(method);
        }
        #endregion

        private void ResetView()
        {
            // Tail puts the bar at its last full page and Head at the top; Math.Max keeps the
            // value from going below 0.
            verticalScroll.Value = scrollMode == ScrollMode.Tail ? Math.Max(0, VerticalScrollMaximum) : 0;
            InternalRefresh();
        }

        // ReSharper disable once UnusedMember.Global
        public void Initialize(DataModel.ITableModel tableModel, VirtualTreeListViewInterfaces.IColumnSource source, IEnumerable<ColumnSettings> configuredColumns)
        {
            this.tableModel = tableModel;
            // The core gets the model first, so the refresh at the end draws from it.
            core.TableModel = tableModel;
            // Suppresses the column model's change events while columns are rebuilt, so adding
            // each column does not trigger a refresh through columnModel_ColumnsChanged.
            columnModel.SuspendEvents();
            columnModel.Model = tableModel;
            // Columns are built only on the first call; later calls keep the existing columns and
            // only take the new table model.
            if (columnSource == null)
            {
                columnModel.Clear();
                columnSource = source;
                ((DefaultColumnModel)columnModel).ColumnSource = source;
                // Saved settings restore id, title, sort order and width. Null falls back to the
                // source's default properties with default column settings, and an empty
                // collection gives no columns.
                if (configuredColumns != null)
                {
                    foreach (var setting in configuredColumns)
                    {
                        var column = columnModel.CreateColumn(setting.ID, columnSource.GetDisplayStringForProperty(setting.ID), setting.SortOrder, setting.Width);
                        columnModel.Add(column);
                    }
                }
                else
                {
                    var defaultPropertyIDs = columnSource.DefaultProperties;
                    foreach (var propertyId in defaultPropertyIDs)
                        columnModel.Add(columnModel.CreateColumn(propertyId, columnSource.GetDisplayStringForProperty(propertyId)));
                }
            }
            else
            {
                // A different source is still accepted when the assert is not active, and it is
                // handed on to the column model.
                Debug.Assert(ReferenceEquals(columnSource, source), "VirtualTreeListView: Column source may be exchanged, but should not be in that version");

                if (!ReferenceEquals(columnSource, source))
                {
                    columnSource = source;
                    ((DefaultColumnModel)columnModel).ColumnSource = source;
                }
            }

            columnModel.ResumeEvents();
            columnModel.UpdateSorting();
            // Scrolls to the top (the end in tail mode) and refreshes after the columns and sorting are in place.
            ResetView();
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public DataModel.ITableModel TableModel
        {
            get
            {
                return tableModel;
            }
        }

        [DefaultValue(true)]
        [Category("Behavior")]
        public bool AllowSelection
        {
            get
            {
                return properties.AllowSelection;
            }
            // ReSharper disable once MemberCanBePrivate.Global
            set
            {
                // Changing the flag drops any current selection and repaints the row area.
                if (value != properties.AllowSelection)
                {
                    properties.AllowSelection = value;
                    core.ClearSelection();
                    subControls.Invalidate(core);
                }
            }
        }

        [DefaultValue(false)]
        [Category("Behavior")]
        public bool AllowSorting
        {
            get
            {
                return properties.AllowSorting;
            }
            // ReSharper disable once MemberCanBePrivate.Global
            set
            {
                if (value != properties.AllowSorting)
                {
                    properties.AllowSorting = value;
                    // Only the header is repainted.
                    subControls.Invalidate(headerWrapper);
                }
            }
        }

        [Category("Appearance")]
        [DefaultValue(BorderStyle.FixedSingle)]
        public BorderStyle BorderStyle
        {
            get
            {
                return properties.BorderStyle;
            }
            // ReSharper disable once MemberCanBePrivate.Global
            set
            {
                if (properties.BorderStyle != value)
                {
                    properties.BorderStyle = value;
                    // UpdateStyles reapplies CreateParams, which turns BorderStyle into window
                    // style bits.
                    UpdateStyles();
                }
            }
        }

        internal int ItemCountPerPage
        {
            get
            {
                // With the bar hidden all rows fit, so the page holds the whole count; otherwise
                // LargeChange is the number of rows per page.
                return verticalScroll.Visible
                     ? verticalScroll.LargeChange
                     : TableModel.Count;
            }
        }

        internal int VerticalOffset
        {
            get
            {
                return verticalScroll.Value;
            }
        }

        [Browsable(false)]
        private int HorizontalOffset
        {
            get
            {
                return horizontalScroll.Value;
            }
        }

        [DefaultValue(true)]
        [Category("Appearance")]
        public bool ShowLines
        {
            get
            {
                return properties.ShowLines;
            }
            set
            {
                if (value != properties.ShowLines)
                {
                    properties.ShowLines = value;
                    subControls.Invalidate(core);
                }
            }
        }

        [DefaultValue(true)]
        [Category("Appearance")]
        public bool ShowPlusMinus
        {
            get
            {
                return properties.ShowPlusMinus;
            }
            set
            {
                if (properties.ShowPlusMinus != value)
                {
                    properties.ShowPlusMinus = value;
                    RecalcScrollBars(false, true);
                    subControls.Invalidate(core);
                }
            }
        }

        [Browsable(false)]
        public int VerticalScrollMaximum
        {
            get
            {
                // Highest value that still shows a full page. With 100 rows and 20 per page,
                // Maximum is 99, so 99 - 20 + 1 = 80 and rows 80 to 99 are visible.
                return verticalScroll.Maximum - verticalScroll.LargeChange + 1;
            }
        }

        public VirtualTreeListViewInterfaces.IColumnSource ColumnSource
        {
            get
            {
                return columnSource;
            }
        }

        #region Overriden Methods

        protected override CreateParams CreateParams
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
            get
            {
                CreateParams cp = base.CreateParams;
                // Both border bits are cleared first, then at most one is set: Fixed3D gives the
                // sunken client edge, FixedSingle a plain border, and None neither.
                cp.ExStyle &= ~Win32.WS_EX_CLIENTEDGE;
                cp.Style &= ~Win32.WS_BORDER;
                switch (properties.BorderStyle)
                {
                    case BorderStyle.Fixed3D:
                        cp.ExStyle |= Win32.WS_EX_CLIENTEDGE;
                        break;
                    case BorderStyle.FixedSingle:
                        cp.Style |= Win32.WS_BORDER;
                        break;
                }
                return cp;
            }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public Func<string, Image> ImageProvider
        {
            get
            {
                return imageProvider;
            }
            set
            {
                imageProvider = value;
            }
        }
        #endregion

        private int CalculateHeaderHeight()
        {
            // Preferred height of the header for an unbounded size, used as the fixed header
            // height.
            return headerWrapper.GetPreferredSize(Size.Empty).Height;
        }
        /// <summary>
        /// The row area and header receive lambdas over this control's fields instead of copied
        /// values, so later changes to flags, offsets, column source and image provider are read
        /// from the control. ItemToggled is passed to core as a callback. Both bars start hidden
        /// with Maximum 0 until a table model drives RecalcScrollBars. The vertical bar uses
        /// ValueChanged, which WinForms also raises when code sets Value. The horizontal bar uses
        /// Scroll, which only user action on the bar raises, so the key and wheel handlers call
        /// DoHorizontalScroll themselves.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            core = new Core(new Property<bool>(() => properties.ShowPlusMinus),
                            new Property<bool>(() => properties.AllowSelection),
                            ItemToggled,
                            columnModel,
                            new Property<int>(() => ItemCountPerPage),
                            new Property<int>(() => HorizontalOffset),
                            new Property<bool>(() => properties.ShowLines),
                            new Property<Func<string, Image>>(() => ImageProvider),
                            subControls);

            headerWrapper = new HeaderAdapter(subControls,
                                              columnModel,
                                              new Property<VirtualTreeListViewInterfaces.IColumnSource>(() => columnSource),
                                              new Property<int>(() => HorizontalOffset));

            headerWrapper.SetAsDefault += headerWrapper_SetAsDefault;

            horizontalScroll = new HScrollBar();
            verticalScroll = new VScrollBar();

            columnHeaderHeight = CalculateHeaderHeight();

            headerWrapper.Bounds = new Rectangle(0, 0, Width, columnHeaderHeight);

            horizontalScroll.Maximum = 0;
            horizontalScroll.Visible = false;
            horizontalScroll.Scroll += DoHorizontalScroll;

            verticalScroll.Maximum = 0;
            verticalScroll.Visible = false;
            verticalScroll.ValueChanged += DoVerticalScroll;

            DoubleBuffered = true;
            MinimumSize = new Size(150, 150);

            subControls.Add(core);
            subControls.Add(headerWrapper);

            Controls.Add(horizontalScroll);
            Controls.Add(verticalScroll);
            ResumeLayout();
        }

        /// <summary>
        /// Forwards the header's set-as-default request to SetColumnsConfigurationAsDefault
        /// subscribers, with this control as sender.
        /// </summary>
        private void headerWrapper_SetAsDefault(object sender, EventArgs e)
        {
            OnSetColumnsConfigurationAsDefault(EventArgs.Empty);
        }

        private void ProcessDownKey(KeyEventArgs e)
        {
            // Alt is masked out, so Alt+Down behaves like Down. Only the unmodified key moves
            // focus, and every case is marked handled.
            switch (e.Modifiers & ~Keys.Alt) // alt is ignored
            {
                case Keys.None:
                    // goto next item
                    core.FocusedIndex += 1;
                    // Scrolls only when the focused row has left the visible page, so that it is the
                    // page's last row, and never past the last full page.
                    if (core.FocusedIndex < verticalScroll.Value || core.FocusedIndex >= verticalScroll.Value + verticalScroll.LargeChange)
                    {
                        // With value 5, 20 rows per page and focus moving to 25, 25 >= 5 + 20, so
                        // the view scrolls to 25 - 20 + 1 = 6 and rows 6 to 25 show; the target is
                        // capped at VerticalScrollMaximum.
                        ScrollToValue(Math.Min(VerticalScrollMaximum, Math.Max(0, core.FocusedIndex - verticalScroll.LargeChange + 1)));
                    }
                    break;
                case Keys.Shift:
                    break;
                case Keys.Control:
                    break;
                case Keys.Shift | Keys.Control:
                    break;
            }
            e.Handled = true;
        }

        private void ProcessUpKey(KeyEventArgs e)
        {
            switch (e.Modifiers & ~Keys.Alt) // alt is ignored
            {
                case Keys.None:
                    // goto prev item
                    core.FocusedIndex -= 1;
                    // When focus leaves the page upward, the focused row becomes the top row: with
                    // value 10, focus 9 scrolls to 9. ScrollToValue ignores a negative index.
                    if (core.FocusedIndex < verticalScroll.Value || core.FocusedIndex >= verticalScroll.Value + verticalScroll.LargeChange)
                    {
                        ScrollToValue(core.FocusedIndex);
                    }
                    break;
                case Keys.Shift:
                    break;
                case Keys.Control:
                    break;
                case Keys.Shift | Keys.Control:
                    break;
            }
            e.Handled = true;
        }

        private void ProcessLeftKey(KeyEventArgs e)
        {
            // Only Ctrl+Left scrolls. A synthetic small-decrement event lets DoHorizontalScroll
            // choose a column edge, and that result is then written to the bar, because setting
            // Value from code does not raise Scroll.
            if (e.Modifiers == Keys.Control)
            {
                var se = new ScrollEventArgs(ScrollEventType.SmallDecrement, horizontalScroll.Value);
                DoHorizontalScroll(this, se);
                horizontalScroll.Value = se.NewValue;
            }
        }

        private void ProcessRightKey(KeyEventArgs e)
        {
            // Mirror of ProcessLeftKey, moving to the next column edge to the right.
            if (e.Modifiers == Keys.Control)
            {
                var se = new ScrollEventArgs(ScrollEventType.SmallIncrement, horizontalScroll.Value);
                DoHorizontalScroll(this, se);
                horizontalScroll.Value = se.NewValue;
            }
        }

        // Layout methods 
        private struct ScrollBarArgs
        {
            /// <summary>
            /// Working copy of one scroll bar's settings: RecalcScrollBars edits it freely, each
            /// setter records a changed flag, and SetTo writes back only the changed values, so
            /// untouched properties are never reassigned.
            /// </summary>
            private bool visible;
            private int value;
            private int maximum;
            private int largeChange;
            private Rectangle bounds;
            private bool visibilityChanged;
            private bool valueChanged;
            private bool maximumChanged;
            private bool largeChangeChanged;
            private bool boundsChanged;

            public bool Visible
            {
                get
                {
                    return visible;
                }
                set
                {
                    visible = value;
                    visibilityChanged = true;
                }
            }

            public int Value
            {
                get
                {
                    return value;
                }
                set
                {
                    this.value = value;
                    valueChanged = true;
                }
            }

            public int Maximum
            {
                get
                {
                    return maximum;
                }
                set
                {
                    maximum = value;
                    maximumChanged = true;
                }
            }

            public int LargeChange
            {
                get
                {
                    return largeChange;
                }
                set
                {
                    largeChange = value;
                    largeChangeChanged = true;
                }
            }

            public Rectangle Bounds
            {
                get
                {
                    return bounds;
                }
                set
                {
                    bounds = value;
                    boundsChanged = true;
                }
            }

            /// <summary>
            /// Snapshots the bar with every changed flag false, so a copy that is never edited
            /// writes nothing back.
            /// </summary>
            public ScrollBarArgs(ScrollBar sb)
            {
                // initialize this flag first
                boundsChanged = false;
                largeChangeChanged = false;
                maximumChanged = false;
                valueChanged = false;
                visibilityChanged = false;

                visible = sb.Visible;
                value = sb.Value;
                maximum = sb.Maximum;
                largeChange = sb.LargeChange;
                bounds = sb.Bounds;
            }

            // ReSharper disable once MemberCanBePrivate.Local
            public void SetTo(ScrollBar sb)
            {
                // Maximum is written before Value because ScrollBar.Value throws when it falls
                // outside Minimum..Maximum, so a value in the new range has to follow the new
                // maximum.
                if (visibilityChanged)
                    sb.Visible = visible;
                if (boundsChanged)
                    sb.Bounds = bounds;
                if (maximumChanged)
                    sb.Maximum = maximum;
                if (valueChanged)
                    sb.Value = value;
                if (largeChangeChanged)
                    sb.LargeChange = largeChange;
            }
        }

        private void RecalcScrollBars(bool horizontalBar, bool verticalBar)
        {
            // Snapshots both bars, computes the new settings and bounds, then applies bounds only
            // where they differ and bar settings only for the bars asked for.
            ScrollBarArgs verticalScrollBar = new ScrollBarArgs(verticalScroll);
            ScrollBarArgs horizontalScrollBar = new ScrollBarArgs(horizontalScroll);

            // A missing model counts as no rows.
            int lineCount = TableModel == null ? 0 : TableModel.Count;

            Rectangle coreBounds, headerWrapperBounds;
            RecalcScrollBars(horizontalBar, verticalBar, ref horizontalScrollBar, ref verticalScrollBar,
                             out coreBounds, out headerWrapperBounds, lineCount);
            if (headerWrapperBounds != headerWrapper.Bounds)
                headerWrapper.Bounds = headerWrapperBounds;
            if (coreBounds != core.Bounds)
                core.Bounds = coreBounds;
            if (horizontalBar)
                horizontalScrollBar.SetTo(horizontalScroll);
            if (verticalBar)
                verticalScrollBar.SetTo(verticalScroll);
        }

        /// <summary>
        /// Computes bar settings from the header's preferred width and the row count without
        /// touching the real controls. A bar that is not asked for keeps its snapshot visibility,
        /// which still decides how much space it takes.
        /// </summary>
        private void RecalcScrollBars(bool horizontalBar, bool verticalBar, ref ScrollBarArgs horizontalScrollBar, ref ScrollBarArgs verticalScrollBar, out Rectangle coreBounds, out Rectangle headerWrapperBounds, int lineCount)
        {
            Size headerSize = headerWrapper.GetPreferredSize(Size.Empty);

            int dlen = headerSize.Width;
            if (horizontalBar)
            {
                // The vertical bar's width is always reserved in this test: with width 500, bar
                // width 17 and header 520, 483 < 520, so the horizontal bar shows. When the bar is
                // hidden, the offset returns to 0.
                horizontalScrollBar.Visible = ClientRectangle.Width - SystemInformation.VerticalScrollBarWidth < dlen;
                if (!horizontalScrollBar.Visible)
                    horizontalScrollBar.Value = 0;
            }
            int hsps = horizontalScrollBar.Visible ? SystemInformation.HorizontalScrollBarHeight : 0;
            // Maximum before this pass; tail mode needs it to keep the view's distance from the
            // end.
            int lastMax = verticalScrollBar.Maximum;

            if (verticalBar)
            {
                bool oldVisible = verticalScrollBar.Visible;
                verticalScrollBar.Maximum = Math.Max(lineCount - 1, 0);
                // A height of 400 with a 20-pixel header and a 17-pixel horizontal bar leaves 363
                // pixels; 23 rows of 16 pixels need 368, so the bar shows. A change of visibility
                // resets the value to 0.
                verticalScrollBar.Visible = ClientRectangle.Height - hsps - columnHeaderHeight < lineCount * core.ItemHeight;
                if (verticalScrollBar.Visible != oldVisible)
                    verticalScrollBar.Value = 0;
            }
            int vsps = verticalScrollBar.Visible ? SystemInformation.VerticalScrollBarWidth : 0;

            // Header and rows span the width left of the vertical bar, and the rows fill the
            // height between the header and the horizontal bar.
            headerWrapperBounds = new Rectangle(0, 0, ClientRectangle.Width - vsps, columnHeaderHeight);
            coreBounds = new Rectangle(0, headerWrapperBounds.Height, ClientRectangle.Width - vsps, ClientRectangle.Height - headerWrapperBounds.Height - hsps);

            if (horizontalBar && horizontalScrollBar.Visible)
            {
                // Measured in pixels: Maximum is the header width and LargeChange the visible row
                // width.
                horizontalScrollBar.Maximum = dlen;
                horizontalScrollBar.LargeChange = Math.Max(0, coreBounds.Width);
                horizontalScrollBar.Bounds = new Rectangle(0, ClientRectangle.Height - hsps,
                                                          ClientRectangle.Width - vsps, hsps);
            }

            // LargeChange is the number of whole rows that fit in the row area, so it also
            // serves as ItemCountPerPage and the page step for PageUp and PageDown. It is kept
            // while the bar is hidden too; the bar reads it as at most Maximum + 1.
            if (verticalBar)
                verticalScrollBar.LargeChange = Math.Max(0, coreBounds.Height) / core.ItemHeight; // elements perPage

            if (verticalBar && verticalScrollBar.Visible)
            {
                // Largest value that keeps a full page.
                int scrollPos = verticalScrollBar.Maximum - verticalScrollBar.LargeChange + 1;

                int v;
                switch (scrollMode)
                {
                    case ScrollMode.Head:
                        // Head keeps the current top row, only capped below.
                        v = verticalScrollBar.Value;
                        break;
                    default:
                    {
                        // Tail keeps the number of rows below the page. With old Maximum 99, 20
                        // per page and value 80, that number is 0; after growth to 110 rows,
                        // Maximum is 109 and scrollPos 90, so the value follows to 90. From value
                        // 70 the number is 10, and the value moves to 80.
                        int tailPosition = lastMax - verticalScrollBar.LargeChange + 1 - verticalScrollBar.Value;
                        v = Math.Max(0, scrollPos - tailPosition);
                    }
                    break;
                }
                // Capped so that a shrinking model never leaves the value past the last full page.
                verticalScrollBar.Value = Math.Min(v, scrollPos);
                verticalScrollBar.Bounds = new Rectangle(ClientRectangle.Width - vsps, 0,
                                               vsps, ClientRectangle.Height - hsps);
            }
        }

        /// <summary>
        /// Horizontal steps snap to column edges: small steps go to the start of a column, and
        /// large steps move by one visible width. Only the four types below are changed; for any
        /// other type, such as a thumb drag, e.NewValue stays as the bar set it.
        /// </summary>
        private void DoHorizontalScroll(object sender, ScrollEventArgs e)
        {
            int pos = 0;
            int oldValue = horizontalScroll.Value;
            IEnumerator<IColumn> headerEnumerator = columnModel.GetEnumerator();
            switch (e.Type)
            {
                case ScrollEventType.SmallDecrement:
                    while (headerEnumerator.MoveNext())
                    {
                        pos += headerEnumerator.Current.Width;
                        if (pos >= oldValue)
                        {
                            // With widths 100, 150 and 80 and offset 180, the sums are 100 and
                            // then 250 >= 180, so the new offset is 100, the start of the column
                            // holding it. From exactly 100 it goes to 0.
                            e.NewValue = Math.Max(0, pos - headerEnumerator.Current.Width);
                            break;
                        }
                    }
                    break;
                case ScrollEventType.SmallIncrement:
                    while (headerEnumerator.MoveNext())
                    {
                        pos += headerEnumerator.Current.Width;
                        // From offset 100, the first edge past it is 250, capped at the last
                        // offset that still fills the view (Maximum - LargeChange + 1).
                        if (pos > oldValue)
                        {
                            if (pos > (horizontalScroll.Maximum - horizontalScroll.LargeChange + 1))
                            {
                                e.NewValue = horizontalScroll.Maximum - horizontalScroll.LargeChange + 1;
                            }
                            else
                                e.NewValue = pos;
                            break;
                        }
                    }
                    break;
                case ScrollEventType.LargeDecrement:
                    e.NewValue = Math.Max(0, horizontalScroll.Value - horizontalScroll.LargeChange);
                    break;
                case ScrollEventType.LargeIncrement:
                    // Same cap as above: with Maximum 800 and LargeChange 300 the limit is 501, so
                    // a step from 400 to 700 becomes 501.
                    int max = horizontalScroll.Maximum - horizontalScroll.LargeChange + 1;
                    e.NewValue = Math.Min(max, horizontalScroll.Value + horizontalScroll.LargeChange);
                    break;
            }

            // Nothing is repainted when the step lands where it started, such as at either end.
            if (oldValue != e.NewValue)
            {
                core.DoHorizontalScroll();
                Invalidate(true);
            }
        }

        /// <summary>
        /// Raised by ValueChanged, so it also runs for values set by code; it reloads only the rows
        /// for the new offset, under the model lock.
        /// </summary>
        private void DoVerticalScroll(object sender, EventArgs e)
        {
            core.DoVerticalScroll();
            bool gotLock = false;
            try
            {
                // unfortunately Blocking.
                Monitor.Enter(tableModel.SyncRoot, ref gotLock);
                // lastCount stays the count the bars were built for, so the next refresh still
                // rebuilds them for rows added since.
                core.UpdateDisplayData(VerticalOffset, tableModel);
            }
            finally
            {
                if (gotLock)
                    Monitor.Exit(tableModel.SyncRoot);
            }
            Invalidate(true);
        }

        /// <summary>
        /// Core calls this back after a row toggle. The count is read, the vertical bar rebuilt and
        /// the display data reloaded under one lock, so all three agree.
        /// </summary>
        internal void ItemToggled()
        {
            // double Timer stepping etc. may cause invalidated data if the Tableview is not updated completely
            bool gotLock = false;
            try
            {
                // unfortunately Blocking.
                Monitor.Enter(TableModel.SyncRoot, ref gotLock);
                lastCount = tableModel.Count;
                RecalcScrollBars(false, true);
                core.UpdateDisplayData(VerticalOffset, TableModel);
            }
            finally
            {
                if (gotLock)
                    Monitor.Exit(TableModel.SyncRoot);
            }
        }

        private bool ScrollToValue(int value)
        {
            // Out-of-range values and a hidden bar do nothing and return false, so Home, End and
            // paging have no effect when all rows fit.
            if (value >= 0 && value <= VerticalScrollMaximum && verticalScroll.Visible)
            {
                // Setting Value raises ValueChanged, which runs DoVerticalScroll; the steps below
                // then reload the rows and repaint only the row area.
                verticalScroll.Value = value;
                core.DoVerticalScroll();


                bool gotLock = false;
                try
                {
                    // unfortunately Blocking.
                    Monitor.Enter(TableModel.SyncRoot, ref gotLock);
                    core.UpdateDisplayData(VerticalOffset, TableModel);
                }
                finally
                {
                    if (gotLock)
                        Monitor.Exit(TableModel.SyncRoot);
                }

                subControls.Invalidate(core);

                return true;
            }
            return false;
        }


        /// <summary>
        /// A requested height, once one is set (-1 means none), replaces the height before the base
        /// class scales the bounds.
        /// </summary>
        protected override Rectangle GetScaledBounds(Rectangle bounds, SizeF factor, BoundsSpecified specified)
        {
            if (requestedHeight >= 0)
                bounds.Height = requestedHeight;
            return base.GetScaledBounds(bounds, factor, specified);
        }

        #region Input Methods

        protected override bool IsInputKey(Keys keyData)
        {
            // Arrow keys are claimed as input keys so they reach OnKeyDown instead of moving focus
            // to another control; the mask ignores modifiers.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                    return true;
                default:
                    return base.IsInputKey(keyData);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.KeyCode & Keys.KeyCode)
            {
                // Ctrl+A and Ctrl+C are only marked handled here; the event still goes on to
                // subControls below.
                case Keys.A:
                    if (e.Modifiers == Keys.Control)
                    {
                        e.Handled = true;
                    }
                    break;
                case Keys.C:
                    if (e.Modifiers == Keys.Control)
                    {
                        e.Handled = true;
                    }
                    break;
                case Keys.Home:
                    // Home and End move the view, not the focused row.
                    ScrollToValue(0);
                    e.Handled = true;
                    break;
                case Keys.End:
                    ScrollToValue(VerticalScrollMaximum);
                    e.Handled = true;
                    break;
                case Keys.Up:
                    ProcessUpKey(e);
                    break;
                case Keys.Down:
                    ProcessDownKey(e);
                    break;
                case Keys.Left:
                    ProcessLeftKey(e);
                    break;
                case Keys.Right:
                    ProcessRightKey(e);
                    break;
                case Keys.PageUp:
                    // Pages by LargeChange rows, clamped to 0 and VerticalScrollMaximum: with
                    // value 70, 20 per page and maximum 80, PageDown gives 80.
                    ScrollToValue(Math.Max(0, verticalScroll.Value - (verticalScroll.LargeChange)));
                    e.Handled = true;
                    break;
                case Keys.PageDown:
                    ScrollToValue(Math.Min(VerticalScrollMaximum, verticalScroll.Value + (verticalScroll.LargeChange)));
                    e.Handled = true;
                    break;

                default:
                    break;
            }

            // The sub-controls see every key, handled or not, before the base class raises
            // KeyDown.
            subControls.OnKeyDown(e);
            base.OnKeyDown(e);
        }

        #endregion

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // There is nothing to lay out in the designer or before a table model is set.
            if (DesignMode || TableModel == null)
                return;
            bool gotLock = false;
            try
            {
                // unfortunately Blocking.
                Monitor.Enter(TableModel.SyncRoot, ref gotLock);
                // A resize can change both bars; lastCount then records the count they were built
                // for.
                RecalcScrollBars(true, true);
                lastCount = TableModel.Count;
                core.UpdateDisplayData(VerticalOffset, TableModel);
            }
            finally
            {
                if (gotLock)
                    Monitor.Exit(TableModel.SyncRoot);
            }
            Invalidate(true);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Only Ctrl alone scrolls sideways. One notch with a delta of 120 and the standard 120
            // per notch gives lineCount -1, a small decrement that DoHorizontalScroll snaps to the
            // previous column edge.
            if (Control.ModifierKeys == Keys.Control)
            {
                int lineCount = -(e.Delta / SystemInformation.MouseWheelScrollDelta);
                var se = new ScrollEventArgs((lineCount < 0) ? ScrollEventType.SmallDecrement : ScrollEventType.SmallIncrement,
                                             horizontalScroll.Value + lineCount);
                DoHorizontalScroll(this, se);
                horizontalScroll.Value = se.NewValue;
            }
            else
            {
                // One notch up with 3 lines per notch gives -3, moving the view up three rows; the
                // result is clamped to 0..VerticalScrollMaximum.
                int lineCount = -((e.Delta / SystemInformation.MouseWheelScrollDelta) * SystemInformation.MouseWheelScrollLines);
                int newScrollValue = Math.Max(0, verticalScroll.Value + lineCount);
                newScrollValue = Math.Min(VerticalScrollMaximum, newScrollValue);
                ScrollToValue(newScrollValue);
            }
        }
    }
}
