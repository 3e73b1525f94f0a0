/*
 * While switched on, spins the target around world Z at rotationSpeed degrees per second.
 */
using UnityEngine;

public class PoweredAutoRotate : Switchable
{
    public Transform target;
    public float rotationSpeed = 1;

    void Update()
    {
        if (isActive)
        {
            target.Rotate(Vector3.forward, rotationSpeed * Time.deltaTime, Space.World);
        }
    }
}
