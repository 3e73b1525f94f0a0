/*
 * Tilts a moving platform toward the walkers on it. Each physics step it prunes null or dead
 * entries from platform.dudes. It measures each walker's unsplit position across the platform as a
 * clamped fraction of halfWidth. It then smooths rotation toward a target between rightConstraint
 * and leftConstraint and applies it about Z.
 */
using UnityEngine;

public class TeeterTotterPlatform : MonoBehaviour
{
    public MovingPlatform platform;
    public float rotation = 0f;
    public float manualWidth = 0f;
    public SmoothDampSettings rotationSmoothing = new SmoothDampSettings(0.5f);
    public float leftConstraint = -10f;
    public float rightConstraint = 10f;
    
    [Tooltip("Platform will automatically calculate its width based on the bounding circle radius. might not always be accurate.")]
    public bool autoWidth = true;

    float halfWidth = 0f;

    // Use this for initialization
    void Start()
    {
        // The width is read once, so later changes to manualWidth or the radius are ignored.
        if (autoWidth)
            halfWidth = platform.target.boundingCircleRadius;
        else
            halfWidth = manualWidth * 0.5f;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        float targetRotation = 0f;

        for(int i = 0; i < platform.dudes.length; i++)
        {
            WalkyDude dude = platform.dudes[i];

            // The i-- after RemoveAt keeps the element that shifts into slot i from being skipped.
            if(dude == null || dude.isDead)
            {
                platform.dudes.RemoveAt(i);
                i--;
                continue;
            }

            Vector3 unPostion = GameController.instance.splitManager.GetUnsplitPosition(dude.xform.position);
            Vector3 localPosition = platform.xform.InverseTransformPoint(unPostion);

            // E.g. halfWidth 2 with a walker at local x 1 gives 0.5; past the edge the value
            // clamps to ±1.
            float mag = localPosition.x / halfWidth;
            mag = Mathf.Clamp(mag, -1f, 1f);
            targetRotation += mag;
        }

        float leanSum = targetRotation;
        if(platform.dudes.length > 0)
            targetRotation = targetRotation / platform.dudes.length;

        // Uses the unaveraged sum. With the defaults, a sum of 0 gives percent 0.5 and a target of
        // 0, and a sum of 1 gives leftConstraint, -10.
        float percent = (leanSum + 1) / 2;
        float specificTarget = Mathf.Lerp(rightConstraint, leftConstraint, percent);

        rotation = rotationSmoothing.GetValue(rotation, specificTarget);

        platform.xform.localRotation = Quaternion.AngleAxis(rotation, Vector3.forward);
    }
}
