/*
 * Moves this object toward a target's position each frame, smoothed per axis with Mathf.SmoothDamp
 * or snapped when locked, and only on the axes enabled by the follow flags. runInLateUpdate picks
 * whether Update or LateUpdate calls UpdateFollow, so only one of them moves the object.
 * smoothVelocity carries SmoothDamp's state between frames; SetTarget and ResetSmoothVelocity zero
 * it so a new chase starts from rest.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
    public Transform target;
    public float minRadius = 0.5f;
    /// <summary>
    /// Passed to SmoothDamp as its smooth time, so a larger value makes the follow slower, not
    /// faster.
    /// </summary>
    public float speed = 0.1f;
    public bool locked = false;
    public bool followX = true;
    public bool followY = true;
    public bool followZ = false;
    public float zOffset = 0;

    Transform xform;

    Vector3 smoothVelocity = Vector3.zero;
    public bool runInLateUpdate = true;

	// Use this for initialization
	void Awake ()
    {
        xform = transform;
    }

	// Use this for initialization
	void Start ()
    {
	}


    public void ResetSmoothVelocity()
    {
        smoothVelocity = Vector3.zero;
    }

    public void SetTarget(Transform newTarget, bool moveInstantly = false)
    {
        target = newTarget;
        smoothVelocity = Vector3.zero;
        if (moveInstantly)
            UpdateInstant();
    }

    void Update()
    {
        if (!runInLateUpdate)
            UpdateFollow();
    }

    void LateUpdate()
    {
        if (runInLateUpdate)
            UpdateFollow();
    }

    void UpdateFollow()
    {
        if (target == null)
        {
            return;
        }
        
		Vector3 targetPos = target.position;
        Vector3 currentPos = xform.position;
		DebugUtil.DebugDrawCircle(targetPos, 1.0f, Color.yellow);
        Debug.DrawLine(currentPos, targetPos, Color.green);

        // Starts at zero; unfollowed axes are replaced by the current position below, so a zero
        // left here never reaches the transform.
        Vector3 newPosition = new Vector3();  

        if(!locked)
        {
            // NaN velocity components are cleared before SmoothDamp reads them by ref and again
            // after the move, so a NaN from one frame is not fed into the next.
            smoothVelocity = MathUtil.FixVelo(smoothVelocity);
            newPosition.x = Mathf.SmoothDamp(currentPos.x, targetPos.x, ref smoothVelocity.x, speed);
            newPosition.y = Mathf.SmoothDamp(currentPos.y, targetPos.y, ref smoothVelocity.y, speed);

            if (followZ)
            { 
                // zOffset only applies to z and only when followZ is set; x and y follow the
                // target exactly.
                newPosition.z = Mathf.SmoothDamp(currentPos.z, (targetPos.z + zOffset), ref smoothVelocity.z, speed);
            }
        }
        else
        {
            newPosition = targetPos;
            if (followZ)
            {
                newPosition.z += zOffset;
            }
        }
        // Axes that are not followed keep the current value, overriding whatever the smooth or
        // locked branch produced.
        if (!followX)
            newPosition.x = currentPos.x;
        if (!followY)
            newPosition.y = currentPos.y;
        if (!followZ)
            newPosition.z = currentPos.z;

        Debug.DrawLine(transform.position, newPosition, Color.blue, 1.0f);
        xform.position = newPosition;

        if(float.IsNaN(smoothVelocity.x))
        {
            smoothVelocity.x = 0;
        }
        if (float.IsNaN(smoothVelocity.y))
        {
            smoothVelocity.y = 0;
        }
        if (float.IsNaN(smoothVelocity.z))
        {
            smoothVelocity.z = 0;
        }
    }

    public void UpdateInstant()
    {
        Vector3 targetPos = target.position;
        Vector3 currentPos = xform.position;

        if (followX)
            currentPos.x = targetPos.x;
        if (followY)
            currentPos.y = targetPos.y;
        if (followZ)
            currentPos.z = targetPos.z;
        xform.position = currentPos;
    }
}
