using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl;
using VirtualTreeListViewInterfaces;
using SortOrder = torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel.SortOrder;
using Item = torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Internal.ConfigureColumnsDialog.Item;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Internal
{
    /// <summary>
    /// One tab of the DefaultConfigurationDialog: the lists of the column dialog for the default columns of one
    /// bus. When the dialog closes with OK the chosen columns are written into the view settings in the form
    /// BusMonitoringControl.SerializationInfo uses (chosen ones first, then the others).
    /// </summary>
    public class BusSpecificDefaultConfiguration2 : UserControl
    {
        private readonly ViewSettings viewSettings;
        private readonly IColumnSource source;
        private readonly ConfigureColumnsDialog columnsDialog;

        public BusSpecificDefaultConfiguration2(ViewSettings viewSettings, IColumnSource source)
        {
            this.viewSettings = viewSettings;
            this.source = source;
            List<int> shown = source.DefaultProperties.ToList();
            List<Item> left = source.AvailableProperties.Where(id => !shown.Contains(id)).Select(id => new Item(id, source.GetDisplayStringForProperty(id))).ToList();
            List<Item> right = shown.Select(id => new Item(id, source.GetDisplayStringForProperty(id))).ToList();
            columnsDialog = new ConfigureColumnsDialog(left, right, left, right);
            // Only the panel with the two lists and the move buttons is taken over; the column dialog itself is
            // never shown, its Ok, Cancel and Default stay behind (the hosting dialog has its own).
            Control lists = columnsDialog.Controls.Find("panel1", true)[0];
            ClientSize = lists.Size;
            Controls.Add(lists);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (ParentForm != null)
                ParentForm.FormClosing += (s, a) => { if (((Form)s).DialogResult == DialogResult.OK) WriteColumns(); };
        }

        /// <summary>
        /// Width and sort order of a column the settings already hold are kept; a new column gets the width
        /// the column model gives new columns.
        /// </summary>
        private void WriteColumns()
        {
            List<ExternalColumnSettings> old = viewSettings.ConfiguredColumns.ToList();
            List<int> chosen = columnsDialog.ConfiguredIDs.ToList();
            viewSettings.ConfiguredColumns = chosen.Concat(source.AvailableProperties.Except(chosen)).Select(id =>
            {
                string name = Enum.GetName(typeof(Property), id);
                ExternalColumnSettings o = old.FirstOrDefault(a => a.ID == name);
                return new ExternalColumnSettings { ID = name, SortOrder = o != null ? o.SortOrder : SortOrder.None, Width = o != null ? o.Width : MonitoringConstants.DEFAULT_COLUMN_WIDTH, IsConfigured = chosen.Contains(id) };
            }).ToList();
        }
    }
}
