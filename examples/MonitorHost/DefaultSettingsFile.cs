/*
 * Keeps one bus's default view settings in memory and mirrors them to an XML file. The constructor
 * loads the file if it exists and otherwise uses the given initial defaults, writing nothing.
 * SetDefaultSettings replaces the value and rewrites the file. Read and Write convert between
 * ViewSettings and Layout, whose columns are a List so XmlSerializer can handle them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using torneTec.BusNavigator.MonitoringControl;
using ScrollMode = torneTec.BusNavigator.BusNavigatorVirtualTreeListView.VirtualTreeListView.ScrollMode;

namespace torneTec.BusNavigator.MonitorHost
{
    /// <summary>
    /// The default view settings of one bus, kept in an XML file; without the file the control's own
    /// initial defaults (no columns) are used.
    /// </summary>
    public class DefaultSettingsFile : IDefaultSettings
    {
        private readonly string path;
        private ViewSettings defaultSettings;

        public DefaultSettingsFile(string path, ViewSettings initialDefaults)
        {
            this.path = path;
            // An existing file wins over initialDefaults. Those are kept as given until
            // SetDefaultSettings stores something else.
            defaultSettings = File.Exists(path) ? Read(path) : initialDefaults;
        }

        public ViewSettings DefaultSettings
        {
            get { return defaultSettings; }
        }

        public void SetDefaultSettings(ViewSettings defaultSettings)
        {
            this.defaultSettings = defaultSettings;
            // The in-memory value is replaced before the write, so if Write throws,
            // DefaultSettings already differs from the file.
            Write(path, defaultSettings);
        }

        public static ViewSettings Read(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                // Read and Write both go through Layout, so the XML root is named ViewSettings and
                // each column is a Column element.
                var layout = (Layout)new XmlSerializer(typeof(Layout)).Deserialize(stream);
                return new ViewSettings
                {
                    Version = layout.Version,
                    ViewMode = layout.ViewMode,
                    SubViewMode = layout.SubViewMode,
                    ScrollMode = layout.ScrollMode,
                    ConfiguredColumns = layout.Columns
                };
            }
        }

        public static void Write(string path, ViewSettings settings)
        {
            // ToList turns the column sequence into the List that Layout serializes.
            var layout = new Layout
            {
                Version = settings.Version,
                ViewMode = settings.ViewMode,
                SubViewMode = settings.SubViewMode,
                ScrollMode = settings.ScrollMode,
                Columns = settings.ConfiguredColumns.ToList()
            };
            // File.Create truncates an existing file, so an earlier layout is fully replaced.
            using (var stream = File.Create(path))
            {
                new XmlSerializer(typeof(Layout)).Serialize(stream, layout);
            }
        }

        /// <summary>
        /// ViewSettings as XmlSerializer writes it (ViewSettings itself does not serialize: its columns
        /// are an IEnumerable).
        /// </summary>
        [XmlRoot("ViewSettings")]
        public class Layout
        {
            public int Version { get; set; }
            public KernelViewMode ViewMode { get; set; }
            public KernelSubViewMode? SubViewMode { get; set; }
            public ScrollMode ScrollMode { get; set; }
            /// <summary>
            /// Names each list entry Column instead of the type name.
            /// </summary>
            [XmlArrayItem("Column")]
            public List<ExternalColumnSettings> Columns { get; set; }
        }
    }
}
