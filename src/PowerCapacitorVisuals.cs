/*
 * Shows a capacitor's charge through a Spine animation and a charging sound, redrawing only when
 * the charge value changes.
 */
using Spine.Unity;
using UnityEngine;

public class PowerCapacitorVisuals : MonoBehaviour
{
	public PowerCapacitor capacitor;
	public SplittableMesh splittableMesh;
	public SkeletonAnimation spineAnim;

	public bool fromLeft = true;

	SweetChargingSound chargingSound;

	const string CHARGE_LEFT_ANIM = "charge_fromLeft";
	const string CHARGE_LEFT_LOOP_ANIM = "charge_fromLeft_loop";
	const string CHARGE_RIGHT_ANIM = "charge_fromRight";
	const string CHARGE_RIGHT_LOOP_ANIM = "charge_fromRight_loop";
	const string DISABLED_ANIM = "disabled";

	/// <summary>
	/// Start sets this from the capacitor before the first draw.
	/// </summary>
	float oldCharge = -1;


	void Start()
	{
		chargingSound = new SweetChargingSound();
		chargingSound.Init(capacitor.charge, splittableMesh.transform);

		oldCharge = capacitor.charge;

		UpdateVisuals();
	}

	void Update()
	{
		chargingSound.Update(capacitor.charge);

		if (oldCharge != capacitor.charge)
		{
			UpdateVisuals();
			oldCharge = capacitor.charge;
		}
	}

	void UpdateVisuals()
	{
		// Empty plays the disabled clip, full plays the side's looping clip, and anything between
		// scrubs the frozen charge clip, so 0.25 on a 4 s clip shows the 1 s frame; while charge
		// stays at 1 the loop is not restarted.
		if (capacitor.charge == 0)
		{
			spineAnim.PlayAnimation(DISABLED_ANIM, false, 1f);
		}
		else if (capacitor.charge < 1f)
		{
			var trackData = spineAnim.state.GetCurrent(0);
			string animName = fromLeft ? CHARGE_LEFT_ANIM : CHARGE_RIGHT_ANIM;
			if (trackData == null || trackData.Animation.Name != animName)
			{
				trackData = spineAnim.state.SetAnimation(0, animName, false, 1f);
				trackData.TimeScale = 0f;
			}

			trackData.Time = capacitor.charge * trackData.Animation.Duration;
		}
		else if (capacitor.charge >= 1f)
		{ 
			spineAnim.PlayAnimation(fromLeft ? CHARGE_LEFT_LOOP_ANIM : CHARGE_RIGHT_LOOP_ANIM, true, 1f);
		}
	}
}
