/*
 * Starts a scene's music and fades the sound groups in or out by tweening volume properties on the
 * shared TatGroupFader with Go. Start runs Startup once when enabled; Startup picks and plays a
 * track, then fades volumes to 1, while FadeOut tweens them to 0.
 */
using UnityEngine;

public class SceneAudio : MonoBehaviour {

	public static SceneAudio instance;

	public AudioFaderSettings settings;

	public bool activateOnStartup = true;
	public bool setStaticInstance = true;

	public bool forceTrack = false;
	public MusicSoundBank.TrackList track;

	/// <summary>
	/// Guards Startup so repeated calls do not replay music or refire the fade.
	/// </summary>
	bool _started;

	void Awake() {
		if ( setStaticInstance ) instance = this;
	}

	void Start() {
		if ( activateOnStartup ) Startup();
	}

	void OnDestroy() {
		// Clears the static reference only while it still points here, so a later registered
		// instance stays.
		if ( instance == this ) instance = null;
	}
	
	public void Startup() {
		if ( _started ) return;
		_started = true;

		PlayMusic();
		FadeIn();
	}
	
	public void PlayMusic() {
		if ( Globals.instance.muteMusic ) return;

		MusicSoundBank.TrackList t = 0;
		if ( SelectTrack( ref t ) ) {
			// Skips SetLevel and Play when that track is already current, so it keeps playing
			// without restarting.
			if ( TatMusic.Instance.currentLevel != t ) {
				TatMusic.Instance.SetLevel( t );
				TatMusic.Instance.Play();
			}
		}
	}

	/// <summary>
	/// forceTrack wins over WorldBGM; returning false leaves the music untouched.
	/// </summary>
	bool SelectTrack( ref MusicSoundBank.TrackList track ) {
		if ( forceTrack ) {
			track = this.track;
			return true;
		}

		if ( WorldBGM.instance != null ) {
			track = WorldBGM.instance.track;
			return true;
		}

		return false;
	}

	public void FadeIn()
	{
		var config = Go.GetConfig
			.setDelay( settings.fadeInTween.delay )
			.setUpdateType( GoUpdateType.TimeScaleIndependentUpdate )
			.setEaseType( settings.fadeInTween.easeType )
		;

		if ( GameModel.instance.MuteSFX == false ) {
			config.floatProp( "SFXVolume", 1.0f ) ;
			config.floatProp( "VOVolume", 1.0f ) ;
		}

		if ( GameModel.instance.MuteMusic == false ) config.floatProp( "MusicVolume", 1.0f ) ;

		// Stops running fades first so an earlier fade-out cannot keep tweening against this
		// fade-in.
		Go.killAllTweensWithTarget( TatGroupFader.Instance );

		Go.to( TatGroupFader.Instance, settings.fadeInTween.duration, config );
	}
	
	public void FadeOut( bool includeMusic )
	{
		Go.killAllTweensWithTarget( TatGroupFader.Instance );

		var config = Go.GetConfig
			.setDelay( settings.fadeOutTween.delay )
			.setUpdateType( GoUpdateType.TimeScaleIndependentUpdate )
			.setEaseType( settings.fadeOutTween.easeType )
		;

		if ( GameModel.instance.MuteSFX == false ) {
			config.floatProp( "SFXVolume", 0.0f ) ;
			config.floatProp( "VOVolume", 0.0f ) ;
		}
		
		// Music keeps its level unless includeMusic is true; muted groups are never tweened.
		if ( includeMusic && GameModel.instance.MuteMusic == false ) config.floatProp( "MusicVolume", 0.0f ) ;

		Go.to( TatGroupFader.Instance, settings.fadeOutTween.duration, config );
	}
}
