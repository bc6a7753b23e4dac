/*
 * Keeps items in a backing array that doubles when full, with a count of used slots. The array and
 * count are exposed directly through Items, Count and GetSpan, so callers and subclasses work on
 * them without copying. Inserting and removing shift items to keep their order, and Clear only
 * resets count. Every growth goes through the virtual Expand, which DynamicArray overrides.
 * GrowArrayRead views wrap an instance for reading.
 */
using System;

namespace PriraVio.Utility
{
    public class GrowArray<T>
    {
        /// <summary>
        /// The setter is unchecked; GrowArrayRead sets it after wrapping an array.
        /// </summary>
        public int Count { get { return count; } set { count = value; } }
        public int Last_int { get { return count - 1; } }
        /// <summary>
        /// Throws on an empty list, since Last_int is then -1.
        /// </summary>
        public T Last { get { return items[Last_int]; } }
        /// <summary>
        /// The live backing array. Its length is the capacity, and Expand replaces it, so a held
        /// reference stops seeing later adds after growth.
        /// </summary>
        public T[] Items { get { return items; } }


        /// <summary>
        /// Bounded by the array length, not by count, so slots past count can be read or written.
        /// </summary>
        public T this[int i]
        {
            get
            {
                return items[i];
            }
            set
            {
                items[i] = value;
            }
        }

        protected T[] items;
        protected int count;

        public GrowArray(int initial_count = 8)
        {
            //Min 1 since a count doubling of 0 would be inefficient
            items = new T[(initial_count < 1) ? 1 : initial_count];
        }

        public GrowArray(params T[] items)
        {
            // The given array becomes the storage rather than a copy, and it is full, so the next
            // Add doubles it.
            this.items = items;
            count = items.Length;
        }

        public virtual void Add(T item)
        {
            if (count == items.Length)
            {
                // Doubling: a full 8-slot array grows to 16.
                Expand(items.Length * 2);
            }

            items[count] = item;
            count++;
        }

        /// <summary>
        /// Faster when no null is given
        /// </summary>
        public virtual void AddIfNotNull(T item)
        {
            if (item != null)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Does not check expanding, use only if you check
        /// </summary>
        public virtual void AddUnchecked(T item)
        {
            // There is no capacity check, so this throws once count reaches the array length.
            items[count++] = item;
        }

        public virtual void Add(T item, int id)
        {
            if (id >= count)
            {
                Add(item);
                return;
            }

            if (count == items.Length)
            {
                Expand(items.Length * 2);
            }

            // Shifts from the end so nothing is overwritten: inserting x at 1 into [a, b, c] gives
            // [a, x, b, c]. An id at or past count appends instead.
            for (int i = count - 1; i >= id; i--)
            {
                items[i + 1] = items[i];
            }
            items[id] = item;
            count++;
        }

        public virtual bool AddSingle(T item, Func<T, T, bool> compare)
        {
            // Null items are refused. compare gets the new item first, and a match anywhere stops
            // the add.
            if (item == null)
            {
                return false;
            }

            for(int i = 0; i < count; i++)
            {
                if (compare(item, items[i]))
                {
                    return false;
                }
            }
            Add(item);
            return true;
        }

        /// <summary>
        /// Checks if the last item is the same and won't add it if so
        /// </summary>
        public virtual bool AddSingleLast(T item)
        {
            // Only the last item is compared, so a duplicate of an earlier item is still added.
            if(Count == 0 || !Last.Equals(item))
            {
                Add(item);

                return true;
            }
            return false;
        }

        public virtual void ForceInsert(T item, int pos)
        {
            // Writes a slot without changing count or checking capacity.
            items[pos] = item;
        }

        public virtual void Add(T[] items, int count)
        {
            // Grows to twice the size or to the exact need, whichever is larger: length 8, count 6
            // and 20 new items give max(16, 26) = 26.
            if (this.count + count > this.items.Length)
            {
                Expand(Math.Max(this.items.Length * 2, this.count + count));
            }

            for (int i = 0; i < count; i++)
            {
                this.items[this.count++] = items[i];
            }
        }

        public virtual void Add(ReadOnlySpan<T> items)
        {
            if (count + items.Length > this.items.Length)
            {
                Expand(Math.Max(this.items.Length * 2, count + items.Length));
            }

            for (int i = 0; i < items.Length; i++)
            {
                this.items[count++] = items[i];
            }
        }

        public virtual void Add(GrowArray<T> items)
        {
            if (count + items.count > this.items.Length)
            {
                Expand(Math.Max(this.items.Length * 2, count + items.count));
            }

            for (int i = 0, length = items.count; i < length; i++)
            {
                this.items[count++] = items[i];
            }
        }

        public virtual void Add(GrowArrayRead<T> items)
        {
            if (count + items.Count > this.items.Length)
            {
                Expand(Math.Max(this.items.Length * 2, count + items.Count));
            }

            for (int i = 0, length = items.Count; i < length; i++)
            {
                this.items[count++] = items[i];
            }
        }

        public virtual void RemoveAt(int i)
        {
            // Later items shift left. The removed item moves to the old last slot.
            T removed = items[i];
            count--;

            for (; i < count; i++)
            {
                items[i] = items[i + 1];
            }
            // Removing index 1 from [a, b, c, d] leaves [a, c, d] with b stored at index 3, where
            // DynamicArray's GetNext finds it again.
            items[count] = removed;
        }
        public virtual void Remove(T item)
        {
            for (int i = 0; i < count; i++)
            {
                // Equals is called on the stored item, and only the first match is removed.
                if (items[i].Equals(item))
                {
                    RemoveAt(i);
                    return;
                }
            }
        }

        public virtual void Remove(Func<T, bool> compare)
        {
            int index = Find(compare);

            if (index != -1)
            {
                RemoveAt(index);
            }
        }


        public virtual void MoveLeft(int steps)
        {
            // Drops the first steps items. steps must not exceed count, or count turns negative.
            for (int i = 0; i + steps < count; i++)
            {
                items[i] = items[i + steps];
            }
            count -= steps;
        }

        public virtual void Clear()
        {
            // Stored references stay in the array.
            count = 0;
        }

        public virtual int Find(Func<T, bool> compare)
        {
            for (int i = 0; i < count; i++)
            {
                if (compare(items[i]))
                {
                    return i;
                }
            }

            return -1;
        }

        public virtual int Find(T item, Func<T, T, bool> compare)
        {
            for (int i = 0; i < count; i++)
            {
                // The stored item is passed first and the searched item second.
                if (compare(items[i], item))
                {
                    return i;
                }
            }

            return -1;
        }

        public virtual int Find(T item, Func<T, T, bool> compare, int until)
        {
            // Scans up to until, which may pass count but must not exceed the array length.
            for (int i = 0; i < until; i++)
            {
                if (compare(items[i], item))
                {
                    return i;
                }
            }

            return -1;
        }

        public virtual bool Contains(Func<T, bool> compare)
        {
            for (int i = 0; i < count; i++)
            {
                if (compare(items[i]))
                {
                    return true;
                }
            }

            return false;
        }

        public virtual bool Contains(T item, Func<T, T, bool> compare)
        {
            for (int i = 0; i < count; i++)
            {
                if (compare(items[i], item))
                {
                    return true;
                }
            }

            return false;
        }

        public virtual T[] ToArray()
        {
            T[] result = new T[count];

            for (int i = 0; i < count; i++)
            {
                result[i] = items[i];
            }

            return result;
        }

        public virtual void Sort(Func<T, T, bool> Smaller)
        {
            // The bounds are inclusive, so an empty list passes 0 and -1.
            QuickSort.Sort(items, 0, Count - 1, Smaller);
        }

        public virtual void Sort(Action<T[], int, int> sort)
        {
            sort(items, 0, Count - 1);
        }

        public virtual void EnsureCapacity(int capacity)
        {
            // Grows to exactly the requested capacity, without doubling.
            if (items.Length >= capacity)
            {
                return;
            }

            Expand(capacity);
        }
        public GrowArrayRead<T> GetReadOnly()
        {
            // Wraps this instance, so the view follows later adds and growth.
            return new GrowArrayRead<T>(this);
        }

        public ReadOnlySpan<T> GetSpan()
        {
            // The span points into the current array; after Expand replaces that array, the span
            // still shows the old one.
            return items.AsSpan(0, count);
        }

        public GrowArrayRead<T> GetSpanGrow()
        {
            // Shares the current array but fixes today's count. Later adds that fit appear in the
            // slots but not in Count, and after growth the view keeps the old array.
            return new GrowArrayRead<T>(items, Count);
        }

        public void Invoke(Action<T> action)
        {
            for(int i = 0; i < count; i++)
            {
                action(items[i]);
            }
        }

        public T ReturnIf(Func<T, bool> condition, T result_default)
        {
            for (int i = 0; i < count; i++)
            {
                if (condition(items[i]))
                {
                    return items[i];
                }
            }
            return result_default;
        }

        /// <summary>
        /// Use imidiatly, must be non null
        /// </summary>
        public T TakeLast()
        {
            // Lowers count and returns the item, which stays in the array; count must be above 0.
            return items[--count];
        }

        public void Invert()
        {
            // The new array has exactly count slots, so capacity shrinks to count and the next Add
            // doubles it.
            T[] temp = new T[count];

            for(int i = 0; i < count; i++)
            {
                temp[i] = items[count - i - 1];
            }
            items = temp;
        }

        protected virtual void Expand(int new_size)
        {
            // A zero-length array, as left by Invert on an empty list, doubles to 0, so at least 2
            // slots are made instead.
            if (new_size <= 0)
            {
                new_size = 2;
            }

            T[] temp = new T[new_size];
            items.CopyTo(temp, 0);
            items = temp;
        }
    }
}
