/*
 * After a delay, makes up to three cuts through the shared split manager, from this object's
 * position toward the target, two seconds apart. The cuts are offset by zero, one and two times
 * offsetPerCut.
 */
using UnityEngine;
using System.Collections;

public class TestPerfCutter : MonoBehaviour
{
    public Transform targXform;
    public Vector3 offsetPerCut;

    public float slide;

    public float delay = 4.0f;
    public int numCuts = 3;

    IEnumerator Start ()
    {
        yield return new WaitForSeconds(delay);

        if (numCuts > 0)
        {
            DoCut(Vector3.zero);
        }

        yield return new WaitForSeconds(2.0f);

        if (numCuts > 1)
        {
            DoCut(offsetPerCut * 1.0f);
        }

        yield return new WaitForSeconds(2.0f);

        if (numCuts > 2)
        {
            DoCut(offsetPerCut * 2.0f);
        }
    }

    public void DoCut(Vector3 offset)
    {
        GameController.instance.splitManager.Split(transform.position,
                                                   targXform.position + offset,
                                                   false);

        // The new split is read back as CurrentSplit and shows its line for two seconds. A nonzero
        // slide then tweens it linearly over half a second.
        GameController.instance.splitManager.CurrentSplit.lineVisuals.ShowEnabled(true, 2.0f);

        if (slide != 0.0f)
        {
            GameController.instance.splitManager.input.ShiftTween(GameController.instance.splitManager.CurrentSplit, true, 0.5f, GoEaseType.Linear, slide, 0.0f, true);
        }
    }
}
