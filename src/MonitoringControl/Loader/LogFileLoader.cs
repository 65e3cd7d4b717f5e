/*
 * Reads one bus type's datagrams from a log file. ParseLogFile opens the file and checks that its
 * bus type matches T, and it must run before FramesRequest. FramesRequest then streams the tail of
 * one section. Event lines go into a caller-supplied list, and all other lines are yielded as T.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.BusNavigator.Internal;
using torneTec.BusNavigator.Automation;
using torneTec.BusNavigator.BusNavigatorCommonTypes;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Common;

namespace torneTec.BusNavigator.MonitoringControl.Loader
{
    public class LogFileLoader<T>
    {
        private LogFileCookie cookie;
        private double timeStart;
        private double timeDelta = 5;

        public bool ParseLogFile(string logFilePath)
        {
            cookie = LogFileHelper.CreateReadCookie(logFilePath);
            // A file that cannot be read reports its read error; a readable file of another bus
            // type than the one mapped for T is rejected with 2013.
            if (cookie.State == LogFileCookie.LogFileCookieStateEnum.lfcsError)
                throw new LogFileException(AlienHelper.GetLoadErrorCode(cookie.LastError));
            if (AlienHelper.GetLogFileBustype<T>() != (cookie.BusType))
                throw new LogFileException(2013);
            return true;
        }

        /// <summary>
        /// This is an iterator, so nothing here runs, including the section choice, until the
        /// result is enumerated. A negative section index selects the last section.
        /// </summary>
        public IEnumerable<T> FramesRequest(int request, IList<IMonitoringEvent> eventContainer, int sectionIndex)
        {
            if (sectionIndex < 0)
                sectionIndex = (cookie.NumSections - 1);
            double firstTimeStamp = cookie.SectionInfos[sectionIndex].FirstTimeStamp;
            double lastTimeStamp = cookie.SectionInfos[sectionIndex].LastTimeStamp;
            ulong numFrames = cookie.SectionInfos[sectionIndex].NumFrames;
            double timeDiff = lastTimeStamp - firstTimeStamp;
            double framesPerSeconds = numFrames / timeDiff;
            // Estimates the start time so that about request frames remain, from the section's
            // average rate, then goes back another timeDelta seconds, but not before the section
            // start. For example, with a section from 0 to 100 s and 10000 frames, the rate is 100
            // per second. A request of 500 then starts at 100 - 5 - 5 = 90 s.
            this.timeStart = Math.Max(firstTimeStamp, lastTimeStamp - request / framesPerSeconds - timeDelta);
            foreach(var gcontainer in LogFileHelper.LineIterator(cookie, sectionIndex, timeStart))
            {
                if (!gcontainer.ContainsEventData)
                {
                    yield return (T) gcontainer.AsDatagram();
                    continue;
                }
                eventContainer.Add(gcontainer.EventContainer);
            }
            // A read error is only reported after the line iteration ends, so frames already
            // yielded stay with the caller when the exception is thrown.
            if (cookie.State == LogFileCookie.LogFileCookieStateEnum.lfcsError)
                throw new LogFileException(AlienHelper.GetLoadErrorCode(cookie.LastError));
        }
    }
    public class FLXLogFileLineConverter : IConverter<FLXDatagram, IGenericLogFileLineContainer>
    {
        public IGenericLogFileLineContainer Convert(FLXDatagram a)
            {
                return new GenericLogFileLineContainer(a);
            }
    }
}
