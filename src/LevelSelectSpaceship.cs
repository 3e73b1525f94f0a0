/*
 * Readies the player's spaceship for the final mothership approach. It raises the ship's sorting
 * order and fades the ship's audio to silence.
 */
using UnityEngine;
using Spine.Unity;

public class LevelSelectSpaceship : MonoBehaviour
{
	public Transform xform;
	public LevelSelectController levelSelectController;
	public CameraController cameraController;
	public SkeletonAnimation critterAnim;
	public Spaceship spaceship;
	public int newSortingOrder = 5;
	public SuperSimpleTweenSettings audioFadeOutTween = new SuperSimpleTweenSettings(2f, GoEaseType.SineOut );


	
	void Awake()
	{
		xform = transform;
	}
	
	public void StartFinalMothershipApproach()
	{
		spaceship.spineAnim.GetComponent<MeshRenderer>().sortingOrder = newSortingOrder;
		// The critter sorts one below the ship (5 and 4 by default), so it draws just behind it.
		critterAnim.GetComponent<MeshRenderer>().sortingOrder = newSortingOrder - 1;
		spaceship.audioInstance.TweenVolume(0, audioFadeOutTween.duration, audioFadeOutTween.easeType, true);
		
		
	}
}
