/*
 * Applies targetFramerate to Application.targetFrameRate once, when the component wakes.
 */
using UnityEngine;

public class FramerateSetter : MonoBehaviour {

    public int targetFramerate = 60;
    void Awake()
    {
        Application.targetFrameRate = targetFramerate;
    }
}
