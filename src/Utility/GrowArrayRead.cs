/*
 * Gives read access to a GrowArray through its indexer and Count only. A view made from an
 * instance forwards to it, so it follows later changes. A view made from an array and a count
 * wraps them in a new GrowArray with that count fixed.
 */
using System;

namespace PriraVio.Utility
{
    public class GrowArrayRead<T>
    {
        /// <summary>
        /// Use this instead of growarray all the way
        /// </summary>
        public T this[int i]
        {
            // There is no count check, so indexes run to the array length.
            get { return array[i]; }
        }

        public int Count { get { return array.Count; } }

        private GrowArray<T> array;

        public GrowArrayRead(GrowArray<T> array)
        {
            this.array = array;
        }

        public GrowArrayRead(T[] array, int count)
        {
            this.array = new GrowArray<T>(array);
            // Needed because that GrowArray constructor counts the whole array.
            this.array.Count = count;
        }

        public bool Same(GrowArrayRead<T> other)
        {
            // Compares the backing arrays by reference, not by element, so two views of one
            // GrowArray are the same.
            return array.Items == other.array.Items;
        }

        public void Invoke(Action<T> action)
        {
            for (int i = 0; i < Count; i++)
            {
                action(array[i]);
            }
        }

        public virtual bool Contains(Func<T, bool> compare)
        {
            for (int i = 0; i < Count; i++)
            {
                if (compare(array[i]))
                {
                    return true;
                }
            }

            return false;
        }

        public virtual bool Contains(T item, Func<T, T, bool> compare)
        {
            for (int i = 0; i < Count; i++)
            {
                if (compare(array[i], item))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
