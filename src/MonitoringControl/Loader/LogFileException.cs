using System;

namespace torneTec.BusNavigator.MonitoringControl.Loader
{
  /// <summary>
  /// Exception which indicates a LogFile error.
  /// </summary>
  /// <remarks><important preliminary="yes">For Internal use Only</important></remarks>
  public class LogFileException : Exception
  {
    // the error code
    private readonly int errorCode;

    /// <summary>
    /// Initializes a new LogFileException
    /// </summary>
    /// <param name="errorCode">The logical error code.</param>
    public LogFileException(int errorCode)
    {
      // The base Exception is built without a message, so the code is available only through
      // ErrorCode.
      this.errorCode = errorCode;
    }


    /// <summary>
    /// Gets the error code.
    /// </summary>
    public int ErrorCode
    {
      get
      {
        return errorCode;
      }
    }

    
  }
}
