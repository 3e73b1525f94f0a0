using UnityEngine;

/// <summary>
/// The spaceship's wobble: only taps move it, it is not listed with the level's wobblers, and it
/// returns to rest when disabled.
/// </summary>
public class SpaceshipWobbler : Wobbler
{
	protected override void OnEnable()
	{
	}

	protected override void OnDisable()
	{
		Settle();
	}
}
