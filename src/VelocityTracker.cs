/*
 * Keeps the last numSamples vectors in a fixed ring and reports their mean through Get; Create
 * makes an instance, AddValue feeds it and Zero clears the stored samples.
 */
using UnityEngine;

public class VelocityTracker
{

    private Vector3[] values;
    private int index;

    private VelocityTracker(int numSamples)
    {
        values = new Vector3[numSamples];
    }

    public static VelocityTracker Create(int numSamples)
    {
        return new VelocityTracker(numSamples);
    }

    public void AddValue(Vector3 val)
    {
        // index only grows, and the modulo wraps it so that each new value overwrites the oldest
        // slot.
        values[index++ % values.Length] = val;
    }

    public void Zero()
    {
        for(int i = 0; i < values.Length; i++)
        {
            values[i] = Vector3.zero;
        }
    }

    public Vector3 Get
    {
        get
        {
            Vector3 result = Vector3.zero;
            for (int i = 0; i < values.Length; i++)
            {
                result += values[i];
            }
            // Slots never written still count as zero, so with 4 slots and one value (4,0,0) the
            // average is (1,0,0).
            result /= (float)values.Length;
            return result;
        }
    }
}
