using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.BusNavigator.BusNavigatorCommonTypes;
using torneTec.BusNavigator.Internal;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.MonitoringControl.Loader
{
    /// <summary>
    /// Creates an log file with the passed content.
    /// </summary>
    public class LogFileSaver<T>
    {
        private LogFileCookie cookie;

        /// <summary>
        /// Creates the write cookie for the log file and sets its bus type.
        /// </summary>
        public bool ParseLogFile(string logFilePath)
        {
            // The cookie must exist before WriteFramesRequest is called; that method reads it
            // without a null check.
            cookie = LogFileHelper.CreateWriteCookie(logFilePath, false, AlienHelper.Convert(BusTypeSelector.SelectBusType<T>()));
            // The bus type is set after creation, so it is assigned even when the cookie ends up
            // in the error state and the call throws.
            cookie.BusType = AlienHelper.GetLogFileBustype<T>();
            if (cookie.State == LogFileCookie.LogFileCookieStateEnum.lfcsError)
            {
                throw new LogFileException(AlienHelper.GetSaveErrorCode(cookie.LastError));
            }
            return true;
        }

        /// <summary>
        /// Writes the content of the log file.
        /// The containers are written by their online time property.
        /// All the containers are casted to the interface IGenericLogFileLineContainer.
        /// </summary>
        public void WriteFramesRequest(IEnumerable<T> datagrams, int count, IEnumerable<IMonitoringEvent> events)
        {
            // A null event list is treated as no events, so only the converted frames are written.
            events = events ?? new List<IMonitoringEvent>(0);
            var logfileBusType = AlienHelper.GetLogFileBustype<T>();
            IConverter<T,IGenericLogFileLineContainer> converter = 
                DatagramConverterFactoryMethod.CreateConverter<T>();

            // Take(count) limits only the frames; every event is still merged in. The comparer
            // never returns 0, so a frame and an event with equal online time are ordered by
            // Merge's own tie handling.
            LogFileHelper.Write(cookie,
                datagrams.ConvertAny(converter.Convert).Take(count).Merge(events.ConvertAny(e => new GenericLogFileLineContainer(e, logfileBusType)), (a, b) => a.OnlineTime > b.OnlineTime ? 1: -1));
            // Write reports failure only through the cookie state, so the state is checked after
            // writing and turned into an exception.
            if (cookie.State == LogFileCookie.LogFileCookieStateEnum.lfcsError)
            {
                throw new LogFileException(AlienHelper.GetSaveErrorCode(cookie.LastError));
            }
        }

    }
}
