/*
 * List of graph nodes that can be pre-filled with null slots and searched for the first non-null
 * node whose value equals a given one.
 */
using System.Collections.Generic;

namespace FenreLor
{
    public class NodeList<T> : List<Node<T>>
    {
        public NodeList()
        {
        }

        public NodeList(int initialSize)
        {
            // Add the specified number of items
            for (int i = 0; i < initialSize; i++)
                Add(default(Node<T>));
        }

        public Node<T> FindByValue(T value)
        {
            return this.Find(node => node != null && Equals(node.Value, value));
        }
    }
}
