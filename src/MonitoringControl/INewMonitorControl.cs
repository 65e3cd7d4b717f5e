/*
 * Defines the contract for a disposable monitor control. Callers configure it with a view
 * configuration, an enable flag and defaults. They push external state in through
 * ExternalStateChanged and receive events asking for state changes or reporting changed view
 * settings.
 */
using torneTec.BusNavigator.BusMonitoringControl.DataProviders;
using torneTec.BusNavigator.Internal;
using System;
using torneTec.BusNavigator.BusNavigatorCommonTypes;

namespace torneTec.BusNavigator.MonitoringControl
{
    public delegate void StateChangedRequestEventHandler(object sender, StateChangedRequestEventArgs args);

    public interface INewMonitorControl : IDisposable
    {
        void ExternalStateChanged(MonitorState state);

        event StateChangedRequestEventHandler StateChangedRequest;
        event EventHandler ViewSettingsChanged;
        /// <summary>
        /// The settings argument defaults to null, so callers may configure without earlier saved
        /// view settings.
        /// </summary>
        void Configure(ViewConfiguration c, INotifyPropertyValueChanged<bool> monitoringEnabled, IDefaultSettings defaultSettings, ViewSettings settings = null);
        void ReConfigure(ViewConfiguration c);
        void LoadData(string fileName, int sectionIndex);
        void SaveData(string fileName);
        IBnMonitoringClient MonitoringClient { get; }
        ViewSettings SerializationInfo { get; }
        IntPtr Handle { get; }
    }
}
