using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using torneTec.BusNavigator.BusConfigurationDocument;
using torneTec.BusNavigator.BusMonitoringControl.DataProviders;
using torneTec.BusNavigator.BusNavigatorCommonTypes;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Services;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Internal;
using torneTec.BusNavigator.Internal;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.MonitoringControl;
using torneTec.BusNavigator.Stubs.Device;
using torneTec.BusNavigator.Stubs.Services;
using ErrorEnum = torneTec.BusNavigator.Internal.LogFileCookie.LogFileCookieErrorEnum;

namespace torneTec.BusNavigator.MonitorHost
{
    /// <summary>
    /// The host's part: one window with a monitoring control fed by the bus device stand-in, which
    /// replays the frames of a traffic file while monitoring runs.
    /// </summary>
    internal static class Program
    {
        private const string Usage = "MonitorHost CAN|LIN|FLX <configuration.xml> <traffic file> [-size <frames>] [-noncyclic] [-j1939] [-load <log file> [<section>]] [-record <log file>] [-new]\n"
            + "MonitorHost -defaults-dialog [<samples folder>]";

        /// <summary>
        /// What the user sets is kept per bus in this folder: &lt;bus&gt;.defaults.xml (Set as Default...,
        /// -defaults-dialog) and &lt;bus&gt;.view.xml (the view of the last window, written when it closes).
        /// </summary>
        private static readonly string SettingsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MonitorHost");

        private const int DevicePeriodMilliseconds = 50;

        [STAThread]
        private static int Main(string[] args)
        {
            BusNavigatorServiceProvider.Register<IResourceService>(new PlaceholderResourceService());
            BusNavigatorServiceProvider.Register<IErrorMessageService>(new ErrorMessageService());
            if (args.Length > 0 && args[0] == "-defaults-dialog")
                return ShowDefaultsDialog(args.Length > 1 ? args[1] : "samples");

            var c = new ViewConfiguration { BufferSize = 10000, IsCyclic = true };
            LogFileBusType fileBusType;
            ViewSettings initialDefaults;
            switch (args.Length < 3 ? null : args[0].ToUpperInvariant())
            {
                case "CAN":
                    c.BusType = BusType.CAN;
                    fileBusType = LogFileBusType.CAN;
                    initialDefaults = ViewSettings.CANIntitialDefaultConfiguration;
                    break;
                case "LIN":
                    c.BusType = BusType.D2XX;
                    fileBusType = LogFileBusType.LIN;
                    initialDefaults = ViewSettings.LINIntitialDefaultConfiguration;
                    break;
                case "FLX":
                    c.BusType = BusType.FlexRay;
                    fileBusType = LogFileBusType.FLX;
                    initialDefaults = ViewSettings.FLXIntitialDefaultConfiguration;
                    break;
                default:
                    Console.Error.WriteLine(Usage);
                    return 1;
            }

            string loadFile = null;
            string recordFile = null;
            bool newWindow = false;
            int loadSection = -1;
            for (int i = 3; i < args.Length; i++)
            {
                if (args[i] == "-size" && i + 1 < args.Length)
                    c.BufferSize = int.Parse(args[++i], CultureInfo.InvariantCulture);
                else if (args[i] == "-new")
                    newWindow = true;
                else if (args[i] == "-noncyclic")
                    c.IsCyclic = false;
                else if (args[i] == "-j1939")
                    c.J1939Decoding = true;
                else if (args[i] == "-record" && i + 1 < args.Length)
                    recordFile = args[++i];
                else if (args[i] == "-load" && i + 1 < args.Length)
                {
                    loadFile = args[++i];
                    if (i + 1 < args.Length && int.TryParse(args[i + 1], NumberStyles.Integer, CultureInfo.InvariantCulture, out loadSection))
                        i++;
                }
                else
                {
                    Console.Error.WriteLine(Usage);
                    return 1;
                }
            }

            c.ParentNode = BusConfiguration.Load(args[1]);
            string bus = args[0].ToUpperInvariant();
            var defaultSettings = Defaults(bus, Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[1])), "defaults.xml"), initialDefaults);
            string viewFile = Path.Combine(SettingsFolder, bus + ".view.xml");

            var cookie = LogFileHelper.CreateReadCookie(args[2]);
            var datagrams = LogFileHelper.LineIterator(cookie, 0, double.MinValue)
                .Where(l => !l.ContainsEventData).Select(l => l.AsDatagram()).ToList();
            var error = cookie.State == LogFileCookie.LogFileCookieStateEnum.lfcsError ? cookie.LastError
                : cookie.BusType != fileBusType ? ErrorEnum.INCONSISTENT_DATA : ErrorEnum.NO_ERROR;
            if (error != ErrorEnum.NO_ERROR)
            {
                BusNavigatorServiceProvider.GetService<IErrorMessageService>().ShowError((int)error, DialogFormat.File, args[2]);
                return 1;
            }

            Application.EnableVisualStyles();
            var control = new MonitoringControl.Control.BusMonitoringControl();
            // With -record a logger gets the same traffic as the monitor. Built on the UI thread, it
            // raises Finished and reports write errors there. Each monitoring session is a section of
            // the record file, ended by the device's MonitorStopped event.
            var logger = recordFile == null ? null : new Logger.Logger();
            var clients = logger == null ? new[] { control.MonitoringClient } : new[] { control.MonitoringClient, logger.MonitoringClient };
            int sessions = 0;
            bool recording = false;
            Action startDevice, stopDevice;
            if (c.BusType == BusType.CAN)
                CreateDevice<CANDatagram>(datagrams, clients, out startDevice, out stopDevice);
            else if (c.BusType == BusType.D2XX)
                CreateDevice<LINDatagram>(datagrams, clients, out startDevice, out stopDevice);
            else
                CreateDevice<FLXDatagram>(datagrams, clients, out startDevice, out stopDevice);

            // Play, Freeze and Stop only ask; the host moves its traffic source and answers. Traffic
            // keeps flowing while frozen. Monitoring starts before the device, so its first frames
            // land in the cleared buffer.
            control.StateChangedRequest += (sender, e) =>
            {
                if (e.NewState == MonitorState.Stopped)
                {
                    stopDevice();
                    recording = false;
                }
                else if (e.NewState == MonitorState.Running && logger != null && !recording)
                {
                    // Stop ends a section whose stop event is not written yet; the logger's thread
                    // starts running while the control starts monitoring.
                    logger.Stop();
                    logger.Configure(c.BusType, sessions++ > 0, recordFile);
                    logger.Start();
                    recording = true;
                }
                control.ExternalStateChanged(e.NewState);
                if (e.NewState == MonitorState.Running)
                    startDevice();
            };

            var form = new Form { Text = "MonitorHost - " + args[0].ToUpperInvariant() + " - " + Path.GetFileName(args[2]), Width = 1280, Height = 720 };
            form.Controls.Add(control);
            control.Configure(c, new PropertyValue<bool>(true), defaultSettings, !newWindow && File.Exists(viewFile) ? DefaultSettingsFile.Read(viewFile) : null);
            if (loadFile != null)
                control.LoadData(loadFile, loadSection);

            // The view settings are read, and the device stopped, before the control is disposed.
            form.FormClosed += (sender, e) =>
            {
                DefaultSettingsFile.Write(viewFile, control.SerializationInfo);
                stopDevice();
                control.Dispose();
                if (logger != null)
                    logger.Dispose();
            };
            Application.Run(form);
            return 0;
        }

        /// <summary>
        /// The defaults of a bus: those the user set, from the settings folder; else the sample defaults,
        /// else the control's own (no columns).
        /// </summary>
        private static DefaultSettingsFile Defaults(string bus, string sampleDefaults, ViewSettings initialDefaults)
        {
            Directory.CreateDirectory(SettingsFolder);
            return new DefaultSettingsFile(Path.Combine(SettingsFolder, bus + ".defaults.xml"),
                File.Exists(sampleDefaults) ? DefaultSettingsFile.Read(sampleDefaults) : initialDefaults);
        }

        /// <summary>
        /// The host's options screen: one tab per bus with its default columns; Ok keeps them as the defaults.
        /// </summary>
        private static int ShowDefaultsDialog(string samplesFolder)
        {
            var buses = new[]
            {
                Tuple.Create("CAN", BusType.CAN, ViewSettings.CANIntitialDefaultConfiguration),
                Tuple.Create("LIN", BusType.D2XX, ViewSettings.LINIntitialDefaultConfiguration),
                Tuple.Create("FLX", BusType.FlexRay, ViewSettings.FLXIntitialDefaultConfiguration)
            };
            var files = buses.Select(b => Defaults(b.Item1, Path.Combine(samplesFolder, b.Item1.ToLowerInvariant(), "defaults.xml"), b.Item3)).ToList();
            // The dialog writes into the settings it is given: copies, so the shared initial defaults stay.
            var settings = files.Select(f => f.DefaultSettings.Clone()).ToList();
            Application.EnableVisualStyles();
            using (var dialog = new DefaultConfigurationDialog(buses.Select((b, i) => Tuple.Create(b.Item2, settings[i])).ToList()))
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return 0;
            }
            for (int i = 0; i < files.Count; i++)
                files[i].SetDefaultSettings(settings[i]);
            return 0;
        }

        private static void CreateDevice<T>(IEnumerable<object> datagrams, IBnMonitoringClient[] clients, out Action start, out Action stop)
            where T : struct
        {
            var device = new BusInterfaceDevice<T>(datagrams.Cast<T>(), DevicePeriodMilliseconds, clients);
            start = device.Start;
            stop = device.Stop;
        }
    }
}
