using System;
using System.Collections.Generic;

namespace FenreLor
{
    /// <summary>
    /// Generic type to contain a tree.
    /// </summary>
    public partial class TreeNode<T> : System.Collections.Generic.IEnumerable<TreeNode<T>> where T : System.IComparable
    {
        #region Construction
        /// <summary>
        /// Default constructor for a <c>TreeNode</c>
        /// </summary>
        /// <remarks>
        /// You should use this constructor when you want to create a new tree,
        /// otherwise you should do so on your initial .AddChild 
        /// </remarks>
        public TreeNode()
        {
        }

        /// <summary>
        /// Creates a <c>TreeNode</c> holding the given data
        /// </summary>
        /// <param name="data">The data for this <c>TreeNode</c></param>
        public TreeNode(T data)
        {
            mData = data;
        }
        #endregion
        #region instance methods
        /// <summary>
        /// Sets or Gets the data for this <c>TreeNode</c>
        /// </summary>
        public T Data
        {
            get { return mData; }
            set { mData = value; }
        }
        private T mData;
        private List<TreeNode<T>> mChildren;

        /// <summary>
        /// Gets the number of child TreeNodes
        /// </summary>
        /// <param name="withDescendents">Whether or not to include descendents in the total (default is false)</param>
        /// <returns>The count of Children</returns>
        public uint GetChildCount(bool withDescendents = false)
        {
            if (!withDescendents)
                return (uint)(mChildren == null ? 0 : mChildren.Count);
            uint total = 0;
            // Counts this node and all below it, then takes one off for this node.
            Traverse(node => ++total);
            return total - 1;
        }

        /// <summary>
        /// Adds a new child node.
        /// </summary>
        /// <param name="data">The data to add to the <c>TreeNode</c></param>
        /// <returns>The newly added <c>TreeNode</c></returns>
        public TreeNode<T> AddChild(T data)
        {
            // Initialize mChildren if necessary
            if (mChildren == null)
                mChildren = new List<TreeNode<T>>();
            // Create, save, return new node
            TreeNode<T> node = new TreeNode<T>(data);
            mChildren.Add(node);
            return node;
        }

        /// <summary>
        /// Gets a specific child <c>TreeNode</c>
        /// </summary>
        /// <param name="i">The index of the child you want to retrieve</param>
        /// <returns>The child <c>TreeNode</c>.  Returns null if the index is out of bounds.</returns>
        public TreeNode<T> GetChild(int i)
        {
            if (mChildren == null || i < 0 || i >= mChildren.Count)
                return null;
            return mChildren[i];
        }

        /// <summary>
        /// Gets a specific child <c>TreeNode</c>
        /// </summary>
        /// <param name="t">The data of the child you want to retrieve</param>
        /// <returns>The child <c>TreeNode</c>.  Returns null if not found.</returns>
        public TreeNode<T> GetNode(T t)
        {
            TreeNode<T> found = null;
            Traverse(node =>
            {
                // Traversal stops at the first match, so the first node in depth-first order wins.
                if (found == null && Equals(node.mData, t))
                    found = node;
                return found == null;
            });
            return found;
        }
        #endregion
        /// <summary>
        /// Depth-first traversal of <c>TreeNode</c> and its descendents
        /// </summary>
        public bool Traverse(TreeNodeVisitor<T> visitor)
        {
            return Traverse(this, visitor);
        }

        /// <summary>
        /// Depth-first traversal of <c>TreeNode</c> and its descendents
        /// </summary>
        public bool Traverse(TreeNode<T> node, TreeNodeVisitor<T> visitor)
        {
            // Visits the node before its children; a false from the visitor stops the whole walk.
            if (!visitor(node))
                return false;
            if (node.mChildren == null)
                return true;
            foreach (TreeNode<T> child in node.mChildren)
            {
                if (!Traverse(child, visitor))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Depth-first traversal of <c>TreeNode</c> and its descendents
        /// </summary>
        public bool Traverse(TreeVisitor<T> visitor)
        {
            return Traverse(this, visitor);
        }

        /// <summary>
        /// Depth-first traversal of <c>TreeNode</c> and its descendents
        /// </summary>
        public bool Traverse(TreeNode<T> node, TreeVisitor<T> visitor)
        {
            if (!visitor(node.mData))
                return false;
            if (node.mChildren == null)
                return true;
            foreach (TreeNode<T> child in node.mChildren)
            {
                if (!Traverse(child, visitor))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Depth-first traversal of <c>TreeNode</c> and its descendents
        /// </summary>
        public void Traverse(Action<T> visitor)
        {
            Traverse(this, visitor);
        }

        /// <summary>
        /// Depth-first traversal of <c>TreeNode</c> and its descendents
        /// </summary>
        public void Traverse(TreeNode<T> node, Action<T> visitor)
        {
            visitor(node.mData);
            if (node.mChildren == null)
                return;
            foreach (TreeNode<T> child in node.mChildren)
                Traverse(child, visitor);
        }

        /// <summary>
        /// Finds a specifc <c>TreeNode</c>
        /// </summary>
        /// <param name="item">The data inside the <c>TreeNode</c> to search for.</param>
        /// <returns>The first <c>TreeNode</c> with matching data.</returns>
        public TreeNode<T> FindNode(T item)
        {
            TreeNode<T> found = null;
            Traverse(node =>
            {
                // Returning false after a match stops the walk one node later.
                if (found != null)
                    return false;
                // Data is compared through object.Equals, so a node holding null is no match.
                if (Equals(node.mData, item))
                    found = node;
                return true;
            });
            return found;
        }

        /// <summary>
        /// Finds a specifc <c>TreeNode</c>
        /// </summary>
        /// <param name="predicate">Delegate that returns true for the node/data you are looking for.</param>
        /// <returns>The first <c>TreeNode</c> with that validates the predicate.</returns>
        public TreeNode<T> FindNode(Func<T, bool> predicate)
        {
            TreeNode<T> found = null;
            Traverse(node =>
            {
                if (found != null)
                    return false;
                if (predicate(node.mData))
                    found = node;
                return true;
            });
            return found;
        }

        /// <summary>
        /// Returns a string representation of the <c>TreeNode</c>
        /// </summary>
        public override string ToString()
        {
            return mData == null ? "" : mData.ToString();
        }

        #region IEnumerable<TreeNode<T>> Members

        /// <summary>
        /// Enumerates all <c>TreeNode</c>'s and their descendents.  Current implementation does a depth-first traversal.
        /// </summary>
        public IEnumerator<TreeNode<T>> GetEnumerator()
        {
            // The whole tree is listed before the first item is yielded, so changes to the tree
            // during enumeration are not seen.
            List<TreeNode<T>> ret = new List<TreeNode<T>>();
            Traverse(item =>
            {
                ret.Add(item);
                return true;
            });
            foreach (TreeNode<T> node in ret)
                yield return node;
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion
    }
}
