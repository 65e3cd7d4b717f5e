/*
 * Runs the monitoring control inside a real form through ControlSession, then reaches its private
 * parts by reflection (tree view, header adapter, scroll bar, tool strip items, list boxes) to act
 * as a user would. Modal dialogs are driven by a timer started before the click that opens them;
 * the timer acts on the dialog once it is visible inside the dialog's own message loop. Every
 * control made by Start is kept in sessions and disposed with the test instance. The shared
 * Defaults object starts each control with Id, Name and RawBytes at widths 105, 180 and 170 and
 * records what set-as-default hands it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using torneTec.BusNavigator.BusMonitoringControl.DataProviders;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Internal;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.InternalControl;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl;
using torneTec.BusNavigator.MonitoringControl.Control;
using Xunit;
using static Tests.ControlSession;
using ScrollMode = torneTec.BusNavigator.BusNavigatorVirtualTreeListView.VirtualTreeListView.ScrollMode;
using SortOrder = torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel.SortOrder;

namespace Tests.Settings
{
    /// <summary>
    /// Columns, default settings and view settings as a host and a user use them: the header menu of
    /// the control, IDefaultSettings, SerializationInfo handed back to Configure, scroll mode,
    /// ReConfigure, and the DefaultConfigurationDialog the example opens.
    /// </summary>
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// Every session started by Start, kept so that Dispose can dispose each one.
        /// </summary>
        private readonly List<ControlSession> sessions = new List<ControlSession>();
        /// <summary>
        /// Several tests expect these widths to come back unchanged for Id, Name and RawBytes.
        /// </summary>
        private readonly Defaults defaults = new Defaults(new[] { Property.Id, Property.Name, Property.RawBytes }, new[] { 105, 180, 170 });

        public SettingsTests()
        {
            // RegisterServices is a ControlSession member brought in through the static using.
            RegisterServices();
        }

        public void Dispose()
        {
            foreach (var session in sessions)
                session.Dispose();
        }

        [Fact]
        public void ColumnDialogResultIsAppliedToTheColumnModel()
        {
            var control = Start(BusType.CAN, null);
            // Name, at index 1, gets width 150 before the dialog, to check that a column which
            // stays keeps its width.
            ColumnModel(control)[1].Width = 150;

            // The actions are queued first because the menu click below blocks in the modal dialog
            // until button4 closes it.
            WhenDialogOpens<ConfigureColumnsDialog>(dialog =>
            {
                // Moves BusStatus over from listBox1 with button5, removes Id from listBox2 with
                // button6, then confirms with button4.
                Select(dialog, "listBox1", Property.BusStatus);
                Click(dialog, "button5");
                Select(dialog, "listBox2", Property.Id);
                Click(dialog, "button6");
                Click(dialog, "button4");
            });
            MenuItem(control, "configureColumnsMenuItem", 10).PerformClick();

            Assert.Equal(new[] { Property.Name, Property.RawBytes, Property.BusStatus }, ColumnIDs(control));
            // Name keeps the 150 set before the dialog, though it moved from index 1 to 0.
            Assert.Equal(150, ColumnModel(control)[0].Width);

            // With Name 150 wide at index 0, x = 160 falls in the second column, RawBytes, and
            // that column is the one deleted.
            MenuItem(control, "deleteColumnMenuItem", 160).PerformClick();
            Assert.Equal(new[] { Property.Name, Property.BusStatus }, ColumnIDs(control));
        }

        [Fact]
        public void SetAsDefaultHandsTheShownColumnsToTheHost()
        {
            var control = Start(BusType.CAN, null);
            // RawBytes moves to the front and then gets width 99 there.
            ColumnModel(control).Move(ColumnModel(control)[2], 0);
            ColumnModel(control)[0].Width = 99;

            MenuItem(control, "setAsDefaultItem", 10).PerformClick();

            // Single requires exactly one set-as-default call to reach the host; only configured
            // columns are compared, in shown order.
            var set = defaults.Set.Single().ConfiguredColumns.Where(c => c.IsConfigured).ToList();
            Assert.Equal(new[] { "RawBytes", "Id", "Name" }, set.Select(c => c.ID));
            Assert.Equal(99, set[0].Width);
        }

        [Theory]
        [InlineData(BusType.CAN, null)]
        [InlineData(BusType.FlexRay, KernelSubViewMode.SubFramesSignals)]
        public void SerializationInfoGivenToConfigureShowsTheSameView(BusType bus, KernelSubViewMode? subView)
        {
            var first = Start(bus, null);
            // The latest view item leads to the static view; on FlexRay the PDU signals sub view
            // is switched on as well.
            SwitchView(first, "latestViewMenuItem");
            if (subView != null)
                SwitchView(first, "pduSignalsButton");
            // Name moves to the front, RawBytes at index 2 gets 222, and Id, now at index 1, is
            // sorted twice, which the asserts expect as Descending.
            ColumnModel(first).Move(ColumnModel(first)[1], 0);
            ColumnModel(first)[2].Width = 222;
            ColumnModel(first).IncrementSorting(ColumnModel(first)[1]);
            ColumnModel(first).IncrementSorting(ColumnModel(first)[1]);
            ScrollItem(first, "headScrollingToolStripMenuItem");
            // Captured at this point; the changes below must not reach it.
            var info = first.SerializationInfo;

            // The settings keep what was shown when they were read.
            ColumnModel(first).Remove(ColumnModel(first)[0]);
            ColumnModel(first)[0].Width = 11;

            // A second control started with the captured settings must report them back unchanged.
            var second = Start(bus, info).SerializationInfo;
            Assert.Equal(KernelViewMode.StaticView, second.ViewMode);
            Assert.Equal(ScrollMode.Head, second.ScrollMode);
            Assert.Equal(subView, second.SubViewMode);
            var shown = second.ConfiguredColumns.Where(c => c.IsConfigured).ToList();
            Assert.Equal(new[] { "Name", "Id", "RawBytes" }, shown.Select(c => c.ID));
            // 180 and 105 are the default widths of Name and Id, 222 is the width set before
            // capture, and the later 11 does not appear.
            Assert.Equal(new[] { 180, 105, 222 }, shown.Select(c => c.Width));
            Assert.Equal(new[] { "None", "Descending", "None" }, shown.Select(c => c.SortOrder.ToString()));
        }

        [Fact]
        public void HeadKeepsThePositionAndTailFollowsTheNewestRows()
        {
            var control = Start(BusType.CAN, null);
            // The tree view's private scroll bar is read and set directly to stand in for a user
            // scrolling.
            var scroll = VerticalScroll(control);
            Controller(control).Start();
            Send(control, 200);
            WaitUntil(() => Controller(control).Kernel.Count == 200 && scroll.Visible);
            // Before any scroll item is clicked, 200 frames leave the bar at its maximum.
            Assert.Equal(TreeView(control).VerticalScrollMaximum, scroll.Value);

            ScrollItem(control, "headScrollingToolStripMenuItem");
            scroll.Value = 10;
            Send(control, 50);
            WaitUntil(() => Controller(control).Kernel.Count == 250);
            // Pump gives queued updates time to reach the view, so the check sees the position
            // after the new rows.
            Pump(100);
            // In head mode the hand-set position 10 survives 50 more frames.
            Assert.Equal(10, scroll.Value);
            Assert.Equal(ScrollMode.Head, control.SerializationInfo.ScrollMode);

            ScrollItem(control, "tailScrollingToolStripMenuItem");
            // The bar is put at the end first; in tail mode the 50 new rows raise the maximum and
            // the bar must follow it.
            scroll.Value = TreeView(control).VerticalScrollMaximum;
            Send(control, 50);
            WaitUntil(() => Controller(control).Kernel.Count == 300);
            Pump(100);
            Assert.Equal(TreeView(control).VerticalScrollMaximum, scroll.Value);
            Assert.Equal(ScrollMode.Tail, control.SerializationInfo.ScrollMode);
        }

        [Fact]
        public void ReConfigureWithANewBufferSizeKeepsSortAndView()
        {
            var control = Start(BusType.FlexRay, null);
            // The hierarchical-by-id view, the PDU signals sub view and a descending sort on
            // column 1 form the state that ReConfigure must carry over.
            SwitchView(control, "hierchByIdViewItem");
            SwitchView(control, "pduSignalsButton");
            ColumnModel(control).IncrementSorting(ColumnModel(control)[1]);
            ColumnModel(control).IncrementSorting(ColumnModel(control)[1]);

            // Same bus with a buffer size of 50 in place of the 1000 that Start uses.
            control.ReConfigure(Configuration(BusType.FlexRay, 50));

            var controller = Controller(control);
            Assert.Equal(50, controller.DataProcessor.Buffer.Capacity);
            Assert.Equal(KernelViewMode.HierarchicalByIdView, controller.CurrentViewMode);
            Assert.Equal(KernelSubViewMode.SubFramesSignals, control.SerializationInfo.SubViewMode);
            // Column 1 here is Name, and the kernel builder's current index follows that sort
            // column.
            Assert.Equal(Property.Name, controller.SubSystemBuilder.CurrentKernelBuilder.CurrentIndex);
            // The descending sort shows in the kernel as an inverse comparer.
            Assert.True(controller.Kernel.HasInverseComparer);
            Assert.Equal(SortOrder.Descending, ColumnModel(control)[1].SortOrder);
        }

        [Fact]
        public void DefaultsDialogWritesTheChosenColumnsIntoItsViewSettings()
        {
            // CAN uses the shared defaults object and LIN a clone of its initial default, so the
            // dialog writes into these instances and the static default is left as it was.
            var can = defaults.DefaultSettings;
            var lin = ViewSettings.LINIntitialDefaultConfiguration.Clone();
            WhenDialogOpens<DefaultConfigurationDialog>(dialog =>
            {
                Select(dialog, "listBox1", Property.BusStatus);
                Click(dialog, "button5");
                Click(dialog, "button4");
            });
            // ShowDialog blocks until the timer's action clicks button4.
            var result = new DefaultConfigurationDialog(new[] { Tuple.Create(BusType.CAN, can), Tuple.Create(BusType.D2XX, lin) }).ShowDialog();

            Assert.Equal(DialogResult.OK, result);
            var shown = can.ConfiguredColumns.Where(c => c.IsConfigured).ToList();
            Assert.Equal(new[] { "Id", "Name", "RawBytes", "BusStatus" }, shown.Select(c => c.ID));
            // BusStatus, not among the defaults, is appended with width 75.
            Assert.Equal(new[] { 105, 180, 170, 75 }, shown.Select(c => c.Width));
            // Columns that are not shown stay in the list, marked as not configured.
            Assert.Contains(can.ConfiguredColumns, c => c.ID == "Direction" && !c.IsConfigured);
            // Only the CAN tab was changed; the LIN settings end with no configured column.
            Assert.Empty(lin.ConfiguredColumns.Where(c => c.IsConfigured));
        }

        /// <summary>A bus type without an image of its own gets a tab without one; the tabs after it keep theirs.</summary>
        [Fact]
        public void DefaultsDialogOpensForABusTypeWithoutAnImage()
        {
            using (var dialog = new DefaultConfigurationDialog(new[] { Tuple.Create(BusType.Analyzer, ViewSettings.FLXIntitialDefaultConfiguration.Clone()), Tuple.Create(BusType.CAN, defaults.DefaultSettings) }))
            {
                var tabs = ((TabControl)dialog.Controls.Find("tabControl1", true)[0]).TabPages.Cast<TabPage>();
                // Analyzer gets -1, meaning no image, and CAN keeps image 0 though its tab comes
                // second.
                Assert.Equal(new[] { -1, 0 }, tabs.Select(t => t.ImageIndex));
            }
        }

        /// <summary>Space before any item has the keyboard focus selects nothing.</summary>
        [Fact]
        public void SpaceWithoutFocusSelectsNothing()
        {
            using (var dialog = ColumnDialog())
            {
                var box = Field<MyListBox>(dialog, "listBox2");
                // OnKeyDown is protected on Control, so it is invoked through reflection to send
                // Space without a real key press.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new KeyEventArgs(Keys.Space) });
                Assert.Empty(box.mySelectedIndices);
            }
        }

        /// <summary>Items dropped above the selected item push its index down with it.</summary>
        [Fact]
        public void DropAboveTheSelectionKeepsTheSelectedItem()
        {
            using (var dialog = ColumnDialog())
            {
                // Shown so the list box has a handle and item rectangles for the drop point.
                dialog.Show();
                var box = Field<MyListBox>(dialog, "listBox2");
                // The item at index 1 is selected and kept to compare by reference after the drop.
                var selected = box.Items[1];
                box.mySelectedIndices.Add(1);
                var data = new DataObject();
                // The payload uses the dialog's own data formats: a list of two new items with ids
                // 99 and 98, and 0 under the id format.
                data.SetData(ConfigureColumnsDialog.Item.ItemFormat, new List<ConfigureColumnsDialog.Item> { new ConfigureColumnsDialog.Item(99, "a"), new ConfigureColumnsDialog.Item(98, "b") });
                data.SetData(ConfigureColumnsDialog.Item.IDFormat, 0);
                // A screen point one pixel below the top of item 0, so both items drop above the
                // selected one.
                var at = box.PointToScreen(new System.Drawing.Point(5, box.GetItemRectangle(0).Top + 1));
                typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box,
                    new object[] { new DragEventArgs(data, 0, at.X, at.Y, DragDropEffects.Move, DragDropEffects.Move) });

                // Three items plus the two dropped make five.
                Assert.Equal(5, box.Items.Count);
                // The single selected index must now point at the same item, pushed two places
                // down.
                Assert.Same(selected, box.Items[box.mySelectedIndices.Single()]);
            }
        }

        /// <summary>
        /// A drag ended with Escape leaves no click pending: the release that a drag takes does not come
        /// later from the next release on the pressed item. The press is marked as held in the
        /// Windows Forms X11 driver, and Escape is posted for the drag loop to read.
        /// </summary>
        [Fact]
        public void AnEndedDragLeavesNoPendingClick()
        {
            using (var dialog = ColumnDialog())
            {
                dialog.Show();
                var box = Field<MyListBox>(dialog, "listBox2");
                // Two items are selected before the press, and the same two must be selected at
                // the end.
                box.mySelectedIndices.Add(0);
                box.mySelectedIndices.Add(1);
                int y = box.GetItemRectangle(0).Top + 2;
                var forms = typeof(Control).Assembly;
                var mouseState = forms.GetType("System.Windows.Forms.XplatUIX11").GetField("MouseState", BindingFlags.NonPublic | BindingFlags.Static);
                // The static MouseState makes the move read as a held left button; the finally
                // block resets it even if a call throws.
                mouseState.SetValue(null, MouseButtons.Left);
                try
                {
                    Raise(box, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, y, 0));
                    var msg = forms.GetType("System.Windows.Forms.Msg");
                    // Posted to the box's own handle before the move, so it is already queued when
                    // the drag starts.
                    forms.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null)
                        .Invoke(null, new object[] { box.Handle, Enum.ToObject(msg, 0x100), (IntPtr)(int)Keys.Escape, IntPtr.Zero });
                    // A move 30 below the press starts the drag, which then reads the queued
                    // Escape and ends.
                    Raise(box, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 5, y + 30, 0));
                }
                finally
                {
                    mouseState.SetValue(null, MouseButtons.None);
                }
                // This release after the ended drag must not act as a click on item 0, so both
                // items stay selected.
                Raise(box, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, y, 0));

                Assert.Equal(new[] { 0, 1 }, box.mySelectedIndices);
            }
        }

        private static void Raise(Control control, string method, EventArgs e)
        {
            // The method is looked up with the exact EventArgs subtype, so the overload taking
            // that type is the one invoked.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        private static ConfigureColumnsDialog ColumnDialog()
        {
            // Items 0 to 2 fill both item arguments, so listBox2 starts with three entries.
            var items = Enumerable.Range(0, 3).Select(i => new ConfigureColumnsDialog.Item(i, "Column " + i)).ToList();
            return new ConfigureColumnsDialog(items.Take(0), items, items.Take(0), items);
        }

        private BusMonitoringControl Start(BusType bus, ViewSettings settings)
        {
            // Each control lives in its own 900 by 500 form with a buffer size of 1000; passing
            // null settings leaves it on the shared defaults.
            var session = new ControlSession(Configuration(bus, 1000), defaults, settings, form: new Form { Width = 900, Height = 500 });
            sessions.Add(session);
            return session.Control;
        }

        private void Send(BusMonitoringControl control, int count)
        {
            var session = Session(control);
            // Posts count frames with id 0x100, the second argument being the frame's index cut to
            // a byte.
            session.Post(Enumerable.Range(0, count).Select(i => session.Frame(0x100, (byte)i)).ToArray());
        }

        private ControlSession Session(BusMonitoringControl control)
        {
            // Single throws if the control was not made by Start in this instance.
            return sessions.Single(s => s.Control == control);
        }

        private static T Field<T>(object owner, string name)
        {
            // Reads a private instance field by name; if no field has that name, GetField returns
            // null and the call throws.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private MonitorController Controller(BusMonitoringControl control)
        {
            return Session(control).Controller;
        }

        private static VirtualTreeListView TreeView(BusMonitoringControl control)
        {
            return Field<VirtualTreeListView>(control, "treeView");
        }

        private static torneTec.BusNavigator.BusNavigatorVirtualTreeListView.TableModel.IColumnModel ColumnModel(BusMonitoringControl control)
        {
            return TreeView(control).ColumnModel;
        }

        private static VScrollBar VerticalScroll(BusMonitoringControl control)
        {
            return Field<VScrollBar>(TreeView(control), "verticalScroll");
        }

        private static Property[] ColumnIDs(BusMonitoringControl control)
        {
            return ColumnModel(control).Select(c => (Property)c.ID).ToArray();
        }

        /// <summary>The header's context menu as a right click at x shows it, and one of its items.</summary>
        private static ToolStripItem MenuItem(BusMonitoringControl control, string name, int x)
        {
            var header = Field<HeaderAdapter>(TreeView(control), "headerWrapper");
            // OnContextMenu builds the menu for a right click at (x, 5); the item is then looked
            // up by name.
            var menu = header.OnContextMenu(new MouseEventArgs(MouseButtons.Right, 1, x, 5, 0));
            return menu.Items[name];
        }

        private static void SwitchView(BusMonitoringControl control, string item)
        {
            Field<ToolStripItem>(control, item).PerformClick();
            // Pump gives the view switch time to finish before the next step.
            Pump(50);
        }

        private static void ScrollItem(BusMonitoringControl control, string item)
        {
            // No pump here; callers wait or pump themselves before checking.
            Field<ToolStripItem>(control, item).PerformClick();
        }

        /// <summary>Acts on the modal dialog of type T once it is open (the timer ticks inside its loop).</summary>
        private static void WhenDialogOpens<T>(Action<T> act) where T : Form
        {
            // A Windows Forms timer ticks on the UI thread, so its handler also runs inside the
            // dialog's modal loop.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // The Visible check skips a form that is already listed in OpenForms but not yet
                // shown.
                var dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (dialog == null)
                    return;
                // Stopped and disposed before acting, so the action runs once even if it opens
                // another modal loop.
                timer.Stop();
                timer.Dispose();
                act(dialog);
            };
            timer.Start();
        }

        private static void Select(Form dialog, string list, Property p)
        {
            // Find searches nested controls and may return more than one match, so the first
            // visible one is used.
            var box = (MyListBox)dialog.Controls.Find(list, true).First(c => c.Visible);
            // FindIndex yields -1 when the property is not in the list.
            var index = box.Items.Cast<ConfigureColumnsDialog.Item>().ToList().FindIndex(i => i.id == (int)p);
            // The selection is replaced, not extended.
            box.mySelectedIndices.Clear();
            box.mySelectedIndices.Add(index);
        }

        /// <summary>
        /// Finds the first visible button with that name and clicks it; for button4 this also ends
        /// the modal loop the test waits on.
        /// </summary>
        private static void Click(Form dialog, string button)
        {
            ((Button)dialog.Controls.Find(button, true).First(c => c.Visible)).PerformClick();
        }
    }
}
