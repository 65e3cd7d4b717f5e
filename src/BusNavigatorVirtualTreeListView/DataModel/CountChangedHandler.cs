/*
 * Callback signature that receives a new count as its only argument.
 */
using System;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel
{
    public delegate void CountChangedHandler(Int32 count);
}
