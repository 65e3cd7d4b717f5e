using System;

namespace torneTec.BusNavigator.Monitoring.DataService
{
    /// <summary>
    /// Bus kinds. Used as flags: a column tagged for a bus kind is offered when its flag is set
    /// in the view's bus kind. D2XX is the LIN bus, Analyzer the FlexRay PDU view.
    /// </summary>
    [Flags]
    public enum BusType
    {
        None = 0,
        CAN = 1,
        D2XX = 2,
        FlexRay = 4,
        Analyzer = 8,
        E1Bus = 16
    }
}
