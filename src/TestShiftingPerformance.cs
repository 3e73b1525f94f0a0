/*
 * Repeatedly shifts a split for performance testing. After two seconds it splits between the start
 * and end transforms and waits a second. It then shifts the split by ±shiftAmount, alternating
 * sign each tween duration, for as long as the component lives.
 */
using UnityEngine;
using System.Collections;

public class TestShiftingPerformance : MonoBehaviour 
{
	public SuperSimpleTweenSettings tween;
	public Transform start;
	public Transform end;
	public float shiftAmount = 1f;
	// Use this for initialization
	IEnumerator Start () 
	{
		yield return new WaitForSeconds(2f);
		SplitManager splitManager = GameController.instance.splitManager;
		splitManager.Split(start.position, end.position, false);
		
		yield return new WaitForSeconds(1f);

		bool flipper = true;
		while(true)
		{
			GameController.instance.splitManager.input.ShiftTween(splitManager.CurrentSplit, true, tween.duration, tween.easeType, shiftAmount * (flipper? 1f : -1f), 0f, true, GoUpdateType.LateFixedUpdate);
			yield return new WaitForSeconds(tween.duration);

			flipper = !flipper;
		}
	}
}
