/*
 * Stress-tests a sound by starting instances of testObject at this transform until amount of them
 * exist. When randomizeParameters is set, it re-randomizes their two input parameters every frame
 * within randomParameterRange.
 */
using UnityEngine;
using System.Collections.Generic;

public class TatTester : MonoBehaviour
{
    //object instance
    Transform testTransform;
    public TatSoundObject testObject;
    public int amount;
    public bool randomizeParameters = true;
    public Vector2 randomParameterRange;
    public List<TatInstance> instances = new List<TatInstance>();

    void Start()
    {
        testTransform = transform;
    }

    // Update is called once per frame
    void Update()
    {
        // Adds at most one instance per frame, so an amount of 10 takes 10 frames to fill.
        // Instances are never removed, so lowering amount stops nothing.
        if (instances.Count < amount)
        {
            if (randomizeParameters)
            {
                // The random value is also passed to Play, so each instance starts with a
                // parameter inside the range.
                instances.Add(testObject.Play(testTransform, UnityEngine.Random.Range(randomParameterRange.x, randomParameterRange.y)));
            }
            else
            {
                instances.Add(testObject.Play(testTransform));
            }
        }
        if (randomizeParameters)
        {
            for (int i = 0; i < instances.Count; i++)
            {
                instances[i].InputParameter01 = UnityEngine.Random.Range(randomParameterRange.x, randomParameterRange.y);
                instances[i].InputParameter02 = UnityEngine.Random.Range(randomParameterRange.x, randomParameterRange.y);
            }
        }
    }
}
