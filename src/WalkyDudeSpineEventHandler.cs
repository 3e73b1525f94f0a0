/*
 * Plays critter sounds in response to Spine animation events; Start subscribes OnSpineEvent to the
 * skeleton's animation state.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class WalkyDudeSpineEventHandler : MonoBehaviour
{
	public SkeletonAnimation spineAnim;
	public WalkyDude dude;

	public bool debugPrintEvents;

	public bool ignoreEvents;

	void Start()
	{
		this.spineAnim.state.Event += OnSpineEvent;
	}

	void OnSpineEvent(AnimationState state, int trackIndex, Spine.Event e)
	{
		if (this.ignoreEvents)
		{
			return;
		}

		// Only chomp and footstep events play a sound, and only while the critter is onscreen.
		// Footsteps also need ground contact.
		var name = e.Data.Name;
		if (name == "chomp")
		{
			if (dude.IsOnscreen)
				this.spineAnim.SFXTrigger(this.dude.soundConfig.chompSmall);
		}
		else if (name == "footstep")
		{
			if (this.dude != null && this.dude.isOnGround && dude.IsOnscreen)
			{
				this.spineAnim.SFXTrigger(this.dude.soundConfig.footstep);
			}
		}
	}
}
