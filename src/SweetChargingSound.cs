/*
 * Plays charging audio for a 0-to-1 value: a loop between the ends, with its parameter set to the
 * value, and one-shot empty or filled sounds at 0 and 1.
 */
using UnityEngine;

public class SweetChargingSound
{
	float prevValue;
	TatInstance loop;
	Transform target;

	public void Init(float initialValue, Transform target)
	{
		prevValue = initialValue;
		this.target = target;
	}

	public void Update(float value)
	{
		// only update if value changed
		if (value == prevValue)
		{
			return;
		}

		// Handle super fast changes
		if (value <= 0f)
		{
			// The ends are checked before the loop branch, so a jump from 0.3 straight to 1 stops
			// the loop and plays the filled sound.
			StopLoop();
			AudioLibrary.sfxPoint(AudioLibrary.instance.capacitorEmpty, target, -1f);
		}
		else if (value >= 1f)
		{
			StopLoop();
			AudioLibrary.sfxPoint(AudioLibrary.instance.capacitorFilled, target, -1f);
		}
		else
		{
			if (loop == null)
			{
				StartLoop();
			}
		}

		if (loop != null)
		{
			loop.InputParameter01 = value;
		}		

		prevValue = value;
	}

	void StartLoop()
	{
		loop = AudioLibrary.sfxTracked(AudioLibrary.instance.capacitorFillLoop, target, 0f);
	}

	void StopLoop()
	{
		if (loop != null)
		{
			loop.Stop(Globals.instance.rtpcFadeoutDefault, false);

			loop = null;
		}
	}
}
