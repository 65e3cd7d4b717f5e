/*
 * Ordered, enumerable collection of IColumn objects tied to an ITableModel. Besides list edits
 * such as add, insert, move, remove and clear, it reads and sets widths, advances or refreshes
 * sorting, and builds new columns. Each kind of change has its own event. SuspendEvents and
 * ResumeEvents bracket a batch of changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.TableModel
{
		public interface IColumnModel : IEnumerable<IColumn>, IEnumerable
		{
				void Add(IColumn c);
				bool Remove(IColumn c);
				void Insert(Int32 index, IColumn c);
                void Move(IColumn a, int to);
				bool Contains(IColumn c);
				Int32 IndexOf(IColumn c);
				void Clear();
				Int32 Count { get; }
				ITableModel Model { get; set; }

				IColumn this[Int32 index] {get;}

                #region Width Handling
                /// <summary>
                /// Widths are read and written by column ID, not by position in the model.
                /// </summary>
                Int32 GetWidth(Int32 id);
                void SetWidth(Int32 id, Int32 width);
                #endregion

                #region Sorting Handling

                void IncrementSorting(IColumn column);
                void UpdateSorting();
                #endregion
	

                #region Events
                event ColumnEventHandler ColumnDeleted;
                event ColumnEventHandler ColumnAdded;
                event ColumnEventHandler ColumnInserted;
                event ColumnEventHandler ColumnWidthChanged;
                event ColumnSortingEventHandler ColumnSortingChanged;
                event ExtendedColumnEventHandler ColumnMoved;
                event System.EventHandler ColumnsSortingChanged;
                event System.EventHandler ColumnStructureChanged;
                event System.EventHandler ColumnsChanged;
                void SuspendEvents();
                void ResumeEvents();
                #endregion

                #region Column Creation

                IColumn CreateColumn(Int32 id, string displayString);
                IColumn CreateColumn(Int32 id, string displayString, SortOrder o, Int32 width);

                #endregion
		}
}
