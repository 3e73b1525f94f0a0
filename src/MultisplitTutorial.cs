/*
 * Its Start coroutine waits each frame until the GameController's intro sequence finishes, then
 * ends.
 */
using UnityEngine;
using System.Collections;

public class MultisplitTutorial : MonoBehaviour
{

	public TutorialHand tutorial;
	public string message;
	public float delay1 = 2f;
	public float delay2 = 2f;


	IEnumerator Start()
	{
		// wait for intro sequence to end
		while( GameController.instance.introSequenceRunning )
			yield return null;
	}

}
