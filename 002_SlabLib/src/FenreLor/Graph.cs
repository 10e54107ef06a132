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
            nodeSet = new NodeList<T>();
        }
        public Graph(NodeList<T> nodeSet)
		{
		    this.nodeSet = nodeSet ?? new NodeList<T>();
		}


        // Methods
        /// <summary>
        /// Add a node to the graph "Manually"
        /// You need to handle the neigboors manually, by accessing the Graph.Nodes[i].AddNeighbor or .RemoveNeighbor
        /// </summary>
		public void AddNode(GraphNode<T> node)
		{
		    nodeSet.Add(node);
		}

        /// <summary>
        /// Add a node to the graph
        /// </summary>
        public void AddNode(T value)
        {
            nodeSet.Add(new GraphNode<T>(value));
        }
        /// <summary>
        /// Add a directed edge to the graph
        /// </summary>
        public void AddDirectedEdge(T from, T to)
        {
            AddDirectedEdge(from, to, 0);
        }

        /// <summary>
        /// Add a directed edge to the graph
        /// </summary>
        public void AddDirectedEdge(GraphNode<T> from, GraphNode<T> to)
        {
            AddDirectedEdge(from, to, 0);
        }

        /// <summary>
        /// Add a directed edge with cost to the graph
        /// </summary>
        public void AddDirectedEdge(GraphNode<T> from, GraphNode<T> to, double cost)
        {
            from.Neighbors.Add(to);
            from.Costs.Add(cost);
        }

        /// <summary>
        /// Add a directed edge with cost to the graph
        /// </summary>
        public void AddDirectedEdge(T from, T to, double cost)
        {
            AddDirectedEdge(Find(from), Find(to), cost);
        }

        /// <summary>
        /// Add an edge to the graph link in both directions
        /// </summary>
        public void AddUndirectedEdge(T from, T to)
		{
		    AddUndirectedEdge(from, to, 0);
		}

        /// <summary>
        /// Add an edge to the graph link in both directions
        /// </summary>
        public void AddUndirectedEdge(GraphNode<T> from, GraphNode<T> to)
        {
            AddUndirectedEdge(from, to, 0);
        }

        /// <summary>
        /// Add an edge to the graph link in both directions
        /// </summary>
        public void AddUndirectedEdge(GraphNode<T> from, GraphNode<T> to, double cost)
        {
            AddDirectedEdge(from, to, cost);
            AddDirectedEdge(to, from, cost);
        }

        /// <summary>
        /// Add an edge to the graph link in both directions
        /// </summary>
        public void AddUndirectedEdge(T from, T to, double cost)
        {
            AddUndirectedEdge(Find(from), Find(to), cost);
        }

        /// <summary>
        /// Undirected edges are stored as two directed links, so removing one has to clear both
        /// directions.
        /// </summary>
        public bool RemoveUndirectedEdge(T from, T to)
		{
		    GraphNode<T> a = Find(from), b = Find(to);
		    if (a == null || b == null)
		        return false;
		    bool removed = Unlink(a, b);
		    return Unlink(b, a) || removed;
		}

        /// <summary>
        /// Clear the graph
        /// </summary>
        public void Clear()
        {
            nodeSet.Clear();
        }

        public bool Contains(T value)
        {
            return nodeSet.FindByValue(value) != null;
        }

        public bool Remove(T value)
		{
		    // The node goes, and so does every edge that leads to it.
		    GraphNode<T> node = Find(value);
		    if (node == null)
		        return false;
		    nodeSet.Remove(node);
		    foreach (GraphNode<T> other in nodeSet)
		        Unlink(other, node);
		    return true;
		}

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
		    return nodeSet.GetEnumerator();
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
			    return nodeSet;
			}
		}

		public int Count
		{
			get
			{
			    return nodeSet.Count;
			}
		}

	
		GraphNode<T> Find(T value)
		{
			return (GraphNode<T>)nodeSet.FindByValue(value);
		}

		/// <summary>
		/// Removes the link from one node to another, with its cost; true if there was one.
		/// </summary>
		static bool Unlink(GraphNode<T> from, GraphNode<T> to)
		{
			int index = from.Neighbors.IndexOf(to);
			if (index < 0)
				return false;
			from.Neighbors.RemoveAt(index);
			from.Costs.RemoveAt(index);
			return true;
		}
	}
}
