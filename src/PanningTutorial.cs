using UnityEngine;
using System.Collections;

/// this tutorial can be activate by either:
///  * the camera panning away from the origin because of a timeout
///  * dragging the mouse button while doing the first cut
public class PanningTutorial : MonoBehaviour 
{
	public TutorialHand tutorial;
	public TutorialHand.TutorialSettings panAnim;

	public float delay = 2f;

	public string desktopTutorialMessage = "Use the arrow keys to move around the world";


	IEnumerator Start()
	{
		// Input is off during the delay. On desktop it comes back at once; on touch it stays off
		// while the hand animation plays.
		GameController.instance.inputSystem.SetEnabled( false, true );
		GameController.instance.tutorialRunning = true;
		yield return new WaitForSeconds( delay );

		// check for Keyboard or Touch Input to control panning speed
		if( PlatformDetector.IsDesktop() )
		{
			GameController.instance.inputSystem.SetEnabled( true, true );
		}
		else
		{
			tutorial.PlayAnim( panAnim );
		}


		GameController.instance.inputSystem.allowSplits = false;
		// Assigned, not added, so it replaces any existing handler; it is cleared to null
		// afterwards.
		GameController.instance.inputSystem.OnStartInvalidSplit = OnInvalidSplit;

		while( true )
		{
			yield return null;

			// if the camera starts panning, our job is done!
			if( GameController.instance.cameraController.isScrolling )
				break;

			if( GameController.instance.cameraController.isPanning )
				break;
		}

		tutorial.Abort();

		GameController.instance.inputSystem.OnStartInvalidSplit = null;
		// Splits stay off until the current gesture ends, so the pan drag cannot turn into a cut.
		while( GameController.instance.inputSystem.IsActive )
			yield return null;

		GameController.instance.inputSystem.allowSplits = true;
		GameController.instance.tutorialRunning = false;
	}

	private void OnInvalidSplit()
	{
	}

}
