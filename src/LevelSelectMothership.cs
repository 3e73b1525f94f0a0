/*
 * Drives the mothership on the level select screen. A short tap zooms the camera to it, and public
 * steps run its departure: warpstar activation, hyperspace sound buildup, tracker pause and final
 * launch. StartHyperspace stores the loop sound in hyperspaceSFX so FinalLaunch can stop it, so
 * StartHyperspace must run first.
 */
using UnityEngine;

public class LevelSelectMothership : MonoBehaviour
{
	public RTPCSpeedModifier rtpcTracker;
	public Transform warpstarContainer;
	public DrunkMovement drunkMovement;
	
	Vector2 pressLoc;
	
	public TatInstance hyperspaceSFX;
	public SuperSimpleTweenSettings hyperspaceBuildup = new SuperSimpleTweenSettings( 3, GoEaseType.SineIn );
	
	public float hyperspaceLaunchX = 20;
	public SuperSimpleTweenSettings hyperspaceLaunchTween = new SuperSimpleTweenSettings( 1, GoEaseType.ExpoIn );
	
	void OnPress( tk2dUIItem item )
	{
		pressLoc = item.Touch.position;
	}
		
	void OnRelease()
	{
	}
	
	void OnClick( tk2dUIItem item )
	{
		var vectorToRelease = item.Touch.position - pressLoc;
		
		// A press-to-release distance at or above levelSelectClickSensitivity counts as a drag,
		// not a tap. With a sensitivity of 10, a 12-unit move is ignored.
		if (vectorToRelease.magnitude >= Globals.instance.levelSelectClickSensitivity)
		{
			return;
		}
	
		LevelSelectController.instance.ZoomToShip(transform);
	}
	
	public void OnPauseFollowCam()
	{
		GameObject.Destroy(LevelSelectController.instance.cameraController.cam.GetComponent<FollowTarget>());
	}
	
	public void StartWarpstarSpawn()
	{
		foreach (Transform warpstar in warpstarContainer)
		{
			warpstar.gameObject.SetActive(true);
		}
	}
		
	public void StartHyperspace()
	{
		hyperspaceSFX = this.SFXTrigger(AudioLibraryIntroSequence.instance.mothershipDepartLoop, 0f);
		
		// Ramps the sound's InputParameter01 from its start value of 0 up to 1 over the buildup
		// tween, which defaults to 3 seconds with SineIn.
		Go.to(hyperspaceSFX, hyperspaceBuildup.duration, hyperspaceBuildup.Config.floatProp("InputParameter01",1));
	}
	
	public void pausetracker()
	{
		rtpcTracker.enabled = false;
	}
	
	public void FinalLaunch()
	{
		// The ship moves hyperspaceLaunchX units (20 by default) to the right of wherever it
		// currently stands.
		transform.TweenXPosition( transform.position.x + hyperspaceLaunchX, hyperspaceLaunchTween.duration, 
			easeType:hyperspaceLaunchTween.easeType );
			
		hyperspaceSFX.Stop(3f);
		
		this.SFXTrigger(AudioLibraryIntroSequence.instance.mothershipFinalLaunch);
	}
}
