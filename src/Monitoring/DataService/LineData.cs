/*
 * Holds the display data for one tree-list row: cell strings, icon, expansion state, depth,
 * sibling position and an optional color. Helper turns Property values and other enums into
 * display strings by reading their attributes through reflection.
 */
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using System;
using System.Drawing;
using torneTec.BusNavigator.Monitoring.DataService.Generated;

namespace torneTec.BusNavigator.Monitoring.DataService {
	public class LineData : ILineData {
		string[] values;
		string iconName;
		bool expanded;
		bool isExpandable;
		Color color;
		bool[] parentLines;
		bool firstSibling;
		bool lastSibling;
		int level;
		int childCount;
        public string[] Values { get { return values; } }
		public string IconName { get { return iconName; } }
		public bool Expanded { get { return expanded; } }		
		public bool IsExpandable{ get { return isExpandable; } }
		/// <summary>
		/// The only settable member, so the parent-line flags can be swapped after construction;
		/// the array is stored as passed, not copied.
		/// </summary>
		public bool[] ParentLines { 
			get { return parentLines; } 
			set { 
				parentLines = value;
			} 
		}
		public bool FirstSibling { get { return firstSibling; } }
		public bool LastSibling { get { return lastSibling; } }
		public int Level { get { return level; } }
		public Color Color { get { return color; } }

		/// <summary>
		/// The sibling flags are stored inverted: a row with no predecessor is the first sibling,
		/// and one with no successor is the last. This overload leaves the color as Color.Empty.
		/// </summary>
		public LineData( string[] values, string iconName, 
			bool expanded, bool isExpandable,
			bool[] parentLines, bool hasPredecessor, bool hasSuccessor,
			int level) {
			this.values = values;
			this.iconName = iconName;
			this.expanded = expanded;
			this.isExpandable = isExpandable;
			this.parentLines = parentLines;
			this.firstSibling = !hasPredecessor;
			this.lastSibling = !hasSuccessor;
			this.level = level;
			this.color = Color.Empty;
		}
		
		public LineData( string[] values, string iconName, 
			bool expanded, bool isExpandable,
			bool[] parentLines, bool hasPredecessor, bool hasSuccessor,
			int level, Color color) {
			this.values = values;
			this.iconName = iconName;
			this.expanded = expanded;
			this.isExpandable = isExpandable;
			this.parentLines = parentLines;
			this.firstSibling = !hasPredecessor;
			this.lastSibling = !hasSuccessor;
			this.level = level;
			this.color = color;
		}

		public string this[ int index]{
			get { return values[index]; }
		}
	}


	public static class Helper {

		public static string GetDisplayStringForProperty(int id, BusType bt) {
			// Any int is accepted. For an undefined value, ToString yields the number, GetField
			// finds nothing and the method returns null. Otherwise it returns the display string
			// of the first BusType attribute that shares a bit with bt, or null if none does.
			Property prop = (Property)id;
			Type propertyType = typeof(Property);

			System.Reflection.FieldInfo fieldInfo = propertyType.GetField(prop.ToString(), 
				System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
			if( fieldInfo != null) {
				foreach (BusTypeAttribute bta in fieldInfo.GetCustomAttributes(typeof(BusTypeAttribute), true)) {
					if ( (bta.BusType & bt) != 0) {
						return bta.DisplayString;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first DisplayString attribute's text, or the enum's own ToString when the
		/// field has none.
		/// </summary>
		public static string GetDisplayStringForEnum( this Enum e) {
			Type type = e.GetType();
			System.Reflection.FieldInfo fieldInfo = type.GetField(e.ToString(), System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
			if( fieldInfo != null) {
				foreach( DisplayStringAttribute dsa in fieldInfo.GetCustomAttributes(typeof(DisplayStringAttribute), true)) {
					return dsa.DisplayString;
				}
			}
			return e.ToString();

		}
	}
}
