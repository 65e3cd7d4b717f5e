namespace torneTec.BusNavigator.MonitoringControl.Control
{
  partial class BusMonitoringControl
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && monitorController != null)
      {
        Dispose();
        return;
      }
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BusMonitoringControl));
      this.itemImageList = new System.Windows.Forms.ImageList(this.components);
      this.toolStrip1 = new System.Windows.Forms.ToolStrip();
      this.playButton = new System.Windows.Forms.ToolStripButton();
      this.pauseButton = new System.Windows.Forms.ToolStripButton();
      this.stopButton = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.viewModeButton = new System.Windows.Forms.ToolStripDropDownButton();
      this.latestViewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.freeViewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.hierchByIdViewItem = new System.Windows.Forms.ToolStripMenuItem();
      this.subViewModeButton = new System.Windows.Forms.ToolStripDropDownButton();
      this.frameSignalsButton = new System.Windows.Forms.ToolStripMenuItem();
      this.framePDUsSignalsButton = new System.Windows.Forms.ToolStripMenuItem();
      this.pduSignalsButton = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.loadFromFileButton = new System.Windows.Forms.ToolStripButton();
      this.saveToFileButton = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
      this.headScrollingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.tailScrollingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.statusStrip1 = new System.Windows.Forms.StatusStrip();
      this.toolStripStatusLabel7 = new System.Windows.Forms.ToolStripStatusLabel();
      this.monitoringTimeLabel = new System.Windows.Forms.ToolStripStatusLabel();
      this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
      this.toolStripStatusLabel4 = new System.Windows.Forms.ToolStripStatusLabel();
      this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
      this.toolStripStatusLabel5 = new System.Windows.Forms.ToolStripStatusLabel();
      this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
      this.toolStripStatusLabel6 = new System.Windows.Forms.ToolStripStatusLabel();
      this.busIcon = new System.Windows.Forms.ToolStripStatusLabel();
      this.treeView = new torneTec.BusNavigator.BusNavigatorVirtualTreeListView.VirtualTreeListView();
      this.toolStrip1.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.statusStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // itemImageList
      // 
      this.itemImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
      this.itemImageList.ImageSize = new System.Drawing.Size(16, 16);
      this.itemImageList.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // toolStrip1
      // 
      this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.playButton,
            this.pauseButton,
            this.stopButton,
            this.toolStripSeparator1,
            this.viewModeButton,
            this.subViewModeButton,
            this.toolStripSeparator2,
            this.loadFromFileButton,
            this.saveToFileButton,
            this.toolStripSeparator3,
            this.toolStripDropDownButton1});
      this.toolStrip1.Location = new System.Drawing.Point(0, 0);
      this.toolStrip1.Name = "toolStrip1";
      this.toolStrip1.Padding = new System.Windows.Forms.Padding(0);
      this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
      this.toolStrip1.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.toolStrip1.Size = new System.Drawing.Size(977, 27);
      this.toolStrip1.TabIndex = 1;
      this.toolStrip1.Text = "toolStrip1";
      // 
      // playButton
      // 
      this.playButton.AutoToolTip = false;
      this.playButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.playButton.Image = global::torneTec.BusNavigator.MonitoringControl.Properties.Resources.StartMonitoring;
      this.playButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.playButton.Name = "playButton";
      this.playButton.Padding = new System.Windows.Forms.Padding(2);
      this.playButton.Size = new System.Drawing.Size(24, 24);
      this.playButton.Text = "Play";
      this.playButton.TextDirection = System.Windows.Forms.ToolStripTextDirection.Horizontal;
      this.playButton.ToolTipText = "Start Monitoring";
      this.playButton.Click += new System.EventHandler(this.StartMonitor);
      // 
      // pauseButton
      // 
      this.pauseButton.AutoSize = false;
      this.pauseButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.pauseButton.Enabled = false;
      this.pauseButton.Image = global::torneTec.BusNavigator.MonitoringControl.Properties.Resources.PauseMonitoring;
      this.pauseButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.pauseButton.Name = "pauseButton";
      this.pauseButton.Padding = new System.Windows.Forms.Padding(2);
      this.pauseButton.Size = new System.Drawing.Size(24, 24);
      this.pauseButton.Text = "Freeze";
      this.pauseButton.ToolTipText = "Freeze Monitoring";
      this.pauseButton.Click += new System.EventHandler(this.pauseButton_Click);
      // 
      // stopButton
      // 
      this.stopButton.AutoToolTip = false;
      this.stopButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.stopButton.Enabled = false;
      this.stopButton.Image = global::torneTec.BusNavigator.MonitoringControl.Properties.Resources.StopMonitoring;
      this.stopButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.stopButton.Name = "stopButton";
      this.stopButton.Padding = new System.Windows.Forms.Padding(2);
      this.stopButton.Size = new System.Drawing.Size(24, 24);
      this.stopButton.Text = "Stop";
      this.stopButton.ToolTipText = "Stop Monitoring";
      this.stopButton.Click += new System.EventHandler(this.StopMonitor);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(6, 27);
      // 
      // viewModeButton
      // 
      this.viewModeButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.latestViewMenuItem,
            this.freeViewMenuItem,
            this.hierchByIdViewItem});
      this.viewModeButton.Image = global::torneTec.BusNavigator.MonitoringControl.Properties.Resources._041085_16;
      this.viewModeButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.viewModeButton.Name = "viewModeButton";
      this.viewModeButton.Padding = new System.Windows.Forms.Padding(2);
      this.viewModeButton.Size = new System.Drawing.Size(115, 24);
      this.viewModeButton.Text = "<View Mode>";
      this.viewModeButton.ToolTipText = "Toggle View Mode";
      this.viewModeButton.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.viewModeButton_DropDownItemClicked);
      // 
      // latestViewMenuItem
      // 
      this.latestViewMenuItem.Image = global::torneTec.BusNavigator.MonitoringControl.Properties.Resources.LatestView;
      this.latestViewMenuItem.ImageTransparentColor = System.Drawing.Color.White;
      this.latestViewMenuItem.Name = "latestViewMenuItem";
      this.latestViewMenuItem.Size = new System.Drawing.Size(195, 22);
      this.latestViewMenuItem.Text = "Static View";
      // 
      // freeViewMenuItem
      // 
      this.freeViewMenuItem.Image = global::torneTec.BusNavigator.MonitoringControl.Properties.Resources.ContinuousView;
      this.freeViewMenuItem.ImageTransparentColor = System.Drawing.Color.White;
      this.freeViewMenuItem.Name = "freeViewMenuItem";
      this.freeViewMenuItem.Size = new System.Drawing.Size(195, 22);
      this.freeViewMenuItem.Text = "Continuous View";
      // 
      // hierchByIdViewItem
      // 
      this.hierchByIdViewItem.BackColor = System.Drawing.SystemColors.Control;
      this.hierchByIdViewItem.Image = global::torneTec.BusNavigator.MonitoringControl.Properties.Resources.ById;
      this.hierchByIdViewItem.ImageTransparentColor = System.Drawing.Color.White;
      this.hierchByIdViewItem.Name = "hierchByIdViewItem";
      this.hierchByIdViewItem.Size = new System.Drawing.Size(195, 22);
      this.hierchByIdViewItem.Text = "Hierarchical View By ID";
      // 
      // subViewModeButton
      // 
      this.subViewModeButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.frameSignalsButton,
            this.framePDUsSignalsButton,
            this.pduSignalsButton});
      this.subViewModeButton.Image = global::torneTec.BusNavigator.MonitoringControl.Properties.Resources.Views;
      this.subViewModeButton.ImageTransparentColor = System.Drawing.Color.White;
      this.subViewModeButton.Name = "subViewModeButton";
      this.subViewModeButton.Padding = new System.Windows.Forms.Padding(2);
      this.subViewModeButton.Size = new System.Drawing.Size(135, 24);
      this.subViewModeButton.Text = "<SubView Mode>";
      this.subViewModeButton.ToolTipText = "Toggle Subview Mode";
      this.subViewModeButton.Visible = false;
      this.subViewModeButton.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.subViewModeButton_DropDownItemClicked);
      // 
      // frameSignalsButton
      // 
      this.frameSignalsButton.Name = "frameSignalsButton";
      this.frameSignalsButton.Size = new System.Drawing.Size(194, 22);
      this.frameSignalsButton.Text = "Frame - Signals";
      // 
      // framePDUsSignalsButton
      // 
      this.framePDUsSignalsButton.Name = "framePDUsSignalsButton";
      this.framePDUsSignalsButton.Size = new System.Drawing.Size(194, 22);
      this.framePDUsSignalsButton.Text = "Frame - PDUs - Signals";
      // 
      // pduSignalsButton
      // 
      this.pduSignalsButton.Name = "pduSignalsButton";
      this.pduSignalsButton.Size = new System.Drawing.Size(194, 22);
      this.pduSignalsButton.Text = "PDU - Signals";
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new System.Drawing.Size(6, 27);
      // 
      // loadFromFileButton
      // 
      this.loadFromFileButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.loadFromFileButton.Enabled = false;
      this.loadFromFileButton.Image = global::torneTec.BusNavigator.MonitoringControl.Properties.Resources._010057;
      this.loadFromFileButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.loadFromFileButton.Name = "loadFromFileButton";
      this.loadFromFileButton.Padding = new System.Windows.Forms.Padding(2);
      this.loadFromFileButton.Size = new System.Drawing.Size(24, 24);
      this.loadFromFileButton.Text = "Load...";
      this.loadFromFileButton.ToolTipText = "Load from File";
      this.loadFromFileButton.Click += new System.EventHandler(this.loadFromFileButton_Click);
      // 
      // saveToFileButton
      // 
      this.saveToFileButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.saveToFileButton.Enabled = false;
      this.saveToFileButton.Image = global::torneTec.BusNavigator.MonitoringControl.Properties.Resources._021313;
      this.saveToFileButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.saveToFileButton.Name = "saveToFileButton";
      this.saveToFileButton.Size = new System.Drawing.Size(23, 24);
      this.saveToFileButton.Text = "toolStripButton2";
      this.saveToFileButton.ToolTipText = "Save to File";
      this.saveToFileButton.Click += new System.EventHandler(this.saveToFileButton_Click);
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      this.toolStripSeparator3.Size = new System.Drawing.Size(6, 27);
      // 
      // toolStripDropDownButton1
      // 
      this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.headScrollingToolStripMenuItem,
            this.tailScrollingToolStripMenuItem});
      this.toolStripDropDownButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton1.Image")));
      this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
      this.toolStripDropDownButton1.Size = new System.Drawing.Size(98, 24);
      this.toolStripDropDownButton1.Text = "Grow Mode";
      this.toolStripDropDownButton1.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripDropDownButton1_DropDownItemClicked);
      // 
      // headScrollingToolStripMenuItem
      // 
      this.headScrollingToolStripMenuItem.Name = "headScrollingToolStripMenuItem";
      this.headScrollingToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
      this.headScrollingToolStripMenuItem.Text = "Head Scrolling";
      // 
      // tailScrollingToolStripMenuItem
      // 
      this.tailScrollingToolStripMenuItem.Name = "tailScrollingToolStripMenuItem";
      this.tailScrollingToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
      this.tailScrollingToolStripMenuItem.Text = "Tail Scrolling";
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.ColumnCount = 1;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.tableLayoutPanel1.Controls.Add(this.statusStrip1, 0, 0);
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 430);
      this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 1;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.Size = new System.Drawing.Size(977, 20);
      this.tableLayoutPanel1.TabIndex = 2;
      // 
      // statusStrip1
      // 
      this.statusStrip1.AllowMerge = false;
      this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel7,
            this.monitoringTimeLabel,
            this.toolStripStatusLabel1,
            this.toolStripStatusLabel4,
            this.toolStripStatusLabel2,
            this.toolStripStatusLabel5,
            this.toolStripProgressBar1,
            this.toolStripStatusLabel6,
            this.busIcon});
      this.statusStrip1.Location = new System.Drawing.Point(0, 0);
      this.statusStrip1.Name = "statusStrip1";
      this.statusStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
      this.statusStrip1.ShowItemToolTips = true;
      this.statusStrip1.Size = new System.Drawing.Size(977, 20);
      this.statusStrip1.SizingGrip = false;
      this.statusStrip1.TabIndex = 0;
      this.statusStrip1.Text = "statusStrip1";
      // 
      // toolStripStatusLabel7
      // 
      this.toolStripStatusLabel7.Name = "toolStripStatusLabel7";
      this.toolStripStatusLabel7.Size = new System.Drawing.Size(469, 15);
      this.toolStripStatusLabel7.Spring = true;
      // 
      // monitoringTimeLabel
      // 
      this.monitoringTimeLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
      this.monitoringTimeLabel.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenInner;
      this.monitoringTimeLabel.Name = "monitoringTimeLabel";
      this.monitoringTimeLabel.Size = new System.Drawing.Size(26, 15);
      this.monitoringTimeLabel.Text = "---";
      this.monitoringTimeLabel.ToolTipText = "Monitoring Time";
      // 
      // toolStripStatusLabel1
      // 
      this.toolStripStatusLabel1.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
      this.toolStripStatusLabel1.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenInner;
      this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
      this.toolStripStatusLabel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.toolStripStatusLabel1.Size = new System.Drawing.Size(55, 15);
      this.toolStripStatusLabel1.Text = "Stopped";
      this.toolStripStatusLabel1.ToolTipText = "Current State";
      // 
      // toolStripStatusLabel4
      // 
      this.toolStripStatusLabel4.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
      this.toolStripStatusLabel4.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenInner;
      this.toolStripStatusLabel4.Name = "toolStripStatusLabel4";
      this.toolStripStatusLabel4.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.toolStripStatusLabel4.Size = new System.Drawing.Size(68, 15);
      this.toolStripStatusLabel4.Text = "1 Frames/s";
      this.toolStripStatusLabel4.ToolTipText = "Frames per Second";
      // 
      // toolStripStatusLabel2
      // 
      this.toolStripStatusLabel2.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
      this.toolStripStatusLabel2.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenInner;
      this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
      this.toolStripStatusLabel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.toolStripStatusLabel2.Size = new System.Drawing.Size(103, 15);
      this.toolStripStatusLabel2.Text = "0 Aquired Frames";
      this.toolStripStatusLabel2.ToolTipText = "Number of Monitored Frames";
      // 
      // toolStripStatusLabel5
      // 
      this.toolStripStatusLabel5.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
      this.toolStripStatusLabel5.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenInner;
      this.toolStripStatusLabel5.Name = "toolStripStatusLabel5";
      this.toolStripStatusLabel5.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.toolStripStatusLabel5.Size = new System.Drawing.Size(81, 15);
      this.toolStripStatusLabel5.Text = "<buffer size>";
      this.toolStripStatusLabel5.ToolTipText = "Buffer Size";
      // 
      // toolStripProgressBar1
      // 
      this.toolStripProgressBar1.Margin = new System.Windows.Forms.Padding(0, 3, 0, 2);
      this.toolStripProgressBar1.Name = "toolStripProgressBar1";
      this.toolStripProgressBar1.Size = new System.Drawing.Size(100, 15);
      this.toolStripProgressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
      this.toolStripProgressBar1.ToolTipText = "Buffer Fill Status";
      this.toolStripProgressBar1.Value = 50;
      // 
      // toolStripStatusLabel6
      // 
      this.toolStripStatusLabel6.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
      this.toolStripStatusLabel6.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenInner;
      this.toolStripStatusLabel6.Name = "toolStripStatusLabel6";
      this.toolStripStatusLabel6.Size = new System.Drawing.Size(44, 15);
      this.toolStripStatusLabel6.Text = "Heavy";
      this.toolStripStatusLabel6.ToolTipText = "Utilization";
      // 
      // busIcon
      // 
      this.busIcon.AutoSize = false;
      this.busIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      this.busIcon.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
      this.busIcon.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenInner;
      this.busIcon.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.busIcon.Name = "busIcon";
      this.busIcon.Size = new System.Drawing.Size(16, 15);
      this.busIcon.Text = "toolStripStatusLabel3";
      this.busIcon.ToolTipText = "Bus Type";
      // 
      // treeView
      // 
      this.treeView.AllowSorting = true;
      this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.treeView.ImageProvider = null;
      this.treeView.Location = new System.Drawing.Point(0, 27);
      this.treeView.MinimumSize = new System.Drawing.Size(150, 150);
      this.treeView.Name = "treeView";
      this.treeView.ScrollModeFlag = torneTec.BusNavigator.BusNavigatorVirtualTreeListView.VirtualTreeListView.ScrollMode.Tail;
      this.treeView.Size = new System.Drawing.Size(977, 403);
      this.treeView.TabIndex = 0;
      this.treeView.Text = "virtualTreeListView1";
      // 
      // BusMonitoringControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.treeView);
      this.Controls.Add(this.toolStrip1);
      this.Controls.Add(this.tableLayoutPanel1);
      this.Name = "BusMonitoringControl";
      this.Size = new System.Drawing.Size(977, 450);
      this.toolStrip1.ResumeLayout(false);
      this.toolStrip1.PerformLayout();
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.statusStrip1.ResumeLayout(false);
      this.statusStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private torneTec.BusNavigator.BusNavigatorVirtualTreeListView.VirtualTreeListView treeView;
    private System.Windows.Forms.ImageList itemImageList;
    private System.Windows.Forms.ToolStrip toolStrip1;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripButton playButton;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripButton stopButton;
    private System.Windows.Forms.StatusStrip statusStrip1;
    private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
    private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
    private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel4;
    private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
    private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel6;
    private System.Windows.Forms.ToolStripButton pauseButton;
    private System.Windows.Forms.ToolStripButton loadFromFileButton;
    private System.Windows.Forms.ToolStripButton saveToFileButton;
    private System.Windows.Forms.ToolStripDropDownButton viewModeButton;
    private System.Windows.Forms.ToolStripMenuItem latestViewMenuItem;
    private System.Windows.Forms.ToolStripMenuItem freeViewMenuItem;
    private System.Windows.Forms.ToolStripMenuItem hierchByIdViewItem;
    private System.Windows.Forms.ToolStripDropDownButton subViewModeButton;
    private System.Windows.Forms.ToolStripMenuItem frameSignalsButton;
    private System.Windows.Forms.ToolStripMenuItem framePDUsSignalsButton;
    private System.Windows.Forms.ToolStripMenuItem pduSignalsButton;
    private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel5;
    private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel7;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
    private System.Windows.Forms.ToolStripMenuItem headScrollingToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem tailScrollingToolStripMenuItem;
    private System.Windows.Forms.ToolStripStatusLabel busIcon;
    private System.Windows.Forms.ToolStripStatusLabel monitoringTimeLabel;
  }
}
