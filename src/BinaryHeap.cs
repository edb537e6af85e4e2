/*
 * Keeps items in a list laid out as a binary heap ordered by the comparer. Insert adds each item
 * at the end and swaps it upward while it is smaller than its parent at (i-1)/2. ToArray empties a
 * copy root first, each time sifting the moved last item down past its smaller child at 2i+1 or
 * 2i+2.
 */
using System.Collections.Generic;

/// <summary>
/// Min-heap on a comparer; ToArray gives the items smallest first.
/// </summary>
public class BinaryHeap<T>
{
    private readonly List<T> items = new List<T>();
    private readonly IComparer<T> comparer;

    public BinaryHeap(IComparer<T> comparer)
    {
        this.comparer = comparer;
    }

    public void Insert(T item)
    {
        items.Add(item);
        int child = items.Count - 1;
        while (child > 0)
        {
            int parent = (child - 1) / 2;
            // Ties stop the climb, so items that compare equal come out of ToArray in no set
            // insertion order.
            if (comparer.Compare(items[child], items[parent]) >= 0)
                break;
            T swap = items[child];
            items[child] = items[parent];
            items[parent] = swap;
            child = parent;
        }
    }

    public T[] ToArray()
    {
        // Pops a copy of the heap so the heap itself is left as it is.
        List<T> heap = new List<T>(items);
        T[] sorted = new T[heap.Count];
        for (int i = 0; i < sorted.Length; i++)
        {
            sorted[i] = heap[0];
            // With one item left, the copy empties and the sift loop breaks at once.
            heap[0] = heap[heap.Count - 1];
            heap.RemoveAt(heap.Count - 1);
            int parent = 0;
            while (true)
            {
                int left = parent * 2 + 1, right = left + 1, smallest = parent;
                if (left < heap.Count && comparer.Compare(heap[left], heap[smallest]) < 0)
                    smallest = left;
                if (right < heap.Count && comparer.Compare(heap[right], heap[smallest]) < 0)
                    smallest = right;
                if (smallest == parent)
                    break;
                T swap = heap[parent];
                heap[parent] = heap[smallest];
                heap[smallest] = swap;
                parent = smallest;
            }
        }
        return sorted;
    }
}
