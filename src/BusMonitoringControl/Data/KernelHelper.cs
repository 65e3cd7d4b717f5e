/*
 * Keeps the row layout of a virtual tree list over a message buffer and turns the visible rows
 * into display lines. Each message is an element of an order-statistic tree holding buffer
 * indexes, and its size is the number of rows it takes: 1 when collapsed, or 1 plus all its nested
 * lines when expanded. Expand, Collapse, AddLatest, RemoveReplaced and the group helpers keep
 * these sizes in step with the nested value supports. GetLineData finds the message at a total row
 * position and walks on through the messages and their nested value supports, counting rows in a
 * shared ref position until a maximum position is passed. Cell text comes from a per-property
 * format table combined with static and service-provided formatters.
 */
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;
using torneTec.BusNavigator.BusNavigatorDataStructures.Common;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.DataStructures.Interface;
using torneTec.BusNavigator.DataStructures.OrderStatisticTree;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Formatter;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using IServiceProvider = torneTec.BusNavigator.MonitoringControl.IServiceProvider;

namespace torneTec.BusNavigator.BusMonitoringControl.Data
{        
    public static class KernelHelper
    {
        /// <summary>
        /// Cycles the sort state on each call: a new property sorts ascending, the same property
        /// again turns on the inverse comparer, and a third time clears the sort. For example, with
        /// Id active and not inverted, CalcSorting(Id) sets the inverse flag; calling it again sets
        /// currentIndex to null; calling it with Time at any point sorts by Time ascending.
        /// </summary>
        public static void CalcSorting(Property newIndex, ref Property? currentIndex, ref bool hasInverseComparer)
        {
            if (currentIndex.HasValue)
            {
                if (newIndex == currentIndex)
                {
                    // atm we dont use sorting other than properties
                    // reset sorting
                    if (hasInverseComparer)
                    {
                        currentIndex = null;
                        hasInverseComparer = false;
                    }
                    // Sort inversed
                    else
                    {
                        hasInverseComparer = true;
                    }
                }
                else
                {
                    currentIndex = newIndex;
                    hasInverseComparer = false;
                }
            }
            else
            {
                currentIndex = newIndex;
                hasInverseComparer = false;
            }
        }


        /// <summary>
        /// Counts every line below a node at all depths, so an expanded row always opens fully: 3
        /// children where the second has 2 children of its own gives 3 + 2 = 5.
        /// </summary>
        static int GetNestedLineCount(IValueSupport vs)
        {
            int count = vs.Count;
            for (int i = 0; i < vs.Count; i++)
            {
                var ivs = vs.GetNestedValueSupport(i);
                if (ivs != null)
                    count += GetNestedLineCount(ivs);
            }
            return count;
        }
        /// <summary>
        /// The message row at totalPosition must have a nested value support, because its line
        /// count is read from it.
        /// </summary>
        public static void Expand(IValueSupport vs, IIndexedSorted<int> messages, int totalPosition)
        {
            int sublevelTotalPosition;
            // Select maps the total row position to the message element that covers it; the offset
            // within that element is not needed here.
            int index = messages.Select(totalPosition, out sublevelTotalPosition);
            var ivs = vs.GetNestedValueSupport(index);
            int nestedLines = GetNestedLineCount(ivs);
            // The new size is the message row itself plus every nested line, so the overall size
            // grows by the nested line count.
            messages.SetSize(index, 1 + nestedLines);
        }

        /// <summary>
        /// Shrinking the selected element back to one row hides all its nested lines in one step.
        /// </summary>
        public static void Collapse(IIndexedSorted<int> messages, int totalPosition)
        {            
            messages.SetSizeSelected(totalPosition, 1);
        }

        /// <summary>
        /// The overall size reported by the tree is the number of rows the view shows, because each
        /// message is sized to its visible rows.
        /// </summary>
        public static int GetCount(IIndexedSorted<int> messages)
        {
            return messages.OverallSize;
        }

        /// <summary>
        /// Static views keep one row per identifier: the row moves to the newest buffer index and
        /// keeps its expansion, also when the identifier comes back after its frame was overwritten.
        /// </summary>
        public static void AddLatest<TId>(IValueSupport vs, IIndexedSorted<int> messages, IDictionary<TId, int> currentIDs,
            IDictionary<TId, int> exChildCounts, TId id, int index)
        {
            int old, size;
            // The row size decides whether the new row is expanded: an existing row gives its
            // current size, a row dropped by RemoveReplaced gives the size stored then, and a new
            // identifier starts collapsed at 1.
            if (currentIDs.TryGetValue(id, out old))
            {
                size = messages.GetSize(old);
                messages.Delete(old);
            }
            else if (exChildCounts.TryGetValue(id, out size))
                exChildCounts.Remove(id);
            else
                size = 1;
            currentIDs[id] = index;
            // An expanded row is resized from the new frame's nested lines rather than given the
            // old size, because the new frame can have a different number of nested lines.
            messages.Add(index, size > 1 ? 1 + GetNestedLineCount(vs.GetNestedValueSupport(index)) : 1);
        }

        /// <summary>
        /// Drops the row of an identifier whose latest frame is about to be overwritten; the slot
        /// still holds that frame, so the tree can find it.
        /// </summary>
        public static void RemoveReplaced<TId>(IIndexedSorted<int> messages, IDictionary<TId, int> currentIDs,
            IDictionary<TId, int> exChildCounts, TId id, int index)
        {
            int current;
            // Acts only when the slot being overwritten holds the identifier's latest row; an
            // older frame of that identifier has no row of its own here.
            if (currentIDs.TryGetValue(id, out current) && current == index)
            {
                // The size is kept so that AddLatest can restore the expansion when the identifier
                // comes back.
                exChildCounts[id] = messages.GetSize(index);
                messages.Delete(index);
                currentIDs.Remove(id);
            }
        }

        /// <summary>
        /// Hierarchical views: the message joins the group of its key; a new key gets a collapsed
        /// group, and an expanded group shows the new message row as well.
        /// </summary>
        public static void AddToGroup<TKey>(IIndexedSorted<Pair<TKey, IIndexedSorted<int>>> groups, TKey key, int index, IComparer<int> comparer)
        {
            // The probe pair carries only the key and a null message tree, so the lookup relies on
            // the groups' comparer ordering by key alone.
            SizedValue<Pair<TKey, IIndexedSorted<int>>> group = groups.GetElement(new Pair<TKey, IIndexedSorted<int>>(key, null));
            if (group.IsEmpty)
            {
                IIndexedSorted<int> messages = new OrderStatisticTree<int>(comparer);
                messages.Add(index);
                // A new group has size 1, meaning only its collapsed header row is visible.
                groups.Add(new Pair<TKey, IIndexedSorted<int>>(key, messages), 1);
            }
            else
            {
                group.Value.b.Add(index);
                // Size above 1 marks an expanded group; its visible rows then grow by the new
                // message's single row, e.g. from 4 to 5.
                if (group.Size > 1)
                    group.Size += 1;
            }
        }

        /// <summary>
        /// Hierarchical views: runs before the slot is overwritten, while the comparer still sees the
        /// old message; a group whose last message goes is removed.
        /// </summary>
        public static void RemoveFromGroup<TKey>(IIndexedSorted<Pair<TKey, IIndexedSorted<int>>> groups, TKey key, int index)
        {
            SizedValue<Pair<TKey, IIndexedSorted<int>>> group = groups.GetElement(new Pair<TKey, IIndexedSorted<int>>(key, null));
            // Returns silently when the key has no group or the message is not in it, so a
            // repeated removal is harmless.
            if (group.IsEmpty || !group.Value.b.Contains(index))
                return;
            // The message's own size counts its expanded nested lines too, and all of them leave
            // the group's visible rows.
            int rows = group.Value.b.GetSize(index);
            group.Value.b.Delete(index);
            // An empty group is removed entirely; otherwise an expanded group loses the rows
            // counted above, e.g. size 6 minus a 3-row message gives 3.
            if (group.Value.b.Count == 0)
                groups.Delete(group.Value);
            else if (group.Size > 1)
                group.Size -= rows;
        }

        /// <summary>
        /// Normal maps to Color.Empty, so those rows keep the default color; a DisplayColor value
        /// outside these four keys makes the indexer throw KeyNotFoundException.
        /// </summary>
        static IDictionary<DisplayColor, Color> colorMapping = new Dictionary<DisplayColor, Color>
        {
            { DisplayColor.Blue, Color.Blue },
            { DisplayColor.Red, Color.Red },            
            { DisplayColor.Green, Color.Green },
            { DisplayColor.Normal, Color.Empty }
        };

        /// <summary>
        /// Builds the line for a top-level message row: an expanded flag from its tree size above
        /// 1, an expandable flag from a nested count above 0, no parent lines, and predecessor and
        /// successor flags from the tree element.
        /// </summary>
        static LineData CreateMainLineData(int signalCount, SizedValue<int> sv, IList<Property?> props, 
            IHorizontalPropertyGetter pg, int level, IServiceProvider provider)
        {
            var values = new string[props.Count];
            // The formatter table is merged again for each line, so the current DynamicFormatters
            // service is used every time.
            string iconName = FillDataAndReturnIconName(pg, values, props, MergeFormatters(provider));
            var colorObj = pg.GetValue(Property.Color);
            Color color = Color.Empty;
            if (colorObj != null)
            {
                color = colorMapping[(DisplayColor)colorObj];
            }
            return new LineData(values, iconName, sv.Size > 1, signalCount > 0, new bool[0], sv.HasPredecessor, sv.HasSuccessor, level, color);
        }

        /// <summary>
        /// The dynamic formatters are copied into a new dictionary, so the shared static table is
        /// never changed; Dictionary.Add throws if a property is in both sets, so the two must not
        /// overlap.
        /// </summary>
        static IDictionary<Property, IPropertyFormatter> MergeFormatters(IServiceProvider provider)
        {
            DynamicFormatters dynamicFormatters = provider.GetService<DynamicFormatters>();
            IDictionary<Property, IPropertyFormatter> formatters;
            if (dynamicFormatters != null)
            {
                formatters = new Dictionary<Property, IPropertyFormatter>(dynamicFormatters.Formatters);
                foreach (KeyValuePair<Property, IPropertyFormatter> pair in staticFormatters)
                {
                    formatters.Add(pair.Key, pair.Value);
                }
            }
            else
            {
                formatters = staticFormatters;
            }
            return formatters;
        }

        /// <summary>
        /// Walks nested lines depth-first in display order, counting every line in position,
        /// including those before startingPosition that are skipped and not emitted; it returns
        /// from the current level once position passes maxPosition.
        /// </summary>
        static void HandleSubLineDataRecurse(List<ILineData> result, IValueSupport vs, int startingPosition,
            IList<bool> parentLines, IList<Property?> columns, int level, ref int position, int maxPosition,
            IServiceProvider provider)
        {
            for (int i = 0; i < vs.Count; i++)
            {
                bool hasSuccessor;

                // Lines before startingPosition are only counted, which lets a walk begin in the
                // middle of an expanded message.
                if (position >= startingPosition)
                    CreateSubLineData(i, vs, columns, parentLines, out hasSuccessor, level, result, ref position, provider);
                position++;
                if (position > maxPosition)
                {
                    return;
                }
                var nestedvs = vs.GetNestedValueSupport(i);
                // Each deeper level gets a copy of the parent lines plus whether this child has a
                // later sibling, so nested lines can draw the connector of each ancestor level.
                hasSuccessor = i < (vs.Count - 1);
                if (nestedvs != null)
                {
                    HandleSubLineDataRecurse(result, nestedvs, startingPosition, new List<bool>(parentLines) { hasSuccessor }, columns, level + 1, ref position, maxPosition, provider);
                }
            }
        }

        /// <summary>
        /// Builds one nested line with its cell texts, icon, color and tree-line flags;
        /// hasSuccessor is true for all children but the last at its level.
        /// </summary>
        static void CreateSubLineData(int i, IValueSupport vs, IList<Property?> columns, IList<bool> parentLines,
            out bool hasSuccessor, int level,
            List<ILineData> result, ref int position, IServiceProvider provider)
        {
            IHorizontalPropertyGetter sub = vs.GetValueInformation(i);
            var values = new string[columns.Count];
            FillDataAndReturnIconName(sub, values, columns, MergeFormatters(provider));
            IValueSupport nestedvs = vs.GetNestedValueSupport(i);
            int msc = nestedvs != null ? nestedvs.Count : 0;
            bool hasPredecessor = i > 0;
            hasSuccessor = i < (vs.Count - 1);
            string imagename = LineDataBuilder.CreateString(sub, Property.IconName);
            var colorObj = sub.GetValue(Property.Color);
            Color color = Color.Empty;
            if (colorObj != null)
            {
                color = colorMapping[(DisplayColor)colorObj];
            }
            result.Add(new LineData(values, imagename, true, false, parentLines.ToArray(), hasPredecessor, hasSuccessor, level, color));
        }

        /// <summary>
        /// Returns the lines from total row position startingPosition up to maxTotalPosition, as
        /// the view requests one page of rows.
        /// </summary>
        public static List<ILineData> GetLineData(IIndexedSorted<int> messages, IValueSupport vs,
            int startingPosition, int maxTotalPosition,
            IList<Property?> columns, int level, IServiceProvider provider)
        {
            List<ILineData> result = new List<ILineData>();
            int position = startingPosition;
            int sublevelTotalPosition;
            // SelectSucceedingElements yields the message covering startingPosition and every
            // message after it, and reports how far startingPosition lies inside that message's
            // rows (0 means its main row).
            IEnumerable<SizedValue<int>> succeeding = messages.SelectSucceedingElements(startingPosition, out sublevelTotalPosition);

            IIterator<SizedValue<int>> it = new EnumeratorIterator<SizedValue<int>>(succeeding.GetEnumerator());
            if (it.HasNext)
            {
                SizedValue<int> current = it.Next;
                IList<bool> parentLines = new List<bool>();
                parentLines.Add(it.HasNext);
                // When the start falls inside an expanded message, its main row is skipped and
                // position is rewound to its first nested row. For example, a message on rows 10
                // to 15 with startingPosition 13 gives an offset of 3, so position starts at 11,
                // and rows 11 and 12 are counted but not emitted.
                if (sublevelTotalPosition > 0)
                {
                    IValueSupport nestedvs = vs.GetNestedValueSupport(current.Value);
                    int rest = sublevelTotalPosition - 1;
                    position = startingPosition - rest;
                    HandleSubLineDataRecurse(result, nestedvs, startingPosition, parentLines, columns, level + 1, ref position, maxTotalPosition, provider);
                }
                else
                {
                    position = startingPosition;
                    HandleMainLineDataRecurse(result, vs, current, parentLines, columns, level, ref position, maxTotalPosition, provider);
                }

                // The remaining messages follow in order until the page is full; each gets fresh
                // parent lines that record whether another message comes after it.
                while (position <= maxTotalPosition && it.HasNext)
                {
                    current = it.Next;
                    parentLines = new List<bool>() { it.HasNext };
                    HandleMainLineDataRecurse(result, vs, current, parentLines, columns, level, ref position, maxTotalPosition, provider);
                }
            }
            else
            {
                position = -1;
            }
            return result;
        }

        /// <summary>
        /// Emits a message's main line, then all its nested lines when it is expanded and the page
        /// still has room; the nested walk starts at 0, so none of them are skipped.
        /// </summary>
        static void HandleMainLineDataRecurse(List<ILineData> result, IValueSupport vs, SizedValue<int> current, IList<bool> parentLines,
            IList<Property?> columns, int level, ref int position, int maxPosition, IServiceProvider provider)
        {
            IValueSupport nestedvs = vs.GetNestedValueSupport(current.Value);
            IHorizontalPropertyGetter horvs = vs.GetValueInformation(current.Value);
            int sublevelCount = nestedvs != null ? nestedvs.Count : 0;

            result.Add(CreateMainLineData(sublevelCount, current, columns, horvs, level, provider));
            position = position + 1;
            if (position <= maxPosition)
            {
                if (current.Size > 1) // if expanded
                {
                    HandleSubLineDataRecurse(result, nestedvs, 0, parentLines,
                        columns, level + 1, ref position, maxPosition, provider);
                }
            }
        }

        /// <summary>
        /// Format strings by property; the Date pattern reads the current culture's short date
        /// pattern once, when the type is initialized, so later culture changes do not affect it.
        /// </summary>
        static IDictionary<Property, string> formats = new Dictionary<Property, string>
        {
            { Property.Id, "0x{0:x3}" },
            { Property.DatabaseID, "0x{0:x2}" },
            { Property.Deltatime, "{0:0.000000}" },
            { Property.OnlineTimestamp, "{0:0.000000}" },
            { Property.ApplicationTimestamp, "{0:0.000000}" },            
            { Property.MonitorTimestamp, "{0:0.000000}" },
            { Property.MeasurementTimestamp, "{0:0.000000}" },            
            { Property.RawBytes, "{0:x2}" },
            { Property.Date, "{0:" + CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + "}" },
            { Property.Time, "{0:hh:mm:ss.fff}" },
        };

        /// <summary>
        /// NaN marks a timestamp without a value and is shown as "---"; the value must be a boxed
        /// double, or the cast throws.
        /// </summary>
        class TimeStampPropertyFormatter : IPropertyFormatter
        {
            public string Format(string format, object o)
            {
                double d = (double)o;
                if (!double.IsNaN(d))
                {
                    return string.Format(format, d);
                }
                return "---";
            }
        }

        class DateTimePropertyFormatter : IPropertyFormatter
        {
            public string Format(string format, object o)
            {
                DateTime dt = (DateTime)o;
                // Dates with a year below 42 are shown as "---" instead of being formatted.
                if (dt.Year < 42)
                {
                    return "---";
                }
                else
                {
                    return string.Format(format, o);
                }
            }            
        }

        class CheckMarkPropertyFormatter : IPropertyFormatter
        {
            public string Format(string format, object o)
            {
                bool b = (bool)o;
                if (b)
                {
                    return "yes";
                }
                else
                {
                    return "no";
                }
            }
        }

        class BoolToNumberPropertyFormatter : IPropertyFormatter
        {
            public string Format(string format, object o)
            {
                bool b = (bool)o;
                if (b)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
        }

        /// <summary>
        /// Negative database IDs are shown as "---"; others use the given hex format, e.g. 10 with
        /// "0x{0:x2}" gives "0x0a".
        /// </summary>
        class DatabaseIdPropertyFormatter : IPropertyFormatter
        {
            public string Format(string format, object o)
            {
                int num = (int)o;
                if (num < 0)
                {
                    return "---";
                }
                else
                {
                    return string.Format(format, num);
                }
            }
        }

        /// <summary>
        /// These formatters hold no state, so one instance serves several properties in the static
        /// formatter table; that table also holds the database ID, date, time and timestamp
        /// formatters.
        /// </summary>
        private static readonly BoolToNumberPropertyFormatter boolToNumberPropertyFormatter = new BoolToNumberPropertyFormatter();
        private static readonly CheckMarkPropertyFormatter checkMarkFormatter = new CheckMarkPropertyFormatter();

        // the static formatters are available to all monitorings
        static IDictionary<Property, IPropertyFormatter> staticFormatters = new Dictionary<Property, IPropertyFormatter>
        {            
            { Property.DatabaseID, new DatabaseIdPropertyFormatter()},
            { Property.NullFrameBit, boolToNumberPropertyFormatter},
            { Property.PayloadPreambleBit, boolToNumberPropertyFormatter},
            { Property.StartUpBit, boolToNumberPropertyFormatter},
            { Property.SyncBit, boolToNumberPropertyFormatter},
            { Property.MessageStatusSupported, checkMarkFormatter},
            { Property.Date, new DateTimePropertyFormatter() },
            { Property.Time, new DateTimePropertyFormatter() },
            { Property.ApplicationTimestamp, new TimeStampPropertyFormatter()},
            { Property.OnlineTimestamp, new TimeStampPropertyFormatter()},
        };
        

        /// <summary>
        /// Fills one cell per column and returns the icon name: a property with both a format
        /// string and a formatter passes both to LineDataBuilder.CreateString, one with only a
        /// formatter passes a null format, and one with neither uses the plain call. Null column
        /// entries leave their cell null.
        /// </summary>
        static string FillDataAndReturnIconName(IHorizontalPropertyGetter vs, string[] values, IList<Property?> props,
            IDictionary<Property, IPropertyFormatter> formatters)
        {
            for (int i = 0; i < props.Count(); i++)
            {
                var prop = props[i];
                if (prop.HasValue)
                {
                    if (formats.ContainsKey(prop.Value))
                    {
                        if (formatters.ContainsKey(prop.Value))
                        {
                            values[i] = LineDataBuilder.CreateString(vs, prop.Value, formats[prop.Value],
                                formatters[prop.Value]);
                        }
                        else
                        {
                            values[i] = LineDataBuilder.CreateString(vs, prop.Value, formats[prop.Value]);
                        }
                    }
                    else
                    {
                        if (formatters.ContainsKey(prop.Value))
                        {
                            values[i] = LineDataBuilder.CreateString(vs, prop.Value, null, formatters[prop.Value]);
                        }
                        else
                        {
                            values[i] = LineDataBuilder.CreateString(vs, prop.Value);
                        }
                    }
                }
            }
            return LineDataBuilder.CreateString(vs, Property.IconName);
        }
    } // class KernelHelper
}
