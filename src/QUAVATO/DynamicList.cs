namespace QUAVATO
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// List alternative that expands automatically.
    /// When the list allocates more space, the buffer is doubled in size (at least 32 entries).
    /// For a more friendly list, consider using System.Collections.Generic.List instead.
    /// </summary>
    public class DynamicList<T>
    {
        /// <summary>
        /// The item buffer. Its 'Length' is not the item count; use Count instead.
        /// </summary>
        T[] Buffer;

        /// <summary>
        /// Direct access to the buffer's size. Note that it's only public for speed and efficiency. You shouldn't modify it.
        /// </summary>
        public int Count = 0;

        /// <summary>
        /// Comparison function should return -1 if left is less than right, 1 if left is greater than right, and 0 if they match.
        /// </summary>
        public delegate int CompareFunc(T left, T right);

        /// <summary>
        /// Ability to search the list of items.
        /// </summary>
        public delegate bool Predicate(T obj);

        /// <summary>
        /// Enumerates the items present in the list.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        [System.Diagnostics.DebuggerStepThrough]
        public IEnumerator<T> GetEnumerator()
        {
            if(Buffer != null)
            {
                for(int i = 0; i < Count; ++i)
                    yield return Buffer[i];
            }
        }

        /// <summary>
        /// Direct indexer access is a lot faster than using the ToArray() function.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public T this[int i]
        {
            //getter
            get { return Buffer[i]; }
            //setter
            set { Buffer[i] = value; }
        }

        /// <summary>
        /// Because it's often useful to have the buffer is twice the size of the items inside,
        /// we expose a function that will double the size of the buffer considering its current size.
        /// </summary>
        private void AllocateMore()
        {
            // Capacity grows as null → 32, 10 → 32, 32 → 64, 64 → 128. The minimum is always 32.
            T[] newBuffer = (Buffer != null) ? new T[Mathf.Max(Buffer.Length << 1, 32)] : new T[32];
            if(Buffer != null && Count > 0)
            {
                // The whole old buffer is copied. Count only skips the copy when the list is
                // empty.
                Buffer.CopyTo(newBuffer, 0);
            }
            Buffer = newBuffer;
        }

        /// <summary>
        /// Trim the unnecessary memory, resizing the buffer to be of 'Length' size.
        /// Call this function only if you are sure that the buffer won't need to resize anytime soon.
        /// </summary>
        private void Trim()
        {
            // An empty list drops its buffer to null instead of keeping a zero-length array.
            if(Count > 0)
            {
                if(Count < Buffer.Length)
                {
                    T[] newBuffer = new T[Count];
                    for(int i = 0; i < Count; ++i)
                    {
                        newBuffer[i] = Buffer[i];
                    }
                    Buffer = newBuffer;
                }
            }
            else
            {
                Buffer = null;
            }
        }

        /// <summary>
        /// Clear the array by resetting its size to zero. Note that the memory is not actually released.
        /// </summary>
        public void Clear() { Count = 0; }

        /// <summary>
        /// Clear the array and release the used memory.
        /// </summary>
        public void Release() { Count = 0; Buffer = null; }

        /// <summary>
        /// Add the specified item to the end of the list.
        /// </summary>
        public void Add(T item)
        {
            if(Buffer == null || Count == Buffer.Length) AllocateMore();
            Buffer[Count++] = item;
        }

        /// <summary>
        /// Insert an item at the specified index, pushing the entries back.
        /// </summary>
        public void Insert(int index, T item)
        {
            // The buffer grows before the shift, so the slot at Count exists for the moved last
            // item.
            if(Buffer == null || Count == Buffer.Length) AllocateMore();

            // A negative index or one at or past Count appends instead of inserting.
            if(index > -1 && index < Count)
            {
                for(int i = Count; i > index; --i)
                    Buffer[i] = Buffer[i - 1];

                Buffer[index] = item;
                ++Count;
            }
            else Add(item);
        }

        /// <summary>
        /// Returns whether the specified item is within the list.
        /// </summary>
        public bool Contains(T item)
        {
            if(Buffer == null) return false;
            for(int i = 0; i < Count; ++i)
                if(Buffer[i].Equals(item))
                    return true;
            return false;
        }

        /// <summary>
        /// Return the index of the specified item.
        /// </summary>
        public int IndexOf(T item)
        {
            if(Buffer == null) return -1;
            for(int i = 0; i < Count; ++i)
                if(Buffer[i].Equals(item))
                    return i;
            return -1;
        }

        /// <summary>
        /// Remove the specified item from the list. Note that RemoveAt() is faster and is advisable if you already know the index.
        /// </summary>
        public bool Remove(T item)
        {
            if(Buffer != null)
            {
                // The default comparer handles null entries, so this can match a stored null.
                System.Collections.Generic.EqualityComparer<T> comp = System.Collections.Generic.EqualityComparer<T>.Default;

                for(int i = 0; i < Count; ++i)
                {
                    if(comp.Equals(Buffer[i], item))
                    {
                        // Count drops first, then later items shift down one place. The vacated
                        // tail slot is reset so it no longer holds the removed reference.
                        --Count;
                        Buffer[i] = default(T);
                        for(int b = i; b < Count; ++b) Buffer[b] = Buffer[b + 1];
                        Buffer[Count] = default(T);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Remove an item at the specified index.
        /// </summary>
        public void RemoveAt(int index)
        {
            // An index out of range is ignored without an error.
            if(Buffer != null && index > -1 && index < Count)
            {
                --Count;
                Buffer[index] = default(T);
                for(int b = index; b < Count; ++b) Buffer[b] = Buffer[b + 1];
                Buffer[Count] = default(T);
            }
        }

        /// <summary>
        /// Remove an item from the end.
        /// </summary>
        public T Pop()
        {
            // An empty list returns default(T), which looks the same as a stored default value.
            if(Buffer != null && Count != 0)
            {
                T last = Buffer[--Count];
                Buffer[Count] = default(T);
                return last;
            }
            return default(T);
        }

        /// <summary>
        /// Return the item at the end without removing it.
        /// </summary>
        public T Peek()
        {
            if(Buffer != null && Count != 0)
            {
                T last = Buffer[Count - 1];
                return last;
            }
            return default(T);
        }

        /// <summary>
        /// Mimic List's ToArray() functionality, except that in this case the list is resized to match the current size.
        /// </summary>
        public T[] ToArray()
        {
            // This returns the internal buffer itself, trimmed to Count, not a copy. Later writes
            // through the indexer show up in it, and an empty list returns null.
            Trim();
            return Buffer;
        }

        /// <summary>
        /// List.Sort equivalent. Manual sorting causes no GC allocations.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        [System.Diagnostics.DebuggerHidden]
        public void Sort(CompareFunc comparer)
        {
            // This is an in-place bubble sort. It swaps only when the comparer returns more than
            // 0, so equal items keep their order. With 0 or 1 items max is at most 0 and nothing
            // runs.
            int start = 0;
            int max = Count - 1;
            bool changed = true;

            while(changed)
            {
                changed = false;

                for(int i = start; i < max; ++i)
                {
                    // Compare the two values
                    if(comparer(Buffer[i], Buffer[i + 1]) > 0)
                    {
                        // Swap the values
                        T temp = Buffer[i];
                        Buffer[i] = Buffer[i + 1];
                        Buffer[i + 1] = temp;
                        changed = true;
                    }
                    else if(!changed)
                    {
                        // Nothing has changed -- we can start here next time
                        start = (i == 0) ? 0 : i - 1;
                    }
                }
            }
        }

        /// <summary>
        /// List.Find equivalent.
        /// </summary>
        public T Find(Predicate Match)
        {
            for(int i = 0; i < Count; ++i)
                if(Match(Buffer[i])) return Buffer[i];
            return default(T);
        }

        /// <summary>
        /// List.FindLast equivalent.
        /// </summary>
        public T FindLast(Predicate Match)
        {
            for(int i = Count - 1; i >= 0; --i)
                if(Match(Buffer[i])) return Buffer[i];
            return default(T);
        }

        /// <summary>
        /// List.FindIndex equivalent.
        /// </summary>
        public int FindIndex(Predicate Match)
        {
            for(int i = 0; i < Count; ++i)
                if(Match(Buffer[i])) return i;
            return -1;
        }

        /// <summary>
        /// List.FindAll equivalent.
        /// </summary>
        public T[] FindAll(Predicate Match)
        {
            // The first pass collects matches into a Count-sized array, and the second copies them
            // into an array of the exact size. No match gives a zero-length array.
            T[] this_tempArray = new T[Count];
            int this_it = 0;
            for(int i = 0; i < Count; ++i)
            {
                if(Match(Buffer[i]))
                {
                    this_tempArray[this_it] = Buffer[i];
                    ++this_it;
                }
            }
            T[] this_resultArray = new T[this_it];
            for(int j = 0; j < this_it; ++j)
            {
                this_resultArray[j] = this_tempArray[j];
            }
            return (this_resultArray);
        }

        /// <summary>
        /// Remove the first item that matches the predicate.
        /// </summary>
        public bool Remove(Predicate Match)
        {
            // Only the first matching item is removed.
            for(int i = 0; i < Count; ++i)
                if(Match(Buffer[i]))
                {
                    RemoveAt(i);
                    return true;
                }
            return false;
        }
    }
}
