/*
 * Extends GrowArray with a by-reference indexer and an optional pool mode. When Populate is on,
 * slots past count hold new T() instances, and GetNext hands them out by advancing count instead
 * of allocating. The Expand override fills slots added by growth in that mode, and RemoveAt keeps
 * removed instances past count, so they get reused. AddSafe and RemoveSafeAt lock on the instance;
 * the other members do not.
 */
namespace PriraVio.Utility
{
    public class DynamicArray<T> : GrowArray<T> where T : new()
    {
        private bool populate;
        public bool Populate 
        {
            get => populate; 
            set 
            { 
                populate = value; 

                if (!populate)
                {
                    return;
                }

                // Only null slots from count onward are filled; slots below count and slots
                // already holding an instance are kept.
                for (int i = count; i < items.Length; i++)
                {
                    if (items[i] == null)
                    {
                        items[i] = new T();
                    }
                }
            }
        }

        /// <summary>
        /// Returns a reference into the backing array, so struct elements can be changed in place.
        /// Valid indexes run to the array length, not to Count.
        /// </summary>
        public ref T this[int i] => ref items[i];

        public DynamicArray(int initial_count = 8) : base(initial_count)
        {

        }

        public DynamicArray(T[] array) : base(array)
        {

        }

        public DynamicArray(DynamicArray<T> array, int buffer = 8) : base(8)
        {
            // The array made by base(8) is replaced. The copy has the source's length plus buffer
            // and takes every slot, including pooled ones past count, so reference-type elements
            // are shared with the source.
            items = new T[array.items.Length + buffer];
            array.items.CopyTo(items, 0);
            count = array.count;
        }

        public void Insert(T[] add_items, int offset)
        {
            // Grows to twice the block end when the block reaches the array end. Count becomes the
            // larger of count and the block end: count 3, offset 5 and two items give count 7,
            // with slots 3 and 4 unchanged.
            if (offset + add_items.Length >= items.Length)
            {
                Expand((offset + add_items.Length) * 2);
            }

            add_items.CopyTo(items, offset);
            count = offset + add_items.Length > count ? offset + add_items.Length : count;
        }

        public void InsertFastFour(T[] add_items)
        {
            // There is no capacity check, so four free slots past count and at least four source
            // items are required.
            items[count] = add_items[0];
            items[count + 1] = add_items[1];
            items[count + 2] = add_items[2];
            items[count + 3] = add_items[3];
            count += 4;
        }

        public void AppendEnd(T[] append_items, int amount)
        {
            if (count + amount >= items.Length)
            {
                Expand((count + amount) * 2);
            }

            for (int i = 0; i < amount; i++)
            {
                items[count + i] = append_items[i];
            }

            count += amount;
        }

        public int AddSafe(T item)
        {
            lock (this)
            {
                Add(item);
                // The index is read inside the lock, so it is this item's slot as long as other
                // writers also use the locked members.
                return count - 1;
            }
        }

        public void Add(T item, System.Func<T, T, bool> compare)
        {
            if (!Contains(item, compare))
            {
                AddSafe(item);
            }
        }

        public void RemoveSafeAt(int i)
        {
            lock (this)
            {
                // RemoveAt moves the removed item to the freed slot, so GetNext reuses it.
                RemoveAt(i);
            }
        }

        public void Remove(T item, System.Func<T, T, bool> compare)
        {
            for (int i = 0; i < count; i++)
            {
                // Here the given item is compare's first argument, the reverse of Contains and
                // Find; only the first match is removed.
                if (compare.Invoke(item, items[i]))
                {
                    RemoveSafeAt(i);
                    return;
                }
            }
        }

        public T GetLast()
        {
            return items[count - 1];
        }

        public T GetNext()
        {
            // Doubles when full, then returns whatever the slot holds: a pooled or earlier removed
            // instance, or default when nothing filled it.
            if (items.Length == count)
            {
                Expand(items.Length * 2);
            }

            return items[count++];
        }

        public bool ContainsFromBack(T item, System.Func<T, T, bool> compare)
        {
            for (int i = count - 1; i >= 0; i--)
            {
                if (compare.Invoke(items[i], item))
                {
                    return true;
                }
            }

            return false;
        }


        public void CopyTo(DynamicArray<T> array)
        {
            // Copies the whole backing array, not only the first count items, so the target's
            // slots past count also receive this array's contents.
            array.EnsureCapacity(items.Length);
            items.CopyTo(array.items, 0);
            array.Count = count;
        }

        public void CopyTo(DynamicArray<T> array, int start, int end)
        {
            array.EnsureCapacity(end - start);
            // Copies items start through end - 1 to the front of the target, with end exclusive.
            System.Array.Copy(items, start, array.items, 0, end - start);
            array.Count = end - start;
        }

        protected override void Expand(int new_size)
        {
            // Remembering the old length limits population to the new slots: growing from 8 to 16
            // creates 8 instances.
            int old_length = items.Length;

            base.Expand(new_size);

            if (populate)
            {
                for(; old_length < items.Length; old_length++)
                {
                    items[old_length] = new T();
                }
            }
        }
    }
}
