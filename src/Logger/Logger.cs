/*
 * Writes monitoring data to a log file on a background thread. A caller sets bus type, duration,
 * append flag and path, then calls Start, which opens the file and starts an STA thread; while
 * running, OnNewMessages queues each incoming batch. The thread passes the lazy iterateFrames
 * sequence to LogFileHelper.Write, which drains the queue in passes under _myLock and gets one
 * line container per event or frame. Finished is raised through the constructing thread's
 * SynchronizationContext when a duration limit is passed, a MonitorStopped event ends the
 * sequence, or writing stops. Stop clears the loop flag and waits for the thread.
 */
using System;
using System.Collections;
using System.Threading;
using torneTec.BusNavigator.BusNavigatorCommonTypes;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Services;
using torneTec.BusNavigator.Internal;
using torneTec.BusNavigator.Monitoring.DataService;
using System.Collections.Generic;

namespace torneTec.BusNavigator.Logger
{
    /// <summary>
    /// State moves from INIT to CONFIGURED through Configure, to RUNNING when the logger thread
    /// starts, and back to CONFIGURED when that thread ends, so a logger can be started again once
    /// its thread has ended without reconfiguring.
    /// </summary>
    public class Logger : INewLogger, IBnMonitoringClient
    {
        /// <summary>
        /// Per-instance number taken from the static counter: the first logger gets 0, the next 1,
        /// and so on.
        /// </summary>
        private readonly int _id = -1;
        private static int _idCounter = -1;  
        /// <summary>
        /// Holds whole ITimeSortedLinkedList batches as received; iterateFrames dequeues and
        /// unpacks them. 1000 is only the initial capacity, and the queue grows past it.
        /// </summary>
        private readonly Queue _messageQueue = new Queue(1000);
        /// <summary>
        /// Guards state, queue and configuration. iterateFrames holds it for a whole pass, even
        /// while the writer handles each yielded line, so OnNewMessages waits until the pass ends.
        /// </summary>
        private readonly object _myLock = new object();
        /// <summary>
        /// Captured on the thread that constructs the logger; Finished is sent through this
        /// context.
        /// </summary>
        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;


        private bool _append;
        /// <summary>
        /// _appT0 is the application timestamp of the first frame of a run and _appTn the latest;
        /// their difference is compared with _duration.
        /// </summary>
        private double _appT0 = Double.MaxValue;
        private double _appTn = Double.MaxValue;
        /// <summary>
        /// Set once Finished has been raised, so later Finished threads of the same run do nothing;
        /// Start resets it.
        /// </summary>
        private bool _finishedCalled = false;
        /// <summary>
        /// Limit for both the wall-clock and the frame-time checks; MaxValue means neither check
        /// ever fires.
        /// </summary>
        private double _duration = Double.MaxValue;
        private LogFileBusType _logfileBusType;
        private string _logFilePath = "";
        private Thread _loggerThread;
        private LoggerState _state;
        private DateTime _tStart;
        private LogFileCookie _wCookie;
        /// <summary>
        /// Loop flag of iterateFrames: Start sets it, Stop and Configure clear it, and the loop
        /// sees the change at its next pass.
        /// </summary>
        private bool _iterateFrames;

        public Logger()
        {
            _idCounter++;
            _id = _idCounter;
            logInfo("ctor");
        }

        #region IBnMonitoringClient-Implementation

        /// <summary>
        /// A batch is queued only while RUNNING. Batches that arrive before the thread has switched
        /// to RUNNING or after it ended are dropped, as are null batches.
        /// </summary>
        public void OnNewMessages(ITimeSortedLinkedList messages, IMonitoringTimestampConversions timestampInfos)
        {
            lock (_myLock)
            {
                if (_state != LoggerState.RUNNING || messages == null)
                    return;
                _messageQueue.Enqueue(messages);
            }
        }

        #endregion

        #region Public-Members

        /// <summary>
        /// Occures, when logger has finished.
        /// </summary>
        public event EventHandler Finished;

        /// <summary>
        /// Starts the log operation with given configuration.
        /// </summary>
        public void Start()
        {
            lock (_myLock)
            {
                logInfo(string.Format("Start() {0} {1}[sec] append:{2} {3}", _logfileBusType, _duration, _append, _logFilePath));

                // Zero means success; any other value is a code shown through
                // IErrorMessageService.
                int errorCode = 0;

                // Start is only allowed from CONFIGURED, so a running, still starting or
                // never-configured logger reports an error instead.
                if (_state != LoggerState.CONFIGURED || (_loggerThread != null && _loggerThread.IsAlive))
                {
                    errorCode = (int)MonitoringErrorMessageEnum.OperationFailedUnexpectedError;
                }
                else
                {
                    // open log-file
                    _wCookie = LogFileHelper.CreateWriteCookie(_logFilePath, _append, _logfileBusType);

                    // Maps the cookie's open result to a message code; any result not listed
                    // becomes the unexpected-error code.
                    switch (_wCookie.LastError)
                    {
                        case LogFileCookie.LogFileCookieErrorEnum.PROBLEMS_DURING_SAVE_FILE:
                            errorCode = (int)MonitoringErrorMessageEnum.OperationFailedOpenDatFile;
                            break;
                        case LogFileCookie.LogFileCookieErrorEnum.FileAccessWasDenied:
                            errorCode = (int)MonitoringErrorMessageEnum.OperationFailedFileAccessWasDenied;
                            break;
                        case LogFileCookie.LogFileCookieErrorEnum.NO_ERROR:
                            break;
                        default:
                            errorCode = (int)MonitoringErrorMessageEnum.OperationFailedUnexpectedError;
                            break;
                    }
                }

                // On error no thread is started and the state is left as it was, so Start can be
                // called again once the cause is gone.
                if (errorCode > 0)
                {
                    // errorInStart
                    logInfo("Start() Error....");
                    var svc = BusNavigatorServiceProvider.GetService<IErrorMessageService>();
                    svc.ShowError(errorCode, Internal.DialogFormat.Message, "Logger <" + _logFilePath + ">");
                    return;
                }
                // start logger thread
                _finishedCalled = false;               
                // Set before the thread starts so that the first pass of iterateFrames runs; a
                // Stop in between clears it again.
                _iterateFrames = true;
                _loggerThread = new Thread(loggerThreadStart);
                _loggerThread.SetApartmentState(ApartmentState.STA);
                _loggerThread.Name = "loggerThread";
                _loggerThread.Start();

            }
        }

        /// <summary>
        /// Stops the log operation.
        /// </summary>
        public void Stop()
        {
            logInfo("Stop()");

            // A Stop that comes before the thread has set RUNNING returns at once; the thread, if
            // started, ends at its first pass.
            if (_state != LoggerState.RUNNING)
            {
                _iterateFrames = false;
                return;
            }

            // Clearing the flag lets the current pass finish; after its 250 ms sleep the loop sees
            // the flag, ends, and LogFileHelper.Write returns.
            _iterateFrames = false;
            // Waits at most 5000 ms. The thread sets CONFIGURED in its finally block, so a state
            // still RUNNING afterwards means the thread has not ended yet.
            _loggerThread.Join(5000);

            if (_state == LoggerState.RUNNING)
            {
                logInfo("Stop() loggerThread Join failed....");
            }
            else
            {
                logInfo("Stop() loggerThread terminated.");
            }
        }

        /// <summary>
        /// Configures the logger. If logger is already configured, parameters are overwritten, old settings gets lost.
        /// </summary>
        /// <param name="busType">Type of the <see cref="torneTec.BusNavigator.Monitoring.DataService.BusType"/>.</param>
        /// <param name="duration">Absolute time duration for log-operation.</param>
        /// <param name="append">if set to <c>true</c> [append].</param>
        /// <param name="logFilePath">The log file path.</param>
        /// <exception cref="System.InvalidOperationException">Invalid state.</exception>
        public void Configure(BusType busType, double duration, bool append, string logFilePath)
        {
            lock (_myLock)
            {
                // Only a running logger is refused; INIT and CONFIGURED both accept new settings.
                if (_state == LoggerState.RUNNING)
                    throw new InvalidOperationException("Logger is running and can not be configured.");

                _duration = duration;
                _append = append;
                _logFilePath = logFilePath;

                // D2XX is logged in the LIN format, and FlexRay and E1Bus both in FLX. Any other
                // bus type throws after duration, append and path are already overwritten, leaving
                // the previous bus type and state.
                switch (busType)
                {
                    case BusType.CAN:
                        _logfileBusType = LogFileBusType.CAN;
                        break;
                    case BusType.D2XX:
                        _logfileBusType = LogFileBusType.LIN;
                        break;
                    case BusType.FlexRay:
                    case BusType.E1Bus:
                        _logfileBusType = LogFileBusType.FLX;
                        break;
                    default:
                        throw new InvalidOperationException("Logger bustype is ambigious.");
                }

                logInfo(string.Format("Configure() {0} {1}[sec] append:{2} {3}", _logfileBusType, _duration, _append, _logFilePath));
                // The flag is cleared here; Start sets it again.
                _state = LoggerState.CONFIGURED;
                _iterateFrames = false;
            }

        }

        /// <summary>
        /// Configures the logger. If logger is already configured, parameters are overwritten, old settings gets lost.
        /// </summary>
        /// <param name="busType">Type of the bus.</param>
        /// <param name="append">if set to <c>true</c> append.</param>
        /// <param name="logFilePath">The log file path.</param>
        /// <exception cref="System.InvalidOperationException">Invalid state.</exception>
        public void Configure(BusType busType, bool append, string logFilePath)
        {
            lock (_myLock)
            {
                // Monitor locks are reentrant, so the four-argument overload can take _myLock
                // again without blocking; double.MaxValue removes the time limit.
                Configure(busType, double.MaxValue, append, logFilePath);
            }
        }

        /// <summary>
        /// Gets instance which implements IBnMonitoringClient-Interface.
        /// </summary>
        /// <value>
        /// The monitoring client.
        /// </value>
        public IBnMonitoringClient MonitoringClient
        {
            get { return this; }
        }

        #region IDisposable-Implementation

        public void Dispose()
        {
            logInfo("dispose");
            // Only a running logger is stopped; one still starting or already finished is left
            // alone.
            if (_state == LoggerState.RUNNING)
            {
                Stop();
            }
        }

        #endregion

        #endregion

        #region Private-Members

        private void logInfo(String text)
        {
            if (_wCookie != null)
            {
                foreach (var errMsg in _wCookie.ErrorMessages)
                {
                }
            }
        }

        /// <summary>
        /// Body of the logger thread. Every path ends in the finally, which puts the state back to
        /// CONFIGURED.
        /// </summary>
        private void loggerThreadStart()
        {
            // try to work with no exception
            try
            {
                lock (_myLock)
                {
                    // Drops anything left from a previous run. Under the lock, the clear and the
                    // switch to RUNNING form one step as OnNewMessages sees it.
                    _messageQueue.Clear();
                    _state = LoggerState.RUNNING;
                }

                // LogFileHelper.Write iterates until iterateFrames() ends; Finished follows, also after a write error
                LogFileHelper.Write(_wCookie, iterateFrames());
                // Finished goes through its own thread, so the logger thread ends without waiting
                // for the context's thread.
                var finishedThread = new Thread(finishedThreadStart);
                finishedThread.SetApartmentState(ApartmentState.STA);
                finishedThread.Name = "finishedThread";
                finishedThread.Start();
            }
            catch (ThreadAbortException)
            {
                // An aborted logger thread ends here without raising Finished.
                Thread.ResetAbort();
                // do nothing here
            }
            catch (Exception ex)
            {
                logInfo("loggerThreadStart exception: " + ex.Message);
                // Logging has stopped: Finished tells the caller so.
                var finishedThread = new Thread(finishedThreadStart);
                finishedThread.SetApartmentState(ApartmentState.STA);
                finishedThread.Name = "finishedThread";
                finishedThread.Start();
            }
            finally
            {
                _state = LoggerState.CONFIGURED;
            }
        }

        /// <summary>
        /// Body of each Finished thread; Send blocks it until signalFinished has run through the
        /// captured context.
        /// </summary>
        private void finishedThreadStart()
        {
            // try to work with no exception
            try
            {
                _syncContext.Send(this.signalFinished, null);
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
                // do nothing here
            }
            catch (Exception ex)
            {
                logInfo("finishedThreadStart exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Lazy sequence consumed by LogFileHelper.Write on the logger thread; its body first runs
        /// when Write asks for the first item.
        /// </summary>
        private IEnumerable<IGenericLogFileLineContainer> iterateFrames()
        {
            // Wall-clock start is taken when enumeration begins, so opening the file and starting
            // the thread are not counted.
            _tStart = DateTime.Now;

            bool internalStopThrown = false;
            bool collectingValues = false;

            // this is started as a log operation while the write method is called.
            // see: loggerThreadStart.

            while (_iterateFrames)
            {
                bool isLocked = false;
                DateTime t;
                try
                {
                    // The lock stays held across the yields of the pass. The finally below
                    // releases it at the end of the pass, or when a yield break or disposal of the
                    // enumerator leaves the block.
                    Monitor.Enter(_myLock, ref isLocked);

                    t = DateTime.Now;
                    TimeSpan span = new TimeSpan(t.Ticks - _tStart.Ticks);
                    // Two seconds of grace: with _duration 10, Finished is raised once more than
                    // 12 s have passed since _tStart.
                    if (span.TotalSeconds - 2 > _duration)
                    {
                        // A limit only raises Finished, once per run; lines keep being yielded
                        // until Stop clears the flag or a MonitorStopped event arrives.
                        if (!internalStopThrown)
                        {
                            logInfo("iterateFrames() absolute time range elapsed: internalStop");

                            var finishedThread = new Thread(finishedThreadStart);
                            finishedThread.SetApartmentState(ApartmentState.STA);
                            finishedThread.Name = "finishedThread";
                            finishedThread.Start();

                            internalStopThrown = true;
                        }
                    }
                    // Count is read once per pass. OnNewMessages cannot add while the lock is
                    // held, so this covers every waiting batch.
                    int queueCount = _messageQueue.Count;
                    int queueIndex = 0;

                    while (queueIndex < queueCount)
                    {
                        var messages = (ITimeSortedLinkedList)_messageQueue.Dequeue();
                        foreach (ITimeStamp ts in messages)
                        {
                            if (ts == null)
                                continue;

                            IMonitoringFrame frame = null;
                            if (ts.Item is IMonitoringFrame)
                            {
                                frame = ts.Item as IMonitoringFrame;
                                _appTn = frame.ApplicationTimestamp;

                                if (collectingValues)
                                {
                                    // With _duration 5 and the first frame at 100.0, a frame at
                                    // 105.5 gives 5.5 > 5 and raises Finished.
                                    if (_appTn - _appT0 > _duration)
                                    {
                                        if (!internalStopThrown)
                                        {
                                            logInfo("iterateFrames() frame time range elapsed: internalStop");

                                            var finishedThread = new Thread(finishedThreadStart);
                                            finishedThread.SetApartmentState(ApartmentState.STA);
                                            finishedThread.Name = "finishedThread";
                                            finishedThread.Start();

                                            internalStopThrown = true;
                                        }
                                    }
                                }
                                else
                                {
                                    // The first frame only sets the reference time; the switch
                                    // below still writes it.
                                    _appT0 = frame.ApplicationTimestamp;
                                    collectingValues = true;
                                }
                            }
                            else if (ts.Item is IMonitoringEvent)
                            {
                                IMonitoringEvent ev = ts.Item as IMonitoringEvent;
                                // Events are written for every bus type, wrapped with the
                                // configured bus type.
                                var o = new GenericLogFileLineContainer(ev, _logfileBusType);

                                // Do yield
                                yield return o;

                                // MonitorStopped ends the sequence after the event line is
                                // yielded. The finally releases the lock, Write returns and
                                // loggerThreadStart raises Finished. Items left in the queue stay
                                // there until the next Start clears them.
                                if (ev.EventType == MonitoringEventType.MonitorStopped)
                                {
                                    logInfo("iterateFrames() MonitorStop event received.");
                                    yield break;
                                }
                            }

                            if (frame == null)
                                continue;

                            // Frames are cast to the interface of the configured bus type. A frame
                            // of another type makes the cast throw, which ends Write and reaches
                            // the general catch in loggerThreadStart.
                            switch (_logfileBusType)
                            {
                                case LogFileBusType.CAN:
                                    {
                                        var o = new GenericLogFileLineContainer(
                                            ((ICanMonitoringFrame)frame).AsDatagram);

                                        // Do yield
                                        yield return o;

                                        break;
                                    }
                                case LogFileBusType.LIN:
                                    {
                                        var o = new GenericLogFileLineContainer(
                                            ((ILinMonitoringFrame)frame).AsDatagram);

                                        // Do yield
                                        yield return o;

                                        break;
                                    }
                                case LogFileBusType.FLX:
                                    {
                                        var o = new GenericLogFileLineContainer(
                                            ((IFlxMonitoringFrame)frame).AsDatagram);

                                        // Do yield
                                        yield return o;

                                        break;
                                    }
                                default:
                                    continue;
                            }
                        }
                        queueIndex++;
                    }
                }
                finally
                {
                    if (isLocked)
                    {
                        Monitor.Exit(_myLock);
                    }
                }
                // After the lock is released, one null item is yielded per pass, then the thread
                // sleeps 250 ms. New batches are therefore picked up about every quarter second
                // plus processing time.
                yield return null;
                Thread.Sleep(250);
            }
        }

        /// <summary>
        /// Runs through _syncContext. The _finishedCalled check lets only the first Finished thread
        /// of a run raise the event and report errors; later ones return at once.
        /// </summary>
        private void signalFinished(object arg)
        {
            if (_finishedCalled)
                return;
            _finishedCalled = true;

            logInfo("signalFinished() trigger Finished-Event.");

            if (Finished != null)
                Finished(this, new EventArgs());

            // show error, if present
            int errorCode = 0;

            // After Finished, an error the cookie recorded while writing is mapped to a message
            // code and shown. NO_ERROR shows nothing; unlisted errors show the unexpected-error
            // code.
            switch (_wCookie.LastError)
            {
                case LogFileCookie.LogFileCookieErrorEnum.OperationNotPossible:
                    errorCode = (int)MonitoringErrorMessageEnum.OperationFailedNotPossible;
                    break;
                case LogFileCookie.LogFileCookieErrorEnum.FileAccessWasDenied:
                    errorCode = (int)MonitoringErrorMessageEnum.OperationFailedFileAccessWasDenied;
                    break;
                case LogFileCookie.LogFileCookieErrorEnum.FilenameIsInvalid:
                    errorCode = (int)MonitoringErrorMessageEnum.OperationFailedFilenameIsInvalid;
                    break;
                case LogFileCookie.LogFileCookieErrorEnum.CouldNotOpenLogFile:
                case LogFileCookie.LogFileCookieErrorEnum.DirectoryWasNotFound:
                case LogFileCookie.LogFileCookieErrorEnum.LogFileWriteError:
                case LogFileCookie.LogFileCookieErrorEnum.CouldNotCreateLogFile:
                    errorCode = (int)MonitoringErrorMessageEnum.OperationFailedOpenDatFile;
                    break;
                case LogFileCookie.LogFileCookieErrorEnum.NO_ERROR:
                    break;
                default:
                    errorCode = (int)MonitoringErrorMessageEnum.UnexpectedError;
                    break;
            }

            if (errorCode > 0)
            {
                var svc = BusNavigatorServiceProvider.GetService<IErrorMessageService>();
                svc.ShowError(errorCode, Internal.DialogFormat.Message, "Logger <" + _logFilePath + ">");
            }
        }

        /// <summary>
        /// INIT is the default value of _state, so Start refuses a logger that was never
        /// configured.
        /// </summary>
        private enum LoggerState
        {
            INIT,    // after ctor
            CONFIGURED,
            RUNNING
        }

        #endregion
    }
}
