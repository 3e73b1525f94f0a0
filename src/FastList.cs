/*
 * A growable list for reference types that exposes its backing array and length as public fields,
 * so callers can loop over array up to length directly. Only slots below length are in use; slots
 * past it keep old references until overwritten. The list acts as its own enumerator with the
 * cursor in iterPos, so every foreach over one instance shares a single position. The
 * Il2CppSetOption attributes turn off IL2CPP null and array bounds checks for this class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.IL2CPP.CompilerServices;

[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
public sealed class FastList<T> : IEnumerable<T>, IEnumerator<T>, IEnumerable, IEnumerator, IDisposable where T : class
{
  public T[] array;
  public int length;
  private int iterPos;

  public FastList(int capacity) => this.array = new T[capacity];

  /// <summary>
  /// Copies the array, so later changes to either side do not affect the other.
  /// </summary>
  public FastList(T[] existingArray)
  {
    this.length = existingArray.Length;
    this.array = new T[existingArray.Length];
    Array.Copy(existingArray, this.array, this.array.Length);
  }

  /// <summary>
  /// Uses the caller's array as storage, so writes through the list show in it until growth swaps
  /// in a new array.
  /// </summary>
  public FastList(ref T[] existingArray)
  {
    this.length = existingArray.Length;
    this.array = existingArray;
  }

  public FastList(List<T> existingList)
  {
    this.length = existingList.Count;
    this.array = new T[this.length];
    existingList.CopyTo(this.array);
  }

  /// <summary>
  /// A new capacity allocates a fresh array and copies the smaller of the new and old sizes.
  /// Shrinking below length also cuts length, so a list of length 10 set to capacity 6 keeps its
  /// first 6 items.
  /// </summary>
  public int Capacity
  {
    get => this.array.Length;
    set
    {
      if (value == this.array.Length)
        return;
      T[] oldArray = this.array;
      this.array = new T[value];
      Array.Copy(oldArray, this.array, Math.Min(value, oldArray.Length));
      this.length = Math.Min(value, this.length);
    }
  }

  public int Count => this.length;

  public T this[int key]
  {
    get => this.array[key];
    set => this.array[key] = value;
  }

  /// <summary>
  /// When the list is full, capacity doubles with a floor of 4, so a list created with capacity 0
  /// grows to 4, then 8, then 16.
  /// </summary>
  public void Add(T item)
  {
    if (this.length >= this.array.Length)
      this.Capacity = Math.Max(this.array.Length * 2, 4);
    this.array[this.length] = item;
    ++this.length;
  }

  /// <summary>
  /// Grows to exactly the new length rather than doubling, so every later Add on a full list
  /// reallocates again.
  /// </summary>
  public void AddRange(List<T> list)
  {
    int count = list.Count;
    int oldLength = this.length;
    this.length += count;
    if (this.length >= this.Capacity)
      this.Capacity = this.length;
    for (int index = 0; index < count; ++index)
      this.array[oldLength + index] = list[index];
  }

  public void AddRange(FastList<T> list)
  {
    int count = list.length;
    int oldLength = this.length;
    this.length += count;
    if (this.length >= this.Capacity)
      this.Capacity = this.length;
    // list.length is read before this.length is raised, so adding a list to itself copies only its
    // original items.
    Array.Copy(list.array, 0, this.array, oldLength, count);
  }

  /// <summary>
  /// Shifts the items from index onward one slot right, walking from the end so nothing is
  /// overwritten before it moves. index must lie in 0..length.
  /// </summary>
  public void Insert(int index, T item)
  {
    if (this.length >= this.array.Length)
      this.Capacity = Math.Max(this.array.Length * 2, 4);
    for (int i = this.length; i > index; --i)
      this.array[i] = this.array[i - 1];
    this.array[index] = item;
    ++this.length;
  }

  /// <summary>
  /// Matches by reference with ==, and each match shifts the tail left by one and shortens length.
  /// </summary>
  public void Remove(T item)
  {
    for (int index = 0; index < this.length; ++index)
    {
      if (this.array[index] == item)
      {
        --this.length;
        for (int i = index; i < this.length; ++i)
          this.array[i] = this.array[i + 1];
      }
    }
  }

  /// <summary>
  /// Callers must pass an index in 0..length-1.
  /// </summary>
  public void RemoveAt(int index)
  {
    --this.length;
    for (int i = index; i < this.length; ++i)
      this.array[i] = this.array[i + 1];
  }

  /// <summary>
  /// Both need a non-empty list: Pop returns the last item and shortens length, while Peek leaves
  /// length as it is.
  /// </summary>
  public T Pop() => this.array[--this.length];

  public T Peek() => this.array[this.length - 1];

  public int IndexOf(T item)
  {
    for (int index = 0; index < this.length; ++index)
    {
      if (this.array[index] == item)
        return index;
    }
    return -1;
  }

  public bool Contains(T item) => this.IndexOf(item) != -1;

  public void Clear() => this.length = 0;

  /// <summary>
  /// Compacts in place and keeps the order of the non-null items, so [a, null, b] becomes [a, b]
  /// with length 2.
  /// </summary>
  public void ClearNulls()
  {
    int oldLength = this.length;
    int writeIndex = 0;
    for (int readIndex = 0; readIndex < oldLength; ++readIndex)
    {
      T item = this.array[readIndex];
      if (item != null)
      {
        this.array[writeIndex] = item;
        ++writeIndex;
      }
    }
    this.length -= oldLength - writeIndex;
  }

  public List<T> ToList()
  {
    List<T> list = new List<T>(this.length);
    for (int index = 0; index < this.length; ++index)
      list.Add(this.array[index]);
    return list;
  }

  /// <summary>
  /// Sets the shared cursor to -1 and returns the list itself, so the first MoveNext moves to index
  /// 0.
  /// </summary>
  public IEnumerator<T> GetEnumerator()
  {
    this.iterPos = -1;
    return this;
  }

  IEnumerator IEnumerable.GetEnumerator() => this;

  public bool MoveNext() => ++this.iterPos < this.length;

  public void Reset()
  {
  }

  public T Current => this.array[this.iterPos];

  object IEnumerator.Current => this.array[this.iterPos];

  public void Dispose()
  {
  }

  /// <summary>
  /// Copies at most as many items as fit after arrayIndex, so a short destination receives only the
  /// leading items.
  /// </summary>
  public void CopyTo(T[] array, int arrayIndex)
  {
    Array.Copy(this.array, 0, array, arrayIndex, Math.Min(this.length, array.Length - arrayIndex));
  }

  public bool IsReadOnly => false;
}
