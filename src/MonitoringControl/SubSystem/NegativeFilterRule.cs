/*
 * Pairs a predicate on T with a set of properties, and Check returns true for any property outside
 * the set and false for any property inside it, the inverse of PositiveFilterRule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.BusNavigator.Monitoring.DataService.Generated;

namespace torneTec.BusNavigator.MonitoringControl.SubSystem
{
   public class NegativeFilterRule<T> : IFilterRule<T>
   {
      private RefPredicate<T> predicate;
      private ISet<Property> properties;

      public NegativeFilterRule(RefPredicate<T> predicate, ISet<Property> properties)
      {
         this.predicate = predicate;
         this.properties = properties;
      }

      public RefPredicate<T> Predicate
      {
         get
         {
            return this.predicate;
         }
      }

      /// <summary>
      /// For example, with a set holding only Id, Check(Id) is false and Check(Time) is true.
      /// </summary>
      public bool  Check(Property p)
      {
         if (this.properties.Contains(p))
         {
            return false;
         }
         else
         {
            return true;
         }

 	   }
   }
}
