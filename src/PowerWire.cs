/*
 * Animates power travelling along a wire and forwards it to a receiver object, also acting as a
 * power source itself. powerEnd is the leading front, which advances at transmissionSpeed. When
 * the source loses power, powerStart, the trailing edge, advances at transmissionSpeedDecay until
 * both sit at 1. The receiver and HasPower report power only while the front has reached 1 and the
 * tail has not. A looping sound plays at the rope while powered.
 */
using UnityEngine;

public class PowerWire : MonoBehaviour, IPowerSource
{
	public GameObject source;
	public GameObject receiver;

	public float transmissionSpeed = 10f;

	public float transmissionSpeedDecay = 5f;

	public Rope rope;

	public bool poweredByDefault = true;

	private IPowerSource powerSource;

	private IPowerReceiver powerReceiver;

	public float powerStart = 0f;

	public float powerEnd = 0f;

	private bool isPowered;

	private TatInstance audioLoop;

	private void Start()
	{
		if (this.source != null)
		{
			this.powerSource = this.source.GetComponent<IPowerSource>();
		}
		if (this.receiver != null)
		{
			this.powerReceiver = this.receiver.GetComponent<IPowerReceiver>();
		}
		// A wire that is powered at start begins with the front at 0, so power visibly travels; an
		// unpowered wire starts fully drained.
		if (this.SourceHasPower())
		{
			this.powerStart = 0f;
			this.powerEnd = 1f;
			this.isPowered = true;
		}
		else
		{
			this.powerStart = 1f;
			this.powerEnd = 1f;
			this.isPowered = false;
		}
	}

	public bool HasPower()
	{
		// Example: front 1.3 with tail 0.4 is powered; tail 1 means drained, and front 0.6 means
		// still travelling.
		return this.powerEnd >= 1f && this.powerStart < 1f;
	}

	private bool SourceHasPower()
	{
		if (this.powerSource != null)
		{
			return this.powerSource.HasPower();
		}
		// Without a source component, poweredByDefault decides the state.
		return this.poweredByDefault;
	}

	private void Update()
	{
		bool wasPowered = this.isPowered;
		this.isPowered = this.SourceHasPower();
		if (this.isPowered && !wasPowered)
		{
			if (this.rope != null)
			{
				this.audioLoop = AudioLibrary.sfxPoint(AudioLibrary.instance.buttonEngageLoop, this.rope.xform, -1f);
			}
		}
		else if (!this.isPowered && wasPowered && this.audioLoop != null)
		{
			this.audioLoop.Stop(Globals.instance.rtpcFadeoutDefault, false);
			this.audioLoop = null;
		}
		// On a rising edge both values reset to 0, so the front restarts from the source end.
		if (this.isPowered != wasPowered && this.isPowered)
		{
			this.powerEnd = 0f;
			this.powerStart = 0f;
		}
		if (!this.isPowered)
		{
			// Once the tail passes 1, both values clamp to 1, the drained state.
			this.powerStart += Time.deltaTime * this.transmissionSpeedDecay;
			if (this.powerStart >= 1f)
			{
				this.powerStart = 1f;
				this.powerEnd = 1f;
			}
		}
		// The front keeps advancing while the tail drains, and it is not clamped at 1.
		if (this.isPowered || this.powerStart > 0f)
		{
			this.powerEnd += Time.deltaTime * this.transmissionSpeed;
		}
		if (this.powerReceiver != null)
		{
			this.powerReceiver.SetPower(this.powerEnd >= 1f && this.powerStart < 1f);
		}
	}

	private void OnDrawGizmosSelected()
	{
	}
}
