/*
 * Endlessly moves a marker to each target in turn with a Go tween, waiting the tween's duration
 * plus half a second before starting the next.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestXFormTween : MonoBehaviour
{
    public List<Transform> targets;
    public Transform marker;
    public SuperSimpleTweenSettings config;

    IEnumerator Start()
    {
        while(true)
        {
            foreach (var target in targets)
            {
                Go.to(marker, config.duration, config.Config.position(target));

                yield return new WaitForSeconds(config.duration + 0.5f);
            }

            yield return 0;
        }
    }
}
