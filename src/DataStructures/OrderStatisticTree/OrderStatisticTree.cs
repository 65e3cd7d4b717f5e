/*
 * A red-black tree whose values each carry a payload of type T, a local size and an aggregated
 * size. Elements can be reached by key or by index through OrderStatisticSelect. All ordering goes
 * through a NestedComparer over the payload, which is why lookups build probe values with both
 * sizes zero. Rotations and size changes update the aggregates through OrderStatisticTreeMethods.
 * The inherited count field is adjusted here after each construction, insert and successful
 * delete.
 */
using System;
using System.Collections.Generic;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.DataStructures.BinaryTree;
using torneTec.BusNavigator.DataStructures.RedBlackTree;
using torneTec.BusNavigator.DataStructures.Interface;
using torneTec.BusNavigator.BusNavigatorDataStructures.Common;

namespace torneTec.BusNavigator.DataStructures.OrderStatisticTree
{
    public class OrderStatisticTree<T> : 
        RedBlackTree<OrderStatisticValue<T>>,
        ITree<OrderStatisticValue<T>>,
        INodeFactory<OrderStatisticValue<T>>,
        IIndexedSorted<T>,
        ISorted<T>
    {
        /// <summary>
        /// The caller's comparer of T, returned by Comparer. base.Comparer holds the wrapped form,
        /// and the constructors and Resort always set both together.
        /// </summary>
        private IComparer<T> comparer;

        /// <summary>
        /// Returns whether TreeCheckMethods finds the tree a valid red-black tree under the wrapped
        /// comparer.
        /// </summary>
        public bool Check()
        {
            return TreeCheckMethods.CheckRedBlackTree<OrderStatisticValue<T>>(this, base.Comparer);
        }

        /// <summary>
        /// Each node made by CreateNode links to this same sentinel, so base algorithms that test
        /// against Nil see one consistent end marker.
        /// </summary>
        public override INode<OrderStatisticValue<T>> Nil
        {
            get
            {
                return m_Sentinel;
            }
        }

        /// <summary>
        /// Both sizes are zero, so reading the cardinalities of an empty child yields zero.
        /// </summary>
        internal readonly OrderStatisticTreeNode<T> m_Sentinel =
            new OrderStatisticTreeNode<T>(new OrderStatisticValue<T>(0, 0, default(T)), null)
            {
                Color = Color.Sentinel
            };

        public OrderStatisticTree(IComparer<T> comparer)
        {
            this.comparer = comparer;
            base.Comparer = new Common.Comparers.NestedComparer<T>(this.comparer);
        }

        public OrderStatisticTree(T[] initialValues, IComparer<T> comparer)
        {
            this.comparer = comparer;
            base.Comparer = new Common.Comparers.NestedComparer<T>(comparer);
            // Builds over the whole array with inclusive bounds 0 and Length - 1, which gives -1
            // for an empty array. count is set afterwards from the length.
            OrderStatisticTreeMethods.RebuildTree<T>(this, this, initialValues, null, 0, initialValues.Length - 1, true, 0, null);
            count = initialValues.Length;
        }

        public OrderStatisticTree(T[] initialValues, int startIndex, int count, IComparer<T> comparer)
        {
            this.comparer = comparer;
            base.Comparer = new Common.Comparers.NestedComparer<T>(comparer);
            // The bounds are inclusive: startIndex 2 and count 3 cover elements 2, 3 and 4.
            OrderStatisticTreeMethods.RebuildTree<T>(this, this, initialValues, null, startIndex, startIndex + count - 1, true, 0, null);
            this.count = count;
        }

        public OrderStatisticTree(T[] initialValues, int[] localCards, IComparer<T> comparer)
        {
            this.comparer = comparer;
            base.Comparer = new Common.Comparers.NestedComparer<T>(comparer);
            // The same build as the whole-array constructor, but it passes localCards where the
            // other constructors pass null.
            OrderStatisticTreeMethods.RebuildTree<T>(this, this, initialValues, localCards, 0, initialValues.Length - 1, true, 0, null);
            count = initialValues.Length;
        }
        

        #region INodeFactory<OrderStatisticValue<T>> Members

        /// <summary>
        /// The explicit interface version serves code that goes through INodeFactory. Both versions
        /// attach the shared sentinel.
        /// </summary>
        INode<OrderStatisticValue<T>> INodeFactory<OrderStatisticValue<T>>.CreateNode(OrderStatisticValue<T> value)
        {
            return new OrderStatisticTreeNode<T>(value, m_Sentinel);
        }

        internal OrderStatisticTreeNode<T> CreateNode(OrderStatisticValue<T> value)
        {
            return new OrderStatisticTreeNode<T>(value, m_Sentinel);
        }

        public override void LeftRotate(INode<OrderStatisticValue<T>> x)
        {
            TreeMethods.LeftRotate(this, x);
            // After the rotation, x is the lower node, so its aggregate is recomputed before that
            // of x.Parent, whose subtree now contains x.
            OrderStatisticTreeMethods.AggregateCardinality(((OrderStatisticTreeNode<T>)x));
            OrderStatisticTreeMethods.AggregateCardinality(((OrderStatisticTreeNode<T>)x.Parent));

        }

        public override void RightRotate(INode<OrderStatisticValue<T>> x)
        {
            TreeMethods.RightRotate(this, x);
            // Same order as LeftRotate: first the node that moved down, then the node now above
            // it.
            OrderStatisticTreeMethods.AggregateCardinality(((OrderStatisticTreeNode<T>)x));
            OrderStatisticTreeMethods.AggregateCardinality(((OrderStatisticTreeNode<T>)x.Parent));

        }

        #endregion

        #region IIndexedSorted<T> Members

        public T Select(int index, out int offset)
        {
            // OrderStatisticSelect may return null or the sentinel for an index with no element;
            // both cases raise IndexOutOfRangeException.
            INode<OrderStatisticValue<T>> n = OrderStatisticTreeMethods.OrderStatisticSelect<T>(this, index, out offset);

            if (!(n == null || n.IsNil))
            {
                return n.Value.Value;
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }

        public void DeleteSelected(int index)
        {
            int offset;
            // Finds the node by index, then deletes that exact node, so count drops only when a
            // node was found.
            INode<OrderStatisticValue<T>> n = OrderStatisticTreeMethods.OrderStatisticSelect<T>(this, index, out offset);

            if(!(n == null || n.IsNil))
            {
                OrderStatisticTreeMethods.Delete(this, (RedBlackTreeNode<OrderStatisticValue<T>>)n);
                count--;
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }
        
        public void SetSizeSelected(int index, int size)
        {
            int offset;
            INode<OrderStatisticValue<T>> n = OrderStatisticTreeMethods.OrderStatisticSelect<T>(this, index, out offset);

            if (!(n == null || n.IsNil))
            {
                // The difference between the new and old local size. Changing a size from 2 to 5
                // gives change 3, which AddToAggregatedCardinality applies starting at this node.
                int change = size - n.Value.LocalCard;

                // AggregatedCard is copied unchanged here; AddToAggregatedCardinality then adds
                // change to it.
                n.Value = new OrderStatisticValue<T>(size, n.Value.AggregatedCard, n.Value.Value);
                OrderStatisticTreeMethods.AddToAggregatedCardinality(
                    (OrderStatisticTreeNode<T>)n, change);
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }


        #endregion

        #region ISorted<T> Members

        public void Add(T t, int size)
        {
            // Inserts through OrderStatisticTreeMethods with the wrapped comparer, then increments
            // count after the call.
            OrderStatisticTreeMethods.Insert(this, this, t, base.Comparer, size);
            count++;
        }

        public bool SetSize(T t, int size)
        {
            // A probe value with zero sizes; the wrapped comparer looks only at its payload.
            OrderStatisticTreeNode<T> n =
                OrderStatisticTreeMethods.Search<T>(this, new OrderStatisticValue<T>(0, 0, t), base.Comparer);

            if (!(n == null || n.IsNil))
            {
                // The same update as SetSizeSelected, but located by key, and a missing key
                // returns false instead of throwing.
                int change = size - n.Value.LocalCard;

                n.Value = new OrderStatisticValue<T>(size, n.Value.AggregatedCard, n.Value.Value);
                OrderStatisticTreeMethods.AddToAggregatedCardinality(
                    n, change);

                return true;
            }
            else
            {
                return false;
            }
        }

        public int GetSize(T t)
        {
            OrderStatisticTreeNode<T> n =
                OrderStatisticTreeMethods.Search<T>(this,
                    new OrderStatisticValue<T>(0, 0, t), base.Comparer);

            if (!(n == null || n.IsNil))
            {
                return n.Value.LocalCard;
            }
            else
            {
                // Unlike SetSize, a missing key throws rather than returning false.
                throw new IndexOutOfRangeException();
            }
        }
        
        public IEnumerable<SizedValue<T>> SelectSucceedingElements(int index, out int offset)
        {
            INode<OrderStatisticValue<T>> n = OrderStatisticTreeMethods.OrderStatisticSelect<T>(this, index, out offset);

            // There is no check here: a missing index yields an empty sequence, because
            // ElementIterator stops at once on null or the sentinel.
            return ElementIterator(n);
        }

        /// <summary>
        /// Lazy: nodes are visited one at a time through Successor, starting at the given node,
        /// until Successor yields null or the sentinel.
        /// </summary>
        private IEnumerable<SizedValue<T>> ElementIterator(INode<OrderStatisticValue<T>> node)
        {
            while (node != null && !node.IsNil)
            {
                yield return new SizedValue<T>(node);

                node = TreeMethods.Successor<OrderStatisticValue<T>>(node);                
            }
        }

        public void Add(T t)
        {
            // A plain Add stores the element with size 1.
            Add(t, 1);
        }

        public bool Contains(T t)
        {
            return base.Contains(new OrderStatisticValue<T>(0, 0, t));
        }

        public bool Delete(T t)
        {
            // count is reduced only when the delete reports success.
            bool b = OrderStatisticTreeMethods.Delete<T>(this, new OrderStatisticValue<T>(0, 0, t), base.Comparer);

            if (b)
            {
                count--;
            }

            return b;
        }

        public IEnumerable<T> GetSuccessors(T t)
        {
            // Runs the base iterator on a zero-size probe and unwraps each payload;
            // GetPredecessors and All follow the same pattern.
            foreach (OrderStatisticValue<T> n in
                ((RedBlackTree<OrderStatisticValue<T>>)this).GetSuccessors(new OrderStatisticValue<T>(0, 0, t)))
            {
                yield return n.Value;
            }
        }

        public IEnumerable<T> GetPredecessors(T t)
        {
            foreach (OrderStatisticValue<T> n in
                ((RedBlackTree<OrderStatisticValue<T>>)this).GetPredecessors(new OrderStatisticValue<T>(0, 0, t)))
            {
                yield return n.Value;
            }
        }
        
        public IEnumerable<T> All
        {
            get
            {
                foreach (OrderStatisticValue<T> n in
                    ((RedBlackTree<OrderStatisticValue<T>>)this).All)
                {
                    yield return n.Value;
                }
            }
        }
        
        public T Minimum
        {
            get
            {
                return (base.Minimum).Value;
            }
        }

        public T Maximum
        {
            get
            {
                return (base.Maximum).Value;
            }
        }
                
        public void Resort(IComparer<T> newComparer, ISorter sorter)
        {
            // Both comparers are replaced before reordering, so lookups afterwards agree with the
            // new order.
            comparer = newComparer;
            base.Comparer = new Common.Comparers.NestedComparer<T>(newComparer);
            // Zero or one element is already ordered under any comparer, so ResortFast is skipped.
            if (count > 1)
            {
                OrderStatisticTreeMethods.ResortFast(this, newComparer, sorter);
            }
        }
        
        public IComparer<T> Comparer
        {
            get
            {
                return comparer;
            }
        }
        
        public int GetSizeSelected(int index)
        {
            int offset;
            INode<OrderStatisticValue<T>> n = OrderStatisticTreeMethods.OrderStatisticSelect<T>(this, index, out offset);

            // The same lookup as Select, but it reports only the node's local size.
            if (n != null && !n.IsNil)
            {
                return n.Value.LocalCard;
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }

        public int OverallSize
        {
            get
            {
                // Root's aggregated size stands for the whole tree. A null Root gives 0, and if
                // Root is the sentinel its aggregate is zero as well.
                if (Root != null)
                {
                    return Root.Value.AggregatedCard;
                }
                else
                {
                    return 0;
                }
            }
        }
        
        public bool Get(T t, out T r)
        {
            OrderStatisticValue<T> v;
            bool b = base.Get(new OrderStatisticValue<T>(0, 0, t), out v);
            if (b)
            {
                // Returns the stored payload, which can differ from t in fields that the comparer
                // ignores.
                r = v.Value;
                return true;
            }
            else
            {
                r = default(T);
                return false;
            }
        }

        public IEnumerable<SizedValue<T>> GetSucceedingElements(T t)
        {
            INode<OrderStatisticValue<T>> n = TreeMethods.Search<OrderStatisticValue<T>>(Root,
                new OrderStatisticValue<T>(0, 0, t), base.Comparer);

            // A missing key returns null here, whereas SelectSucceedingElements returns an empty
            // sequence.
            if (!(n == null || n.IsNil))
            {
                return ElementIterator(n);
            }
            else
            {
                return null;
            }
        }

        public SizedValue<T> GetElement(T t)
        {
            // On an empty tree the search is skipped, and the result equals that for a missing
            // key: a SizedValue built from null.
            if (count == 0)
            {
                return new SizedValue<T>(null);
            }

            INode<OrderStatisticValue<T>> n = TreeMethods.Search<OrderStatisticValue<T>>(Root,
                new OrderStatisticValue<T>(0, 0, t), base.Comparer);

            if (!(n == null || n.IsNil))
            {
                return new SizedValue<T>(n);
            }
            else
            {
                return new SizedValue<T>(null);
            }
        }

        public SizedValue<T> SelectElement(int index, out int offset)
        {
            INode<OrderStatisticValue<T>> n = OrderStatisticTreeMethods.OrderStatisticSelect<T>(this, index, out offset);

            // A missing index gives a SizedValue built from null instead of throwing as Select
            // does.
            if (!(n == null || n.IsNil))
            {
                return new SizedValue<T>(n);
            }
            return new SizedValue<T>(null);
        }

        #endregion
    }
}
