using System.Collections.Generic;
using torneTec.BusNavigator.DataStructures.BinaryTree;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.DataStructures.Interface;

namespace torneTec.BusNavigator.DataStructures.RedBlackTree
{
    /// <summary>
    /// A RedBlack tree (or red-black tree) is a type of binary tree for sorting and searching.
    /// A RedBlack tree is a binary tree and a balanced tree. Due to the fact of being
    /// balanced the main operations of a search data structure: search, insert and
    /// delete are working in time O(log n).
    /// A red black tree has the following properties:
    /// - every black node must have an either black or red child.
    /// - Every red node must have a black child.
    /// - Every path from an internal node to a leaf must have the same amount of black nodes.
    /// - The root is black.
    /// - All leaves (Nil reference for nodes) are black.
    /// - All leaves are NOT stored in the tree, they merely point to the Nil reference.
    /// </summary>
    /// <remarks>
    /// <p>
    /// Data which contains the specified element is stored in the tree.</p>
    /// <p>
    /// A RBTree holds a reference (Comparer) to a IComparer because the tree needs to sort its containing
    /// data and the tree itself does not know how to compare to elements.</p>
    /// </remarks>
    /// <typeparam name="T">The type of element to be stored in the RedBlackTree</typeparam>
    public class RedBlackTree<T> : ITree<T>, INodeFactory<T>, ISorted<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RedBlackTree"/> class.
        /// Uses the specified comparer for sorting.
        /// </summary>
        /// <param name="comparer">The comparer used for sorting.</param>
        public RedBlackTree(IComparer<T> comparer)
        {
            this.comparer = comparer;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="RedBlackTree"/> class.
        /// Uses the specified comparer for sorting
        /// and the specified collection for filling the tree
        /// at initialization.
        /// </summary>
        /// <param name="initialValues">Initial values.</param>
        /// <param name="comparer">The comparer.</param>
        public RedBlackTree(T[] initialValues, IComparer<T> comparer)
        {
            // The recursive build receives the comparer only after it has run, so it has to work
            // from the order of initialValues, which the caller presumably supplies already
            // sorted. The last argument is the depth of the deepest level: for 6 values
            // LogTwoOf(7) - 1 = 1. An empty array gives LogTwoOf(1) - 1 = -1.
            RedBlackTreeMethods.CreateTreeRecursively(this, this, null, initialValues, 0, initialValues.Length - 1, true, 0, 0, Helpers.LogTwoOf(initialValues.Length + 1) - 1);
            // Set after the build, so the comparer is only in use once the constructor returns.
            this.comparer = comparer;
            count = initialValues.Length;
        }

        /// <summary>
        /// Gets the amount of items in the set.
        /// </summary>
        /// <value>The count.</value>
        public int Count { get { return count; } }
        /// <summary>
        /// The sentinel of the tree.
        /// </summary>
        public virtual INode<T> Nil { get { return m_Sentinel; } }
        /// <summary>
        /// Each tree has its own sentinel, and every empty child points at it; Color.Sentinel marks
        /// it so IsNil holds for it.
        /// </summary>
        internal RedBlackTreeNode<T> m_Sentinel = new RedBlackTreeNode<T>() { Color = Color.Sentinel };

        /// <summary>
        /// Creates a node holding the specified value.
        /// </summary>
        /// <param name="value">The value of the node.</param>
        /// <returns>The new node.</returns>
        public INode<T> CreateNode(T value)
        {
            return new RedBlackTreeNode<T>(value, m_Sentinel);
        }

        /// <summary>
        /// Makes a left rotation.
        /// </summary>
        /// <param name="x">The x.</param>
        public virtual void LeftRotate(INode<T> x)
        {
            TreeMethods.LeftRotate(this, x);
        }

        /// <summary>
        /// Makes a right rotation.
        /// </summary>
        /// <param name="x">The x.</param>
        public virtual void RightRotate(INode<T> x)
        {
            TreeMethods.RightRotate(this, x);
        }

        /// <summary>
        /// Removes the data within this instance.
        /// </summary>
        public void Clear()
        {
            // The root is reset to null and not to the sentinel, which is why the readers below
            // check for both null and nil.
            m_Root = null;
            count = 0;
        }

        /// <summary>
        /// The root of the tree.
        /// </summary>
        public INode<T> Root { get { return m_Root; } set { m_Root = (RedBlackTreeNode<T>)value; } }

        /// <summary>
        /// Adds the specified value to the tree.
        /// </summary>
        /// <param name="t">The value to be added.</param>
        public void Add(T t)
        {
            RedBlackTreeMethods.RedBlackInsert(this, t, comparer);
            // The count goes up on every call, so a value that is already present is counted
            // again.
            count++;
        }

        /// <summary>
        /// Gets the value which is stored in the tree
        /// (the reference of the comparer is used for sorting).
        /// </summary>
        /// <param name="t">The t.</param>
        /// <returns>
        /// True if the tree contains an internal representation
        /// of the value specified by <code>t</code> otherwise false.
        /// </returns>
        public bool Contains(T t)
        {
            // An empty tree can have a null root, after Clear or before any Add, or a nil root.
            if (Root == null || Root.IsNil)
            {
                return false;
            }
            INode<T> x = TreeMethods.Search(Root, t, comparer);
            if (x == null || x.IsNil)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Removes the value specified by value from the tree
        /// (The reference of the comparer is used for sorting).
        /// </summary>
        /// <param name="t">The t.</param>
        /// <returns>
        /// True if the value has been removed
        /// otherwise false.
        /// </returns>
        public bool Delete(T t)
        {
            bool b = RedBlackTreeMethods.RedBlackDelete(this, t, comparer);
            if (b)
            {
                // The count only changes when something was actually removed.
                count--;
            }
            return b;
        }

        /// <summary>
        /// Gets the successors of the specified value
        /// (The reference of the comparer is used for sorting).
        /// </summary>
        /// <param name="t">The value.</param>
        /// <returns>Successors of specified value</returns>
        public IEnumerable<T> GetSuccessors(T t)
        {
            // Search is called without a null check, unlike Contains. The walk starts at the found
            // node and yields it first, then moves upward in order until the sentinel is reached.
            // A value that is not found yields nothing.
            INode<T> x = TreeMethods.Search(Root, t, comparer);

            while (x != null && !x.IsNil)
            {
                yield return x.Value;
                x = TreeMethods.Successor(x);
            }
        }

        /// <summary>
        /// Gets the predecessors of the specified value
        /// (The reference of the comparer is used for sorting).
        /// </summary>
        /// <param name="t">The value.</param>
        /// <returns>Predecessors of specified value</returns>
        public IEnumerable<T> GetPredecessors(T t)
        {
            // Same walk as GetSuccessors, but in descending order. It reads the comparer through
            // the Comparer property, which returns the same field.
            INode<T> x = TreeMethods.Search(Root, t, Comparer);
            while (x != null && !x.IsNil)
            {
                yield return x.Value;
                x = TreeMethods.Predecessor(x);
            }
        }

        /// <summary>
        /// Gets an enumerable object in which values of the tree are contained.
        /// </summary>
        /// <value>All.</value>
        public IEnumerable<T> All
        {
            get
            {
                // A tree that was just cleared has a null root, so it yields nothing; a tree with
                // a nil root is stopped by the loop check.
                if (Root == null)
                    yield break;
                INode<T> node = TreeMethods.Minimum(Root);
                while (node != null && !node.IsNil)
                {
                    yield return node.Value;
                    node = TreeMethods.Successor(node);
                }

            }
        }

        /// <summary>
        /// Gets value of node which has the minimum (according to the comparer)
        /// of all elements of the tree.
        /// </summary>
        /// <value>The minimum.</value>
        public T Minimum { get { return TreeMethods.Minimum<T>(Root).Value; } }
        /// <summary>
        /// Gets value of node which has the maximum (according to the comparer)
        /// of all elements of the tree.
        /// </summary>
        /// <value>The maximum.</value>
        public T Maximum { get { return TreeMethods.Maximum<T>(Root).Value; } }

        /// <summary>
        /// Gets or sets the comparer which is used for sorting.
        /// </summary>
        /// <value>The comparer.</value>
        public IComparer<T> Comparer
        {
            get { return comparer; }
            // Only subclasses can swap the comparer directly; outside code has to go through
            // Resort so the stored order is rebuilt.
            protected set { this.comparer = value; }
        }

        /// <summary>
        /// Resorted the set using the specified comparer and sorter.
        /// </summary>
        /// <param name="newComparer">The comparer.</param>
        /// <param name="sorter">The sorter.</param>
        public virtual void Resort(IComparer<T> newComparer, ISorter sorter)
        {
            // The comparer has to be replaced before the rebuild, because the rebuild orders the
            // values by it.
            this.comparer = newComparer;
            RedBlackTreeMethods.Resort(this, sorter);
        }

        /// <summary>
        /// Gets the value with the given key from the tree.
        /// </summary>
        /// <param name="t">The t.</param>
        /// <param name="r">The result.</param>
        /// <returns>If there is a value with the key of t, <code>true</code> is returned.</returns>
        public bool Get(T t, out T r)
        {
            INode<T> x = TreeMethods.Search(Root, t, comparer);
            if (x != null && !x.IsNil)
            {
                r = x.Value;
                return true;
            }
            else
            {
                // When nothing is found, r is set to default(T) and false is returned.
                r = default(T);
                return false;
            }
        }

        private IComparer<T> comparer;

        private RedBlackTreeNode<T> m_Root;

        /// <summary>
        /// Kept in the tree and not computed from the nodes; Add, Delete and Clear keep it up to
        /// date.
        /// </summary>
        protected int count;

        /// <summary>
        /// Floor of log2, taken by shifting right: 7 becomes 3, 1, so the result is 2. Zero and one
        /// both give 0.
        /// </summary>
        static int LogTwoOf(int number)
        {
            if (number == 0)
            {
                return 0;
            }
            int exp = 0;
            while (number > 1)
            {
                number = number >> 1;
                exp++;
            }
            return exp;
        }

        /// <summary>
        /// 2 &lt;&lt; (exponent - 1) equals 2^exponent, so 3 gives 8. Zero and negative exponents
        /// give 1.
        /// </summary>
        static int PowOfTwo(int exponent)
        {
            if (exponent <= 0)
            {
                return 1;
            }
            return 2 << (exponent - 1);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:RedBlackTree"/> class.
        /// </summary>
        protected RedBlackTree()
        {
        }
    }
}
