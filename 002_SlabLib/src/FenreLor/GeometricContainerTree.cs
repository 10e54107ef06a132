/*
 * Keeps objects that can contain one another in a forest ordered by containment, where each node
 * holds one container and, beneath it, the containers it holds. The public collection members
 * forward to a root node with no container, which accepts anything. Add places an item under the
 * first child that contains it, recursing downward. Otherwise the item is inserted at that level,
 * and any siblings it contains move beneath it. Enumeration, Count, Contains and CopyTo walk
 * depth-first, parent before children; StripLevels and Propagate build new trees that share nodes
 * with this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenreLor
{
    public partial class GeometricContainerTree<T> : System.Collections.Generic.ICollection<T>, System.Collections.ICollection
        where T : class, IGeometricContainer
    {
        /// <summary>
        /// Sentinel whose container stays null, so CanContain accepts every item.
        /// </summary>
        GeometricContainerTreeNode<T> internalRoot;

        public GeometricContainerTree()
		{
		    internalRoot = new GeometricContainerTreeNode<T>();
		}
		public System.Collections.Generic.IEnumerator<T> GetEnumerator()
		{
		    return internalRoot.GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
		    return GetEnumerator();
		}

        public void Add(T item)
		{
		    internalRoot.Add(item);
		}
        public void Clear()
		{
		    internalRoot.Clear();
		}
        public bool Contains(T item)
		{
		    return internalRoot.Contains(item);
		}
        public void CopyTo(T[] array, int arrayIndex)
		{
		    internalRoot.CopyTo(array, arrayIndex);
		}

        public int Count
		{
			get
			{
			    return internalRoot.Count;
			}
		}

        public bool IsReadOnly
		{
			get
			{
			    return false;
			}
		}

        public bool Remove(T item)
		{
		    return internalRoot.Remove(item);
		}

        #region Sub Classes

        protected partial class GeometricContainerTreeNode<S> : System.Collections.Generic.ICollection<S>
            where S : class, IGeometricContainer
        {
            public S container;
            public List<GeometricContainerTreeNode<S>> children;

            public GeometricContainerTreeNode()
			{
			    children = new List<GeometricContainerTreeNode<S>>();
			}
            public GeometricContainerTreeNode(S element)
			{
			    container = element;
			    children = new List<GeometricContainerTreeNode<S>>();
			}

            public bool CanContain(S element)
			{
			    // The root (no container) holds everything.
			    return container == null || container.Contains(element);
			}
			/// <summary>
			/// True when the given parent's container holds this node's container.
			/// </summary>
			private bool IsContainedDirectlyBy(GeometricContainerTreeNode<S> parent)
			{
			    return parent.CanContain(container);
			}
			
			public System.Collections.Generic.IEnumerator<S> GetEnumerator()
			{
			    // The containers below this node, each before the ones it holds.
			    foreach (GeometricContainerTreeNode<S> child in children)
			    {
			        yield return child.container;
			        foreach (S inner in child)
			            yield return inner;
			    }
			}

            /// <summary>
            /// Walks depth-first, parent before children, and stops with false at the first
            /// container the visitor rejects; Contains and Count build on that stop.
            /// </summary>
            private static bool ElementContentSearch(NodeVisitor nodeVisitor, GeometricContainerTreeNode<S> searchNode)
			{
			    foreach (GeometricContainerTreeNode<S> child in searchNode.children)
			    {
			        if (!nodeVisitor(child.container) || !ElementContentSearch(nodeVisitor, child))
			            return false;
			    }
			    return true;
			}
			
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
			    return GetEnumerator();
			}

            public void Add(S item)
			{
			    // Goes under the first child that contains it, else here, taking over the children it holds.
			    foreach (GeometricContainerTreeNode<S> child in children)
			    {
			        // Children are tried in list order, so when two siblings both contain the item
			        // it goes under the earlier one.
			        if (child.CanContain(item))
			        {
			            child.Add(item);
			            return;
			        }
			    }
			    GeometricContainerTreeNode<S> node = new GeometricContainerTreeNode<S>(item);
			    // ToList takes a snapshot because children is changed inside the loop. Example:
			    // with children A and B and a new item C that holds B but not A, C is added here
			    // with B moved under it, leaving children A and C.
			    foreach (GeometricContainerTreeNode<S> child in children.ToList())
			    {
			        if (child.IsContainedDirectlyBy(node))
			        {
			            children.Remove(child);
			            node.children.Add(child);
			        }
			    }
			    children.Add(node);
			}
            public void Clear()
			{
			    children.Clear();
			}
            public bool Contains(S item)
			{
			    // The visitor returns false on the matching reference, which ends the search with
			    // false, and negating that yields true; matching is by reference, not Equals.
			    return !ElementContentSearch(c => !ReferenceEquals(c, item), this);
			}
            /// <summary>
            /// Writes in enumeration order; an array too short for Count items from arrayIndex
            /// throws IndexOutOfRangeException partway, with earlier slots already filled.
            /// </summary>
            public void CopyTo(S[] array, int arrayIndex)
			{
			    foreach (S item in this)
			        array[arrayIndex++] = item;
			}

            public int Count
			{
				get
				{
				    int count = 0;
				    // The visitor never rejects, so every node is visited and counted.
				    ElementContentSearch(c => ++count > 0, this);
				    return count;
				}
			}

            public bool IsReadOnly
			{
				get
				{
				    return false;
				}
			}

            public bool Remove(S item)
			{
			    // The removed container's children move up to its parent.
			    foreach (GeometricContainerTreeNode<S> child in children)
			    {
			        // Matching is by reference, and the removed node's children are appended at
			        // the end of this list; returning at once keeps the foreach from continuing
			        // over the changed list.
			        if (ReferenceEquals(child.container, item))
			        {
			            children.Remove(child);
			            children.AddRange(child.children);
			            return true;
			        }
			        // Otherwise this child's subtree is searched before the next sibling, and only
			        // the first occurrence is removed.
			        if (child.Remove(item))
			            return true;
			    }
			    return false;
			}


        }
        #endregion
        /// <summary>
        /// Non-generic copy in enumeration order; Array.SetValue throws when the array's element
        /// type cannot hold T.
        /// </summary>
        public void CopyTo(System.Array array, int index)
		{
		    foreach (T item in this)
		        array.SetValue(item, index++);
		}

        public bool IsSynchronized
		{
			get
			{
			    return false;
			}
		}

        public object SyncRoot
		{
			get
			{
			    // The root node object serves as the lock object; IsSynchronized is false, so
			    // callers lock it themselves.
			    return internalRoot;
			}
		}


        /// <summary>
        /// Flatten the tree by stripping layers starting from the root. Stripping root away, every children's parent becomes the root then ...
        /// </summary>
        /// <param name="levelCount">Level to strip away</param>
        public GeometricContainerTree<T> StripLevels(int levelCount)
        {
            List<GeometricContainerTreeNode<T>> level = internalRoot.children;
            for (int i = 0; i < levelCount; i++)
                level = level.SelectMany(node => node.children).ToList();
            GeometricContainerTree<T> result = new GeometricContainerTree<T>();
            // The nodes are shared, not copied, so adding into the result's subtrees changes this
            // tree too.
            result.internalRoot.children.AddRange(level);
            return result;
        }


        public System.Collections.Generic.List<GeometricContainerTree<T>> Propagate()
        {
            // One tree for each outermost container, holding it and what it contains.
            List<GeometricContainerTree<T>> result = new List<GeometricContainerTree<T>>();
            foreach (GeometricContainerTreeNode<T> node in internalRoot.children)
            {
                GeometricContainerTree<T> tree = new GeometricContainerTree<T>();
                // The new tree's root takes the existing node itself, so each returned tree shares
                // its subtree with this one.
                tree.internalRoot.children.Add(node);
                result.Add(tree);
            }
            return result;
        }
    }

}
