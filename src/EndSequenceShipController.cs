using UnityEngine;
using System.Collections;
using Spine.Unity;

/// <summary>
/// The critters' saucer landing in the mothership hangar during the ending: it flies in with its
/// legs up, and puts them down and bounces once the landing move is done.
/// </summary>
public class EndSequenceShipController : MonoBehaviour
{
	public SkeletonAnimation spineAnim;
	public float landingBounceDelay = 0.3f;

	public void Begin()
	{
		gameObject.SetActive(true);
		// Held on the landing animation's first frame: legs up while flying in.
		spineAnim.state.SetAnimation(0, "landing", false, 0f);
	}

	public void OnDoneLanding()
	{
		StartCoroutine(LandingSequence());
	}

	IEnumerator LandingSequence()
	{
		spineAnim.state.SetAnimation(0, "landing", false);
		yield return new WaitForSeconds(landingBounceDelay);
		spineAnim.state.SetAnimation(0, "landing_bounce", false);
		spineAnim.SFXTrigger(AudioLibrary.instance.saucerLand);
	}
}
