/*
 * Stages the red critter's entrance. On a first attempt the camera pans to firstPanTarg while the
 * enemies start unable to kill. The red critter appears two seconds later, and after four more
 * seconds the camera pans to secondPosition and the blue critters start. Input and camera control
 * return after inputLockDelay. On a retry the enemies are deactivated, and the red and blue
 * critters are lined up facing right at the restart point and started after a short wait.
 * tutorialRunning is set on entry and cleared at the end of either path.
 */
using UnityEngine;
using System.Collections;

public class RedDudeIntro : MonoBehaviour
{

	public WalkyDude redDude;
	public WalkyDude[] enemyDudes;
	public WalkyDude[] blueDudes;

	public Transform redDudeRestartPos;
	public Transform secondPosition;

	public string tutorialMessage;
	public float tutorialMessageDuration = 1f;
	public float inputLockDelay = 8f;

	public SuperSimpleTweenSettings firstCameraPan;
	public SuperSimpleTweenSettings secondCameraPan;

	public Transform firstPanTarg;


	private void ActivateDude( bool val )
	{
		var dude = redDude;
		if( val )
		{
			dude.body.simulated = true;
			dude.meshRenderer.enabled = true;
		}
		else
		{
			dude.body.simulated = false;
			dude.meshRenderer.enabled = false;
		}
	}


	void Awake()
	{
		if( !GameController.instance.IsRetry )
		{
			GameController.instance.keepInputLocked = true;
			GameController.instance.enableInputOnStartup = false;
		}
	}


	IEnumerator Start()
	{
		GameController.instance.tutorialRunning = true;

		if( GameController.instance.IsRetry )
		{
			redDude.initiallyRight = true;
			redDude.transform.position = redDudeRestartPos.position;

			// Each blue critter sits 2 units left of the previous one; with three, their x offsets
			// from the restart point are 5, 3 and 1.
			float offset = 5f;
			foreach( var d in blueDudes )
			{
				d.transform.position = redDudeRestartPos.position.AddX( offset );
				d.initiallyRight = true;
				offset -= 2f;
			}

			foreach( var d in enemyDudes )
			{
				d.gameObject.SetActive( false );
			}

			// Half a second plus one frame passes before any critter begins its level.
			yield return new WaitForSeconds( 0.5f );
			yield return null;
				
			foreach( var d in blueDudes )
				d.BeginLevel();
			redDude.BeginLevel();
			GameController.instance.tutorialRunning = false;
			yield break;
		}


		// tell the hand squishies not to allow input
		GameController.instance.keepInputLocked = true;
		ActivateDude( false );
		GameController.instance.inputSystem.SetEnabled( false, true );

		GameController.instance.cameraController.enabled = false;

		// wait for intro sequence to end
		while( GameController.instance.introSequenceRunning )
			yield return null;

		// The camera's z is preserved so the pan is purely horizontal and vertical.
		GameController.instance.cameraController.xform.TweenPosition( firstPanTarg.position.SetZ( GameController.instance.cameraController.xform.position.z ), firstCameraPan.duration, firstCameraPan.easeType );
		GameController.instance.cameraController.enabled = false;

		foreach( var d in enemyDudes )
		{
			d.BeginLevel();
			// canKill is turned off for each enemy right after it begins, so they can't kill
			// anything during this intro.
			d.canKill = false;
		}
		yield return new WaitForSeconds( 2f );

		ActivateDude( true );
		yield return null;
		yield return null;

		redDude.BeginLevel();
		yield return new WaitForSeconds( 2f );
		yield return new WaitForSeconds( 2f );

		// The first pan may still be running, so its tween is killed before the second pan takes
		// over the camera transform.
		Go.killAllTweensWithTarget( GameController.instance.cameraController.xform );
		GameController.instance.cameraController.xform.TweenPosition( secondPosition.position.SetZ( GameController.instance.cameraController.xform.position.z ), secondCameraPan.duration, secondCameraPan.easeType );
		foreach( var d in blueDudes )
			d.BeginLevel();

		// wait to lock the input
		yield return new WaitForSeconds( inputLockDelay );
		GameController.instance.tutorialRunning = false;
		GameController.instance.cameraController.enabled = true;
		GameController.instance.inputSystem.SetEnabled( true, true );
		GameController.instance.splitManager.input.enabled = true;
	}

}
