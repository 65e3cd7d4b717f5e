namespace torneTec.BusNavigator.Monitoring.DataService.Common
{
    public partial class StaticStaticBufferBridge<A, B, Converter>
    {
        /// <summary>
        /// Converts the source element just written at index and appends the results to the
        /// target buffer, which replaces its own oldest entries once full.
        /// </summary>
        void staticBuffer_ElementAdded(object sender, int index)
        {
            foreach (B b in converter.Convert(ref sourceItems[index]))
            {
                destinationBuffer.Add(b);
            }
        }

        void staticBuffer_ElementReplaced(object sender, int index)
        {
            staticBuffer_ElementAdded(sender, index);
        }
    }
}
