using System;
using System.Collections.Generic;
using UnityEngine;

public class ArrayConversionUtil
{
    /// <summary>
    /// Slot i holds an array of exactly length i, so a cached array's length always equals the list
    /// count. This must run before either conversion method is called.
    /// </summary>
    public static void InitCache()
    {
        if (arrayCache == null)
        {
            arrayCache = new List<Vector2[]>(NUM_CACHE_ENTRIES);
            for (int i = 0; i < NUM_CACHE_ENTRIES; i++)
            {
                arrayCache.Add(new Vector2[i]);
            }
        }
    }

    // this function is designed to toss intermediary/temporary arrays into a cache so we can skip gc overhead.
    // we only use this when converting data structures for polytri usage or geometry caching.
    // the idea is that so long as these temporary arrays aren't retained anywhere outside of these contexts
    // (and they can't be since they're reused!), caching and re-using empty buffers of a given size can prevent
    // unnecessary array creation and subsequent copying due to List.ToArray or otherwise
    public static Vector2[] ListToArrayTEMP(List<Vector2> list)
    {
        int length = list.Count;
        // Only counts from 0 to 127 use the cache. Larger lists allocate a new array.
        if (length < NUM_CACHE_ENTRIES)
        {
            // The returned array is shared by every caller that asks for the same length, and it
            // is overwritten by the next conversion of that length.
            Vector2[] retVal = arrayCache[list.Count];
            list.CopyTo(retVal, 0);
            return retVal;
        }
        // fallback, same behavior as c# list.toarray() minus some extra work
		return list.ToArray();
    }

    public static Vector2[] FastListToArrayTEMP(FastValueList<Vector2> list)
    {
        int length = list.length;
        if (length < NUM_CACHE_ENTRIES)
        {
            // Indexing by Count while copying by length relies on Count equalling length.
            Vector2[] retVal = arrayCache[list.Count];
            Array.Copy(list.array, retVal, length);
            return retVal;
        }
        // fallback, same behavior as c# list.toarray() minus some extra work, except our
        //  array could be longer than our list so we need to explicitly write to the first
        //  length items in the array and ditch the rest
        Vector2[] otherRet = new Vector2[length];
        Array.Copy(list.array, otherRet, length);
        return otherRet;
    }

    private const int NUM_CACHE_ENTRIES = 128;
    static List<Vector2[]> arrayCache;
}
