using UnityEngine;

// One clip for each music (or ambience) track of the game.
public class MusicSoundBank : ScriptableObject
{
	public enum TrackList
	{
		None, Menu, LevelSelect, Moon, Forest, Desert, Water, Wasteland, Tech, Mothership
	}

	public AudioClip menuMusic;
	public AudioClip levelSelectMusic;
	public AudioClip moonMusic;
	public AudioClip forestMusic;
	public AudioClip desertMusic;
	public AudioClip waterMusic;
	public AudioClip wastelandMusic;
	public AudioClip techMusic;
	public AudioClip mothershipMusic;
}
