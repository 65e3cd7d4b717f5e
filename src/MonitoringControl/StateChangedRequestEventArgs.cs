/*
 * Carries the monitor state requested in a state change event; the state is fixed at construction
 * and only readable afterwards.
 */
using System;
using torneTec.BusNavigator.BusMonitoringControl.DataProviders;

namespace torneTec.BusNavigator.MonitoringControl
{
    public class StateChangedRequestEventArgs:EventArgs
    {
        private MonitorState newState;
        public StateChangedRequestEventArgs(MonitorState newState)
        {
            this.newState = newState;
        }
        public MonitorState NewState
        {
            get { return newState; }
        }
    }
}
