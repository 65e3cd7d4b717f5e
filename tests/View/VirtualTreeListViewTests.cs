using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using torneTec.BusNavigator.BusConfigurationDocument;
using torneTec.BusNavigator.BusMonitoringControl.DataProviders;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.TableModel;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl;
using Xunit;
using SortOrder = torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel.SortOrder;

namespace Tests.View
{
    public class VirtualTreeListViewTests : IDisposable
    {
        /// <summary>
        /// Test double of the table model interface: a number of rows, each giving its position as
        /// text, and a record of the ranges and columns asked for.
        /// </summary>
        class RecordingModel : ITableModel
        {
            public int Rows;
            public readonly List<Tuple<int, int, List<int>>> Requests = new List<Tuple<int, int, List<int>>>();
            public readonly object Root = new object();

            public object SyncRoot { get { return Root; } }
            public int Count { get { return Rows; } }

            public List<ILineData> GetLineData(int from, int to, IList<int> properties)
            {
                Requests.Add(Tuple.Create(from, to, properties.ToList()));
                return Enumerable.Range(from, to - from + 1)
                    .Select(i => (ILineData)new LineData(properties.Select(p => i.ToString()).ToArray(), null, false, true, new bool[0], i > 0, i < Rows - 1, 0))
                    .ToList();
            }

            public readonly List<int> Expanded = new List<int>();

            /// <summary>Each expanded row shows three rows beneath it.</summary>
            public void Expand(int totalPosition) { Expanded.Add(totalPosition); Rows += 3; }
            public void Collapse(int totalPosition) { }
            public void IncrementSorting(int property) { }
            public SortOrder QuerySortOrder(int property) { return SortOrder.None; }
        }

        static readonly Property[] Columns = { Property.Id, Property.Name, Property.OnlineTimestamp, Property.Identifier };

        readonly VirtualTreeListView view = new VirtualTreeListView { Size = new Size(400, 300) };
        readonly RecordingModel model = new RecordingModel { Rows = 100 };
        MonitorController controller;

        public void Dispose()
        {
            view.Dispose();
            if (controller != null)
                controller.Dispose();
        }

        void Initialize(ITableModel tableModel)
        {
            view.CreateControl();
            view.Initialize(tableModel, ColumnSource.CreateInstance(BusType.CAN, null),
                Columns.Select(p => new ColumnSettings { ID = (int)p, SortOrder = SortOrder.None, Width = 80 }));
            view.PerformLayout();
        }

        VScrollBar VerticalBar { get { return view.Controls.OfType<VScrollBar>().Single(); } }

        Tuple<int, int, List<int>> LastRequest { get { return model.Requests.Last(); } }

        /// <summary>
        /// Scrolling asks the model for the page from the new offset on (plus the partly shown
        /// row), with the columns in the column model's order.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(10)]
        [InlineData(37)]
        public void ScrollingAsksTheModelForTheVisibleRows(int offset)
        {
            Initialize(model);
            int page = VerticalBar.LargeChange;
            Assert.True(VerticalBar.Visible);
            Assert.InRange(page, 5, 20);

            VerticalBar.Value = offset + 1;
            VerticalBar.Value = offset;

            Assert.Equal(Tuple.Create(offset, offset + page, Columns.Select(p => (int)p).ToList()), LastRequest);
        }

        [Fact]
        public void MovedColumnsAreAskedForInTheirNewOrder()
        {
            Initialize(model);
            view.ColumnModel.Move(view.ColumnModel[2], 0);
            view.ColumnModel.Move(view.ColumnModel[3], 1);

            Assert.Equal(new List<int> { (int)Property.OnlineTimestamp, (int)Property.Identifier, (int)Property.Id, (int)Property.Name }, LastRequest.Item3);
        }

        /// <summary>
        /// In tail mode the view follows new rows while it shows the last page; in head mode it
        /// stays where it is.
        /// </summary>
        [Theory]
        [InlineData(VirtualTreeListView.ScrollMode.Tail)]
        [InlineData(VirtualTreeListView.ScrollMode.Head)]
        public void NewRowsAreFollowedOnlyInTailMode(VirtualTreeListView.ScrollMode mode)
        {
            view.ScrollModeFlag = mode;
            Initialize(model);
            int page = VerticalBar.LargeChange;
            VerticalBar.Value = view.VerticalScrollMaximum;
            Assert.Equal(100 - page, LastRequest.Item1);

            model.Rows = 150;
            view.ExternalRefresh();

            int expectedStart = mode == VirtualTreeListView.ScrollMode.Tail ? 150 - page : 100 - page;
            Assert.Equal(Tuple.Create(expectedStart, Math.Min(149, expectedStart + page)), Tuple.Create(LastRequest.Item1, LastRequest.Item2));
        }

        /// <summary>Columns removed or cleared while one is hovered: the mouse then leaving the header goes through.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AHoveredColumnCanBeRemoved(bool clear)
        {
            Initialize(model);
            Raise("OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 3 * 80 + 40, 5, 0));
            if (clear)
                view.ColumnModel.Clear();
            else
                view.ColumnModel.Remove(view.ColumnModel[3]);

            Raise("OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 20, 200, 0));
            Raise("OnMouseLeave", EventArgs.Empty);
        }

        void Raise(string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(view, new object[] { e });
        }

        /// <summary>Rows added, then a scroll before the next refresh: that refresh still sizes the bar for them.</summary>
        [Fact]
        public void RowsAddedBeforeAScrollAreReachable()
        {
            view.ScrollModeFlag = VirtualTreeListView.ScrollMode.Head;
            Initialize(model);
            model.Rows = 150;
            VerticalBar.Value = 5;
            view.ExternalRefresh();

            Assert.Equal(150, view.VerticalScrollMaximum + VerticalBar.LargeChange);
        }

        /// <summary>Scaling for another font or DPI scales the height as it does the width (less the border).</summary>
        [Fact]
        public void ScalingScalesTheHeight()
        {
            Initialize(model);
            view.Scale(new SizeF(2f, 2f));

            Assert.Equal(new Size(798, 598), view.Size);
        }

        [Fact]
        public void AShortListIsAskedForWhole()
        {
            model.Rows = 3;
            Initialize(model);

            Assert.False(VerticalBar.Visible);
            Assert.Equal(Tuple.Create(0, 2), Tuple.Create(LastRequest.Item1, LastRequest.Item2));
        }

        /// <summary>
        /// A click on a row's plus sign expands that row in the model, and the view asks for its
        /// rows again; elsewhere, or without plus/minus signs, the click only selects.
        /// </summary>
        [Theory]
        [InlineData(true, 8, true)]
        [InlineData(true, 150, false)]
        [InlineData(false, 8, false)]
        public void APlusClickExpandsTheRow(bool showPlusMinus, int x, bool expands)
        {
            view.ShowPlusMinus = showPlusMinus;
            view.ScrollModeFlag = VirtualTreeListView.ScrollMode.Head;
            Initialize(model);
            VerticalBar.Value = 20;
            var core = (torneTec.BusNavigator.BusNavigatorVirtualTreeListView.InternalControl.Core)typeof(VirtualTreeListView)
                .GetField("core", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
            int requests = model.Requests.Count;

            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view,
                new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, core.Bounds.Top + 2 * core.ItemHeight + core.ItemHeight / 2, 0) });

            Assert.Equal(expands ? new[] { 22 } : new int[0], model.Expanded);
            Assert.Equal(expands ? 103 : 100, view.VerticalScrollMaximum + VerticalBar.LargeChange);
            Assert.Equal(expands, model.Requests.Count > requests);
            Assert.Equal(Tuple.Create(20, 20 + VerticalBar.LargeChange), Tuple.Create(LastRequest.Item1, LastRequest.Item2));
            Assert.Equal(expands ? -1 : 22, core.FocusedIndex);
        }

        /// <summary>
        /// Header clicks go through the column model to the monitor's kernel: a column cycles
        /// ascending, descending and none, and a click on another column moves the sorting there.
        /// The hierarchical view's Identifier column (its groups) has two states only.
        /// </summary>
        [Theory]
        [InlineData(KernelViewMode.FreeView, Property.Name, new[] { SortOrder.Ascending, SortOrder.Descending, SortOrder.None, SortOrder.Ascending })]
        [InlineData(KernelViewMode.StaticView, Property.Id, new[] { SortOrder.Ascending, SortOrder.Descending, SortOrder.None, SortOrder.Ascending })]
        [InlineData(KernelViewMode.HierarchicalByIdView, Property.Name, new[] { SortOrder.Ascending, SortOrder.Descending, SortOrder.None, SortOrder.Ascending })]
        [InlineData(KernelViewMode.HierarchicalByIdView, Property.Identifier, new[] { SortOrder.Descending, SortOrder.Ascending, SortOrder.Descending })]
        public void HeaderClicksCycleTheSortOrder(KernelViewMode mode, Property column, SortOrder[] cycle)
        {
            ControlSession.RegisterServices();
            var config = BusConfiguration.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples", "can", "config.xml"));
            var provider = new ServiceProvider();
            controller = new MonitorController(SubSystemBuilderFactoryMethod.CreateSubSystemBuilder(BusType.CAN, 10, provider, config, false),
                true, provider, null, false, () => null);
            controller.SwitchKernel(mode);
            Initialize(controller.Kernel);
            IColumnModel columns = view.ColumnModel;
            IColumn clicked = columns.Single(c => c.ID == (int)column);
            IColumn other = columns.Single(c => c.ID == (int)Property.OnlineTimestamp);

            var seen = new List<SortOrder>();
            foreach (var unused in cycle)
            {
                columns.IncrementSorting(clicked);
                seen.Add(clicked.SortOrder);
            }
            Assert.Equal(cycle.Select(o => (int)o), seen.Select(o => (int)o));

            columns.IncrementSorting(other);
            Assert.Equal(SortOrder.Ascending, other.SortOrder);
            if (column != Property.Identifier)
                Assert.Equal(SortOrder.None, clicked.SortOrder);
        }
    }
}
