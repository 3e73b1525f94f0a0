/*
 * Pools reference objects on a stack: the constructor pre-fills it with initialCapacity objects,
 * GetObject pops one or makes a new one when empty, and PutObject pushes one back unless already
 * present.
 */
using System;
using UnityEngine;

public class ManagedObjectPool<T> where T : class, new()
{
	private FastList<T> objects;
    private Func<T> creationFunc = null;
    private bool warnOnCreate = false;
    private int initialCapacity;
    public int numCreated;
    public ManagedObjectPool(int initialCapacity,
                                Func<T> creationFunc = null,
                                 bool warnOnCreate = false)
	{
        this.creationFunc = creationFunc;
        this.warnOnCreate = warnOnCreate;
        this.initialCapacity = initialCapacity;
		objects = new FastList<T>(initialCapacity);
		EnsureCapacity(initialCapacity);
	}
	
	/// <summary>
	/// Counts idle objects held right now, so it falls as GetObject hands them out.
	/// </summary>
	public int Capacity {
        get {
            return objects.length;
        }
    }
	
	public void EnsureCapacity(int capacity)
	{
		if (objects.Capacity < capacity) {
			objects.Capacity = capacity;
		}
		while (objects.Count < capacity) {
			objects.Add(CreateNewObject());
		}
	}

    public T CreateNewObject()
    {
        // Counts every object made, both preloaded ones and those made when the pool runs dry.
        numCreated++;
        if (creationFunc != null)
            return creationFunc();

        return new T();
    }
	
	public T GetObject()
	{
		if (objects.length > 0) {
			return objects.Pop ();
		} else {
			return CreateNewObject ();
		}
    }

    public void PutObject (T obj)
	{
		// Stops one instance being stored twice, which would let two GetObject calls return it.
		if (objects.Contains(obj)) {
			return;
		}
		objects.Add(obj);
	}
}
