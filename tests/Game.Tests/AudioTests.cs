/*
 * Tests for the Tat audio system, each starting from cleared static singletons and a fresh config
 * and mixer, then checking the results of real engine frames. The constructor wipes the shared
 * static state; Boot or RegisterGlobals then build the manager from a prefab made with the test's
 * config. A test plays sounds, containers, clips and parameter objects, advances time with
 * EngineHost.Frame, RunFrames or RunSeconds, and then inspects the pool's voice lists, AudioSource
 * fields and mixer parameters. Clip lengths are picked against those time steps, so a clip is
 * still playing or already finished when its assertion runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;

// A1–A13: the Tat audio system, started from its manager prefab and driven through engine frames.
public class AudioTests : EngineTest
{
	/// <summary>
	/// Config and mixer are created per test, since xUnit builds a new class instance for every
	/// test method; Boot and RegisterGlobals read them through ManagerPrefab.
	/// </summary>
	readonly TatConfig config = ScriptableObject.CreateInstance<TatConfig>();
	readonly AudioMixer mixer = new AudioMixer();

	/// <summary>
	/// Resets all static audio state so that one test's manager, pool, listener or parameter
	/// subscribers cannot leak into the next.
	/// </summary>
	public AudioTests()
	{
		// Each listed type keeps a private static _instance, reached by reflection; leaving one
		// set would hand the next test a destroyed object from the previous test.
		foreach (var (t, f) in new[] { (typeof(TatManager), "_instance"), (typeof(TatAmbRigController), "_instance"), (typeof(TatGroupFader), "_instance"), (typeof(TatMusic), "_instance"), (typeof(Globals), "_instance"), (typeof(AudioLibrary), "_instance"), (typeof(GameModel), "_instance") })
			t.GetField(f, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		// Without clearing this flag, EnsureSetup would treat setup as already done and build no
		// manager for this test.
		typeof(TatManager).GetField("setupComplete", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		TatPoolHostController._instance = null; TatPoolHostController.hasSetup = false;
		TatListener._instance = null; TatListener.Transform = null;
		TatRtpcDict.Subscribers.Clear(); SceneAudio.instance = null; WorldBGM.instance = null;
		// Four voices is the pool size that A1 checks; tests that need a different limit change
		// MinVoiceCount and MaxVoiceCount before calling Boot.
		config.MinVoiceCount = 4;
		config._mixer = mixer;
		config.music = new AudioMixerGroup { name = "musicVolume" };
		config.sfx = new AudioMixerGroup { name = "sfxVolume" };
		config.vo = new AudioMixerGroup { name = "voVolume" };
		// Bus volumes start at 0 dB and the pitch parameter at 1, so later reads show only what
		// the fader or the slow-motion pitch code has written.
		foreach (string p in new[] { "musicVolume", "sfxVolume", "voVolume", "sfxPitch" }) mixer.SetFloat(p, p == "sfxPitch" ? 1f : 0f);
	}

	// The manager prefab as the game keeps it: TatManager, the voice pool (voices are AudioSources with filters) and the bus fader.
	GameObject ManagerPrefab()
	{
		return TatManagerPrefab(config);
	}

	/// <summary>
	/// Builds the manager directly from the prefab and returns the pool, which lives on the
	/// manager's own GameObject (A1 asserts this).
	/// </summary>
	TatPoolHostController Boot()
	{
		TatManager.EnsureSetup(ManagerPrefab());
		return TatPoolHostController.Instance;
	}

	/// <summary>
	/// Registers a Globals resource whose manager prefab is this test's prefab, so the path through
	/// AudioLibrary.EnsureTatSetup loads Globals and builds the same manager Boot would.
	/// </summary>
	void RegisterGlobals()
	{
		GameObject prefab = ManagerPrefab();
		// EngineHost.Asset wraps construction, so the GameObject is kept as an asset and is not
		// counted as a live scene object.
		EngineHost.RegisterResource("Globals", EngineHost.Asset(() => { Globals g = new GameObject("Globals").AddComponent<Globals>(); g._tatManagerPrefab = prefab; return g.gameObject; }));
	}

	// A scene script whose fields are set before its Awake, as a scene file would have them.
	static T Scene<T>(Action<T> set) where T : Component
	{
		// Adding the component while the object is inactive delays Awake and OnEnable until
		// SetActive(true), which runs only after set has filled the fields.
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		set(c);
		go.SetActive(true);
		return c;
	}

	/// <summary>
	/// Sample count is 44100 times the length; Clip("zap", 0.5f), for example, gives 22050 mono
	/// samples, which is half a second at 44100 Hz.
	/// </summary>
	static AudioClip Clip(string name, float seconds = 1f) { return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false); }

	static T Obj<T>(string name) where T : TatSoundObject
	{
		T o = ScriptableObject.CreateInstance<T>();
		o.name = name;
		return o;
	}

	/// <summary>
	/// Every clip becomes one playlist item, so a sound built with three clips has three items to
	/// pick from.
	/// </summary>
	static TatSound Sound(string name, params AudioClip[] clips)
	{
		TatSound s = Obj<TatSound>(name);
		foreach (AudioClip c in clips) s.Items.Add(new TatSound.Item { clip = c });
		return s;
	}

	/// <summary>
	/// The GameObject name carries x, so emitters at different positions can be told apart when
	/// debugging.
	/// </summary>
	static Transform At(float x) { Transform t = new GameObject("at" + x).transform; t.position = new Vector3(x, 0f, 0f); return t; }

	/// <summary>
	/// activeVoices may still hold voices whose source has stopped, so assertions about audible
	/// output filter on isPlaying.
	/// </summary>
	static List<TatChildController> Playing(TatPoolHostController pool) { return pool.activeVoices.FindAll(v => v.source.isPlaying); }

	[Fact]
	public void A1_SetupBuildsManagerPoolAndParameterTable()
	{
		// The Globals path is used here so that the test covers the same setup route the game
		// uses.
		RegisterGlobals();
		AudioLibrary.EnsureTatSetup();
		TatPoolHostController pool = TatPoolHostController.Instance;
		Assert.Same(pool.gameObject, TatManager.Instance.gameObject);
		Assert.Equal("TatPool", pool.name);
		// Four available voices matches the MinVoiceCount set in the constructor.
		Assert.Equal(4, pool.availableVoices.Count);
		Assert.All(pool.availableVoices, v => Assert.Same(pool.transform, v.transform.parent));
		Assert.NotNull(TatRtpcDict.Instance);

		// A TatEnsureSetup in a scene, followed by a scene load, should still leave one manager
		// and the same four-voice pool, with no second copy created.
		Scene<TatEnsureSetup>(s => s.TatPoolHostPrefab = ManagerPrefab());
		EngineHost.RegisterScene("Next", () => { });
		SceneManager.LoadScene("Next");
		EngineHost.RunFrames(2);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<TatManager>());
		Assert.True(TatManager.Instance);
		Assert.Equal(4, pool.availableVoices.Count);
	}

	[Fact]
	public void A2_PlaysSoundOnTransformAndAtPoint()
	{
		TatPoolHostController pool = Boot();
		Transform emitter = At(3f);
		// A three-clip playlist lets the point play below pick a clip other than the last one.
		AudioClip a = Clip("a"), b = Clip("b"), c = Clip("c");
		TatSound sound = Sound("step", a, b, c);
		sound.playbackProp = new TatPlaybackProp();
		TatInstance inst = sound.Play(emitter);
		TatChildController voice = Assert.Single(inst.instanceChildren);
		Assert.True(voice.source.isPlaying);
		Assert.Contains(voice.source.clip, new[] { a, b, c });
		emitter.position = new Vector3(5f, 0f, 0f);
		// After a frame the voice is expected to have moved with the emitter from x 3 to x 5.
		EngineHost.Frame();
		Assert.Equal(emitter.position, voice.transform.position);

		TatInstance at = sound.Play(new Vector3(-2f, 0f, 0f));
		Assert.Equal(new Vector3(-2f, 0f, 0f), at.instanceChildren[0].transform.position);
		Assert.NotSame(voice.source.clip, at.instanceChildren[0].source.clip);

		// NoiseOnAwake fires while the object is activated and NoiseOnStart on its first frame;
		// after one Frame both voices should be playing at their own positions.
		Scene<TatNoiseOnAwake>(n => n.AudioEvent = sound).transform.position = new Vector3(0f, -7f, 0f);
		Scene<TatNoiseOnStart>(n => n.AudioEvent = sound).transform.position = new Vector3(0f, 7f, 0f);
		EngineHost.Frame();
		Assert.Contains(Playing(pool), v => v.transform.position == new Vector3(0f, 7f, 0f));
		Assert.Contains(Playing(pool), v => v.transform.position == new Vector3(0f, -7f, 0f));
		// Every clip is one second long, so after 1.3 seconds all voices are expected to be back
		// in the pool.
		EngineHost.RunSeconds(1.3f);
		Assert.Empty(pool.activeVoices);

		// Forced to a point, a sound played on the emitter plays on where the emitter was.
		sound.spacialProp = new TatSpacialProp { _forceToPoint = true };
		TatInstance pinned = sound.Play(emitter);
		emitter.position = new Vector3(9f, 0f, 0f);
		EngineHost.Frame();
		Assert.True(pinned.instanceChildren[0].source.isPlaying);
		// The voice stays at x 5, where the emitter was when Play ran, and does not follow the
		// emitter to x 9.
		Assert.Equal(new Vector3(5f, 0f, 0f), pinned.instanceChildren[0].transform.position);
	}

	[Fact]
	public void A3_AmbiencePlaysFourCornersAroundListener()
	{
		TatPoolHostController pool = Boot();
		TatAmbience amb = Obj<TatAmbience>("forestAmb");
		amb.FL = Clip("fl"); amb.FR = Clip("fr"); amb.RL = Clip("rl"); amb.RR = Clip("rr");
		amb.audioProp = new TatAudioProp { Looping = true };
		// The listener sits at x 10 so the ambience rig, which should follow it, can be seen to
		// move from the origin.
		Make<TatListener>().transform.position = new Vector3(10f, 0f, 0f);
		EngineHost.Frame();
		TatInstance inst = amb.Play(TatManager.Instance.transform);
		Assert.Equal(4, inst.instanceChildren.Count);
		TatAmbRigController rig = TatAmbRigController.Instance;
		Assert.Same(rig, TatManager.Instance._ambRig);
		EngineHost.RunFrames(3);
		Assert.Equal(new Vector3(10f, 0f, 0f), rig.transform.position);
		Assert.Equal(amb.FL, inst.instanceChildren[0].source.clip);
		Assert.Equal(rig.FL.position, inst.instanceChildren[0].transform.position);
		// The fourth child is RR; the expected position is the listener at (10,0,0) plus an offset
		// of +5 on x and -5 on z.
		Assert.Equal(new Vector3(15f, 0f, -5f), inst.instanceChildren[3].transform.position);
		// The clips last one second but the ambience loops, so all four corners should still be
		// playing after 2 seconds.
		EngineHost.RunSeconds(2f);
		Assert.Equal(4, Playing(pool).Count);
	}

	[Fact]
	public void A4_PlayClipOnTransformAndAtPoint()
	{
		TatPoolHostController pool = Boot();
		AudioClip clip = Clip("zap", 0.5f);
		// With no mixer group passed, a clip played on a transform is expected on config.vo, as
		// the later assertion shows.
		TatInstance onT = TatManager.PlayClip(clip, At(4f), 0.5f);
		TatInstance atP = TatManager.PlayClip(clip, new Vector3(0f, 2f, 0f), 1f, false, 0f, config.sfx);
		Assert.True(onT.triggeredByClip);
		TatChildController v = Assert.Single(onT.instanceChildren);
		Assert.Equal(0.5f, v.source.volume);
		Assert.Equal(config.vo, v.source.outputAudioMixerGroup);
		Assert.Equal(new Vector3(4f, 0f, 0f), v.transform.position);
		Assert.Equal(config.sfx, atP.instanceChildren[0].source.outputAudioMixerGroup);
		Assert.Equal(2, Playing(pool).Count);
		// Both clips are 0.5 seconds long; 0.8 seconds covers them, and the finished instance
		// should be back in availableInstances.
		EngineHost.RunSeconds(0.8f);
		Assert.Empty(pool.activeVoices);
		Assert.Contains(onT, pool.availableInstances);
		// A clip played after a sound object stays out of that sound's instance.
		TatInstance tick = Sound("tick", Clip("tick")).Play(Vector3.zero);
		TatManager.PlayClip(clip, Vector3.zero);
		Assert.Single(tick.instanceChildren);
	}

	[Fact]
	public void A5_InstanceControlsParametersPlaceFadesMergeAndStop()
	{
		TatPoolHostController pool = Boot();
		TatSound hum = Sound("hum", Clip("hum", 5f));
		hum.audioProp = new TatAudioProp { Looping = true };
		hum.rtpcProp = new TatRtpcProp();
		hum.rtpcProp.rtpcItems.Add(new TatRtpcItem { onTriggerOnly = false });
		// The initial volume of 0.5 comes from the Play argument; the RTPC item with onTriggerOnly
		// false then lets InputParameter01 keep driving volume after the trigger.
		TatInstance inst = hum.Play(At(1f), 0.5f);
		TatChildController v = inst.instanceChildren[0];
		Assert.Equal(0.5f, v.source.volume, 3);
		inst.InputParameter01 = 0.25f;
		Assert.Equal(0.25f, v.source.volume, 3);

		Transform b = At(6f);
		// After SetParent the voice follows b; SetPosition then pins it at (0,3,0), so moving b
		// back to the origin has no effect on it.
		inst.SetParent(b);
		b.position = new Vector3(7f, 0f, 0f);
		EngineHost.Frame();
		Assert.Equal(b.position, v.transform.position);
		inst.SetPosition(new Vector3(0f, 3f, 0f));
		b.position = Vector3.zero;
		EngineHost.Frame();
		Assert.Equal(new Vector3(0f, 3f, 0f), v.transform.position);

		// Fading 0.25 out over 0.5 seconds is roughly halfway after 0.25 seconds, about 0.125,
		// which is inside the 0.1 to 0.15 range allowed for frame timing.
		v.FadeOut(0.5f);
		EngineHost.RunSeconds(0.25f);
		Assert.InRange(v.source.volume, 0.1f, 0.15f);
		v.FadeIn(0.2f);
		EngineHost.RunSeconds(0.3f);
		Assert.Equal(0.25f, v.source.volume, 3);

		TatInstance other = hum.Play(At(2f));
		// The merged instance's voice moves into inst, so one parameter change reaches both
		// voices, and the emptied instance goes back to the pool.
		inst.MergeInstance(other);
		Assert.Equal(2, inst.instanceChildren.Count);
		inst.InputParameter01 = 0.5f;
		Assert.All(inst.instanceChildren, c => Assert.Equal(0.5f, c.source.volume, 3));
		Assert.Contains(other, pool.availableInstances);
		inst.Stop(0.2f);
		// Three frames are shorter than the 0.2-second stop fade, so both voices are expected to
		// be still playing at this point.
		EngineHost.RunFrames(3);
		Assert.Equal(2, Playing(pool).Count);
		EngineHost.RunSeconds(0.5f);
		Assert.Empty(pool.activeVoices);
		// A fully stopped instance is cleared, and its sound reference becomes null.
		Assert.Null(inst.sound);
	}

	[Fact]
	public void A6_StopsOldestYoungestAllAndByStopEvent()
	{
		TatPoolHostController pool = Boot();
		TatSound alarm = Sound("alarm", Clip("beep", 5f));
		Vector3[] at = { new Vector3(1f, 0f, 0f), new Vector3(2f, 0f, 0f), new Vector3(3f, 0f, 0f), new Vector3(4f, 0f, 0f) };
		// One frame between plays gives each voice a different start time, so oldest and youngest
		// are well defined.
		foreach (Vector3 p in at) { alarm.Play(p); EngineHost.Frame(); }
		Func<List<float>> xs = () => Playing(pool).ConvertAll(v => v.transform.position.x);

		// Youngest is the voice at x 4, leaving 1, 2 and 3; the next line takes the oldest, x 1.
		alarm.Stop(TatManager.StopMode.youngest, 0f);
		Assert.Equal(new List<float> { 1f, 2f, 3f }, xs());
		TatManager.Stop(alarm, TatManager.StopMode.oldest, 0f);
		Assert.Equal(new List<float> { 2f, 3f }, xs());

		// Stopping a sound that has never played, and playing a TatStop with no target, are both
		// expected to pass without effect or error.
		Obj<TatSound>("neverPlayed").Stop(TatManager.StopMode.all);
		TatInstance menuMusic = TatManager.PlayClip(Clip("menu", 2f), Vector3.zero, 1f, true);
		Obj<TatStop>("emptyStop").Play(TatManager.Instance.transform);
		TatStop stop = Obj<TatStop>("alarmStop");
		stop.soundObject = alarm;
		// A TatStop stops its target instead of producing sound, so Play returns no instance.
		Assert.Null(stop.Play(TatManager.Instance.transform));
		EngineHost.RunSeconds(2.5f);
		// The stop event ended the five-second beeps, so only the looping menu clip should be left
		// playing after 2.5 seconds.
		Assert.Same(menuMusic.instanceChildren[0], Assert.Single(Playing(pool)));
	}

	[Fact]
	public void A7_GlobalParametersSetDirectlyAndByParamSet()
	{
		Boot();
		Assert.Equal(0f, TatRtpcDict.GetValue("wind"));
		TatRtpcDict.SetValue("wind", 0.4f);
		TatParamSet set = Obj<TatParamSet>("windUp");
		set.parameterName = "wind"; set.value = 0.2f; set.relativeMode = true;
		// Relative mode adds to the current value: 0.4 plus 0.2 gives 0.6. Absolute mode on the
		// following lines overwrites the value with 0.3.
		Assert.Null(set.Play(Vector3.zero));
		Assert.Equal(0.6f, TatRtpcDict.GetValue("wind"), 4);
		set.relativeMode = false; set.value = 0.3f;
		set.Play(Vector3.zero);
		Assert.Equal(0.3f, TatRtpcDict.GetValue("wind"), 4);

		TatSound gust = Sound("gust", Clip("gust"));
		gust.rtpcProp = new TatRtpcProp();
		// This RTPC item maps the global "wind" value onto volume, so the voice starts at 0.3 and
		// follows the value to 0.8 by the next frame.
		gust.rtpcProp.rtpcItems.Add(new TatRtpcItem { rtpcName = "wind", inputParameter = TatManager.gameParameters.rtpc });
		TatInstance inst = gust.Play(Vector3.zero);
		Assert.Equal(0.3f, inst.instanceChildren[0].source.volume, 4);
		TatRtpcDict.SetValue("wind", 0.8f);
		EngineHost.Frame();
		Assert.Equal(0.8f, inst.instanceChildren[0].source.volume, 4);
	}

	[Fact]
	public void A8_GroupFaderMovesBusesMutesAndFadesScenes()
	{
		Boot();
		TatGroupFader fader = TatGroupFader.Instance;
		Assert.Equal("sfxVolume", fader.sfxVolumeParameter);
		fader.sfxTarget = 0.5f;
		// Five seconds gives the fader time to reach its target. A linear 0.5 is expected as
		// 20·log10(0.5) ≈ -6.02 dB, and the VO bus is expected to move with SFX.
		EngineHost.RunSeconds(5f);
		float db;
		mixer.GetFloat("sfxVolume", out db);
		Assert.Equal(-6.02f, db, 1);
		mixer.GetFloat("voVolume", out db);
		Assert.Equal(-6.02f, db, 1);

		GameModel.instance.MuteMusic = true;
		AudioLibrary.UpdateMute();
		mixer.GetFloat("musicVolume", out db);
		// -80 dB is the value a muted bus is expected to hold, and the fader's music level reads
		// as 0.
		Assert.Equal(-80f, db);
		Assert.Equal(0f, fader.MusicVolume);

		SceneAudio sa = Scene<SceneAudio>(s => { s.activateOnStartup = false; s.settings = ScriptableObject.CreateInstance<AudioFaderSettings>(); });
		sa.settings.fadeOutTween.duration = 0.5f;
		// activateOnStartup false keeps the scene fader from starting on its own. A 0.5-second
		// fade-out checked after 0.7 seconds should leave SFX and VO at 0.
		sa.FadeOut(true);
		EngineHost.RunSeconds(0.7f);
		Assert.Equal(0f, fader.SFXVolume, 3);
		Assert.Equal(0f, fader.VOVolume, 3);
		sa.FadeIn();
		EngineHost.RunSeconds(1.2f);
		Assert.Equal(1f, fader.SFXVolume, 3);
		// Fading the scene back in restores SFX to 1, while music stays at 0 because it is still
		// muted.
		Assert.Equal(0f, fader.MusicVolume);
	}

	[Fact]
	public void A9_SlowMotionLowersMixerPitchAndCuesOnce()
	{
		config.enableMixerPitch = true;
		// Clamping to the 0.5 to 1.5 range is what the expected pitch below maps into.
		config.mixerPitchSubsriptions.Add(new MixerPitchSubscription { mixerGroup = "sfxPitch", clamping = true, clampingRange = new Vector2(0.5f, 1.5f) });
		TatClip down = Obj<TatClip>("slowDown"), up = Obj<TatClip>("speedUp");
		down.clip = Clip("whoomDown", 3f); up.clip = Clip("whoomUp", 3f);
		config.slowDownSound = down; config.speedUpSound = up;
		TatPoolHostController pool = Boot();
		EngineHost.Frame();
		Time.timeScale = 0.1f;
		EngineHost.RunSeconds(1f);
		float pitch;
		mixer.GetFloat("sfxPitch", out pitch);
		// Expected pitch at time scale 0.1 is Lerp(0.5, 1, √0.1) = 0.5 + 0.5 × 0.316 ≈ 0.658.
		Assert.Equal(Mathf.Lerp(0.5f, 1f, Mathf.Sqrt(0.1f)), pitch, 2);
		Assert.True(TatManager.Instance._state.slowMotion);
		// Entering slow motion should play only the slow-down cue, once; leaving it should play
		// the speed-up cue, once.
		Assert.Equal(new[] { down.clip }, Playing(pool).ConvertAll(v => v.source.clip));
		Time.timeScale = 1f;
		EngineHost.RunSeconds(1f);
		mixer.GetFloat("sfxPitch", out pitch);
		Assert.Equal(1f, pitch, 2);
		Assert.False(TatManager.Instance._state.slowMotion);
		Assert.Single(Playing(pool), v => v.source.clip == up.clip);
	}

	[Fact]
	public void A10_LevelMusicAndAmbienceTracks()
	{
		RegisterGlobals();
		AudioLibrary.EnsureTatSetup();
		MusicSoundBank music = ScriptableObject.CreateInstance<MusicSoundBank>(), amb = ScriptableObject.CreateInstance<MusicSoundBank>();
		music.menuMusic = Clip("menu", 20f); music.forestMusic = Clip("forest", 20f); music.desertMusic = Clip("desert", 20f);
		amb.forestMusic = Clip("birds", 20f);
		TatMusic tm = Scene<TatMusic>(m => { m.musicBank = music; m.ambienceBank = amb; m.loop = true; });
		// WorldBGM picks the Forest track, so the level music source should play forestMusic and
		// the ambience source the forest birds clip.
		Make<WorldBGM>().track = MusicSoundBank.TrackList.Forest;
		SceneAudio sa = Scene<SceneAudio>(s => s.settings = ScriptableObject.CreateInstance<AudioFaderSettings>());
		EngineHost.Frame();
		AudioSource[] sources = tm.GetComponentsInChildren<AudioSource>();
		AudioSource musicSrc = Array.Find(sources, s => s.clip == music.forestMusic), ambSrc = Array.Find(sources, s => s.clip == amb.forestMusic);
		Assert.True(musicSrc.isPlaying);
		Assert.True(ambSrc.isPlaying);
		Assert.Equal(config.music, musicSrc.outputAudioMixerGroup);
		EngineHost.RunSeconds(1.5f);
		Assert.Equal(1f, musicSrc.volume, 3);
		// After the fade-in, level music is expected at full volume and ambience at half volume.
		Assert.Equal(0.5f, ambSrc.volume, 3);

		// Level -2 is expected to stop the level source and play looping menu music through the
		// voice pool instead.
		tm.SetLevel(-2);
		EngineHost.RunSeconds(1.5f);
		Assert.False(musicSrc.isPlaying);
		Assert.Contains(Playing(TatPoolHostController.Instance), v => v.source.clip == music.menuMusic && v.source.loop);
		// Moving to Desert swaps the clip on the same music source and stops the menu music in the
		// pool.
		tm.SetLevel(MusicSoundBank.TrackList.Desert);
		EngineHost.RunSeconds(1.5f);
		Assert.True(musicSrc.isPlaying);
		Assert.Equal(music.desertMusic, musicSrc.clip);
		Assert.DoesNotContain(Playing(TatPoolHostController.Instance), v => v.source.clip == music.menuMusic);
		tm.FadeOut(0.5f);
		EngineHost.RunSeconds(0.6f);
		Assert.Equal(0f, musicSrc.volume, 3);
	}

	[Fact]
	public void A11_SceneChangeStopsSoundsAndTriggersSceneEvents()
	{
		TatSound wind = Sound("wind", Clip("wind", 30f));
		wind.audioProp = new TatAudioProp { Looping = true };
		// Loading Forest should set room size 3 and start the looping wind sound; scenes with no
		// entry fall back to room size 7.
		config.scenes.Add(new OnSceneChangeEvent { sceneName = "Forest", roomSize = 3f, sound = wind });
		config.fallbackScene = new OnSceneChangeEvent { sceneName = "Elsewhere", roomSize = 7f };
		TatPoolHostController pool = Boot();
		TatSound chirp = Sound("chirp", Clip("chirp", 30f));
		// The Forest scene adds a NoiseOnStart playing chirp, so after the load exactly one chirp
		// and one wind are expected, and the chirp started before the load is gone.
		EngineHost.RegisterScene("Forest", () => Make<TatNoiseOnStart>().AudioEvent = chirp);
		EngineHost.RegisterScene("Moon", () => { });
		TatInstance before = chirp.Play(Vector3.zero);
		SceneManager.LoadScene("Forest");
		EngineHost.Frame();
		Assert.Equal(3f, TatManager.Instance._state.roomSize);
		Assert.Equal("Forest", TatManager.Instance._state.CurrentScene.name);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(new[] { "chirp", "wind" }, Playing(pool).ConvertAll(v => v.source.clip.name).OrderBy(n => n));
		SceneManager.LoadScene("Moon");
		// Loading Moon stops every sound, records Forest as the previous scene and applies the
		// fallback room size.
		EngineHost.RunSeconds(1.5f);
		Assert.Equal("Forest", TatManager.Instance._state.PreviousScene.name);
		Assert.Empty(Playing(pool));
		Assert.Equal(7f, TatManager.Instance._state.roomSize);
	}

	[Fact]
	public void A12_ListenerRegistersAndPointSoundsPlayThere()
	{
		TatPoolHostController pool = Boot();
		TatListener listener = Make<TatListener>();
		listener.transform.position = new Vector3(0f, 0f, -10f);
		// The listener registers on its first frame, so it is not yet visible before Frame runs.
		Assert.Null(AudioLibrary.ListenerTransform);
		EngineHost.Frame();
		Assert.Same(listener, TatListener.Instance);
		Assert.Same(listener.transform, AudioLibrary.ListenerTransform);
		// With a null transform, a point sound is expected to play at the listener's position,
		// (0,0,-10).
		TatInstance inst = AudioLibrary.sfxPoint(Sound("ping", Clip("ping")), (Transform)null);
		Assert.Equal(new Vector3(0f, 0f, -10f), inst.instanceChildren[0].transform.position);
	}

	[Fact]
	public void A13_TestToolsRunAtRuntime()
	{
		config.rtpcs = ScriptableObject.CreateInstance<TatRtpcLibrary>();
		config.TatEditorTools = ScriptableObject.CreateInstance<TatEditorTools>();
		Boot();
		Assert.Same(config.rtpcs, TatManager.Instance.rtpcs);
		TatSound buzz = Sound("buzz", Clip("buzz", 5f));
		// The tester plays amount instances, each given a random parameter inside
		// randomParameterRange, and the caster writes its RTPC value and input parameter.
		TatTester tester = Scene<TatTester>(t => { t.testObject = buzz; t.amount = 3; t.randomParameterRange = new Vector2(0.2f, 0.4f); });
		TatSoundCaster caster = Scene<TatSoundCaster>(c => { c.rtpcName = "speed"; c.rtpcValue = 0.7f; c.inputParameter = 0.9f; });
		caster.soundInstance01 = buzz.Play(Vector3.zero);
		TatMicrophone mic = Make<TatMicrophone>();
		mic.micEnabled = true;
		EngineHost.RunFrames(5);
		Assert.Equal(3, tester.instances.Count);
		Assert.All(tester.instances, i => Assert.InRange(i.InputParameter01, 0.2f, 0.4f));
		Assert.Equal(0.7f, TatRtpcDict.GetValue("speed"));
		Assert.Equal(0.9f, caster.soundInstance01.InputParameter01);
		Assert.NotNull(mic.GetComponent<AudioSource>());
		TatDebugMessage msg = new TatDebugMessage("hello", -1f, buzz);
		// The message is expected to take its timestamp from realtimeSinceStartup read during the
		// same frame.
		Assert.Equal(Time.realtimeSinceStartup, msg.timeStamp);
	}

	[Fact]
	public void BlendContainerPlaysEachItemWithItsOwnSettings_TriggerContainerPicksOne()
	{
		TatPoolHostController pool = Boot();
		TatSoundContainer blend = Obj<TatSoundContainer>("blend");
		TatSound low = Sound("low", Clip("low")), high = Sound("high", Clip("high1"), Clip("high2"));
		low.MainVolume = 0.5f;
		high.MainVolume = 0.8f;
		blend.MainVolume = 0.5f;
		high.audioProp = new TatAudioProp { MainPitch = 12f };
		high.playbackProp = new TatPlaybackProp();
		blend.containerItems.Add(new TatSoundContainer.Item { sound = low });
		blend.containerItems.Add(new TatSoundContainer.Item { sound = high });
		TatInstance inst = blend.Play(Vector3.zero);
		Assert.Equal(2, inst.instanceChildren.Count);
		AudioSource l = inst.instanceChildren[0].source, h = inst.instanceChildren[1].source;
		// Volumes multiply down the tree: low 0.5 × blend 0.5 = 0.25. Pitch is 1 because low has
		// no pitch setting.
		Assert.Equal((0.25f, 1f), (l.volume, l.pitch));
		// High gives 0.8 × 0.5 = 0.4, and MainPitch 12 semitones is 2^(12/12) = 2, one octave up.
		Assert.Equal((0.4f, 2f), (h.volume, h.pitch));

		TatSoundContainer pick = Obj<TatSoundContainer>("pick");
		pick._playMode = TatSoundContainer.EventMode.trigger;
		pick.playbackProp = new TatPlaybackProp();
		pick.containerItems.AddRange(blend.containerItems);
		var seen = new List<TatSoundObject>();
		for (int i = 0; i < 6; i++) seen.Add(Assert.Single(pick.Play(Vector3.zero).instanceChildren)._parentSound);
		// With a playback property in trigger mode, each Play picks one item, and two plays in a
		// row never pick the same item.
		for (int i = 1; i < 6; i++) Assert.NotSame(seen[i - 1], seen[i]);

		// A container's filters reach a child that has none; a sibling under the volume gate leaves the next child's levels alone.
		TatSoundContainer filtered = Obj<TatSoundContainer>("filtered");
		filtered.MainVolume = 0.5f;
		filtered.audioProp = new TatAudioProp { LowFilterEnable = true, LowFilterFreq = 1000f, HighFilterEnable = true, HighFilterFreq = 200f };
		TatSound plain = Sound("plain", Clip("plain"));
		plain.MainVolume = 0.8f;
		plain.audioProp = new TatAudioProp();
		filtered.containerItems.Add(new TatSoundContainer.Item { sound = plain });
		TatChildController f = Assert.Single(filtered.Play(Vector3.zero).instanceChildren);
		Assert.Equal((true, 1000f, true, 200f), (f.lpf.enabled, f.lpf.cutoffFrequency, f.hpf.enabled, f.hpf.cutoffFrequency));
		TatSound quiet = Sound("quiet", Clip("quiet"));
		quiet.MainVolume = quiet.MinimumVolume = 0.2f;
		filtered.containerItems.Insert(0, new TatSoundContainer.Item { sound = quiet });
		// Quiet's 0.2 × 0.5 = 0.1 falls under its 0.2 minimum and is dropped, while plain still
		// gets 0.8 × 0.5 = 0.4.
		Assert.Equal(0.4f, Assert.Single(filtered.Play(Vector3.zero).instanceChildren).source.volume, 3);
	}

	[Fact]
	public void PlaylistPicksWithoutRepeatInOrderAndByWeight()
	{
		Boot();
		AudioClip[] clips = { Clip("0"), Clip("1"), Clip("2"), Clip("3") };
		TatSound rnd = Sound("rnd", clips);
		rnd.playbackProp = new TatPlaybackProp();
		TatSound seq = Sound("seq", clips);
		seq.playbackProp = new TatPlaybackProp { RandomizeList = false };
		TatSound weighted = Sound("weighted", clips);
		weighted.playbackProp = new TatPlaybackProp { WeightedPlayback = true, DontRepeatLast = false };
		// Only item 2 keeps a weight, so weighted playback should only ever pick clip "2".
		weighted.Items[0].weight = weighted.Items[1].weight = weighted.Items[3].weight = 0;
		var r = new List<string>(); var s = new List<string>(); var w = new HashSet<string>();
		for (int i = 0; i < 30; i++)
		{
			r.Add(rnd.Play(Vector3.zero).instanceChildren[0].source.clip.name);
			s.Add(seq.Play(Vector3.zero).instanceChildren[0].source.clip.name);
			w.Add(weighted.Play(Vector3.zero).instanceChildren[0].source.clip.name);
		}
		// With four items and no repeats, each random pick is expected to differ from the two
		// picks before it.
		for (int i = 2; i < 30; i++) Assert.DoesNotContain(r[i], new[] { r[i - 1], r[i - 2] });
		// With RandomizeList false, items play in list order and wrap back to the start after the
		// last one.
		Assert.Equal("0 1 2 3 0 1", string.Join(" ", s.GetRange(0, 6)));
		Assert.Equal(new[] { "2" }, w);

		// With one weighted item, the no-repeat rule lets it play again.
		weighted.playbackProp.DontRepeatLast = true;
		// Runs on a worker with a five-second limit, so a pick that never returns fails the test
		// rather than stalling the whole run.
		Assert.True(System.Threading.Tasks.Task.Run(() => { weighted.Play(Vector3.zero); weighted.Play(Vector3.zero); }).Wait(5000));
	}

	// Loops at priority 0 cannot be stolen: the pool grows to its limit, a clip past it plays nothing, and only the
	// room left brings virtual voices back.
	[Fact]
	public void VoicePoolKeepsToItsLimitWhenNoVoiceCanBeStolen()
	{
		// The pool starts with one voice and may grow to three, which the three priority-0 loops
		// below fill up.
		config.MinVoiceCount = 1;
		config.MaxVoiceCount = 3;
		TatPoolHostController pool = Boot();
		TatSound hum = Sound("hum", Clip("hum", 5f));
		hum.audioProp = new TatAudioProp { Looping = true };
		hum.Priority = 0;
		for (int i = 0; i < 3; i++) { hum.Play(At(i)); EngineHost.Frame(); }
		Assert.Equal(3, Playing(pool).Count);
		// With every voice holding an unstealable loop, the extra clip is expected to get no voice
		// at all.
		Assert.Empty(TatManager.PlayClip(Clip("zap"), Vector3.zero).instanceChildren);

		// Two voices go virtual, which frees room; the new play and the virtual voices coming back
		// then share the three-voice limit, leaving three active and one virtual.
		pool.activeVoices[0].Virtualize();
		pool.activeVoices[0].Virtualize();
		hum.Play(At(5f));
		EngineHost.Frame();
		Assert.Equal((3, 1), (pool.activeVoices.Count, pool.virtualVoices.Count));
	}

	[Fact]
	public void VoiceLimitReusesOldestOrRefuses_ProbabilityAndVolumeGate()
	{
		TatPoolHostController pool = Boot();
		TatSound shot = Sound("shot", Clip("shot", 5f));
		shot.MaxVoices = 2;
		for (int i = 1; i <= 3; i++) { shot.Play(At(i)); EngineHost.Frame(); }
		// Once MaxVoices is reached, the third play takes the oldest voice, so x 2 and x 3 remain.
		Assert.Equal(new[] { 2f, 3f }, Playing(pool).ConvertAll(v => v.transform.position.x).OrderBy(x => x));
		shot.DestroyOldest = false;
		Assert.Empty(shot.Play(At(9f)).instanceChildren);
		Assert.Equal(2, Playing(pool).Count);

		TatSound rare = Sound("rare", Clip("rare", 0.1f));
		rare.playbackProp = new TatPlaybackProp { Probability = 30 };
		// A fixed seed makes the 400 draws repeatable; 30 percent of 400 is 120, and 90 to 160 is
		// the range allowed around it.
		UnityEngine.Random.InitState(7);
		int played = 0;
		for (int i = 0; i < 400; i++) if (rare.Play(Vector3.zero).instanceChildren.Count > 0) played++;
		Assert.InRange(played, 90, 160);
		TatSound quiet = Sound("quiet", Clip("quiet"));
		quiet.MainVolume = quiet.MinimumVolume = 0.2f;
		// A volume equal to the minimum volume is still expected to produce no voice.
		Assert.Empty(quiet.Play(Vector3.zero).instanceChildren);
	}
}
