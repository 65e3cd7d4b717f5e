/*
 * Holds a monitor view's persisted settings: format version, view and sub-view mode, scroll
 * behaviour and configured columns, with one default per bus. The CAN and LIN defaults are equal,
 * while the FlexRay default differs only in starting in the FrameSignals sub-view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService;
using static torneTec.BusNavigator.BusNavigatorVirtualTreeListView.VirtualTreeListView;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.MonitoringControl.Decoder;

namespace torneTec.BusNavigator.MonitoringControl
{
    #region ColumnSettings Class

    public class ViewSettings
    {
        /// <summary>
        /// Each default is a single shared instance, so a caller that changes one should Clone it
        /// first, or the change reaches every later reader.
        /// </summary>
        public static readonly ViewSettings CANIntitialDefaultConfiguration
            = new ViewSettings ()
            {
                Version = 1,
                ViewMode = KernelViewMode.FreeView,

                SubViewMode = null,
                ScrollMode = ScrollMode.Tail,
                ConfiguredColumns = Enumerable.Empty<ExternalColumnSettings> ()
            };

        public static readonly ViewSettings LINIntitialDefaultConfiguration
            = new ViewSettings ()
            {
                Version = 1,
                ViewMode = KernelViewMode.FreeView,

                SubViewMode = null,
                ScrollMode = ScrollMode.Tail,
                ConfiguredColumns = Enumerable.Empty<ExternalColumnSettings> ()
            };

        public static readonly ViewSettings FLXIntitialDefaultConfiguration
            = new ViewSettings ()
            {
                Version = 1,
                ViewMode = KernelViewMode.FreeView,
                // default sub-view mode for FLX is the FrameSignals sub mode
                SubViewMode = KernelSubViewMode.FrameSignals,
                ScrollMode = ScrollMode.Tail,
                ConfiguredColumns = Enumerable.Empty<ExternalColumnSettings> ()
            };

        public int Version { get; set; }
        public IEnumerable<ExternalColumnSettings> ConfiguredColumns { get; set; }
        public KernelViewMode ViewMode { get; set; }
        /// <summary>
        /// Null means no sub-view, as in the CAN and LIN defaults.
        /// </summary>
        public KernelSubViewMode? SubViewMode { get; set; }
        public ScrollMode ScrollMode { get; set; }

        /// <summary>
        /// Shallow copy: the value properties are copied, but ConfiguredColumns still refers to the
        /// same sequence object.
        /// </summary>
        public ViewSettings Clone ()
        {
            return (ViewSettings) this.MemberwiseClone ();
        }

        // a wrapper class to provide the window handle of a .net window
        private class Win32Window : System.Windows.Forms.IWin32Window
        {
            /// <summary>
            /// The handle given at construction, returned unchanged by Handle; the wrapper neither
            /// opens nor releases the window.
            /// </summary>
            private readonly IntPtr ptr;

            public Win32Window (IntPtr ptr)
            {
                this.ptr = ptr;
            }

            public IntPtr Handle
            {
                get
                {
                    return ptr;
                }
            }
        }
    }
    #endregion
}
