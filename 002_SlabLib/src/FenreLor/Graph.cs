namespace FenreLor
{
    using System.Collections;
    using System.Collections.Generic;


    // A Graph is a collection of nodes (AKA - vertices and edges) where each node is connected to zeor or more nodes as a neighbor.
    public class Graph<T> : IEnumerable
    {
        private NodeList<T> nodeSet;


        // Constructors
        public Graph()
        {
        }
        public Graph(NodeList<T> nodeSet)
		{
		}


        // Methods
        /// <summary>
        /// Add a node to the graph "Manually"
        /// You need to handle the neigboors manually, by accessing the Graph.Nodes[i].AddNeighbor or .RemoveNeighbor
        /// </summary>
		public void AddNode(GraphNode<T> node)
		{
		}

        /// <summary>
        /// Add a node to the graph
        /// </summary>
        public void AddNode(T value)
        {
        }
        /// <summary>
        /// Add a directed edge to the graph
        /// </summary>
        public void AddDirectedEdge(T from, T to)
        {
        }

        /// <summary>
        /// Add a directed edge to the graph
        /// </summary>
        public void AddDirectedEdge(GraphNode<T> from, GraphNode<T> to)
        {
        }

        /// <summary>
        /// Add a directed edge with cost to the graph
        /// </summary>
        public void AddDirectedEdge(GraphNode<T> from, GraphNode<T> to, double cost)
        {
        }

        /// <summary>
        /// Add a directed edge with cost to the graph
        /// </summary>
        public void AddDirectedEdge(T from, T to, double cost)
        {
        }

        /// <summary>
        /// Add an edge to the graph link in both directions
        /// </summary>
        public void AddUndirectedEdge(T from, T to)
		{
		}

        /// <summary>
        /// Add an edge to the graph link in both directions
        /// </summary>
        public void AddUndirectedEdge(GraphNode<T> from, GraphNode<T> to)
        {
        }

        /// <summary>
        /// Add an edge to the graph link in both directions
        /// </summary>
        public void AddUndirectedEdge(GraphNode<T> from, GraphNode<T> to, double cost)
        {
        }

        /// <summary>
        /// Add an edge to the graph link in both directions
        /// </summary>
        public void AddUndirectedEdge(T from, T to, double cost)
        {
        }

        /// <summary>
        /// Undirected edges are stored as two directed links, so removing one has to clear both
        /// directions.
        /// </summary>
        public bool RemoveUndirectedEdge(T from, T to)
		{
			return true;
		}

        /// <summary>
        /// Clear the graph
        /// </summary>
        public void Clear()
        {
        }

        public bool Contains(T value)
        {
			return true;
        }

        public bool Remove(T value)
		{
			return true;
		}

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return null;
		}

		#endregion


		/// <summary>
		/// Exposes the internal node list itself. Changes made through it act on the graph
		/// directly.
		/// </summary>
		public NodeList<T> Nodes
		{
			get
			{
				return null;
			}
		}

		public int Count
		{
			get
			{
				return 0;
			}
		}

	}
}
