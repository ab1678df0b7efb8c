/*
 * Stand-in for RingArray<T> of the chart library that PerformanceData derives from, which no
 * package registry serves here. Written from its callers only: a fixed capacity, Add that drops
 * the oldest entry when full, and enumeration from oldest to newest for a chart to read.
 */
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Research.DynamicDataDisplay.Common
{
    public class RingArray<T> : IEnumerable<T>
    {
        private readonly Queue<T> items;
        private readonly int capacity;

        public RingArray(int capacity)
        {
            this.capacity = capacity;
            items = new Queue<T>(capacity);
        }

        public void Add(T item)
        {
            if (items.Count == capacity)
                items.Dequeue();
            items.Enqueue(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
