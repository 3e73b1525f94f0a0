/*
 * Stages the orange critter's entrance. On a first attempt input stays locked, the camera pans to
 * secondPosition, the critter falls in, an enemy starts shortly after, and input, camera control
 * and the tutorial flag are restored after inputLockDelay. On a retry the critter is placed at its
 * restart point and started after one frame. ActivateDude turns physics simulation and rendering
 * on or off together, so the hidden critter neither moves nor shows until the intro needs it.
 */
using UnityEngine;
using System.Collections;

public class OrangeDudeIntro : MonoBehaviour 
{

	public WalkyDude orangeDude;
	public WalkyDude enemyDude;

	public float tutorialMessageDuration = 1f;
	public float inputLockDelay;
	public string tutorialMessage;

	public Transform secondPosition;
	public Transform orangeDudeRestartPos;

	public SuperSimpleTweenSettings cameraPan;

	
	private void ActivateDude( bool val )
	{
		var dude = orangeDude;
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
		// Only a first attempt locks input; a retry leaves input startup untouched.
		if( !GameController.instance.IsRetry )
		{
			GameController.instance.keepInputLocked = true;
			GameController.instance.enableInputOnStartup = false;
		}
	}


	IEnumerator Start()
	{
		// de-activate the orange dude. it will be activated when it is time.
		ActivateDude( false );

		if( GameController.instance.IsRetry )
		{
			orangeDude.transform.position = orangeDudeRestartPos.position;

			ActivateDude( true );
			yield return null;
			orangeDude.BeginLevel();
			yield break;
		}


		// tell the hand squishies not to allow input
		GameController.instance.inputSystem.SetEnabled( false, true );
		GameController.instance.tutorialRunning = true;

		GameController.instance.cameraController.enabled = false;

		// wait for intro sequence to end
		while( GameController.instance.introSequenceRunning )
			yield return null;

		// The camera's current z is kept, so the pan moves it in x and y only.
		GameController.instance.cameraController.xform.TweenPosition( secondPosition.position.SetZ( GameController.instance.cameraController.xform.position.z ), cameraPan.duration, cameraPan.easeType );
		GameController.instance.inputSystem.SetEnabled( false, true );

		ActivateDude( true );
		yield return new WaitForSeconds( 1f );

		GameController.instance.cameraController.enabled = false;

		orangeDude.SetState( orangeDude.fallState );
		orangeDude.BeginLevel();
		// The enemy starts 0.75 seconds after the orange critter.
		yield return new WaitForSeconds( 0.75f );
		enemyDude.BeginLevel();

		// wait to lock the input
		yield return new WaitForSeconds( inputLockDelay );
		GameController.instance.inputSystem.SetEnabled( true, true );
		GameController.instance.splitManager.input.enabled = true;
		GameController.instance.tutorialRunning = false;
		GameController.instance.cameraController.enabled = true;

	}



}
