using System.Collections;
using System.Collections.Generic;

using System;
using Unity.IL2CPP.CompilerServices;

/// <summary>
/// A generic list class with some performance tweaks to make it more suitable for games
/// including a GetEnumerator method that avoids any garbage collection whatsoever
/// 
/// Wherever possible, use FastValueList rather than Lists to get better GC performance
/// </summary>
/// <typeparam name="T">The type of value to store in the list.</typeparam>
[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
public sealed class FastValueList<T> : IList<T>, IEnumerable<T>, IEnumerator<T>, IEnumerable, ICollection<T>, IEnumerator, IDisposable where T : struct
{
	/// <summary>
	/// Backing store; only the first length slots are live, and slots past length may hold stale
	/// values.
	/// </summary>
	public T[] array;
	public int length;
	// the internal position of the iteration
	int iterPos;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="FastValueList{T}"/> class.
	/// </summary>
	public FastValueList (int capacity)
	{
		array = new T[capacity];
	}

	public FastValueList (T[] existingArray)
	{
		length = existingArray.Length;
		array = new T[length];
		Array.Copy(existingArray, array, array.Length);
	}

	/// <summary>
	/// Adopts the caller's array without copying, so writes through either reference are seen by
	/// both until a resize replaces array.
	/// </summary>
	public FastValueList (ref T[] existingArray)
	{
		length = existingArray.Length;
		array = existingArray;
	}

	public FastValueList (List<T> existingList)
	{
		length = existingList.Count;
		array = new T[length];
		existingList.CopyTo(array);
	}

	public int Capacity {
		get {
			return array.Length;
		}
		set {
			// Resizing always allocates and copies; shrinking below length also drops the tail,
			// e.g. length 10 with Capacity = 4 keeps 4 items.
			if (value == array.Length) {
				return;
			}
			T[] oldArray = array;
			array = new T[value];
			// make sure we don't copy too much, or we'll overflow the array!
			Array.Copy(oldArray, array, Math.Min (value, oldArray.Length));
			length = Math.Min (value, length);
		}
	}

	public int Count {
		get {
			return length;
		}
	}

	public T this[int key] {
		get {
			return array [key];
		}
		set {
			array [key] = value;
		}
	}

	public void Add (T item)
	{
		// make sure our array is big enough
		if (length >= array.Length) {
			// Doubling from a capacity of 0 would stay 0, so grow to at least one slot.
			Capacity = Math.Max (1, array.Length * 2);
		}
		
		// add the item
		array [length] = item;
		length++;
	}
	
	/// <summary>
	/// Skips the capacity check; the caller must have reserved room first, as MeshBuilder does
	/// through its Ensure methods.
	/// </summary>
	public void AddFast (T item)
	{
		array [length] = item;
		length++;
	}

	public void AddRange (List<T> list)
	{
		int count = list.Count;
		int oldlength = length;
		length += count;
		// Grows to exactly the new length, so repeated AddRange calls reallocate on every call
		// instead of doubling.
		if (length >= Capacity) {
			Capacity = length;
		}
		for (int i = 0; i < count; i++) {
			array [oldlength + i] = list [i];
		}
	}

	public void AddRange (T[] pArray)
	{
		int oldlength = length;
		length += pArray.Length;
		if (length >= Capacity) {
			Capacity = length;
		}
		Array.Copy(pArray, 0, array, oldlength, pArray.Length);
	}

	public void AddRange (FastValueList<T> list)
	{
		int count = list.length;
		int oldlength = length;
		length += count;
		if (length >= Capacity) {
			Capacity = length;
		}
		Array.Copy(list.array, 0, array, oldlength, count);
	}

	public void Insert (int index, T item)
	{
		// make sure our array is big enough
		if (length >= array.Length) {
			Capacity = Math.Max (1, array.Length * 2);
		}
		
		// shift all elements forward
		for (int i = length; i > index; i--) {
			array [i] = array [i - 1];
		}
		array [index] = item;
		length++;
	}

	public bool Remove (T item) // little costly, lame!
	{
		int index = IndexOf (item);
		if (index != -1) {
			length--;
			// shift all elements back
			for (int i = index; i < length; i++) {
				array [i] = array [i + 1];
			}
			return true;
		}

		return false;
	}
	
	public void RemoveAt (int index)
	{
		// shift all elements back
		length--;
		for (int i = index; i < length; i++) {
			array [i] = array [i + 1];
		}
	}
	
	/// <summary>
	/// No empty check; on an empty list length goes to -1 and the read is out of range.
	/// </summary>
	public T Pop ()
	{
		return array [--length];
	}
	
	public T Peek ()
	{
		return array [length - 1];
	}
	
	public int IndexOf(T item)
	{
		for (int i=0; i<length; i++) {
			// Object.Equals boxes both values, so every comparison allocates for a struct T.
			if (System.Object.Equals(array[i], item))
				return i;
		}
		
		return -1;
	}
	
	public bool Contains(T item)
	{
		return IndexOf(item) != -1;
	}
	
	public void Clear ()
	{
		length = 0;
	}
	
	public List<T> ToList ()
	{
		List<T> list = new List<T> (length);
		for (int i=0; i<length; i++) {
			list.Add(array[i]);
		}
		return list;
	}

	/// <summary>
	/// Insertion-style sort, O(n^2) compares but no allocation; stable because it only swaps when
	/// the comparison is strictly greater.
	/// </summary>
	public void Sort (Comparison<T> comparator)
	{
		int len = this.length - 1;
		for (int j = 0; j < len; ++j) {
			for (int i = j + 1; i > 0; --i) {
				if (comparator (array [i - 1], array [i]) > 0) {
					T swap = array [i - 1];
					array [i - 1] = array [i];
					array [i] = swap;
				}
			}
		}
	}
	
	/// <summary>
	/// The list is its own enumerator, so nested or concurrent foreach loops over one list share
	/// iterPos and interfere with each other.
	/// </summary>
	public IEnumerator<T> GetEnumerator()
	{
		// we implement the interator in this class, to avoid allocation.
		//this instance is also passed around via IEnumerator, which further keeps allocation reduction.
		iterPos = -1;
		return this;
	}

	// explicit to tell C# not to include it as the default interface method.
	IEnumerator IEnumerable.GetEnumerator ()
	{
		iterPos = -1;
		return this;
	}
	
	// The calling structure is basically get the enumerator via GetEnumerator, then call MoveNext() and access Current until it returns false.
	
	// move to the next element in the sequence and return whether it exists.
	public bool MoveNext()
	{
		++iterPos;
		return iterPos < length;
	}
	
	public void Reset ()
	{
	}	

	// return the current element in the sequence.
	public T Current {
		get {
			return array [iterPos];
		}
	}
	
	// explicit to tell C# not to include it as the default interface method.
	object IEnumerator.Current {
		get {
			return array [iterPos];
		}
	}

	// clean itself up, in this case do nothing.
	public void Dispose ()
	{
	}

	public void CopyTo (T[] array, int arrayIndex)
	{
		// Copies only as many items as fit after arrayIndex rather than throwing when the
		// destination is short.
		Array.Copy(this.array, 0, array, arrayIndex, Math.Min(length, array.Length - arrayIndex));
	}

	public bool IsReadOnly {
		get {
			return false;
		}
	}
}
