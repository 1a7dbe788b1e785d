using System;

/// <summary>
/// Grows and shrinks plain arrays in place; a null array counts as empty.
/// </summary>
public static class ArrayUtility
{
    public static void Add<T>(ref T[] array, T item)
    {
        int n = array == null ? 0 : array.Length;
        Array.Resize(ref array, n + 1);
        array[n] = item;
    }

    /// <summary>
    /// Removes the first match; false if there is none.
    /// </summary>
    public static bool Remove<T>(ref T[] array, T item)
    {
        int index = array == null ? -1 : Array.IndexOf(array, item);
        if (index < 0)
            return false;
        RemoveAt(ref array, index);
        return true;
    }

    public static void RemoveAt<T>(ref T[] array, int index)
    {
        T[] result = new T[array.Length - 1];
        Array.Copy(array, 0, result, 0, index);
        Array.Copy(array, index + 1, result, index, result.Length - index);
        array = result;
    }

    public static T[] Create<T>(int count, T value)
    {
        T[] array = new T[count];
        for (int i = 0; i < count; i++)
            array[i] = value;
        return array;
    }
}
