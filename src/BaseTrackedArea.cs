/*
 * Remembers which objects of type T are inside the area from one call to the next. Each Track call
 * compares stored membership with a fresh point or circle test and passes both to HandleObject.
 * HandleObject fires ObjectEntered on entry, ObjectExited on leaving and ObjectInside on every
 * call while inside. The dictionary answers membership, the list keeps order for iteration, and
 * numOccupants is kept in step with both.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseTrackedArea<T> : BaseArea
{
    [System.NonSerialized]
    public int numOccupants = 0;

    [System.NonSerialized]
    public Dictionary<T, bool> occupants = new Dictionary<T, bool>();

    [System.NonSerialized]
    public List<T> occupantList = new List<T> ();
    
    public void TrackObject(Vector3 pos, T obj)
    {
        bool wasInside = occupants.ContainsKey(obj);
        bool isInside = IsPointInside(pos);
        HandleObject(wasInside, isInside, obj);
    }

    public void TrackCircularObject(Vector3 pos, float radius, T obj)
    {
        bool wasInside = occupants.ContainsKey(obj);
        bool isInside = IsCircleTouching(pos, radius);
        HandleObject(wasInside, isInside, obj);
    }

    protected void AddObject(T obj)
    {
        occupants[obj] = true;
        occupantList.Add(obj);
        numOccupants++;
        ObjectEntered(obj);
    }

    /// <summary>
    /// ObjectExited runs after the object has left the dictionary and list, so it no longer shows
    /// as an occupant there.
    /// </summary>
    protected void RemoveObject(T obj)
    {
		occupants.Remove(obj);
        occupantList.Remove(obj);
		ObjectExited(obj);
        numOccupants--;
    }

    /// <summary>
    /// An object that fails IsObjectValid is never added, but ObjectInside still fires for it on
    /// every call while it is inside.
    /// </summary>
    protected void HandleObject(bool wasInside, bool isInside, T obj)
    {
        if (!wasInside && isInside && IsObjectValid(obj))
        {
            AddObject(obj);
        }
        else if (wasInside && !isInside)
        {
            RemoveObject(obj);
        }

        if (isInside)
        {
            ObjectInside(obj);
        }
    }

    protected virtual bool IsObjectValid(T obj)
    {
		return true;
    }

    protected virtual void ObjectEntered(T obj)
    {

    }

    protected virtual void ObjectExited(T obj)
    {

    }

    protected virtual void ObjectInside(T obj)
    {

    }
}
