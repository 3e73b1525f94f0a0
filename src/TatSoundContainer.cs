using System.Collections.Generic;
using UnityEngine;

// A sound object that plays other sound objects: all of them together (blend) or one picked from the list (trigger).
public class TatSoundContainer : TatSoundObject
{
	public enum EventMode
	{
		blend, trigger, timeline
	}

	public EventMode _playMode;
	public List<Item> containerItems = new List<Item>();

	[System.Serializable]
	public class Item
	{
		public TatSoundObject sound;
		// Volume of this item over the container's parameter; full volume everywhere by default.
		public AnimationCurve volumeCurve = AnimationCurve.Constant(0f, 1f, 1f);
	}
}
