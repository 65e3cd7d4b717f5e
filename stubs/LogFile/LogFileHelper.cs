// Stands in for the host's log file library (BusNavigatorCommonTypes.LogFileHelper): opens log files through cookies,
// reads their lines section by section and writes a new section of lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CsvHelper;
using torneTec.BusNavigator.Internal;
using ErrorEnum = torneTec.BusNavigator.Internal.LogFileCookie.LogFileCookieErrorEnum;
using StateEnum = torneTec.BusNavigator.Internal.LogFileCookie.LogFileCookieStateEnum;

namespace torneTec.BusNavigator.BusNavigatorCommonTypes
{
    public static class LogFileHelper
    {
        /// <summary>
        /// Opens a log file for reading: reads it once to learn its bus type and sections. A missing file, an
        /// unreadable line or a data length that does not match the bytes puts the cookie in the error state.
        /// </summary>
        public static LogFileCookie CreateReadCookie(string path)
        {
            var cookie = new LogFileCookie(path);
            Scan(cookie);
            return cookie;
        }

        /// <summary>
        /// Opens a log file for writing: creates or empties it, or with append keeps it (a file of another bus type
        /// is an error). A file that cannot be written puts the cookie in the error state.
        /// </summary>
        public static LogFileCookie CreateWriteCookie(string path, bool append, LogFileBusType busType)
        {
            var cookie = new LogFileCookie(path);
            cookie.BusType = busType;
            if (append && File.Exists(path) && new FileInfo(path).Length > 0)
            {
                Scan(cookie);
                if (cookie.State == StateEnum.lfcsError)
                    return cookie;
                if (cookie.BusType != busType)
                {
                    cookie.SetError(ErrorEnum.INCONSISTENT_DATA, path + ": holds " + LogFileLayout.BusName(cookie.BusType) + ", not " + LogFileLayout.BusName(busType));
                    return cookie;
                }
            }
            try
            {
                new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read).Dispose();
            }
            catch (Exception ex)
            {
                if (!IsFileError(ex))
                    throw;
                cookie.SetError(ErrorEnum.PROBLEMS_DURING_SAVE_FILE, path + ": " + ex.Message);
            }
            return cookie;
        }

        /// <summary>
        /// The lines of one section (a negative index means the last) in file order: all its events, and its frames
        /// from fromOnlineTime on. Reads lazily; a line that cannot be read ends the lines and sets the cookie's error.
        /// </summary>
        public static IEnumerable<IGenericLogFileLineContainer> LineIterator(LogFileCookie cookie, int section, double fromOnlineTime)
        {
            if (section < 0)
                section = cookie.NumSections - 1;
            int current = -1;
            foreach (var line in Lines(cookie))
            {
                if (line == null)
                {
                    if (++current > section)
                        yield break;
                    continue;
                }
                if (current == section && (line.ContainsEventData || line.OnlineTime >= fromOnlineTime))
                    yield return line;
            }
        }

        /// <summary>
        /// Appends one section with the given lines (null items are skipped), each frame as a datagram of the
        /// cookie's bus type. Returns false, with the cookie in the error state, if the file cannot be written or a
        /// frame is of another bus.
        /// </summary>
        public static bool Write(LogFileCookie cookie, IEnumerable<IGenericLogFileLineContainer> lines)
        {
            if (cookie.State == StateEnum.lfcsError)
                return false;
            try
            {
                using (var stream = new FileStream(cookie.Path, FileMode.Append, FileAccess.Write, FileShare.Read))
                using (var writer = cookie.Format.CreateWriter(new StreamWriter(stream, new UTF8Encoding(false))))
                {
                    if (stream.Length == 0)
                        writer.Write(new[] { LogFileLayout.Bus, LogFileLayout.BusName(cookie.BusType) });
                    var info = new LogFileCookie.SectionInfo();
                    cookie.SectionInfos.Add(info);
                    writer.Write(new[] { LogFileLayout.Section, cookie.NumSections.ToString() });
                    foreach (var line in lines)
                    {
                        if (line == null)
                            continue;
                        writer.Write(LogFileLayout.Fields(line, cookie.BusType));
                        if (!line.ContainsEventData)
                            info.Add(line.OnlineTime);
                    }
                }
                return true;
            }
            catch (LogFileLayoutException ex)
            {
                cookie.SetError(ex.Error, cookie.Path + ": " + ex.Message);
            }
            catch (Exception ex)
            {
                if (!IsFileError(ex))
                    throw;
                cookie.SetError(ErrorEnum.PROBLEMS_DURING_SAVE_FILE, cookie.Path + ": " + ex.Message);
            }
            return false;
        }

        /// <summary>Reads the whole file: its bus type and the first/last time stamp and frame count of each section.</summary>
        private static void Scan(LogFileCookie cookie)
        {
            cookie.SectionInfos.Clear();
            LogFileCookie.SectionInfo info = null;
            foreach (var line in Lines(cookie))
            {
                if (line == null)
                    cookie.SectionInfos.Add(info = new LogFileCookie.SectionInfo());
                else if (!line.ContainsEventData)
                    info.Add(line.OnlineTime);
            }
        }

        /// <summary>
        /// The event and frame lines of the file, null where a section starts; sets the cookie's bus type from the
        /// file's first record. Errors end the lines and set the cookie's error.
        /// </summary>
        private static IEnumerable<IGenericLogFileLineContainer> Lines(LogFileCookie cookie)
        {
            TextReader reader;
            try
            {
                reader = new StreamReader(cookie.Path, Encoding.UTF8, true);
            }
            catch (Exception ex)
            {
                if (!IsFileError(ex))
                    throw;
                cookie.SetError(ErrorEnum.FILE_NOT_FOUND, cookie.Path + ": " + ex.Message);
                yield break;
            }
            using (reader)
            using (var records = cookie.Format.Read(reader).GetEnumerator())
            {
                bool hasBus = false;
                bool inSection = false;
                while (true)
                {
                    IGenericLogFileLineContainer line = null;
                    long lineNumber = 0;
                    try
                    {
                        if (!records.MoveNext())
                        {
                            if (!hasBus)
                                throw new LogFileLayoutException(ErrorEnum.INCONSISTENT_DATA, "no bus record");
                            break;
                        }
                        lineNumber = records.Current.Line;
                        var fields = records.Current.Fields;
                        string kind = fields.Length > 0 ? fields[0] : "";
                        if (!hasBus)
                        {
                            if (kind != LogFileLayout.Bus || fields.Length < 2)
                                throw new LogFileLayoutException(ErrorEnum.INCONSISTENT_DATA, "the first record is not the bus record");
                            cookie.BusType = LogFileLayout.ParseBusName(fields[1]);
                            hasBus = true;
                            continue;
                        }
                        if (kind == LogFileLayout.Section)
                        {
                            inSection = true;
                        }
                        else if (kind == LogFileLayout.Event || kind == LogFileLayout.Frame)
                        {
                            if (!inSection)
                                throw new LogFileLayoutException(ErrorEnum.INCONSISTENT_DATA, "a line outside of a section");
                            line = LogFileLayout.Parse(fields, cookie.BusType);
                        }
                        else
                        {
                            throw new LogFileLayoutException(ErrorEnum.INCONSISTENT_DATA, "unknown record '" + kind + "'");
                        }
                    }
                    catch (LogFileLayoutException ex)
                    {
                        cookie.SetError(ex.Error, cookie.Path + "(" + lineNumber + "): " + ex.Message);
                        yield break;
                    }
                    catch (Exception ex)
                    {
                        if (!(ex is CsvHelperException) && !IsFileError(ex))
                            throw;
                        cookie.SetError(ErrorEnum.INCONSISTENT_DATA, cookie.Path + "(" + lineNumber + "): " + ex.Message);
                        yield break;
                    }
                    yield return line;
                }
            }
        }

        private static bool IsFileError(Exception ex)
        {
            return ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException
                || ex is NotSupportedException || ex is System.Security.SecurityException;
        }
    }
}
