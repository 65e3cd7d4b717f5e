/*
 * Pairs an indirect comparer with an array generator so the two can be passed around together as
 * one value.
 */
namespace torneTec.BusNavigator.Monitoring.DataService
{
    using torneTec.BusNavigator.Monitoring.DataService.Comparers;

    /// <summary>
    /// This is a struct with public mutable fields, so each assignment or argument pass copies the
    /// pair.
    /// </summary>
    public struct VerticalSupport
    {
        public IIndirectComparer comparer;
        public IArrayGenerator generator;

        public VerticalSupport(IIndirectComparer comparer, IArrayGenerator generator)
        {
            this.comparer = comparer;
            this.generator = generator;
        }
    }
}
