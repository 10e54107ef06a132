namespace FenreLor
{
	// This is a node in a graph.  It contains the list of
	// neighboring nodes that this node connects to. Generic type T
	// is used to indicate the type of object this node stores.
    public class Node<T>
	{
        private T data;
        /// <summary>
        /// Holds this node's outgoing links. It is protected so that subclasses control how
        /// neighbours are added or removed.
        /// </summary>
        private NodeList<T> neighbors;

        public Node()
		{
		}
        public Node(T data)
		{
		    this.data = data;
		}
        public Node(T data, NodeList<T> neighbors)
		{
		    this.data = data;
		    this.neighbors = neighbors;
		}

		public T Value
		{
			get
			{
			    return data;
			}
			set
			{
			    data = value;
			}
		}

		protected NodeList<T> Neighbors
		{
			get
			{
			    return neighbors;
			}
			set
			{
			    neighbors = value;
			}
		}
        
	}
}
