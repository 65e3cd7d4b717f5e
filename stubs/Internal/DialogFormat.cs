// Stands in for the host's DialogFormat (torneTec.BusNavigator.Internal): what the text given with an error is.
namespace torneTec.BusNavigator.Internal
{
    public enum DialogFormat
    {
        /// <summary>The text is a message.</summary>
        Message,
        /// <summary>The text is the name of the file the error is about.</summary>
        File
    }
}
