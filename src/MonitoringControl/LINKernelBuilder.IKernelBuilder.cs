/*
 * Builds view kernels over one shared LIN data service and manages the buffer behind it. The
 * constructor creates one decoder and one service over the frame buffer's items. Every kernel
 * created here gets that same service, so buffer switches, clears, loads and index changes made
 * through the builder reach all of them. Log files are saved from, and loaded into, the service's
 * direct-access array, and log-file errors are returned as codes.
 */
using System;
using System.Windows.Forms;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using torneTec.BusNavigator.MonitoringControl.Decoder;
using torneTec.BusNavigator.MonitoringControl.Loader;
using torneTec.BusNavigator.MonitoringControl.SubSystem;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.Monitoring.DataService.Kernels.Generated;
using torneTec.BusNavigator.BusMonitoringControl.Data;
using torneTec.BusNavigator.BusMonitoringControl.Kernels.Generated;

namespace torneTec.BusNavigator.MonitoringControl
{
	internal partial class LINKernelBuilder : IKernelBuilder
	{
        private readonly LINDatagramDecoder decoder;
        private StaticBuffer<LINDatagram> frameBuffer;
        private readonly LINDataServiceSub service;

        internal LINKernelBuilder(StaticBuffer<LINDatagram> frameBuffer, IServiceProvider provider, object parentNode, ITimeInfo info)
	    {
	        this.decoder = new LINDatagramDecoder(parentNode, info);
            this.frameBuffer = frameBuffer;
            // The service starts with Indexee null, so no sort column is set until SetInitialIndex
            // or a kernel sets one.
            this.service = new LINDataServiceSub(this.frameBuffer.Items, this.frameBuffer, true, decoder, provider) { Indexee = null };
	    }

        #region IKernelBuilder Members

        public IKernel CreateKernel(KernelViewMode mode, bool inverseComparer)
        {
            // Modes other than the three listed get a DummyKernel, which ignores inverseComparer
            // and reports false for it.
            if (mode == KernelViewMode.StaticView)
                return new LINStaticView<LINDatagramDecoder>(service, inverseComparer);
            if (mode == KernelViewMode.FreeView)
                return new LINFreeView<LINDatagramDecoder>(service, inverseComparer);
            if (mode == KernelViewMode.HierarchicalByIdView)
                return new LINHierarchicalByIDView<LINDatagramDecoder>(service, inverseComparer);
            return new DummyKernel();
        }

        public IKernel CreateKernel(KernelViewMode mode, int initialValuesStart, int initialValuesEnd, bool inverseComparer)
        {
            // Chooses the view the same way as the overload above, and passes the start and end of
            // the range on to the view's constructor.
            if (mode == KernelViewMode.StaticView)
                return new LINStaticView<LINDatagramDecoder>(service, initialValuesStart, initialValuesEnd, inverseComparer);
            if (mode == KernelViewMode.FreeView)
                return new LINFreeView<LINDatagramDecoder>(service, initialValuesStart, initialValuesEnd, inverseComparer);
            if (mode == KernelViewMode.HierarchicalByIdView)
                return new LINHierarchicalByIDView<LINDatagramDecoder>(service, initialValuesStart, initialValuesEnd, inverseComparer);
            return new DummyKernel();
        }

        public IBuffer CurrentBuffer { get { return service.Source; } }

        public void SwitchBuffer(IBuffer buffer)
        {
            // The cast runs before the assignment. If the buffer is not a
            // StaticBuffer<LINDatagram>, InvalidCastException leaves both the field and the
            // service unchanged.
            this.frameBuffer = (StaticBuffer<LINDatagram>)buffer;
            // Unlike SwapBuffer, this also passes the buffer's Count to the service.
            this.service.SwitchBuffer(this.frameBuffer.Items, this.frameBuffer, this.frameBuffer.Count);
        }

        public void SwapBuffer(IBuffer buffer)
        {
            this.frameBuffer = (StaticBuffer<LINDatagram>)buffer;
            this.service.SwitchBuffer(this.frameBuffer.Items, this.frameBuffer);
        }

        public void Clear()
        {
            // The decoder is cleared before the service, and both are shared by every kernel built
            // here.
            this.decoder.Clear();
            this.service.Clear();
        }

        public int SaveBuffer(string fileName)
        {
            // Success returns 0 and a LogFileException returns its ErrorCode; every other
            // exception propagates unchanged.
            try
            {
                CommonKernelBuilder.SaveLogFile(CurrentBuffer, CurrentBuffer, service.DirectAccess, fileName);
            }
            catch (LogFileException e)
            {
                return e.ErrorCode;
            }
            catch (Exception)
            {
                throw;
            }
            return 0;
        }

        public int LoadBuffer(string fileName, int sectionIndex)
        {
            try
            {
                // CurrentBuffer is cast to ISessionInfo, so a source that does not implement it
                // throws InvalidCastException, which propagates rather than becoming a code.
                CommonKernelBuilder.LoadLogFile(CurrentBuffer, (ISessionInfo)CurrentBuffer, service.DirectAccess, fileName, sectionIndex);
                // The file was written straight into the array: the sort index is built anew.
                service.Clear();
            }
            catch (LogFileException e)
            {
                // When loading fails with a LogFileException, service.Clear is skipped and only
                // the error code is returned.
                return e.ErrorCode;
            }
            catch (Exception)
            {
                throw;
            }
            return 0;
        }

        public void SetInitialIndex(Property p)
        {
            // Sets the column on the one service shared by every kernel this builder creates.
            // CurrentIndex reads it back and stays null until a column is set.
            service.Indexee = p;
        }

        public Property? CurrentIndex
        {
            get
            {
                return service.Indexee;
            }
        }

        #endregion
    }
}
