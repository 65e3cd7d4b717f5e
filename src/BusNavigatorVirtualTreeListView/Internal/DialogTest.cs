/*
 * Shows a two-list dialog for choosing and ordering items: the left list holds available items,
 * the right list the chosen ones, and ConfiguredIDs reads the right list top to bottom. Items move
 * between the lists with the arrow buttons through Transfer, or by dragging, which MyListBox
 * handles itself. The Default button refills both lists from the defaults passed to the
 * constructor, and Ok or Cancel sets DialogResult and closes the form.
 */
using System.Windows.Forms;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Internal;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Internal
{
    public class DialogTest
    {
        [System.STAThread()]
        public static void Main()
        {
        }
    }

    /// <summary>
    /// Dialog can be used to specify settings to configure the control.
    /// </summary>
    public class ConfigureColumnsDialog : Form
    {
        /// <summary>
        /// Equals uses reference equality, so two items with the same id and text are still
        /// distinct, and the Remove calls in Transfer and MyListBox take out that exact instance;
        /// this is what lets a reorder drop insert copies and then remove the originals.
        /// </summary>
        public class Item
        {
            /// <summary>
            /// Drag-and-drop data format names passed to MyListBox.Setup: the first keys the
            /// dragged item list, the second the id of the list box the drag came from.
            /// </summary>
            public const string ItemFormat = "imyitemformat";
            public const string IDFormat = "imyidformat";

            public string DisplayString;
            public int id;

            /// <summary>
            /// Copy constructor; MyListBox inserts copies on drop, so when the source removes the
            /// dragged instances the new copies stay.
            /// </summary>
            public Item(Item i)
            {
                this.DisplayString = i.DisplayString;
                this.id = i.id;
            }

            public override bool Equals(object obj)
            {
                return ReferenceEquals(this, obj);
            }

            public Item(int id, string displayString)
            {
                this.id = id;
                this.DisplayString = displayString;
            }

            /// <summary>
            /// MyListBox paints each item with ToString, so this is the text shown in both lists.
            /// </summary>
            public override string ToString()
            {
                return this.DisplayString;
            }
        }

        private const bool SORTING_LEFT = true;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox groupBox2;
        private MyListBox listBox2;
        private System.Windows.Forms.GroupBox groupBox1;
        private MyListBox listBox1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button6;
        private System.Windows.Forms.Button button5;
        private readonly IEnumerable<Item> defaultLeft;
        private readonly IEnumerable<Item> defaultRight;

        /// <summary>
        /// Disposes all used resources.
        /// </summary>
        /// <param name="disposing">true to release unmanaged resources in addition to the managed ones, false to release managed resources only.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the components.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.button6 = new System.Windows.Forms.Button();
            this.button5 = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.button4 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.listBox2 = new torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Internal.MyListBox();
            this.listBox1 = new torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Internal.MyListBox();
            this.panel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.AutoSize = true;
            this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel1.Controls.Add(this.button6);
            this.panel1.Controls.Add(this.button5);
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(542, 336);
            this.panel1.TabIndex = 0;
            //
            // button6
            //
            this.button6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button6.Location = new System.Drawing.Point(249, 174);
            this.button6.Name = "button6";
            this.button6.Size = new System.Drawing.Size(50, 28);
            this.button6.TabIndex = 3;
            this.button6.Text = "<";
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += button6_Click;
            //
            // button5
            //
            this.button5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button5.Location = new System.Drawing.Point(249, 116);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(50, 28);
            this.button5.TabIndex = 2;
            this.button5.Text = ">";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += button5_Click;
            //
            // groupBox2
            //
            this.groupBox2.Controls.Add(this.listBox2);
            this.groupBox2.Location = new System.Drawing.Point(300, 9);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(5);
            this.groupBox2.Size = new System.Drawing.Size(239, 324);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Selected Items";
            //
            // groupBox1
            //
            this.groupBox1.Controls.Add(this.listBox1);
            this.groupBox1.Location = new System.Drawing.Point(9, 9);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(5);
            this.groupBox1.Size = new System.Drawing.Size(239, 324);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Available Items";
            //
            // flowLayoutPanel1
            //
            this.flowLayoutPanel1.Controls.Add(this.panel1);
            this.flowLayoutPanel1.Controls.Add(this.panel3);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(557, 383);
            this.flowLayoutPanel1.TabIndex = 0;
            //
            // panel3
            //
            this.panel3.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.panel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel3.Controls.Add(this.button4);
            this.panel3.Controls.Add(this.button3);
            this.panel3.Controls.Add(this.button2);
            this.panel3.Location = new System.Drawing.Point(3, 345);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(551, 31);
            this.panel3.TabIndex = 1;
            //
            // button4
            //
            this.button4.Location = new System.Drawing.Point(386, 3);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(75, 23);
            this.button4.TabIndex = 2;
            this.button4.Text = "Ok";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += button4_Click;
            //
            // button3
            //
            this.button3.Location = new System.Drawing.Point(467, 3);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 1;
            this.button3.Text = "Cancel";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += button3_Click;
            //
            // button2
            //
            this.button2.Location = new System.Drawing.Point(9, 3);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 0;
            this.button2.Text = "Default";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += button2_Click;
            //
            // listBox2
            //
            this.listBox2.AllowDrop = true;
            this.listBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox2.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listBox2.FormattingEnabled = true;
            this.listBox2.Location = new System.Drawing.Point(5, 18);
            this.listBox2.Name = "listBox2";
            this.listBox2.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBox2.Size = new System.Drawing.Size(229, 301);
            this.listBox2.TabIndex = 0;
            //
            // listBox1
            //
            this.listBox1.AllowDrop = true;
            this.listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(5, 18);
            this.listBox1.Name = "listBox1";
            this.listBox1.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBox1.Size = new System.Drawing.Size(229, 301);
            this.listBox1.TabIndex = 0;
            //
            // ConfigureColumnsDialog
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(557, 383);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "ConfigureColumnsDialog";
            this.ShowIcon = false;
            this.Text = "Customize Columns";
            this.panel1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public ConfigureColumnsDialog() : base()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Ids of the right list in display order; for example, a right list showing items with ids
        /// 7, 2 and 5 yields 7, 2, 5.
        /// </summary>
        public IEnumerable<int> ConfiguredIDs
        {
            get
            {
                IList<int> ids = new List<int>(this.listBox2.Items.Count);
                for (int i = 0; i < this.listBox2.Items.Count; ++i)
                {
                    ids.Add(((Item)this.listBox2.Items[i]).id);
                }
                return ids;
            }
        }

        /// <summary>
        /// The left lists are sorted by display string, while the right lists keep the caller's
        /// order. OrderBy is deferred, so the stored default left sequence is sorted again each
        /// time Default enumerates it.
        /// </summary>
        public ConfigureColumnsDialog(IEnumerable<Item> left, IEnumerable<Item> right, IEnumerable<Item> defaultLeft, IEnumerable<Item> defaultRight) : base()
        {
            left = left.OrderBy(i => i.DisplayString);
            defaultLeft = defaultLeft.OrderBy(i => i.DisplayString);

            this.defaultLeft = defaultLeft;
            this.defaultRight = defaultRight;
            this.InitializeComponent();
            this.listBox1.AllowDrop = true;
            this.listBox2.AllowDrop = true;

            foreach (var item in left)
            {
                this.listBox1.Items.Add(item);
            }

            foreach (var item in right)
            {
                this.listBox2.Items.Add(item);
            }

            // Both lists accept drops and allow dragging, but only the right list accepts drops
            // from itself. The ids 0 and 1 let each list tell its own drags from the other's.
            this.listBox1.Setup(Item.ItemFormat, true, true, false, 0, Item.IDFormat);
            this.listBox2.Setup(Item.ItemFormat, true, true, true, 1, Item.IDFormat);
        }

        private void button3_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void button4_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// The selections are cleared after refilling because the stored indices refer to the old
        /// contents.
        /// </summary>
        private void button2_Click(object sender, System.EventArgs e)
        {
            this.listBox1.Items.Clear();
            foreach (var item in this.defaultLeft)
            {
                this.listBox1.Items.Add(item);
            }
            this.listBox1.ClearSelection();
            this.listBox2.Items.Clear();
            foreach (var item in this.defaultRight)
            {
                this.listBox2.Items.Add(item);
            }
            this.listBox2.ClearSelection();
        }

        private void button5_Click(object sender, System.EventArgs e)
        {
            ConfigureColumnsDialog.Transfer(this.listBox1, this.listBox2);
        }

        /// <summary>
        /// Selected items are collected before any removal because each Remove shifts the indices
        /// after it. They are appended to the destination in the order they were selected:
        /// Ctrl-selecting index 3 and then index 1 appends item 3 before item 1. Both selections
        /// are then cleared because their indices no longer match the contents.
        /// </summary>
        private static void Transfer(MyListBox from, MyListBox to)
        {
            IList<Item> items = new List<Item>();
            for (int i = 0; i < from.mySelectedIndices.Count; ++i)
            {
                int j = from.mySelectedIndices[i];
                items.Add((Item)from.Items[j]);
            }

            foreach (var item in items)
            {
                from.Items.Remove(item);
                to.Items.Add(item);
            }
            from.ClearSelection();
            to.ClearSelection();
        }

        private void button6_Click(object sender, System.EventArgs e)
        {
            ConfigureColumnsDialog.Transfer(this.listBox2, this.listBox1);
        }
    }
}
