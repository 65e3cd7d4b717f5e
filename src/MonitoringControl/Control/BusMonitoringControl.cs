/*
 * Hosts a bus-monitoring view made of a toolbar, a virtual tree list and a status strip, all built
 * around a MonitorController that Configure creates and ReConfigure rebuilds. Toolbar clicks go to
 * the controller (Start, Stop, Pause, SwitchKernel, SwitchSubView, load and save). The
 * controller's StateChanged and KernelSwitched events come back to set the buttons and to bind the
 * tree to the new kernel. A 200 ms timer updates the elapsed monitoring time on every tick, and
 * about every two seconds it also updates the frame rate, the frame total, the buffer fill and the
 * load indicator. Configure must run before any button or timer handler, since those handlers use
 * monitorController directly, and SerializationInfo produces ViewSettings that Configure can take
 * back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using torneTec.BusNavigator.BusMonitoringControl.DataProviders;
using torneTec.BusNavigator.BusNavigatorCommonTypes;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Services;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView;
using torneTec.BusNavigator.Internal;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl.Control;
using torneTec.BusNavigator.MonitoringControl.Properties;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using Math = System.Math;
using SortOrder = torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel.SortOrder;

namespace torneTec.BusNavigator.MonitoringControl.Control
{
  public partial class BusMonitoringControl : UserControl, INewMonitorControl, IDisposable
  {
    /// <summary>
    /// Milliseconds between statistics updates; RefreshTimerTick recomputes the rate and load only
    /// after the stopwatch passes this value.
    /// </summary>
    private const double fpsFrame = 2000;
    /// <summary>
    /// Blend weight toward the status colour: 0.2 keeps 80% of the background, which gives pale
    /// variants of green, orange and red.
    /// </summary>
    private const float lerpFactor = 0.2f;
    /// <summary>
    /// Created with components as its container and started by the first Configure.
    /// </summary>
    private readonly Timer refreshTimer;

    #region Fields

    /// <summary>
    /// Replaced by each Configure and ReConfigure; null before the first Configure and after
    /// Dispose.
    /// </summary>
    private MonitorController monitorController;

    /// <summary>
    /// Supplied by Configure. Its Value gates Play and Pause, and its change event re-runs the
    /// button-state logic.
    /// </summary>
    private INotifyPropertyValueChanged<bool> monitoringEnabled;

    /// <summary>
    /// Shared by the controller and the sub-system builder created in InitializeController; cleared
    /// on each (re)configuration before a new controller is built.
    /// </summary>
    private ServiceProvider serviceProvider;

    /// <summary>
    /// Pending column layout for the next KernelSwitched, which consumes it and then resets it to
    /// null.
    /// </summary>
    private IEnumerable<ColumnSettings> visibleColumnsToConfigure;

    /// <summary>
    /// Pairs of column ID and width for columns that are not shown; KernelSwitched applies them
    /// after it initializes the tree.
    /// </summary>
    private IEnumerable<Tuple<int, int>> invisibleColumnsToConfigure;

    /// <summary>
    /// Fallback when Configure receives no settings, and the place where the user's "set as
    /// default" layout is stored.
    /// </summary>
    private IDefaultSettings defaultSettings;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// InitializeComponent must come first, because the timer needs components and the lines after
    /// it change designer-created controls. The stopwatch starts here, so the first statistics
    /// update arrives about two seconds after construction.
    /// </summary>
    public BusMonitoringControl()
    {
      InitializeComponent();
      // Field initializers run before the constructor body, so timerInterval is already 200 at
      // this point.
      refreshTimer = new Timer(components) { Interval = timerInterval};
      refreshTimer.Tick += RefreshTimerTick;

      serviceProvider = new ServiceProvider();
      subViewModeButton.Text = frameSignalsButton.Text;
      toolStripDropDownButton1.Text = tailScrollingToolStripMenuItem.Text;

      InitializeTreeView();

      stopWatch = new Stopwatch();
      stopWatch.Start();

      Dock = DockStyle.Fill;
      Name = "Bus Monitoring";
      toolStripProgressBar1.Minimum = 0;
      toolStripProgressBar1.Maximum = 100;
      toolStripProgressBar1.Value = 0;
      // Sets the right padding equal to the left padding, so the status items are inset evenly on
      // both sides.
      statusStrip1.Padding = new Padding(
        statusStrip1.Padding.Left,
        statusStrip1.Padding.Top,
        statusStrip1.Padding.Left,
        statusStrip1.Padding.Bottom);
    }

    /// <summary>
    /// Runs the parameterless constructor first, then replaces the default name "Bus Monitoring".
    /// </summary>
    public BusMonitoringControl(string name)
      : this()
    {
      this.Name = name;
    }

    #endregion Constructors

    #region Event handling

    #region Button events

    /// <summary>
    /// Buttons are not changed here; the new state comes back through StateChanged, and
    /// monitorController_StateChanged then updates the toolbar.
    /// </summary>
    private void StartMonitor(object sender, EventArgs e)
    {
      monitorController.Start();
    }

    private void StopMonitor(object sender, EventArgs e)
    {
      monitorController.Stop();
    }

    #endregion Button events
    #region Other control events

    /// <summary>
    /// Read only when the timer is created, so changing it later does not change the refresh
    /// period.
    /// </summary>
    private int timerInterval = 200;
    /// <summary>
    /// Previous state seen by the state handler; it lets Running tell a fresh start apart from a
    /// resume after Frozen.
    /// </summary>
    private MonitorState lastState = MonitorState.Stopped;

    /// <summary>
    /// Maps the controller state to toolbar enablement and to the state label. Play and Pause also
    /// require IsMonitoringEnabled, while Stop follows the state alone, and Load and Save are
    /// disabled only while Running. Example: Frozen with monitoring disabled gives Play off, Pause
    /// off, Stop on, Load and Save on.
    /// </summary>
    private void monitorController_StateChanged(object sender, EventArgs e)
    {
      var monitorState = monitorController.MonitorState;
      var controllable = IsMonitoringEnabled;

      switch (monitorState)
      {
        case MonitorState.Frozen:
          playButton.Enabled = controllable;
          pauseButton.Enabled = false;
          stopButton.Enabled = true;
          loadFromFileButton.Enabled = true;
          saveToFileButton.Enabled = true;
          break;
        case MonitorState.Running:
          playButton.Enabled = false;
          pauseButton.Enabled = controllable;
          stopButton.Enabled = true;
          loadFromFileButton.Enabled = false;
          saveToFileButton.Enabled = false;
          // The frame total resets only on a Stopped to Running change; a Frozen to Running resume
          // keeps counting.
          if (lastState == MonitorState.Stopped)
          {
            totalFrameCount = 0;
          }
          break;
        case MonitorState.Stopped:
          playButton.Enabled = controllable;
          pauseButton.Enabled = false;
          stopButton.Enabled = false;
          loadFromFileButton.Enabled = true;
          saveToFileButton.Enabled = true;
          break;
      }

      // The label shows the enum name as is, for example "Frozen".
      toolStripStatusLabel1.Text = monitorState.ToString();

      lastState = monitorState;
    }

    /// <summary>
    /// Reads as false until Configure supplies a provider.
    /// </summary>
    private bool IsMonitoringEnabled
    {
      get { return monitoringEnabled != null ? monitoringEnabled.Value : false; }
    }

    private void monitorController_KernelSwitched(object sender, EventArgs e)
    {
      KernelSwitched();
    }

    /// <summary>
    /// Runs in the constructor before any controller exists; the tree gets its icons through the
    /// cached GetIconByName.
    /// </summary>
    private void InitializeTreeView()
    {
      treeView.AllowSelection = true;
      treeView.AllowSorting = true;
      treeView.ShowPlusMinus = true;
      treeView.ImageProvider = GetIconByName;
      treeView.SetColumnsConfigurationAsDefault += treeView_SetColumnsConfigurationAsDefault;
    }

    /// <summary>
    /// Takes the current layout from SerializationInfo and stores it as the default; this needs
    /// defaultSettings, which Configure sets.
    /// </summary>
    private void treeView_SetColumnsConfigurationAsDefault(object sender, EventArgs e)
    {
      ViewSettings settings = SerializationInfo;
      defaultSettings.SetDefaultSettings(settings);
    }

    /// <summary>
    /// Keyed by resource name. Only non-null images are stored, so a name the service cannot
    /// resolve is asked for again on every call.
    /// </summary>
    private Dictionary<string, Image> imageCache = new Dictionary<string, Image>();
    private long totalFrameCount;
    private readonly Stopwatch stopWatch;
    /// <summary>
    /// Example with a background of (240,240,240) and Green (0,128,0): R = 240*0.8 = 192, G = 192 +
    /// 25.6 = 217, B = 192.
    /// </summary>
    private readonly Color lightGreen = LerpColor(SystemColors.Control, Color.Green, lerpFactor);
    private readonly Color lightOrange = LerpColor(SystemColors.Control, Color.Orange, lerpFactor);
    private readonly Color lightRed = LerpColor(SystemColors.Control, Color.Red, lerpFactor);

    /// <summary>
    /// Returns null when the resource service has no image for the name.
    /// </summary>
    private Image GetIconByName(string resourceName)
    {
      Image image;
      if (!imageCache.TryGetValue(resourceName, out image))
      {
        image = BusNavigatorServiceProvider.GetService<IResourceService>().GetIconByName(resourceName);
        if (image != null)
        {
          imageCache[resourceName] = image;
        }
      }
      return image;
    }

    /// <summary>
    /// Linear interpolation per channel, each channel truncated by the int cast. A factor of 0
    /// returns a and a factor of 1 returns b.
    /// </summary>
    private static Color LerpColor(Color a, Color b, float factor)
    {
      var ca = (int) (a.A*(1 - factor) + b.A*factor);
      var cr = (int) (a.R * (1 - factor) + b.R * factor);
      var cg = (int) (a.G * (1 - factor) + b.G * factor);
      var cb = (int) (a.B * (1 - factor) + b.B * factor);
      return Color.FromArgb(ca, cr, cg, cb);
    }

    /// <summary>
    /// The timer fires every 200 ms. The statistics block runs only once more than 2000 ms have
    /// passed since the last restart, which is about every tenth tick, while the time label updates
    /// on every tick.
    /// </summary>
    private void RefreshTimerTick(object sender, EventArgs e)
    {
      long elapsed = stopWatch.ElapsedMilliseconds;
      if (elapsed > fpsFrame)
      {
        stopWatch.Restart();
        long frames;
        double fps;
        // The frames value is added to totalFrameCount on each update, and fps is shown with one
        // decimal place.
        monitorController.DataProcessor.GetFramesAndFPS(out frames, out fps);
        // A stopped monitor always shows 0 frames/s, whatever value the processor reports.
        if (monitorController.MonitorState == MonitorState.Stopped)
          fps = 0.0;
        toolStripStatusLabel4.Text = string.Format("{0:0.0}", fps) + " frames/s";


        totalFrameCount += frames;
        toolStripStatusLabel2.Text = totalFrameCount+ " frames";
        // Fill percentage with integer division: a Count of 2500 in a Capacity of 10000 gives 25.
        // A Capacity of 0 shows 0 instead of dividing by zero.
        toolStripProgressBar1.Value = (monitorController.DataProcessor.Buffer.Capacity == 0) ? 0 : (monitorController.DataProcessor.Buffer.Count*100)/monitorController.DataProcessor.Buffer.Capacity;

        double cacheLength = monitorController.DataProcessor.QueueSize;

        // At 500 fps or less, the queue length is compared with the buffer capacity, raised to at
        // least 10000. For example, a capacity of 4000 counts as 10000, so a queue of 2000 or less
        // shows OK.
        if (fps <= 500d)
        {
          int buffer = Math.Max(monitorController.DataProcessor.Buffer.Capacity, 10000);
          if (cacheLength*5 <= buffer)
          {
            toolStripStatusLabel6.Text = "OK";
            toolStripStatusLabel6.BackColor = lightGreen;
          }
          else if (cacheLength*15 <= buffer)
          {
            toolStripStatusLabel6.Text = "Busy";
            toolStripStatusLabel6.BackColor = lightOrange;
          }
          else
          {
            toolStripStatusLabel6.Text = "Overloaded";
            toolStripStatusLabel6.BackColor = lightRed;
          }
        }
        else
        {
          // Above 500 fps, the load is the queue length divided by the rate, that is, seconds of
          // backlog. Example: 3000 queued at 1000 fps gives 3, which is over 2 and at most 5, so
          // it shows Busy.
          var load = cacheLength/fps;
          if (load <= 2)
          {
            toolStripStatusLabel6.Text = "OK";
            toolStripStatusLabel6.BackColor = lightGreen;
          }
          else if (load <= 5)
          {
            toolStripStatusLabel6.Text = "Busy";
            toolStripStatusLabel6.BackColor = lightOrange;
          }
          else
          {
            toolStripStatusLabel6.Text = "Overloaded";
            toolStripStatusLabel6.BackColor = lightRed;
          }
        }
      }

      // While Running or Frozen, the label shows the time since the start; a MonitoringStart of
      // MaxValue means no start has been recorded. Hours come from TotalHours, so they can pass
      // 24: 25 h 3 min 4 s shows as "25:03:04".
      if (monitorController.MonitorState != MonitorState.Stopped && monitorController.DataProcessor.MonitoringStart != DateTime.MaxValue)
      {
        var elapsedTime = DateTime.Now - monitorController.DataProcessor.MonitoringStart;
        monitoringTimeLabel.Text = string.Format("{0:00}:{1:00}:{2:00}",
                                                 (int) elapsedTime.TotalHours,
                                                 elapsedTime.Minutes,
                                                 elapsedTime.Seconds);
      }
      else if (monitorController.MonitorState == MonitorState.Stopped && monitorController.DataProcessor.MonitoringStop != DateTime.MinValue)
      {
        // When stopped, the label shows the fixed start-to-stop duration. A MonitoringStop of
        // MinValue means no stop has been recorded, and then the label is left unchanged.
        var elapsedTime = monitorController.DataProcessor.MonitoringStop - monitorController.DataProcessor.MonitoringStart;
        monitoringTimeLabel.Text = string.Format("{0:00}:{1:00}:{2:00}",
                                                 (int)elapsedTime.TotalHours,
                                                 elapsedTime.Minutes,
                                                 elapsedTime.Seconds);
      }
    }

    /// <summary>
    /// Runs on every NewMessages event from the data processor and asks the tree to redraw from its
    /// data source.
    /// </summary>
    private void RefreshDataView()
    {
      treeView.ExternalRefresh();
    }

    /// <summary>
    /// Sets the view button's caption and image from the matching menu item. An unknown mode leaves
    /// the button unchanged, while the sub-view and scroll variants throw.
    /// </summary>
    private void InitViewModeButton(KernelViewMode mode)
    {
      switch (mode)
      {
        case KernelViewMode.FreeView:
          viewModeButton.Text = freeViewMenuItem.Text;
          viewModeButton.Image = freeViewMenuItem.Image;
          break;
        case KernelViewMode.StaticView:
          viewModeButton.Text = latestViewMenuItem.Text;
          viewModeButton.Image = latestViewMenuItem.Image;
          break;
        case KernelViewMode.HierarchicalByIdView:
          viewModeButton.Text = hierchByIdViewItem.Text;
          viewModeButton.Image = hierchByIdViewItem.Image;
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Throws for any value other than the three sub-view modes.
    /// </summary>
    private void InitSubViewModeButton(KernelSubViewMode mode)
    {
      switch (mode)
      {
        case KernelSubViewMode.FrameSignals:
          subViewModeButton.Text = frameSignalsButton.Text;
          subViewModeButton.Image = frameSignalsButton.Image;
          break;
        case KernelSubViewMode.FrameSubFramesSignals:
          subViewModeButton.Text = framePDUsSignalsButton.Text;
          subViewModeButton.Image = framePDUsSignalsButton.Image;
          break;
        case KernelSubViewMode.SubFramesSignals:
          subViewModeButton.Text = pduSignalsButton.Text;
          subViewModeButton.Image = pduSignalsButton.Image;
          break;
        default:
          throw new ArgumentOutOfRangeException("mode");
      }
    }

    /// <summary>
    /// Throws for any scroll mode other than Head and Tail.
    /// </summary>
    private void InitScrollMode(VirtualTreeListView.ScrollMode mode)
    {
      switch (mode)
      {
        case VirtualTreeListView.ScrollMode.Head:
          toolStripDropDownButton1.Text = headScrollingToolStripMenuItem.Text;
          toolStripDropDownButton1.Image = headScrollingToolStripMenuItem.Image;
          break;
        case VirtualTreeListView.ScrollMode.Tail:
          toolStripDropDownButton1.Text = tailScrollingToolStripMenuItem.Text;
          toolStripDropDownButton1.Image = tailScrollingToolStripMenuItem.Image;
          break;
        default:
          throw new ArgumentOutOfRangeException("mode");
      }
    }

    /// <summary>
    /// Caption and image change before the switch. A clicked item outside the three listed ones
    /// changes only the caption. The wait cursor covers a SwitchKernel that may take a while.
    /// </summary>
    private void viewModeButton_DropDownItemClicked(object sender,
                                                ToolStripItemClickedEventArgs e)
    {
      // new ViewMode
      viewModeButton.Text = e.ClickedItem.Text;
      viewModeButton.Image = e.ClickedItem.Image;
      if (e.ClickedItem == latestViewMenuItem)
      {
        Cursor.Current = Cursors.WaitCursor;
        monitorController.SwitchKernel(KernelViewMode.StaticView);
        Cursor.Current = Cursors.Default;
      }
      else if (e.ClickedItem == freeViewMenuItem)
      {
        Cursor.Current = Cursors.WaitCursor;
        monitorController.SwitchKernel(KernelViewMode.FreeView);
        Cursor.Current = Cursors.Default;
      }
      else if (e.ClickedItem == hierchByIdViewItem)
      {
        Cursor.Current = Cursors.WaitCursor;
        monitorController.SwitchKernel(KernelViewMode.HierarchicalByIdView);
        Cursor.Current = Cursors.Default;
      }
    }

    /// <summary>
    /// Binds the tree to the controller's new kernel using the pending visible columns, then
    /// applies the widths of the hidden columns. Both pending lists are then cleared, so a later
    /// switch started by the user passes null columns to Initialize.
    /// </summary>
    private void KernelSwitched()
    {
      treeView.Initialize(
          monitorController.Kernel,
          monitorController,
          visibleColumnsToConfigure);

      // Hidden-column widths are applied only when a visible layout is pending, which is the case
      // after Configure. The deferred queries from Configure are evaluated here.
      if (visibleColumnsToConfigure != null)
      {
        foreach (var invisibleColumnToConfigure in invisibleColumnsToConfigure)
        {
          treeView.ColumnModel.SetWidth(invisibleColumnToConfigure.Item1, invisibleColumnToConfigure.Item2);
        }
      }
      invisibleColumnsToConfigure = null;
      visibleColumnsToConfigure = null;
    }

    #endregion Other control events

    /// <summary>
    /// As with Play, the toolbar is updated later through StateChanged.
    /// </summary>
    private void pauseButton_Click(object sender, EventArgs e)
    {
      monitorController.Pause();
    }

    /// <summary>
    /// Any item other than the first two falls through to SubFramesSignals. Only the caption
    /// changes here, not the image.
    /// </summary>
    private void subViewModeButton_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      subViewModeButton.Text = e.ClickedItem.Text;

      if (e.ClickedItem == framePDUsSignalsButton)
      {
        monitorController.SwitchSubView(KernelSubViewMode.FrameSubFramesSignals);
      }
      else if (e.ClickedItem == frameSignalsButton)
      {
        monitorController.SwitchSubView(KernelSubViewMode.FrameSignals);
      }
      else
      {
        monitorController.SwitchSubView(KernelSubViewMode.SubFramesSignals);
      }
    }
    #endregion Event handling

    /// <summary>
    /// Lets the host rename the control after construction.
    /// </summary>
    public void NameChanged(string name)
    {
      this.Name = name;
    }

    /// <summary>
    /// Applies a state requested from outside through the controller's Internal methods, while
    /// toolbar clicks use Start, Stop and Pause. An unlisted state does nothing.
    /// </summary>
    public void ExternalStateChanged(MonitorState state)
    {
      switch (state)
      {
        case MonitorState.Running: // Start
          monitorController.StartInternal();
          break;
        case MonitorState.Stopped: // Stop
          monitorController.StopInternal();
          break;
        case MonitorState.Frozen:
          monitorController.PauseInternal();
          break;
      }
    }

    #region Serialization

    /// <summary>
    /// Lists the columns in the tree's order first, then the available properties that are not
    /// shown, each with its width, its Property enum name, its sort order (None when not shown) and
    /// an IsConfigured flag. Example: a tree showing IDs 3 and 1, with 1 to 4 available, gives 3,
    /// 1, 2, 4, where 2 and 4 are not configured.
    /// </summary>
    public ViewSettings SerializationInfo
    {
      get
      {
        var configuredIDs = treeView.ColumnModel.Select(c => c.ID).ToList();
        // AvailableProperties is compared by int cast with the tree's column IDs.
        List<int> unconfiguredIDs = monitorController.AvailableProperties.Where(p => !configuredIDs.Contains((int) p)).ToList();
        var sortedIDs = configuredIDs.Concat(unconfiguredIDs);
        var result = new ViewSettings
                       {
                         ViewMode = monitorController.CurrentViewMode,
                         ConfiguredColumns = sortedIDs.Select(id => new ExternalColumnSettings
                                               {
                                                 SortOrder = treeView.ColumnModel.Select(c => c.ID).Contains(id) ? treeView.ColumnModel.Single(c => c.ID == id).SortOrder : SortOrder.None,
                                                 ID = Enum.GetName(typeof(Property), id),
                                                 Width = treeView.ColumnModel.GetWidth(id),
                                                 IsConfigured = treeView.ColumnModel.Select(c => c.ID).Contains(id)
                                               }).ToList(),
                         ScrollMode = treeView.ScrollModeFlag,
                         Version = 1
                       };
        // The sub-view mode is stored only for FlexRay and is null otherwise, matching Configure,
        // which reads it only for FlexRay.
        if (monitorController.SubSystemBuilder.BusType == BusType.FlexRay)
        {
          result.SubViewMode = monitorController.SubSystemBuilder.SubViewMode;
        }
        else
        {
          result.SubViewMode = null;
        }
        return result;
      }
    }

    /// <summary>
    /// Uses the given settings, or the defaults when they are null. The order matters: the old
    /// controller is detached before the new one is built, and both pending column queries must be
    /// set before SwitchKernelInternal, whose KernelSwitched event consumes them. After that the
    /// buttons are synced with the new state, and the timer is started only once.
    /// </summary>
    public void Configure(ViewConfiguration c, INotifyPropertyValueChanged<bool> monitoringEnabled, IDefaultSettings defaultSettings, ViewSettings settings = null)
    {
      this.defaultSettings = defaultSettings;
      ViewSettings effectiveSettings = (settings != null) ? settings : defaultSettings.DefaultSettings;
      KernelViewMode viewMode = effectiveSettings.ViewMode;
      serviceProvider.Clear();
      // This is a deferred query over effectiveSettings. It is evaluated when KernelSwitched runs,
      // not at this point.
      visibleColumnsToConfigure = effectiveSettings.ConfiguredColumns.Where(a => a.IsConfigured && (ColumnSettings)a != null).Select(a => (ColumnSettings)a);
      // A controller of an earlier Configure no longer calls back into this control.
      if (monitorController != null)
        DeInitializeController();
      // The first column with a sort order, in settings order, sets the new controller's sort
      // property and direction.
      if (visibleColumnsToConfigure.Any(x => x.SortOrder != SortOrder.None))
      {
        var firstSortedColumn = visibleColumnsToConfigure.First(x => x.SortOrder != SortOrder.None);
        InitializeController(c, (Property)firstSortedColumn.ID, firstSortedColumn.SortOrder == SortOrder.Descending,() => defaultSettings.DefaultSettings);
      }
      else
      {
        InitializeController(c, null, false, () => defaultSettings.DefaultSettings);
      }
      
      // The handle object is kept for the control's whole lifetime, so clients that got it from
      // MonitoringClient earlier now reach the new processor.
      handle.DelegateClient = monitorController.DataProcessor;
      subViewModeButton.Visible = c.BusType == BusType.FlexRay;

      toolStripStatusLabel5.Text = c.BufferSize.ToString();
      InitViewModeButton(viewMode);

      SetBusTypeIcon(c);

      // Detaches from the previous provider, so its changes no longer reach this control.
      if (this.monitoringEnabled != null)
        this.monitoringEnabled.PropertyValueChanged -= monitoringEnabled_PropertyValueChanged;
      this.monitoringEnabled = monitoringEnabled;
      this.monitoringEnabled.PropertyValueChanged += monitoringEnabled_PropertyValueChanged;

      // Also deferred; the ColumnSettings cast supplies the numeric ID paired with the stored
      // width.
      invisibleColumnsToConfigure = effectiveSettings.ConfiguredColumns.Where(a => a.IsConfigured == false).Select(a => new Tuple<int, int>(((ColumnSettings)a).ID, a.Width));
      treeView.ScrollModeFlag = effectiveSettings.ScrollMode;
      InitScrollMode(effectiveSettings.ScrollMode);
      if (c.BusType == BusType.FlexRay)
      {
        // A missing sub-view mode defaults to FrameSignals for both the button and the kernel.
        InitSubViewModeButton(effectiveSettings.SubViewMode.HasValue ? effectiveSettings.SubViewMode.Value : KernelSubViewMode.FrameSignals);
        monitorController.SwitchKernelInternal(viewMode, effectiveSettings.SubViewMode.HasValue ? effectiveSettings.SubViewMode.Value : KernelSubViewMode.FrameSignals);
      }
      else
      {
        monitorController.SwitchKernelInternal(viewMode);
      }
      
      // Syncs the toolbar and state label with the new controller's current state, since no
      // StateChanged event may follow.
      monitorController_StateChanged(this, EventArgs.Empty);
      
      if(!refreshTimer.Enabled)
        refreshTimer.Start();
    }

    /// <summary>
    /// Builds a controller over a bus-specific sub-system builder and subscribes to its state,
    /// kernel and new-message events; sortingProperty is null when no column is sorted.
    /// </summary>
    private void InitializeController(ViewConfiguration c, Property? sortingProperty, bool descending, Func<ViewSettings> defaultS)
    {
      monitorController = new MonitorController(SubSystemBuilderFactoryMethod.CreateSubSystemBuilder(c.BusType, c.BufferSize, serviceProvider, c.ParentNode, c.J1939Decoding), c.IsCyclic, serviceProvider, sortingProperty, descending, defaultS);
      monitorController.InternalStateChanged += monitorController_InternalStateChanged;
      monitorController.KernelSwitched += monitorController_KernelSwitched;
      monitorController.StateChanged += monitorController_StateChanged;
      
      monitorController.DataProcessor.NewMessages += DataProcessor_NewMessages;
    }

    /// <summary>
    /// Reads the sort index and direction, the view mode, the sub-view mode and the default
    /// provider from the current controller before disposing it, then builds a new one from the new
    /// configuration. It does not touch columns, monitoringEnabled, the bus icon or the timer, and
    /// it needs a prior Configure.
    /// </summary>
    public void ReConfigure(ViewConfiguration c)
    {
      Property? sortingProperty = monitorController.SubSystemBuilder.CurrentKernelBuilder.CurrentIndex;
      bool inverse = monitorController.Kernel.HasInverseComparer;
      serviceProvider.Clear();
      KernelViewMode mode = monitorController.CurrentViewMode;

      // Read for every bus type but used only for FlexRay.
      KernelSubViewMode subViewMode = monitorController.SubSystemBuilder.SubViewMode;
      var defaultS = monitorController.DefaultSettings;
      DeInitializeController();
      InitializeController(c, sortingProperty, inverse, defaultS);
      handle.DelegateClient = monitorController.DataProcessor;
      
      toolStripStatusLabel5.Text = c.BufferSize.ToString();

      if (c.BusType == BusType.FlexRay)
      {
        monitorController.SwitchKernelInternal(mode, subViewMode);
      }
      else
      {
        monitorController.SwitchKernelInternal(mode);
      }
    }

    /// <summary>
    /// Removes the three handlers for state and kernel changes, then disposes the controller. The
    /// field still refers to the disposed instance until the caller replaces it.
    /// </summary>
    private void DeInitializeController()
    {
      monitorController.KernelSwitched -= monitorController_KernelSwitched;
      monitorController.StateChanged -= monitorController_StateChanged;
      monitorController.InternalStateChanged -= monitorController_InternalStateChanged;
      monitorController.Dispose();
    }

    private void DataProcessor_NewMessages(object sender, EventArgs e)
    {
      RefreshDataView();
    }

    /// <summary>
    /// D2XX gets the LIN symbol, and every bus type other than CAN and D2XX gets the FlexRay
    /// symbol.
    /// </summary>
    private void SetBusTypeIcon(ViewConfiguration c)
    {
      if (c.BusType == BusType.CAN)
      {
        busIcon.BackgroundImage = Resources.canSymbol;
      }
      else if (c.BusType == BusType.D2XX)
      {
        busIcon.BackgroundImage = Resources.linSymbol;
      }
      else
      {
        busIcon.BackgroundImage = Resources.flxSymbol;
      }
    }

    /// <summary>
    /// Re-runs the state mapping with the unchanged state, so Play and Pause follow the new flag.
    /// </summary>
    private void monitoringEnabled_PropertyValueChanged(object sender, PropertyValueChangedEventArgs<bool> e)
    {
      monitorController_StateChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// A call from another thread is passed to the UI thread with a blocking Invoke before
    /// StateChangedRequest is raised.
    /// </summary>
    private void monitorController_InternalStateChanged(object sender, StateChangedRequestEventArgs args)
    {
      if (InvokeRequired)
      {
        Invoke((Action)(() => InvokeStateChangedRequest(args)));
      }
      else
      {
        this.InvokeStateChangedRequest(args);
      }
    }

    /// <summary>
    /// Does nothing before Configure. sectionIndex is passed through unchanged, while the Load
    /// button passes -1.
    /// </summary>
    public void LoadData(string fileName, int sectionIndex)
    {
      if (monitorController != null)
      {
        // A result greater than zero is an error code, reported as the Load button reports it.
        int result = monitorController.LoadIntoBuffer(fileName, sectionIndex);
        if (result > 0)
        {
          BusNavigatorServiceProvider.GetService<IErrorMessageService>().ShowError(result, DialogFormat.File, fileName);
        }
      }
    }

    /// <summary>
    /// The result of SaveToBuffer is not checked here, unlike the Save button.
    /// </summary>
    public void SaveData(string fileName)
    {
      if (monitorController != null)
      {
        monitorController.SaveToBuffer(fileName);
      }
    }

    #endregion Serialization

    /// <summary>
    /// Always the same handle instance; Configure and ReConfigure only change its DelegateClient.
    /// </summary>
    public IBnMonitoringClient MonitoringClient
    {
      get { return handle; }
    }

    /// <summary>
    /// The filter shows only .csv and .asc logs. The load runs under a wait cursor, and a result
    /// above zero is shown as a file error.
    /// </summary>
    private void loadFromFileButton_Click(object sender, EventArgs e)
    {
      FileDialog openFileDialog = new OpenFileDialog();
      openFileDialog.Filter = "Logfiles (*.csv; *.asc)|*.csv; *.asc";
      DialogResult res = openFileDialog.ShowDialog(this);
      if (res == DialogResult.OK)
      {
        string fileName = openFileDialog.FileName;
        Cursor.Current = Cursors.WaitCursor;
        int result = monitorController.LoadIntoBuffer(fileName, -1);
        Cursor.Current = Cursors.Default;
        if(result > 0)
        {
          BusNavigatorServiceProvider.GetService<IErrorMessageService>().ShowError(result, DialogFormat.File, fileName);
        }
      }
      
    }

    #region State Handling

    /// <summary>
    /// One instance for the control's lifetime, so external references to it stay valid across
    /// reconfiguration.
    /// </summary>
    private MonitoringClientHandle handle = new MonitoringClientHandle();

    public event StateChangedRequestEventHandler StateChangedRequest;

    /// <summary>
    /// Copies the delegate to a local first, so a handler removed between the null check and the
    /// call cannot cause a null call.
    /// </summary>
    public void InvokeStateChangedRequest(StateChangedRequestEventArgs args)
    {
      var handler = StateChangedRequest;
      if (handler != null)
      {
        handler(this, args);
      }
    }

    #endregion State Handling

    #region IDisposable implementation

    /// <summary>
    /// Hides the base Dispose. It detaches from the controller events and stops the timer before
    /// the base disposes the components. Dispose(bool), which a parent calls, comes here too.
    /// </summary>
    public new void Dispose()
    {
      if (monitorController != null)
      {
        monitorController.KernelSwitched -= monitorController_KernelSwitched;
        monitorController.StateChanged -= monitorController_StateChanged;
        monitorController.InternalStateChanged -= monitorController_InternalStateChanged;
        monitorController.Dispose();
        // Setting the field to null makes a repeated call skip this block, and the designer's
        // Dispose(bool) then disposes components itself instead of calling back here.
        monitorController = null;
      }
      if (monitoringEnabled != null)
        monitoringEnabled.PropertyValueChanged -= monitoringEnabled_PropertyValueChanged;
      // The timer stops before disposal, so no tick runs after the controller has been released.
      refreshTimer.Stop();
      refreshTimer.Dispose();
      base.Dispose();
    }

    #endregion IDisposable implementation

    /// <summary>
    /// A cancelled dialog leaves FileName empty, which the check below skips. The default extension
    /// is asc, and a result above zero is shown as a file error.
    /// </summary>
    private void saveToFileButton_Click(object sender, EventArgs e)
    {
      FileDialog saveFileDialog = new SaveFileDialog();
      saveFileDialog.DefaultExt = "asc";
      saveFileDialog.Filter = "CSV (Comma delimited) Logfiles (*.csv)|*.csv|ASC Logfiles (*.asc)|*.asc";
      saveFileDialog.ShowDialog(this);
      string fileName = saveFileDialog.FileName;
      if(!string.IsNullOrEmpty(fileName))
      {
        Cursor.Current = Cursors.WaitCursor;
        int result = monitorController.SaveToBuffer(fileName);
        Cursor.Current = Cursors.Default;
        if (result > 0)
        {
          BusNavigatorServiceProvider.GetService<IErrorMessageService>().ShowError(result, DialogFormat.File, fileName);
        }
      }
    }

    /// <summary>
    /// Sets the tree's scroll mode directly and changes only the caption; any item other than the
    /// two listed throws.
    /// </summary>
    private void toolStripDropDownButton1_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      toolStripDropDownButton1.Text = e.ClickedItem.Text;

      if (e.ClickedItem == headScrollingToolStripMenuItem)
      {
        treeView.ScrollModeFlag = VirtualTreeListView.ScrollMode.Head;
      }
      else if (e.ClickedItem == tailScrollingToolStripMenuItem)
      {
        treeView.ScrollModeFlag = VirtualTreeListView.ScrollMode.Tail;
      }
      else
      {
        throw new NotImplementedException();
      }
    }

    #region View Settings Changed

    public event EventHandler ViewSettingsChanged;

    /// <summary>
    /// Raises ViewSettingsChanged to any subscribers, with the null-safe local copy.
    /// </summary>
    public void OnViewSettingsChanged(EventArgs e)
    {
      var handler = ViewSettingsChanged;
      if (handler != null) handler(this, e);
    }
    #endregion
  }
}
