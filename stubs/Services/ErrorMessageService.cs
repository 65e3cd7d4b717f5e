// Stands in for the host's error dialog service (an IErrorMessageService): reports the code and its file or message.
using System;
using System.Windows.Forms;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Services;
using torneTec.BusNavigator.Internal;

namespace torneTec.BusNavigator.Stubs.Services
{
    /// <summary>
    /// Writes every error to standard error and, while a window is open, also shows it in a
    /// message box on that window's thread.
    /// </summary>
    public class ErrorMessageService : IErrorMessageService
    {
        public void ShowError(int errorCode, DialogFormat format, string text)
        {
            string message = format == DialogFormat.File
                ? string.Format("Error {0}: file \"{1}\"", errorCode, text)
                : string.Format("Error {0}: {1}", errorCode, text);
            Console.Error.WriteLine(message);

            if (Application.OpenForms.Count == 0)
                return;
            Form owner = Application.OpenForms[0];
            Action show = () => MessageBox.Show(owner, message, "Error " + errorCode, MessageBoxButtons.OK, MessageBoxIcon.Error);
            if (owner.InvokeRequired)
                owner.BeginInvoke(show);
            else
                show();
        }
    }
}
