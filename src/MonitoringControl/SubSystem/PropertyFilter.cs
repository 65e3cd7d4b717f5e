/*
 * Wraps another property getter and hides properties that filter rules disallow for one datagram.
 * The first rule whose predicate matches decides: it returns the nested value if Check passes the
 * property, and null otherwise. When no rule matches, or there are no rules, the nested value is
 * returned.
 */
using System.Collections.Generic;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;

namespace torneTec.BusNavigator.MonitoringControl.SubSystem {
	
    public class PropertyFilter<T>: IHorizontalPropertyGetter {		
        private readonly IHorizontalPropertyGetter nestedPropertyGetter;
		private T datagram;
        private readonly IEnumerable<IFilterRule<T>> _filterRules;

        public PropertyFilter( IHorizontalPropertyGetter nestedPropertyGetter, ref T datagram, IEnumerable<IFilterRule<T>> filterRules ) {
            this.nestedPropertyGetter = nestedPropertyGetter;
			// Copied into a field at construction, so for a value type T later changes to the
			// caller's variable are not seen.
			this.datagram = datagram;
            this._filterRules = filterRules;
        }
        public object GetValue( Property p ) {
            foreach( IFilterRule<T> rule in _filterRules ) {
                if( rule.Predicate( ref datagram ) ) {
                    if( rule.Check( p ) ) {
                        return nestedPropertyGetter.GetValue( p );
                    }
                    else {
                        return null;
                    }
                }
            }
            return nestedPropertyGetter.GetValue( p );
        }
    }
}
