/*
 * Each FixedUpdate tracks living critters as circles inside this area and raises OnEnter when the
 * first occupant arrives and OnExit when the last one leaves; both hooks are empty here. Activate
 * applies each target's activateAction to its Switchable and shows the state, and Deactivate
 * applies deactivateAction; each does nothing if the state is already set. HasPower exposes the
 * activated state to power consumers.
 */
using UnityEngine;
using System.Linq;

public class SwitchArea : BaseTrackedArea<WalkyDude>, IPowerSource
{
    [System.Serializable]
    public struct SwitchTarget
    {
        public Switchable switchable;
        public ActionType activateAction;
        public ActionType deactivateAction;
    }

    public SwitchTarget[] targets;

    [Tooltip("Adding more radius to each object will make it collide with objects from that much farther away.")]
    public float extraRadius = .01f;

    public bool dudesCanTrigger = true;

    protected bool isActivated;

    protected bool isInside;

    public bool staySwitched;

    private void FixedUpdate()
    {
        for (int i = occupantList.Count - 1; i >= 0; i--)
        {
            WalkyDude dude = occupantList[i];
            // A destroyed critter compares equal to null in Unity, so both destroyed and dead
            // occupants are removed.
            if (dude == null || dude.isDead)
            {
                RemoveObject(dude);
                i--;
            }
        }

        if (dudesCanTrigger)
        {
            for (int i = 0; i < ObjectRegistry.allCritters.Count; i++)
            {
                WalkyDude dude = ObjectRegistry.allCritters[i];
                if (!dude.enabled)
                    continue;

                // extraRadius widens each critter's circle; a radius of 0.5 with the default 0.01
                // is tested as 0.51.
                TrackCircularObject(dude.xform.position, dude.radius + extraRadius, dude);
            }
        }

        // isInside makes each hook fire once per transition rather than every step.
        if (numOccupants > 0 && !isInside)
        {
            isInside = true;
            OnEnter();
        }
        else if (numOccupants == 0 && isInside)
        {
            isInside = false;
            OnExit();
        }
    }

    public bool HasPower()
    {
        return isActivated;
    }

    protected override Color GetDefaultColor()
    {
        return Color.yellow;
    }

    protected virtual void OnEnter()
    {
    }

    protected virtual void OnExit()
    {
    }

    protected void Activate()
    {
        if (!isActivated)
        {
            isActivated = true;
            foreach (SwitchTarget target in targets)
            {
                TriggerAction(target.switchable, target.activateAction);
            }
            ShowState(true);

            // Disabling the component stops FixedUpdate, so the area no longer sees exits and
            // stays activated.
            if (staySwitched)
                enabled = false;
        }
    }

    protected void Deactivate()
    {
        if (isActivated)
        {
            isActivated = false;
            foreach (SwitchTarget target in targets)
            {
                TriggerAction(target.switchable, target.deactivateAction);
            }
            ShowState(false);
        }
    }

    protected void SetActivated(bool val)
    {
        if (val)
            Activate();
        else
            Deactivate();
    }

    private void TriggerAction(Switchable target, ActionType actionType)
    {
        // A None action or a missing target is skipped. Toggle is the first enum value, so a new
        // SwitchTarget toggles on both actions by default.
        if (actionType == ActionType.None || target == null)
            return;

        if (actionType == ActionType.Toggle)
            target.SwitchToggle();
        else if (actionType == ActionType.SwitchOn)
            target.SwitchOn();
        else if (actionType == ActionType.SwitchOff)
            target.SwitchOff();
    }

    protected virtual void ShowState(bool val)
    {
    }

    public override void OnDrawGizmosSelected()
    {
        foreach (SwitchTarget target in targets)
        {
            if (target.switchable == null)
                continue;

            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(transform.position.AddZ(1), target.switchable.transform.position.AddZ(1));
        }
    }

    public enum ActionType
    {
        Toggle,
        SwitchOn,
        SwitchOff,
        None,
    }
}
