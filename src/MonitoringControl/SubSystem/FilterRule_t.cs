/*
 * Declares a generic filter rule that exposes a predicate taking its item by reference, which
 * avoids copying struct items, plus a Check over a Property.
 */
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl.Decoder;
using System;

namespace torneTec.BusNavigator.MonitoringControl.SubSystem
{
    public delegate bool RefPredicate<T>(ref T obj);

    public interface IFilterRule<T>
    {
        RefPredicate<T> Predicate {get; }
        bool Check(Property p);
    }
}
