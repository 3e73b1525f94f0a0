/*
 * On each physics step, kills every enabled critter whose circle touches the area. The radius is
 * the critter radius plus its modifier plus extraKillRadius, so a radius of 0.5 with no modifier
 * tests at 0.4 by default.
 */
using UnityEngine;

public class DeathArea : BaseArea
{
    public float extraKillRadius = -.1f;
    public WalkyDude.DeathType deathType = WalkyDude.DeathType.DeathArea;

    void FixedUpdate()
    {
        for (int i = 0; i < ObjectRegistry.allCritters.Count; i++)
        {
            WalkyDude dude = ObjectRegistry.allCritters[i];
            if (!dude.enabled)
                continue;
            if (IsCircleTouching(dude.xform.position, dude.radius + dude.deathAreaRadiusModifier + extraKillRadius))
            {
                dude.Die(deathType, 1f);
            }
        }
    }

    protected override Color GetDefaultColor ()
	{
		return Color.red;
	}
}
