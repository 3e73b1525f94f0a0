/*
 * Slides the chunk by moveOffset as a coroutine, or back to where the last forward slide began. A
 * looping move sound plays during the slide and is stopped after the landing shake and lock sound.
 */
using System.Collections;
using UnityEngine;

public class ArtifactChunk : MonoBehaviour
{
    public Vector3 moveOffset;

    public TweenSettings moveTween;
    public float shakeMagnitude = 0.3f;
    public float shakeFalloff = 0.5f;
    public Shaker shaker;

    public TatSound chunkLockSFX;
    public TatSound chunkMoveSFX;

    public float moveLoopInput = 0.4f;


    private Vector3 origPos;
    public PowerWire wire;

    private TatInstance moveLoop;

    public IEnumerator SlideChunk(bool reverse = false)
    {
        moveLoop = this.SFXTriggerTracked(chunkMoveSFX, moveLoopInput);
        if (!reverse)
        {
            // Only a forward slide records the start point, so a reverse returns to the position
            // before the most recent forward slide. A reverse before any forward slide goes to
            // Vector3.zero.
            origPos = transform.position;
        }

        var targPos = transform.position + moveOffset;

        if (reverse)
        {
            targPos = origPos;
        }

        Go.to(transform, moveTween.duration, moveTween.Config.position(targPos));
        yield return new WaitForSeconds(moveTween.WaitTime);
        shaker.Shake(shakeMagnitude, shakeFalloff);
        this.SFXTrigger(chunkLockSFX);

        if (moveLoop != null)
        {
            moveLoop.Stop(0.2f);
        }
    }
}
