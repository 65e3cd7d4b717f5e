/*
 * Declares the contracts shared by monitoring buffers and the code that fills them. IBuffer
 * exposes count, capacity, start position and buffer mode behind a lock object, raises Full, and
 * carries session info: events and two time offsets. Separate interfaces report elements added or
 * replaced by index, or values added and dropped, and converters turn one input into one or into a
 * sequence of outputs. IDataProcessor joins a monitoring client with start and stop times, owns an
 * IBuffer, switches buffering on and off and reports throughput.
 */
using System;
using System.Collections.Generic;
using torneTec.BusNavigator.Internal;

namespace torneTec.BusNavigator.Monitoring.DataService.Common
{
    public delegate void ValueEventHandler<T>(Object sender, T t);
    public delegate void IndexValueEventHandler(Object sender, int index);

    public interface ISessionInfo
    {
        IEnumerable<IMonitoringEvent> Events { get; }
        void SetEvents(IEnumerable<IMonitoringEvent> events);
        double MonitorOffset { get; set; }
        double DAQOffset { get; set; }
    }

    public interface ITimeInfo
    {
        DateTime MonitoringStart { get; }
        DateTime MonitoringStop { get; }
        DateTime OnlineStart { get; }
    }

    /// <summary>
    /// Every buffer is also ICloneable and ISessionInfo, so it carries its events and offsets along
    /// with its data.
    /// </summary>
    public interface IBuffer : ICloneable, ISessionInfo
    {
        Object SyncRoot { get; }
        void Clear();
        int Count { get; } //number of usable elements currently in the buffer
        int Capacity { get; } //number of usable elements in the buffer overall = physical size
        int StartPosition { get; }
        torneTec.BusNavigator.MonitoringControl.Common.BufferMode Mode { get; set; }

        event EventHandler Full;
    }

    public interface IBufferIndexedValueEventSupport
    {
        event IndexValueEventHandler ElementAdded;
        event IndexValueEventHandler ElementReplaced;
        event IndexValueEventHandler ElementReplacing;

        /// <summary>
        /// Number of elements in the buffer
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Index of the first element in the buffer
        /// </summary>
        int Offset { get; }
        object SyncRoot { get; }
    }

    public interface IBufferValueEventSupport<T>
    {
        event ValueEventHandler<T> ValueAdded;
        event EventHandler ValueDropped;
    }

    public interface IConverter<A, B>
    {
        B Convert(A a);
    }
    /// <summary>
    /// Unlike IConverter, takes its input by ref and can yield zero, one or many outputs for one
    /// input.
    /// </summary>
    public interface INConverter<A, B>
    {
        IEnumerable<B> Convert(ref A a);
    }

    public interface IDataProcessor : IBnMonitoringClient, IDisposable, ITimeInfo
    {
        Object SyncRoot { get; }
        void StopBuffering();
        void StartBuffering();
        /// <summary>
        /// Returns the frame count and frames per second together through out parameters in a
        /// single call.
        /// </summary>
        void GetFramesAndFPS(out long frames, out double fps);
        int QueueSize { get; }
        IBuffer Buffer { get; }
        event EventHandler NewMessages;
    }
}
