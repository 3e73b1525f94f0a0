using UnityEngine;
using System.Collections;

/// <summary>
/// Once the critter passes the trigger's x, shows a hand that tracks the critter for up to
/// tapAnimDuration seconds.
/// </summary>
public class TapCritterTutorial : MonoBehaviour
{

	public WalkyDude critter;
	public WorldObject triggerObject;
	public TutorialHand tutorial;
	public TutorialHand.TutorialSettings tapTutorial;

	// hand will smoothly animate to the critter + offset
	public Vector3 handOffset;
	private Vector3 currentOffset;
	public float tapAnimDuration = 4f;
	public SmoothDampSettings handSmoothing = new SmoothDampSettings( 0.2f );
	public SmoothDampSettings handYSmoothing = new SmoothDampSettings( 0.2f );

	// Use this for initialization
	IEnumerator Start()
	{
		// wait until the critter passes this object
		while( critter.xform.position.x < triggerObject.xform.position.x )
			yield return null;

		tutorial.critter = critter;
		tutorial.PlayAnim( tapTutorial );

		// wait for the critter to be tapped (or 4 seconds has passed)
		bool hasTappedCritter = false;
		float startTime = Time.time;
		// hasTappedCritter is never set, so the loop ends only on timeout.
		while( ( tutorial.tutorialActive || !hasTappedCritter ) && Time.time - startTime < tapAnimDuration )
		{
			UpdateHandPos();
			yield return null;
		}

		tutorial.Abort();
		// Splits are re-enabled here, even if no tap happened.
		GameController.instance.inputSystem.allowSplits = true;
	}

	void UpdateHandPos()
	{
		// Critter world position goes to screen space on the game camera, then into the UI
		// camera's world space where the hand lives.
		Vector3 targetPos = critter.xform.position + handOffset;
		targetPos = GameController.instance.gameCamera.WorldToScreenPoint( targetPos );
		targetPos = GameController.instance.uiCamera.ScreenToWorldPoint( targetPos );

		var currPos = tutorial.transform.position;
		targetPos.z = currPos.z;
		// Only x is smoothed. Y follows directly, raised 0.2 while the finger is pressed.
		targetPos.x = handSmoothing.GetValue( currPos.x, targetPos.x );
		targetPos.y += tutorial.fingerPressed ? 0.2f : 0f;

		tutorial.transform.position = targetPos;
	}

}
