using System.Collections.Generic;
using UnityEngine;

// A sound object that plays one clip from its list, picked in order, at random or by weight.
public class TatSound : TatSoundObject
{
	public List<Item> Items = new List<Item>();

	[System.Serializable]
	public class Item
	{
		public AudioClip clip;
		public int weight = 1;
	}
}
