/*
 * Declares the view's kernel contracts. IKernel is a sortable and editable table model with
 * connect, disconnect and a lock object. The internal IKernelBuilder takes an initial index
 * property and builds kernels in a given view mode, optionally over a start and end range of
 * initial values and with an inverse comparer. It also replaces its current buffer through
 * SwitchBuffer or SwapBuffer.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using VirtualTreeListViewInterfaces;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using torneTec.BusNavigator.Internal;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Generated;

namespace torneTec.BusNavigator.MonitoringControl
{
    #region Object Model
    public interface IDefaultSettings 
    {
        ViewSettings DefaultSettings { get; }
        void SetDefaultSettings(ViewSettings defaultSettings);
    }
    /// <summary>
    /// The kernel
    /// </summary>
    public interface IKernel 
        : ITableModel, ITableModelManipulation, IListSortable, IDisposable
    {
        void Connect();
        void Disconnect();
        object SyncRoot { get; }
        bool HasInverseComparer { get; }
    }

    /// <summary>
    /// Internal, so only this assembly can build kernels.
    /// </summary>
    internal interface IKernelBuilder
    {
        void SetInitialIndex(Property p);
        Property? CurrentIndex { get; }
        IKernel CreateKernel(KernelViewMode mode, bool inverseComparer);
        /// <summary>
        /// Same as the overload above, but starts the kernel with only the values between
        /// initialValuesStart and initialValuesEnd.
        /// </summary>
        IKernel CreateKernel(KernelViewMode mode, int initialValuesStart, int initialValuesEnd, bool inverseComparer);

        void SwitchBuffer(IBuffer buffer);
        void SwapBuffer(IBuffer buffer);
        IBuffer CurrentBuffer { get; }
    }
}
#endregion
