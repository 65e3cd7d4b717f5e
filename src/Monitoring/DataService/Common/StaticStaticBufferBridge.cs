using torneTec.BusNavigator.BusMonitoringControl.Data;
using torneTec.BusNavigator.Internal;

namespace torneTec.BusNavigator.Monitoring.DataService.Common
{
    /// <summary>
    /// Converter that maps between two static buffers.
    /// Hooks event handlers on the source buffer events and
    /// maps the continuously incoming data to a target buffer.
    /// </summary>
    public partial class StaticStaticBufferBridge<A, B, Converter>
        where B : struct
        where Converter : INConverter<A, B>
    {
        /// <summary>
        /// Converted values are written here as the source buffer reports changes.
        /// </summary>
        StaticBuffer<B> destinationBuffer;

        Converter converter;

        /// <summary>
        /// This array is shared with the producer and reused for each conversion to avoid
        /// allocations.
        /// </summary>
        readonly A[] sourceItems;

        /// <summary>
        /// Converter that maps between two static buffers.
        /// Hooks event handlers on the source buffer events and
        /// maps changes to the source buffer data to thetarget buffer.
        /// </summary>
        /// <param name="sourceBuffer">fillable source buffer (provides buffer handling events).</param>
        /// <param name="converter">converter that implements either the INConverter interfaces</param>
        /// <param name="destinationBuffer">target buffer managed by this converter.</param>
        /// <param name="sourceItems">An optimization instance (shared by producer and converter to asoid
        /// allocation in each time slot.</param>
        public StaticStaticBufferBridge(IBufferIndexedValueEventSupport sourceBuffer,
                                  Converter converter,
                                  StaticBuffer<B> destinationBuffer,
                                  A[] sourceItems)
        {
            this.destinationBuffer = destinationBuffer;
            this.sourceItems = sourceItems;
            this.converter = converter;

            // ElementReplacing is not subscribed, so only the after-write events drive the
            // conversion.
            sourceBuffer.ElementAdded += staticBuffer_ElementAdded;
            sourceBuffer.ElementReplaced += staticBuffer_ElementReplaced;
        }

        public StaticBuffer<B> DestinationBuffer
        {
            get { return destinationBuffer; }
        }

    }
}
