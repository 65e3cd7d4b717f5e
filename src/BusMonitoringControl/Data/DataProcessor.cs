using System;
using System.Collections.Generic;
using System.Threading;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.Internal;
using torneTec.BusNavigator.Monitoring;
using torneTec.BusNavigator.Monitoring.DataService.Common;

namespace torneTec.BusNavigator.BusMonitoringControl.Data
{
    /// <summary>
    /// Receives messages from monitoring client.
    /// Processes those messages and passes it on to a static buffer.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DataProcessor<T> : IDataProcessor, IBnMonitoringClient, IDisposable, ITimeInfo
        where T : struct
    {
        /// <summary>
        /// Holds the incoming messages until the decoration chain processes them (in another thread).
        /// </summary>
        private readonly BlockingQueue<T> queue;

        /// <summary>
        /// Holds the number of messages passed from BusMonioring.Client after each packet callback.
        /// </summary>
        private readonly BlockingQueue<int> frameCounts;

        private StaticBuffer<T> staticBuffer;

        /// <summary>
        /// Will be started and will process the incoming data.
        /// </summary>
        private readonly Thread consumerThread;

        private long messageCount;

        private double messageDelta;

        /// <summary>
        /// Messages handed over by the monitoring client, and those the consumer has taken from
        /// the queue (both guarded by lock (this)).
        /// </summary>
        private long enqueuedCount;

        private long consumedCount;

        /// <summary>
        /// Set when the buffer raises Full on the consumer thread (this handler runs first), cleared
        /// at the end of that batch: the handlers after it may wait for the thread that flushes.
        /// </summary>
        private volatile bool raisingFull;

        /// <summary>
        /// The consumer thread starts right away and blocks on frameCounts until the first batch
        /// arrives.
        /// </summary>
        public DataProcessor(int size)
        {
            staticBuffer = new StaticBuffer<T>(size);
            queue = new BlockingQueue<T>();
            frameCounts = new BlockingQueue<int>();
            staticBuffer.Full += (sender, e) => raisingFull = true;
            consumerThread = new Thread(ConsumeMessages);
            consumerThread.Start();
        }

        public DateTime OnlineStart
        {
            get
            {
                return staticBuffer.OnlineStart;
            }
        }

        #region Implementation of IDataProcessor

        /// <summary>
        /// Flushes: returns once the consumer has put every message received so far into the
        /// buffer, or once the buffer has raised Full (its consumer may be waiting for the stop
        /// request this call answers).
        /// </summary>
        public void StopBuffering()
        {
            lock (this)
            {
                long received = enqueuedCount;
                while (consumedCount < received && !raisingFull && consumerThread.IsAlive)
                    Monitor.Wait(this, 10);
            }
        }

        public void StartBuffering()
        {
            ResetMonitoringTimes();
        }

        /// <summary>
        /// Frames and fps are measured since the previous call. Both counters reset here, so each
        /// call reports one interval. fps stays 0 until at least two batches have given a time
        /// delta.
        /// </summary>
        public void GetFramesAndFPS(out long frames, out double fps)
        {
            lock (this)
            {
                fps = 0;
                if (messageDelta > 0)
                    fps = messageCount / messageDelta;
                frames = messageCount;
                messageDelta = 0;
                messageCount = 0;
            }
        }
        #endregion

        public StaticBuffer<T> StaticBuffer
        {
            get { return staticBuffer; }
        }

        public event EventHandler NewMessages;

        public void OnNewMessages(EventArgs e)
        {
            var handler = NewMessages;
            if (handler != null) handler(this, e);
        }

        public int QueueSize
        {
            get { return queue.Count; }
        }

        /// <summary>
        /// The frame count is enqueued before its messages. The consumer dequeues the count and
        /// then blocks until that many messages arrive, which keeps batches aligned.
        /// </summary>
        public void OnNewMessages(T[] messages, int frameCount)
        {
            frameCounts.Enqueue(frameCount);
            for (int i = 0; i < frameCount; i++)
            {
                queue.Enqueue(messages[i]);
            }
            lock (this)
            {
                enqueuedCount += frameCount;
            }
        }

        private void ConsumeMessages()
        {
            int frameCount;
            // The loop ends when Dequeue returns false, which happens after Dispose.
            while (frameCounts.Dequeue(out frameCount))
            {
                for (int i = 0; i < frameCount; i++)
                {
                    T message;
                    if (!queue.Dequeue(out message))
                        return;
                    // Messages rejected by a full Static buffer are not counted in the fps.
                    if (StaticBuffer.Add(message))
                    {
                        lock (this)
                        {
                            // Only count actually added messages since last request,
                            // (static buffer might not accept new messages)
                            messageCount++;
                        }
                    }
                }
                lock (this)
                {
                    consumedCount += frameCount;
                    raisingFull = false;
                    Monitor.PulseAll(this);
                }
                // Raised once per batch on the consumer thread, even if nothing was added.
                OnNewMessages(EventArgs.Empty);
            }
        }

        #region Implementation of IIndexDataProvider

        public object SyncRoot
        {
            get
            {
                return staticBuffer.SyncRoot;
            }
        }

        #endregion

        #region Implementation of IDispose

        public void Dispose()
        {
            queue.Dispose();
            frameCounts.Dispose();
        }

        #endregion

        #region Implementation of IBnMonitoringClient
        /// <summary>
        /// Update the data service data buffer from the monitoring client.
        /// This method is called agile BY the receiving thread of the bus monitoring client, no the gui thread. 
        /// So the message action is executed in the data service thread.
        /// </summary>
        public void OnNewMessages(ITimeSortedLinkedList Messages, IMonitoringTimestampConversions timestampInfos)
        {
            if (Messages != null)
            {
                // Sized for every entry. Items that are not frames are skipped, so only the first
                // index slots are filled, and index is passed on as the count.
                var nativeMessages = new T[Messages.Count];
                var index = 0;
                IMonitoringFrame frame = null;
                foreach (ITimeStamp item in Messages)
                {
                    if (item == null || !(item.Item is IMonitoringFrame))
                        continue;
                    frame = (IMonitoringFrame) item.Item;
#pragma warning disable 612
                    // The cast through object unboxes AsDatagram. It throws if the datagram is not
                    // exactly a boxed T.
                    nativeMessages[index++] = (T)(object)frame.AsDatagram;
#pragma warning restore 612
                }
                if (index > 0)
                {
                    // Calc message rate and FPS
                    lock (this)
                    {
                        if (!double.IsNaN(lastTimestamp))
                        {
                            // The delta uses only the last frame of each batch. Example: batches
                            // ending at 1.0 and 1.5 add 0.5.
                            messageDelta = messageDelta + frame.ApplicationTimestamp - lastTimestamp;
                        }
                        lastTimestamp = frame.ApplicationTimestamp;
                    }
                    OnNewMessages(nativeMessages, index);
                }
            }


            // Get timing info, but only _after_ monitoring was really started.
            if (timestampInfos != null)
            {
                // Performance-counter ticks from online start to monitoring start, converted to
                // seconds by TSecFromI64.
                var cqpcMonitoringStart = timestampInfos.MonitoringStart_PerfT - timestampInfos.OnlineStart_PerfT;
                var offsetToStartMonitoring = timestampInfos.TSecFromI64(cqpcMonitoringStart);
                staticBuffer.MonitorOffset = offsetToStartMonitoring;
                if (timestampInfos.DaqStart_PerfT.Count > 0)
                {
                    // Only the most recent DAQ start is used.
                    var cqpcDaqStart = timestampInfos.DaqStart_PerfT[timestampInfos.DaqStart_PerfT.Count - 1] - timestampInfos.OnlineStart_PerfT;
                    var offsetToStartDaq = timestampInfos.TSecFromI64(cqpcDaqStart);
                    staticBuffer.DAQOffset = offsetToStartDaq;
                }
                else
                {
                    // With no DAQ start recorded, the offset is set to NaN.
                    staticBuffer.DAQOffset = double.NaN;
                }

                var timestampInfoMonitoringEvents = new List<IMonitoringEvent>();
                for (int i = 0; i < timestampInfos.MonitoringEvents.Count; i++)
                {
                    timestampInfoMonitoringEvents.Add(timestampInfos.MonitoringEvents.Item(i));
                }
                // SetEvents first resets both offsets to NaN and sets them again only from start
                // events in the list. The MonitorOffset and DAQOffset assigned above are therefore
                // replaced.
                staticBuffer.SetEvents(timestampInfoMonitoringEvents);

                monitoringStart = new DateTime(timestampInfos.MonitoringStart_PerfT);
                // A negative stop counter means monitoring has not stopped, so monitoringStop
                // keeps its last value.
                if (timestampInfos.MonitoringStop_PerfT >= 0)
                {
                    monitoringStop = new DateTime(timestampInfos.MonitoringStop_PerfT);
                }
            }
        }
        #endregion

        #region Implementation of IBuffer

        public IBuffer Buffer { get { return staticBuffer; } }
        #endregion

        #region Implementation of ITimeInfo

        private DateTime monitoringStart = DateTime.MaxValue;

        public DateTime MonitoringStart
        {
            get { return monitoringStart; }
        }

        private DateTime monitoringStop = DateTime.MinValue;
        
        public DateTime MonitoringStop
        {
            get { return monitoringStop; }
        }

        private double lastTimestamp = double.NaN;

        /// <summary>
        /// MaxValue and MinValue mean no start and no stop have been seen yet.
        /// </summary>
        private void ResetMonitoringTimes()
        {
            monitoringStart = DateTime.MaxValue;
            monitoringStop = DateTime.MinValue;
            lastTimestamp = double.NaN;
        }

        #endregion
    }
}
