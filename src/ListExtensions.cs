using System.Collections.Generic;

/// <summary>
/// Queue and stack access on lists: Dequeue takes from the front, Peek and Pop from the end.
/// A missing element gives default(T) instead of throwing.
/// </summary>
public static class ListExtensions
{
    public static T Dequeue<T>(this List<T> list)
    {
        if (list.Count == 0) return default(T);
        T item = list[0];
        list.RemoveAt(0);
        return item;
    }

    /// <summary>
    /// offset counts from the end: 0 is the last element, 1 the one before it.
    /// </summary>
    public static T Peek<T>(this List<T> list, int offset = 0)
    {
        int index = list.Count - 1 - offset;
        return index >= 0 && index < list.Count ? list[index] : default(T);
    }

    public static T Pop<T>(this List<T> list)
    {
        if (list.Count == 0) return default(T);
        T item = list[list.Count - 1];
        list.RemoveAt(list.Count - 1);
        return item;
    }
}
