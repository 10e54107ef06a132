using System;
using System.Collections.Generic;
using System.Linq;

namespace FenreLor
{
    public partial class GeometricContainerTree<T> : System.Collections.Generic.ICollection<T>, System.Collections.ICollection
        where T : class, IGeometricContainer
    {
        /// <summary>
        /// Every stored container sits under this root. Nesting follows geometric containment, so a
        /// node's children are the containers it holds.
        /// </summary>
        GeometricContainerTreeNode<T> internalRoot;

        public GeometricContainerTree()
		{
		}
		public System.Collections.Generic.IEnumerator<T> GetEnumerator()
		{
			return null;
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return null;
		}

        public void Add(T item)
		{
			
		}
        public void Clear()
		{
		}
        public bool Contains(T item)
		{
			return true;
		}
        public void CopyTo(T[] array, int arrayIndex)
		{
		}

        public int Count
		{
			get
			{
				return 0;
			}
		}

        public bool IsReadOnly
		{
			get
			{
				return true;
			}
		}

        public bool Remove(T item)
		{
			return true;
		}

        #region Sub Classes

        protected partial class GeometricContainerTreeNode<S> : System.Collections.Generic.ICollection<S>
            where S : class, IGeometricContainer
        {
            /// <summary>
            /// The element this node represents.
            /// </summary>
            public S container;
            /// <summary>
            /// Nodes for the containers nested directly inside this node's container.
            /// </summary>
            public List<GeometricContainerTreeNode<S>> children;

            public GeometricContainerTreeNode()
			{
			}
            public GeometricContainerTreeNode(S element)
			{
			}

            public bool CanContain(S element)
			{
				return true;
			}
			private bool IsContainedDirectlyBy(GeometricContainerTreeNode<S> newChild)
			{
				return true;
			}
			
			public System.Collections.Generic.IEnumerator<S> GetEnumerator()
			{
				return null;
			}

            private static bool ElementContentSearch(NodeVisitor nodeVisitor, GeometricContainerTreeNode<S> searchNode)
			{
				return true;
			}
			
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return null;
			}

            public void Add(S item)
			{
			}
            public void Clear()
			{
			}
            public bool Contains(S item)
			{
				return true;
			}
            public void CopyTo(S[] array, int arrayIndex)
			{
			}

            public int Count
			{
				get
				{
					return 0;
				}
			}

            public bool IsReadOnly
			{
				get
				{
					return true;
				}
			}

            public bool Remove(S item)
			{
				return true;
			}


        }
        #endregion
        /// <summary>
        /// The non-generic ICollection overload. It takes a System.Array, so it can be used where
        /// the element type is unknown at compile time.
        /// </summary>
        public void CopyTo(System.Array array, int index)
		{
		}

        public bool IsSynchronized
		{
			get
			{
				return true;
			}
		}

        public object SyncRoot
		{
			get
			{
				return null;
			}
		}


        /// <summary>
        /// Flatten the tree by stripping layers starting from the root. Stripping root away, every children's parent becomes the root then ...
        /// </summary>
        /// <param name="levelCount">Level to strip away</param>
        public GeometricContainerTree<T> StripLevels(int levelCount)
        {
            return null;
        }


        public System.Collections.Generic.List<GeometricContainerTree<T>> Propagate()
        {
            return null;
        }
    }

}
