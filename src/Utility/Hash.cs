/*
 * Stores nodes in a growable array with caller-given equality and ordering tests. Add with sort
 * moves each new node toward the front until it follows a node it is Smaller than. Sorted adds
 * therefore keep the array largest first, and GetLast pops the smallest. Contains scans linearly
 * from the end.
 */
using System;

namespace PriraVio.Utility
{
    public class Hash<T>
    {
        public int Count { get; private set; }
        public T Last => nodes[Count - 1];

        private T[] nodes;
        public readonly Func<T, T, bool> Same, Smaller;

        public Hash(Func<T, T, bool> same, Func<T, T, bool> smaller)
        {
            nodes = new T[16];

            Same = same;
            Smaller = smaller;
        }

        public void Add(T node, bool sort)
        {
            if (nodes.Length == Count)
            {
                T[] temp = new T[nodes.Length * 2];
                nodes.CopyTo(temp, 0);
                nodes = temp;
            }

            nodes[Count++] = node;

            if (!sort)
            {
                return;
            }

            // With a less-than Smaller, adding 5 and then 3 gives [5, 3], and adding 8 gives [8,
            // 5, 3]. An unsorted Add in between breaks the order.
            for (int i = Count - 1; i > 0; i--)
            {
                if (Smaller(nodes[i], nodes[i - 1]))
                {
                    return;
                }

                nodes[i] = nodes[i - 1];
                // The new node is carried one slot toward the front at each step, swapping with
                // the node it passes.
                nodes[i - 1] = node;
            }
        }

        public bool Contains(T node)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                if (Same.Invoke(node,nodes[i]))
                {
                    return true;
                }
            }

            return false;
        }

        public T GetLast()
        {
            // There is no empty check, and the slot is not cleared.
            T result = nodes[Count - 1];
            Count--;
            return result;
        }

        public void Clear()
        {
            // Resets the count only; nodes stay in the array.
            Count = 0;
        }
    }
}
