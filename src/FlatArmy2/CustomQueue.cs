/*
 * List-backed queue: Enqueue appends, Dequeue removes and returns the first element, or default(T)
 * when empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace DalriVex.FlatArmy2
{
    class CustomQueue<T> : List<T>
    {
        public T Dequeue()
        {
            var data = this.FirstOrDefault();
            Remove(data);
            return data;
        }

        public void Enqueue(T item)
        {
            Add(item);
        }
    }
}
