/*
 * Pushes critters that are inside it. Each physics step first drops null or dead occupants,
 * walking backward because RemoveObject shrinks the list. It then tracks every enabled critter
 * with its radius shrunk by 0.1. When continuous is set, the force is applied on every step while
 * a critter is inside; otherwise it is applied once on entry. A forced direction is set both on
 * entry and on every step inside.
 */
using UnityEngine;

public class ForceArea : BaseTrackedArea<WalkyDude>
{
    public Vector2 force = new Vector2(0, 1);
    public ForceMode2D forceMode;
	public bool setAbsoluteVelocity;
    public bool continuous = true;
    public bool forceCritterDirection;
    public WalkyDude.Direction critterDirection;

    void FixedUpdate()
    {
        for (int i = occupantList.Count-1; i >= 0; i--)
        {
            WalkyDude dude = occupantList[i];
            if (dude == null || dude.isDead)
            {
                RemoveObject(dude);
            }
        }

        for (int i = 0; i < ObjectRegistry.allCritters.Count; i++)
        {
            WalkyDude dude = ObjectRegistry.allCritters[i];
            if (!dude.enabled)
                continue;
            TrackCircularObject(dude.xform.position, dude.radius - .1f, dude);
        }
    }

    /// <summary>
    /// Zeroing velocity first makes the result independent of the body's prior motion.
    /// </summary>
    public virtual void ApplyForce(Rigidbody2D body)
    {
		if(setAbsoluteVelocity)
		{
			body.velocity = Vector2.zero;
		} 

        body.AddForce(force, forceMode);
    }

	protected override void ObjectEntered(WalkyDude obj)
	{
        if (!continuous)
        {
            ApplyForce(obj.body);
        }

        ApplyDirection(obj);
	}

	protected override void ObjectExited(WalkyDude obj)
	{
	}

    protected override void ObjectInside(WalkyDude obj)
    {
        if (continuous)
        {
            ApplyForce(obj.body);
        }

        ApplyDirection(obj);
    }

    public void ApplyDirection(WalkyDude dude)
    {
        if (forceCritterDirection)
        {
            dude.SetDirection(critterDirection);
        }
    }

    protected override Color GetDefaultColor ()
	{
        return Color.blue;
    }
}
