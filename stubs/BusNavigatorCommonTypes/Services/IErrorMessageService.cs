// Stands in for the host's IErrorMessageService (torneTec.BusNavigator.BusNavigatorCommonTypes.Services): shows an error by its code.
using torneTec.BusNavigator.Internal;

namespace torneTec.BusNavigator.BusNavigatorCommonTypes.Services
{
    public interface IErrorMessageService
    {
        /// <summary>
        /// Shows error errorCode; format tells whether text is a file name (File) or a message (Message).
        /// </summary>
        void ShowError(int errorCode, DialogFormat format, string text);
    }
}
