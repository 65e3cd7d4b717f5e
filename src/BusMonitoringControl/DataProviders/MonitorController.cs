/*
 * Connects a bus subsystem builder to the monitor view and drives it through the Running, Frozen
 * and Stopped states, rebuilding the view's kernel whenever its buffer or view mode changes.
 * Public Start, Pause and Stop only raise InternalStateChanged with the wanted state. The matching
 * internal methods do the actual switching: freezing swaps to a snapshot buffer, and resuming
 * switches back to the live buffers. Every kernel replacement runs under the data processor's
 * SyncRoot and ends with KernelSwitched. The controller also answers column queries for the
 * builder's bus type and registers timestamp formatters with the service provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.BusMonitoringControl.Data;
using torneTec.BusNavigator.MonitoringControl.Loader;

using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl;
using torneTec.BusNavigator.Internal;
using torneTec.BusNavigator.MonitoringControl.SubSystem;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Formatter;

namespace torneTec.BusNavigator.BusMonitoringControl.DataProviders
{
    internal class MonitorController : VirtualTreeListViewInterfaces.IColumnSource, IDisposable
    {
        /// <summary>
        /// Supplies the view settings handed to ColumnSource.CreateInstance; it is exposed
        /// unchanged through DefaultSettings.
        /// </summary>
        private readonly Func<ViewSettings> defaultS;
        /// <param name="sortingProperty">when passed with null the sorting property from Xml will be used; otherwise, the sorting property with the given value as initial value</param>
        public MonitorController(ISubSystemBuilder subSystemBuilder, bool isCyclic, torneTec.BusNavigator.MonitoringControl.IServiceProvider provider, Property? sortingProperty, bool descending, Func<ViewSettings> defaultS)
        {
            ///Implicitly inject the formatter into the service provider.  Enable to use the formatter in a dynamical manner
            ///See the CustomPropertyColumn implementation
            DynamicFormatters formatters = new DynamicFormatters();
            // The lambdas read SessionInfo each time a value is formatted, so the offsets follow
            // whatever session info the builder reports at that moment, including after a buffer
            // swap.
            formatters.Formatters.Add(Property.MeasurementTimestamp, new TimeOffsetPropertyFormatter(() => {return subSystemBuilder.SessionInfo.DAQOffset;}));
            formatters.Formatters.Add(Property.MonitorTimestamp, new TimeOffsetPropertyFormatter(() => { return subSystemBuilder.SessionInfo.MonitorOffset; }));
            provider.PutService(formatters);

            this.subSystemBuilder = subSystemBuilder;
            this.defaultS = defaultS;
            // A null sortingProperty keeps the builder's own initial index and forces ascending
            // order on the placeholder kernel. Later kernels take their direction from
            // HasInverseComparer of the kernel they replace.
            if (sortingProperty.HasValue)
            {
                kernel = new DummyKernel(descending);
                this.subSystemBuilder.CurrentKernelBuilder.SetInitialIndex(sortingProperty.Value);
            }
            else
                kernel = new DummyKernel(false);
            // A non-cyclic monitor uses a fixed buffer, and filling it raises Full. That handler
            // calls Stop, which only requests the Stopped state through InternalStateChanged.
            if (isCyclic == false)
            {
                this.subSystemBuilder.CurrentLiveBuffer.Mode = torneTec.BusNavigator.MonitoringControl.Common.BufferMode.Fix;
                this.subSystemBuilder.CurrentLiveBuffer.Full += LiveDatagramBuffer_Full;
            }
        }

        void LiveDatagramBuffer_Full(object sender, EventArgs e)
        {
            Stop();
        }

        public ISubSystemBuilder SubSystemBuilder
        {
            get
            {
                return subSystemBuilder;
            }
        }
        public KernelViewMode CurrentViewMode
        {
            get
            {
                return currentViewMode;
            }
        }
        public IDataProcessor DataProcessor
        {
            get
            {
                return subSystemBuilder.DataProcessor;
            }
        }
        public IKernel Kernel
        {
            get
            {
                return kernel;
            }
        }
        public MonitorState MonitorState
        {
            get
            {
                return monitorState;
            }
        }
         
        /// <summary>
        /// The builder switches its sub view first, so the kernel rebuilt with the unchanged view
        /// mode runs against the new sub view's kernel builder.
        /// </summary>
        public void SwitchSubView(KernelSubViewMode subView)
        {
            lock (subSystemBuilder.DataProcessor.SyncRoot)
            {
                subSystemBuilder.SwitchSubViewMode(subView);
                SwitchKernelInternal(currentViewMode);
                InvokeKernelSwitched(EventArgs.Empty);
            }
        }

        /// <returns>total number of messages in the log file</returns>
        public int LoadIntoBuffer(string fileName, int sectionIndex)
        {
            // After loading, the kernel is rebuilt over the loaded buffer with the current view
            // mode, so the view shows the file contents.
            int count = subSystemBuilder.LoadBuffer(fileName, sectionIndex);
            SwitchKernelInternal(currentViewMode);
            return count;
        }

        /// <returns>the number datagrams which have been saved in to the file</returns>
        public int SaveToBuffer(string fileName)
        {
            return subSystemBuilder.SaveBuffer(fileName);
        }
        /// <summary>
        /// Pause, Stop and Start do not change state themselves; a subscriber to
        /// InternalStateChanged is expected to call the matching internal method.
        /// </summary>
        public void Pause()
        {
            InvokeStateChangedRequest(new StateChangedRequestEventArgs(MonitorState.Frozen));
        }
        public void Stop()
        {
            InvokeStateChangedRequest(new StateChangedRequestEventArgs(MonitorState.Stopped));
        }
        public void Start()
        {
            // Resuming from Frozen calls StartInternal directly instead of raising a request.
            if (monitorState == MonitorState.Frozen)
            {
                StartInternal();
            }
            else
            {
                InvokeStateChangedRequest(new StateChangedRequestEventArgs(MonitorState.Running));
            }
        }

        public event StateChangedRequestEventHandler InternalStateChanged;
        public void InvokeStateChangedRequest(StateChangedRequestEventArgs args)
        {
            var handler = InternalStateChanged;
            if (handler != null)
            {
                // The request is raised with a null sender, so handlers cannot use the sender to
                // find this controller.
                handler(null,args);
            }
        }

        internal void PauseInternal()
        {
           
            // The snapshot swap and the kernel reconnect happen under the same lock the data
            // processor uses, so no datagram is added in between.
            lock (subSystemBuilder.DataProcessor.SyncRoot)
            {
                subSystemBuilder.CreateSnapshotAndSwapTo();
                kernel.Disconnect();
                kernel.Connect();
            }
            monitorState = MonitorState.Frozen;

            InvokeStateChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Buffering stops whatever the current state is. The kernel is rebuilt only when leaving
        /// Frozen, because only then does the view sit on a snapshot rather than the live buffer.
        /// </summary>
        internal void StopInternal()
        {
            ///notify the data processor to flush the internal buffer
            ///so that the buffer information would be complete
            subSystemBuilder.DataProcessor.StopBuffering();
            if(monitorState == MonitorState.Frozen)
            {
                lock (subSystemBuilder.DataProcessor.SyncRoot)
                {
                    subSystemBuilder.SwitchToLiveBuffers();

                    // The sort direction is read before Dispose so the replacement kernel keeps
                    // it.
                    bool inverse = kernel.HasInverseComparer;
                    kernel.Disconnect();
                    kernel.Connect();
                    kernel.Dispose();
                    // A non-empty buffer gets a kernel over the full range 0 to Count-1, for
                    // example 0..4 for five datagrams. An empty buffer uses the overload without a
                    // range.
                    if (subSystemBuilder.CurrentKernelBuilder.CurrentBuffer.Count > 0)
                        kernel = subSystemBuilder.CurrentKernelBuilder.CreateKernel(currentViewMode,0,subSystemBuilder.CurrentKernelBuilder.CurrentBuffer.Count-1,inverse);
                    else
                        kernel = subSystemBuilder.CurrentKernelBuilder.CreateKernel(currentViewMode,inverse);
                    InvokeKernelSwitched(EventArgs.Empty);
                }
            }
            monitorState = MonitorState.Stopped;
            InvokeStateChanged(EventArgs.Empty);
        }
        /// <summary>
        /// Starting from Frozen returns to the live buffers with the data kept. Starting from
        /// Stopped clears the builder and begins buffering into an empty kernel. Starting from
        /// Running only raises StateChanged again.
        /// </summary>
        internal void StartInternal()
        {
            if(this.MonitorState == MonitorState.Frozen )
            {
                lock (subSystemBuilder.DataProcessor.SyncRoot)
                {
                    subSystemBuilder.SwitchToLiveBuffers();
                    bool inverse = kernel.HasInverseComparer;
                    kernel.Disconnect();
                    kernel.Connect();
                    kernel.Dispose();
                    if (subSystemBuilder.CurrentKernelBuilder.CurrentBuffer.Count > 0)
                        kernel = subSystemBuilder.CurrentKernelBuilder.CreateKernel(currentViewMode,0,subSystemBuilder.CurrentKernelBuilder.CurrentBuffer.Count-1,inverse);
                    else
                        kernel = subSystemBuilder.CurrentKernelBuilder.CreateKernel(currentViewMode,inverse);
                    InvokeKernelSwitched(EventArgs.Empty);
                }
            }else if(monitorState == MonitorState.Stopped)
            {
                lock (subSystemBuilder.DataProcessor.SyncRoot)
                {
                    bool inverse = kernel.HasInverseComparer;
                    // Clear runs before the new kernel is created, so the new kernel starts empty
                    // and gets no range.
                    subSystemBuilder.Clear();
                    kernel.Dispose();
                    kernel = subSystemBuilder.CurrentKernelBuilder.CreateKernel(currentViewMode,inverse);
                    
                    ///resume the receiving of CAN datagram, note that this method will put all received CAN datagram into the buffer
                    subSystemBuilder.DataProcessor.StartBuffering();

                    InvokeKernelSwitched(EventArgs.Empty);
                }
            }
            // The state is set after the kernel switch, so StateChanged listeners already see the
            // new kernel.
            monitorState = MonitorState.Running;
            InvokeStateChanged(EventArgs.Empty);
        }
        /// <summary>
        /// KernelSwitched fires after every kernel replacement; StateChanged fires after every
        /// internal state transition.
        /// </summary>
        public event EventHandler KernelSwitched;
        public event EventHandler StateChanged;
        public void InvokeStateChanged(EventArgs e)
        {
            var handler = StateChanged;
            if (handler != null)
                handler(this, e);
        }
        private void InvokeKernelSwitched(EventArgs e)
        {
            var handler = KernelSwitched;
            if (handler != null)
                handler(this, e);
        }
        /// <summary>
        /// Asking for the mode already shown does nothing; SwitchKernelInternal rebuilds
        /// unconditionally.
        /// </summary>
        public void SwitchKernel(KernelViewMode m)
        {
            if (currentViewMode != m)
            {
                SwitchKernelInternal(m);
            }
        }
        /// <summary>
        /// The nested SwitchKernelInternal takes the same lock again, which the C# lock statement
        /// allows on the same thread.
        /// </summary>
        internal void SwitchKernelInternal(KernelViewMode m,KernelSubViewMode subView)
        {
            lock (subSystemBuilder.DataProcessor.SyncRoot)
            {
                // Throws NotSupportedException for builders without sub views, such as LIN. The
                // initial sort property went to the builder of the first sub view; it follows.
                Property? index = subSystemBuilder.CurrentKernelBuilder.CurrentIndex;
                subSystemBuilder.SwitchSubViewMode(subView);
                if (index.HasValue)
                    subSystemBuilder.CurrentKernelBuilder.SetInitialIndex(index.Value);
                SwitchKernelInternal(m);
            }
        }
        internal void SwitchKernelInternal(KernelViewMode m)
        {
            lock (subSystemBuilder.DataProcessor.SyncRoot)
            {
                bool inverse = kernel.HasInverseComparer;
                kernel.Dispose();
                // The same range rule as in StopInternal applies: the full buffer from 0 to
                // Count-1, or no range when the buffer is empty.
                if (subSystemBuilder.CurrentKernelBuilder.CurrentBuffer.Count > 0)
                    kernel = subSystemBuilder.CurrentKernelBuilder.CreateKernel(m,0,subSystemBuilder.CurrentKernelBuilder.CurrentBuffer.Count-1,inverse);
                else
                    kernel = subSystemBuilder.CurrentKernelBuilder.CreateKernel(m,inverse);
                InvokeKernelSwitched(EventArgs.Empty);
            }
            // currentViewMode is updated only after the kernel for m exists, so SwitchKernel
            // compares against the mode actually shown.
            currentViewMode = m;
        }
        readonly ISubSystemBuilder subSystemBuilder;
        IKernel kernel;
        /// <summary>
        /// The controller starts in Stopped with NoView, so the first SwitchKernel call with any
        /// real mode builds a kernel.
        /// </summary>
        KernelViewMode currentViewMode = KernelViewMode.NoView;
        MonitorState monitorState = MonitorState.Stopped;

        /// <summary>
        /// The kernel is first replaced by a NoView kernel, then the builder's data processor is
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            SwitchKernelInternal(KernelViewMode.NoView);
            DataProcessor.Dispose();
        }
        #region column sources
        
        /// <summary>
        /// Each column query calls ColumnSource.CreateInstance anew for the builder's bus type;
        /// nothing is cached here.
        /// </summary>
        public IEnumerable<int> AvailableProperties
        {
            get
            {
                return ColumnSource.CreateInstance(subSystemBuilder.BusType,defaultS).AvailableProperties;
            }
        }
        public IEnumerable<int> DefaultProperties
        {
            get
            {
                return ColumnSource.CreateInstance(subSystemBuilder.BusType,defaultS).DefaultProperties;
            }
        }
        public string GetDisplayStringForProperty(int id)
        {
            return ColumnSource.CreateInstance(subSystemBuilder.BusType,defaultS).GetDisplayStringForProperty(id);
        }
        public int DefaultSortingProperty
        {
            get { return ColumnSource.CreateInstance(subSystemBuilder.BusType,defaultS).DefaultSortingProperty; }
        }
        #endregion

        #region settings
        public Func<ViewSettings> DefaultSettings
        {
            get { return defaultS; }
        }
        #endregion
    }
    
}
