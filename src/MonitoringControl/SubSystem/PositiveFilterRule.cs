/*
 * Pairs a predicate on T with a set of properties, and Check returns true only for properties in
 * the set, the inverse of NegativeFilterRule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.BusNavigator.Monitoring.DataService.Generated;

namespace torneTec.BusNavigator.MonitoringControl.SubSystem
{
   public class PositiveFilterRule<T> : IFilterRule<T>
   {
      private RefPredicate<T> predicate;
      private ISet<Property> properties;

      public PositiveFilterRule(RefPredicate<T> predicate, ISet<Property> properties)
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
      /// For example, with a set holding only Id, Check(Id) is true and Check(Time) is false.
      /// </summary>
      public bool  Check(Property p)
      {
         if (this.properties.Contains(p))
         {
            return true;
         }
         else
         {
            return false;
         }

 	   }
   }
}
