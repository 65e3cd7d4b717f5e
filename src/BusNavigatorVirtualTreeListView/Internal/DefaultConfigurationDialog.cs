/*
 * Shows one tab per supplied bus type, each holding a BusSpecificDefaultConfiguration2 editor
 * bound to that bus type's ViewSettings, and sizes the window around the largest editor. The
 * constructor walks the input once, adding a tab page, an optional header image and an editor for
 * each entry. It then sizes the tab control, the button panel and the flow panel from the largest
 * editor size. The editors work on the caller's ViewSettings objects, whose SubViewMode is
 * overwritten here before each editor is built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using torneTec.BusNavigator.BusMonitoringControl.DataProviders;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.MonitoringControl;
using torneTec.BusNavigator.MonitoringControl.Control;
using torneTec.BusNavigator.MonitoringControl.Properties;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Internal
{
    public class DefaultConfigurationDialog : Form
    {
        /// <summary>
        /// Builds the dialog with only the designer controls and no bus tabs.
        /// </summary>
        public DefaultConfigurationDialog()
        {
            InitializeComponent();
        }

        public DefaultConfigurationDialog(IEnumerable<Tuple<BusType, ViewSettings>> busTypes)
        {
            InitializeComponent();

            // Images are added only for CAN, LIN and FlexRay, while every bus type gets a tab; a
            // tab of another bus type shows no image.
            ImageList tabImages = new ImageList();
            // White pixels in the bus symbols are drawn transparent on the tab headers.
            tabImages.TransparentColor = Color.White;
            Size largestContentSize = Size.Empty;
            int largestImageHeight = 0;
            foreach (var busType in busTypes)
            {
                // The image count taken before this entry is checked shows below whether an image
                // was added; e.g. with two images already present, a FlexRay entry adds one and
                // its tab gets index 2.
                int imageCount = tabImages.Images.Count;
                //Check image and text for the tabpage
                if (busType.Item1 == BusType.CAN)
                    tabImages.Images.Add(Resources.canSymbol);
                else if (busType.Item1 == BusType.D2XX)
                    tabImages.Images.Add(Resources.linSymbol);
                else if (busType.Item1 == BusType.FlexRay)
                    tabImages.Images.Add(Resources.flxSymbol);

                string tabPageText = busType.Item1.ToString();
                // TabPages.Add appends, so the new page is always the last one, which the next
                // line picks up.
                tabControl1.TabPages.Add(tabPageText);

                //Select tabpage
                TabPage currentTabPage = tabControl1.TabPages[tabControl1.TabPages.Count - 1];

                // The index of the image just added, or -1 (no image) if this bus type added none.
                int imageIndex = tabImages.Images.Count > imageCount ? imageCount : -1;
                currentTabPage.ImageIndex = imageIndex;

                //Create the user control for each tabpage
                if (busType.Item1 == BusType.FlexRay)
                    busType.Item2.SubViewMode = KernelSubViewMode.FrameSignals;
                else
                    busType.Item2.SubViewMode = null;

                // The SubViewMode set just above is written into the caller's ViewSettings object,
                // because assigning to a property of Item2 only compiles when ViewSettings is a
                // reference type; the editor and the column source then see that value.
                var viewSettings = busType.Item2;
                // The column source reads the settings through a delegate over this local, which
                // is fresh on each iteration, so each tab's source follows its own bus type's
                // settings.
                var busConfigurator = new BusSpecificDefaultConfiguration2(viewSettings, new ColumnSource(busType.Item1, () => viewSettings));
                currentTabPage.Controls.Add(busConfigurator);

                //calculate the size of the largest tabcontent
                Size contentSize = busConfigurator.ClientSize;
                // Each page takes its editor's client size, and the maximum over all pages, kept
                // below, decides the tab control size.
                currentTabPage.Size = contentSize;

                if (imageIndex >= 0)
                    largestImageHeight = Math.Max(largestImageHeight, tabImages.Images[imageIndex].Height);
                largestContentSize = new Size(Math.Max(largestContentSize.Width, contentSize.Width), Math.Max(largestContentSize.Height, contentSize.Height));
            }

            tabControl1.ImageList = tabImages;

            //size adjusting
            tabControl1.CreateGraphics().Dispose();
            tabControl1.ItemSize = new Size(tabControl1.ItemSize.Width, tabControl1.ItemSize.Height);

            // Width is the widest editor plus 6, and height is the tallest editor plus the tab
            // header height plus 6; e.g. editors of 570x290 with a header height of 20 give
            // 576x316.
            tabControl1.Size = new Size(largestContentSize.Width + 6, largestContentSize.Height + tabControl1.ItemSize.Height + 6);
            panel3.Width = tabControl1.Size.Width;
            // The flow panel stacks the tab control above the button panel, so its height is the
            // sum of the two heights.
            flowLayoutPanel1.Size = new Size(tabControl1.Size.Width, tabControl1.Size.Height + panel3.Height);
        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so the null check keeps this from
            // failing; the child controls are disposed by base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.panel3 = new System.Windows.Forms.Panel();
            this.button4 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.tabControl1);
            this.flowLayoutPanel1.Controls.Add(this.panel3);
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(577, 385);
            this.flowLayoutPanel1.TabIndex = 0;
            this.flowLayoutPanel1.WrapContents = false;
            // 
            // tabControl1
            // 
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.Padding = new System.Drawing.Point(0, 0);
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(577, 296);
            this.tabControl1.TabIndex = 0;
            // 
            // panel3
            // 
            this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.panel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel3.Controls.Add(this.button4);
            this.panel3.Controls.Add(this.button3);
            this.panel3.Location = new System.Drawing.Point(3, 299);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(574, 31);
            this.panel3.TabIndex = 2;
            // 
            // button4
            // 
            this.button4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button4.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button4.Location = new System.Drawing.Point(441, 3);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(49, 23);
            this.button4.TabIndex = 1;
            this.button4.Text = "Ok";
            this.button4.UseVisualStyleBackColor = true;
            // 
            // button3
            // 
            this.button3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button3.Location = new System.Drawing.Point(496, 3);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 2;
            this.button3.Text = "Cancel";
            this.button3.UseVisualStyleBackColor = true;
            // 
            // DefaultConfigurationDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(614, 385);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "DefaultConfigurationDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Configuration of Default Columns";
            this.flowLayoutPanel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private FlowLayoutPanel flowLayoutPanel1;
        private TabControl tabControl1;
        private Panel panel3;
        /// <summary>
        /// Ok and Cancel carry DialogResult values, so clicking either one closes a dialog shown
        /// with ShowDialog and returns that result.
        /// </summary>
        private Button button4;
        private Button button3;
    }
}
