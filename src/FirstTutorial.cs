/*
 * Runs a three-stage tutorial in which the player makes one split across two marked lines, shifts
 * it, then undoes it, after which the spaceship landing starts. Start locks input on the shared
 * GameController, waits for the intro, then alternates hand animations with enabling only the
 * input the current stage needs. Each stage ends by polling state every frame: the split stack
 * count, the shifting state and the split's shift distance. ValidateSplit is attached to the input
 * system's split validation only during the split stage. Auto-align, split permissions and
 * tutorialRunning are handed back once the split has been undone.
 */
using UnityEngine;
using System.Collections;
using System;

public class FirstTutorial : MonoBehaviour
{

	public TutorialHand tutorial;
	public float critterHomeTextDelay = 10f;
	public WalkyDude critter;
	public string getCritterHomeText;

	public float landingSequenceWaitTime = 3f;

	[Tooltip( "how much the split line needs to be shifted by to pass the tutorial." )]
	public float minShiftDistance;

	[Tooltip( "if the split isn't shifted by this much when it's released, it will automatically jitter the split a little bit." )]
	public float splitAutoJitterThreshold = 0.3f;
	/// <summary>
	/// Offset passed to PerformSplitJitter when the released split's left shift falls below
	/// splitAutoJitterThreshold.
	/// </summary>
	public float jitterAmount = 0.05f;

	public TutorialHand.TutorialSettings splitAnim;
	public TutorialHand.TutorialSettings shiftAnim;
	public TutorialHand.TutorialSettings unsplitAnim;
	public TutorialHand.TutorialSettings desktopShiftAnim;
	public TutorialHand.TutorialSettings desktopUnsplitAnim;

	/// <summary>
	/// These two transforms are the ends of the first segment that a split stroke must cross; the
	/// second pair forms the other.
	/// </summary>
	public Transform validAreaStart;
	public Transform validAreaEnd;

	public Transform validAreaStart2;
	public Transform validAreaEnd2;


	IEnumerator Start()
	{
		// Input stays off at startup so this coroutine decides when the player may act;
		// tutorialRunning stays true until the landing sequence begins.
		GameController.instance.enableInputOnStartup = false;
		GameController.instance.keepInputLocked = true;
		GameController.instance.tutorialRunning = true;
		GameController.instance.inputSystem.SetEnabled( false, true );
		GameController.instance.inputSystem.allowUnsplits = false;
		GameController.instance.splitManager.input.undoButton.Disabled = true;

		yield return null;

		// make sure the critter is in the idle rock state
		critter.brent.state.ClearTrack( 0 );
		// Track 0 is cleared first so the looping idle_rock animation replaces whatever that track
		// was playing.
		critter.brent.PlayAnimation( "idle_rock", true, 1f );

		// wait for intro sequence to end
		while( GameController.instance.introSequenceRunning )
			yield return null;

		GameController.instance.FadeInPauseButton( 0.5f );
		GameController.instance.cameraController.enabled = false;
		yield return new WaitForSeconds( 1f );


		// split section
		tutorial.PlayAnim( splitAnim );
		GameController.instance.inputSystem.SetEnabled( true, true);
		// While subscribed, ValidateSplit rejects strokes that don't cross both marked segments;
		// the loop below polls the split stack until a split appears.
		GameController.instance.inputSystem.SplitValidateFunc += ValidateSplit;
		while( GameController.instance.splitManager.splitter.splitStack.Count == 0 )
			yield return null;

		// The validator is removed as soon as a split exists so later stages aren't held to the
		// marked area.
		tutorial.Abort();
		GameController.instance.inputSystem.SplitValidateFunc -= ValidateSplit;
		GameController.instance.inputSystem.SetEnabled( false, false );
		yield return new WaitForSeconds( 0.5f );

		// Input comes back with splits and unsplits both disallowed and auto-align off, so
		// shifting the existing split is the only action left.
		GameController.instance.inputSystem.allowSplits = false;
		GameController.instance.inputSystem.allowUnsplits = false;
		GameController.instance.inputSystem.SetEnabled( true, false );
		GameController.instance.splitManager.input.enabled = true;
		GameController.instance.splitManager.input.enableAutoAlign = false;
		GameController.instance.splitManager.input.enableAutoAlignUnsplit = false;


		// shift section
		Action shiftStartHandler = null;
		// The variable is declared as null first so the lambda can unsubscribe itself; it aborts
		// the hand and clears the variable, which marks it as already run.
		shiftStartHandler = () =>
		{
			GameController.instance.splitManager.input.OnShiftStart -= shiftStartHandler;
			tutorial.Abort();
			shiftStartHandler = null;
		};
		GameController.instance.splitManager.input.OnShiftStart += shiftStartHandler;
		tutorial.PlayAnim( shiftAnim );

		// wait for the tutorial to end or the player grab the line
		while( tutorial.tutorialActive || !IsHoldingHandle() )
			yield return null;

		// The wait above ends only once the hand animation is inactive and the player is holding
		// the line. If OnShiftStart never fired, calling the handler here still unsubscribes it
		// and aborts the hand; the null check stops it running twice.
		if( shiftStartHandler != null )
			shiftStartHandler();

		// wait for the split to be shifted slightly (or locked)
		while( !GameController.instance.splitManager.CurrentSplit.locked && Mathf.Abs( GameController.instance.splitManager.CurrentSplit.ShiftDistance ) < minShiftDistance )
			yield return null;

		// The player has reached minShiftDistance or the split is locked; releasing the handle is
		// awaited before the shift amount is judged.
		while( IsHoldingHandle() )
			yield return null;

		// if the split isn't shifted enough, shift it a bit
		if( GameController.instance.splitManager.CurrentSplit.LeftShift.magnitude < splitAutoJitterThreshold )
			GameController.instance.splitManager.animator.PerformSplitJitter( GameController.instance.splitManager.CurrentSplit, jitterAmount );


		// Show the right-click icon before doing the unsplit part
		if( !PlatformDetector.IsDesktop() )
		{
			// On touch platforms input is off while the undo button is enabled and plays its
			// intro.
			GameController.instance.inputSystem.SetEnabled( false, false );
			yield return new WaitForSeconds( 0.5f );
			GameController.instance.splitManager.input.undoButton.Disabled = false;
			GameController.instance.splitManager.input.undoButton.TutorialIntro();
			yield return new WaitForSeconds( 1f );
		}
		else
		{
			// right click icon shows up next to the mouse/key icon
			tutorial.rightClickSprite.gameObject.SetActive( true );
			// Alpha is set to zero first so the tween fades the icon in from invisible over one
			// second.
			tutorial.rightClickSprite.Alpha = 0f;
			tutorial.rightClickSprite.TweenAlpha( 1f, 1f, GoEaseType.ExpoOut );
		}


		// unsplit section
		GameController.instance.inputSystem.allowUnsplits = true;
		GameController.instance.inputSystem.allowShift = true;
		// The stage ends when the split stack is empty again, meaning the split has been undone.
		tutorial.PlayAnim( PlatformDetector.IsDesktop() ? desktopUnsplitAnim : unsplitAnim );
		while( GameController.instance.splitManager.splitter.splitStack.Count > 0 )
			yield return null;

		tutorial.Abort();

		// Any fade-in still running is killed so it can't fight the fade-out over alpha.
		Go.killAllTweensWithTarget( tutorial.rightClickSprite );
		tutorial.rightClickSprite.TweenAlpha( 0f, 0.5f, GoEaseType.ExpoOut );


		GameController.instance.splitManager.input.enableAutoAlignUnsplit = true;
		GameController.instance.splitManager.input.enableAutoAlign = true;

		// trigger the landing sequence, update the splits and wait for it to finish
		GameController.instance.spaceship.LandingSequence();
		// Splits and the tutorial flag are restored as the landing starts, not after the waits
		// below.
		GameController.instance.inputSystem.allowSplits = true;
		GameController.instance.tutorialRunning = false;

		yield return new WaitForSeconds( landingSequenceWaitTime );

		yield return new WaitForSeconds( critterHomeTextDelay );
	}

	private void SetHandlesEnabled( bool val )
	{
	}

	/// <summary>
	/// The split input's shifting state stands in for the player grabbing the line.
	/// </summary>
	bool IsHoldingHandle()
	{
		return GameController.instance.splitManager.input.IsShifting;
	}

	/// <summary>
	/// Each end of the stroke is pushed 20 units outward along its direction before testing; for
	/// example (0,0)→(100,0) is tested as (-20,0)→(120,0). The split is accepted only if that
	/// extended segment intersects both marked segments. A zero-length stroke normalizes to a zero
	/// vector and is not extended.
	/// </summary>
	bool ValidateSplit( Vector2 start, Vector2 end )
	{
		var dir = ( end - start ).normalized;
		start -= dir * 20f;
		end += dir * 20f;

		LineSegment line = new LineSegment( start, end );
		LineSegment tutorialLine = new LineSegment( validAreaStart.position, validAreaEnd.position );
		LineSegment tutorialLine2 = new LineSegment( validAreaStart2.position, validAreaEnd2.position );

		int intersectionTests = 0;
		if( line.Intersects( tutorialLine ) )
			intersectionTests++;
		if( line.Intersects( tutorialLine2 ) )
			intersectionTests++;

		return intersectionTests >= 2;
	}

}
