/*
 * Exposes an array of signals as value-information getters, wrapping each signal in a
 * SignalValueSupport. The array is fetched from the delegate on first use and then cached, while
 * Count calls its own delegate every time.
 */
using System;
using System.Collections.Generic;
using torneTec.BusNavigator.Monitoring.DataService.Data;


namespace torneTec.BusNavigator.Monitoring.DataService
{
    public struct SignalsValueSupport : IValueSupport, IEnumerable<IHorizontalPropertyGetter> 
    {
        readonly Func<Signal[]> signalsFunc;
        readonly Func<int> countFunc;
        Signal[] signalArray;

        Signal[] Signals
        {
            get 
            {
                // The cache lives in this struct instance, so a copy that has not yet fetched the
                // array calls signalsFunc again.
                if(signalArray == null)
                    signalArray = signalsFunc();
                return signalArray;
            }
        }

        public SignalsValueSupport(Func<Signal[]> signalsFunc, Func<int> countFunc)
        {
            this.signalsFunc = signalsFunc;
            this.countFunc = countFunc;
            this.signalArray = null;

        }
        public int Count
        {
            // Count does not come from the array length, so it may differ from the number of
            // signals that indexing and enumeration see.
            get { return countFunc(); }
        }

        public IHorizontalPropertyGetter GetValueInformation(int index)
        {
            return new SignalValueSupport(Signals[index]);
        }

        public IValueSupport GetNestedValueSupport(int index)
        {
            return null;
        }


        
        public IEnumerator<IHorizontalPropertyGetter> GetEnumerator()
        {
            // An iterator in a struct works on a copy of this, so an array fetched here is not
            // cached back into the original.
            foreach (var signal in Signals)
                yield return new SignalValueSupport(signal);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            foreach (var signal in Signals)
                yield return new SignalValueSupport(signal);
        }
    }
}
