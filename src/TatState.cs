/*
 * Runtime playback state for one sound object. It tracks blend children and objects, its playing
 * instances, the next clip, an audio source, a child controller, the last and second-last played
 * indices and a playback volume.
 */
using UnityEngine;
using System.Collections.Generic;

public class TatState
{
	public TatSoundObject _parentEvent;
	public List<TatChildController> _blendChildren = new List<TatChildController>();
	public List<TatSoundObject> _blendObjects = new List<TatSoundObject>();
	public List<TatInstance> _instances = new List<TatInstance>();
	public AudioClip _nextSound;
	public AudioSource _audioSrc;
	public TatChildController _childController;

	public int _lastPlayed = TatUtil.INVALID;
	/// <summary>
	/// Starts one below _lastPlayed so the two history slots never begin equal.
	/// </summary>
	public int _secondLastPlayed = TatUtil.INVALID - 1;
	public int _currentIndex = TatUtil.INVALID;

	public float _playBackVolume = 1f;

	/// <summary>
	/// Clears references and lists and restores volume to 1, but keeps the play-history indices.
	/// </summary>
	public void Reset()
	{
		_parentEvent = null;
		_nextSound = null;
		_blendChildren.Clear();
		_blendObjects.Clear();
		_instances.Clear();
		_audioSrc = null;
		_childController = null;
		_playBackVolume = 1f;
	}
}
