// Stands in for the host's log file library (Internal.LogFileCookie): the handle of one log file opened for reading
// or writing, with its state, last error, bus type and sections.
using System.Collections.Generic;
using torneTec.BusNavigator.BusNavigatorCommonTypes;

namespace torneTec.BusNavigator.Internal
{
    public class LogFileCookie
    {
        public enum LogFileCookieStateEnum
        {
            lfcsOk,
            lfcsError
        }

        public enum LogFileCookieErrorEnum
        {
            NO_ERROR,
            FILE_NOT_FOUND,
            INCONSISTENT_DATA,
            INVALID_LENGTH_OF_DATA_FOR_DATAGRAM,
            INVALID_SIGNAL_VALUE,
            INCOMPATIBLE_PDU_VERSION,
            INCOMPATIBLE_PDU_AND_SIGNAL_VERSION,
            PROBLEMS_DURING_SAVE_FILE,
            // Names the logger switches on.
            OperationNotPossible,
            FileAccessWasDenied,
            FilenameIsInvalid,
            CouldNotOpenLogFile,
            DirectoryWasNotFound,
            LogFileWriteError,
            CouldNotCreateLogFile
        }

        /// <summary>First and last online time stamp and frame count of one section.</summary>
        public class SectionInfo
        {
            public double FirstTimeStamp { get; internal set; }
            public double LastTimeStamp { get; internal set; }
            public ulong NumFrames { get; internal set; }

            internal void Add(double onlineTime)
            {
                if (NumFrames == 0)
                    FirstTimeStamp = onlineTime;
                LastTimeStamp = onlineTime;
                NumFrames++;
            }
        }

        private readonly List<SectionInfo> sectionInfos = new List<SectionInfo>();
        private readonly List<string> errorMessages = new List<string>();

        internal LogFileCookie(string path)
        {
            Path = path;
            Format = LogFileFormat.ByExtension(path);
        }

        public LogFileCookieStateEnum State { get; private set; }
        public LogFileCookieErrorEnum LastError { get; private set; }
        public LogFileBusType BusType { get; set; }
        public int NumSections { get { return sectionInfos.Count; } }
        public IList<SectionInfo> SectionInfos { get { return sectionInfos; } }
        public IEnumerable<string> ErrorMessages { get { return errorMessages; } }

        internal string Path { get; private set; }
        internal LogFileFormat Format { get; private set; }

        internal void SetError(LogFileCookieErrorEnum error, string message)
        {
            State = LogFileCookieStateEnum.lfcsError;
            LastError = error;
            errorMessages.Add(message);
        }
    }
}
