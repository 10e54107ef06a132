/*
 * Graph node that stores its neighbours in the base Node's list, plus a separate list of edge
 * costs and an integer colour tag. Neighbours are removed by value through NodeList's lookup.
 */
using System.Collections.Generic;

namespace FenreLor
{
    public class GraphNode<T> : Node<T>
    {
        /// <summary>
        /// Costs is its own list and RemoveNeighbor does not touch it, so callers that pair
        /// Costs[i] with Neighbors[i] must update both together.
        /// </summary>
        private List<double> _costs;
        private int _color;

        public GraphNode()
        {
            base.Neighbors = new NodeList<T>();
            _costs = new List<double>();
        }

        public GraphNode(T value)
        {
            Value = value;
            base.Neighbors = new NodeList<T>();
            _costs = new List<double>();
        }

        public GraphNode(T value, NodeList<T> neighbors)
        {
            Value = value;
            base.Neighbors = neighbors;
            _costs = new List<double>();
        }

        public int Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public new NodeList<T> Neighbors
        {
            get { return base.Neighbors; }
        }

        public void RemoveNeighbor(T value)
        {
            if (Neighbors == null) return;
            // Lookup takes the first node whose Value equals the argument, and only that one entry
            // is removed.
            Neighbors.Remove(Neighbors.FindByValue(value));
        }

        public List<double> Costs
        {
            get { return _costs; }
        }

    }
}
