/*
 * Copies the field of view from an assigned camera onto this object's own camera each frame during
 * LateUpdate.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Animations;

public class CopyCameraSettings : MonoBehaviour {
    [NonSerialized] public Camera selfCam;
    public Camera targetCam;

    void Start () {
        selfCam = GetComponent<Camera>();
    }

    void LateUpdate () {
        // With no target assigned, the current field of view is left unchanged.
        if (targetCam == null) { return; }        
        selfCam.fieldOfView = targetCam.fieldOfView;
    }
}
