/*
 * Each late frame, eases this object's local rotation a fixed fraction toward the target's
 * rotation; UpdateInstant snaps it there at once.
 */
using UnityEngine;

public class FollowRotation : MonoBehaviour
{
    public Transform target;
    public float speed = 0.1f;

	// Use this for initialization
	void Start ()
    {
	}

    void LateUpdate()
    {
        if (target == null)
        {
            return;
        }
        transform.localRotation = Quaternion.Slerp(transform.localRotation, target.rotation, speed);
    }

    public void UpdateInstant()
    {
        transform.localRotation = target.rotation;
    }
}
