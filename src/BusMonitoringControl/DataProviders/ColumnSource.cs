/*
 * Supplies the columns a monitoring view offers for one bus type. Available columns come from the
 * BusTypeAttribute markings on the Property enum, read by reflection. Default columns come from
 * the view settings that the delegate returns. Display names and the default sort column come from
 * shared helpers.
 */
using System;
using System.Collections.Generic;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView;
using torneTec.BusNavigator.MonitoringControl;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using System.Linq;
using System.Reflection;

namespace torneTec.BusNavigator.BusMonitoringControl.DataProviders
{
	internal class ColumnSource : VirtualTreeListViewInterfaces.IColumnSource
	{
		private readonly BusType busType;
		/// <summary>
		/// Called on every enumeration of DefaultProperties, so changed settings are picked up
		/// without a new instance.
		/// </summary>
		private readonly Func<ViewSettings> defaultS;

		public ColumnSource(BusType busType, Func<ViewSettings> defaultS)
		{
			this.busType = busType;
			this.defaultS = defaultS;
		}

		public static ColumnSource CreateInstance(BusType busType, Func<ViewSettings> defaultS)
		{
			return new ColumnSource(busType, defaultS);
		}

		public IEnumerable<int> AvailableProperties
		{
			get
			{
				List<int> result = new List<int>();
				foreach (FieldInfo fieldInfo in typeof(Property).GetFields(BindingFlags.Static | BindingFlags.Public))
				{
					foreach (BusTypeAttribute attribute in fieldInfo.GetCustomAttributes(typeof(BusTypeAttribute), true))
					{
						// BusType is a flag mask: a Property member qualifies when any flag
						// overlaps this instance's bus type. Members without a display string, and
						// the Icon Name and Color entries, are left out.
						if ((attribute.BusType & this.busType) != 0 && attribute.DisplayString != null && !attribute.DisplayString.Equals("Icon Name") &&!attribute.DisplayString.Equals("Color"))
						{
							// Enum members are public static literal fields, so the raw constant
							// is the Property value used as column ID.
							result.Add((int)fieldInfo.GetRawConstantValue());
						}
					}
				}
				return result;				
			}
		}

		public IEnumerable<int> DefaultProperties
		{
			get
			{
				// The query is lazy, so the filter and the cast run only when the caller
				// enumerates the result.
				return defaultS().ConfiguredColumns.Where(a => (a.IsConfigured && (ColumnSettings)a != null)).Select(x => ((ColumnSettings)x).ID);
			}
		}

		public string GetDisplayStringForProperty(int id)
		{
			return Helper.GetDisplayStringForProperty(id, this.busType);
		}

		public int DefaultSortingProperty
		{
			get 
			{
				return (int)MonitoringConstants.DefaultSortingProperty;
			}
		}
	}
}
