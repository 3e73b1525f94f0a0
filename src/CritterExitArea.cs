/*
 * Exit zone that, while unsplit and open, sends every enabled friendly critter standing in it to
 * ReachExit each frame. It registers itself as the game controller's exit area in Awake and passes
 * its enabled state on to the spaceship.
 */
using UnityEngine;

public class CritterExitArea : BaseArea
{
	public Spaceship spaceship;
    public bool canDudesEnter = true;
		
	protected override void Awake ()
	{
		base.Awake ();

		GameController.instance.exitArea = this;
    }
	
	void Start ()
    {
	}

    void Update()
    {
        if (numSplits > 0 || !canDudesEnter)
        {
            return;
        }

        for (int i = 0; i < ObjectRegistry.friendlyCritters.Count; i++ )
        {
            WalkyDude dude = ObjectRegistry.friendlyCritters[i];
            if (!dude.enabled)
                continue;
            if (IsPointInside(dude.xform.position))
            {
                dude.ReachExit(this);
            }
        }
    }

	protected override void SetEnabled (bool val)
	{
		bool prevOpen = _isEnabled;
		
        base.SetEnabled(val);

        // prevOpen is read before the base call, so only real changes reach the spaceship;
        // ResetSplitCount on an already enabled area leaves it alone.
        if (val == prevOpen)
			return;

        spaceship.SetEnabled(val);
    }

	protected override Color GetDefaultColor ()
	{
		return Color.white;
	}
}
