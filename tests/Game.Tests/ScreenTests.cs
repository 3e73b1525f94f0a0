/*
 * Builds the game's scenes, prefabs and save data in code and plays them through the engine host,
 * checking what each screen and service leaves behind. The builders (MakeGlobals,
 * BuildLevelSelect, BuildTitle, BuildBridge and the rest) wire components as scene files would
 * hold them, and tests hand them to EngineHost.RegisterScene so that loading a scene by name runs
 * its builder. Time moves only through EngineHost.Frame, RunFrames and RunSeconds, so each
 * assertion belongs to a point in simulated time. Static game state lives on between tests, so
 * Fresh clears it in the constructor and after Dispose, and Restart clears it again while keeping
 * the data folder, which is how saves are checked across runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GooglePlayGames;
using MiniJSON;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;

// S1–S16: title, level select, ending, settings, saves, services and audio, driven through the engine stand-in.
public class ScreenTests : EngineTest
{
	/// <summary>
	/// The types whose static fields Fresh wipes; a type left out of this list keeps whatever an
	/// earlier test put in its statics.
	/// </summary>
	static readonly Type[] statics = { typeof(GameModel), typeof(UserProfile), typeof(Globals), typeof(AudioLibrary), typeof(TatManager),
		typeof(TatPoolHostController), typeof(TatGroupFader), typeof(TatMusic), typeof(TatListener), typeof(LevelSelectController),
		typeof(TransitionCard), typeof(SettingsScreen), typeof(SocialUtil), typeof(PlayGamesPlatform), typeof(Social), typeof(GPSavedGameUtil),
		typeof(CloudSaveUtil), typeof(AnalyticsTracker), typeof(Analytics), typeof(RecordingUtil), typeof(MouseCursorUtil), typeof(ResolutionManager),
		typeof(CreditsController), typeof(ShipBridgeController), typeof(iCloudUtility), typeof(GameController), typeof(SceneAudio), typeof(WorldBGM),
		typeof(SoundKit) };

	public ScreenTests()
	{
		// The base constructor has already reset the engine onto a new data folder; Fresh then
		// clears the game's statics so that no singleton or flag from an earlier test leaks in.
		Fresh();
	}

	public override void Dispose()
	{
		// Fresh sits in finally so the statics are still cleared when base.Dispose fails, for
		// example on its check that the engine logged no exceptions.
		try { base.Dispose(); } finally { Fresh(); }
	}

	// A fresh process: the statics of the game's screens and services back to their initial values.
	static void Fresh()
	{
		// Each static field that is neither const nor readonly goes back to its type's zero value:
		// value types get Activator.CreateInstance (0, false or a zeroed struct) and reference
		// types get null. Readonly statics are not touched by this loop.
		foreach (Type t in statics)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		// Values that must not stay at the zero the loop just gave them: the Globals path has to
		// match the name MakeGlobals registers its resource under, the level select starts ready
		// and testable, the social platform is the local one, and Analytics.gua is a new object
		// whose hits the tests read.
		Globals.PATH_TO_GLOBALS = "Globals";
		LevelSelectController.readyToStart = LevelSelectController.allowTest = true;
		Social.Active = new UnityEngine.SocialPlatforms.Local();
		Analytics.gua = new GoogleUniversalAnalytics();
		// State on types missing from the statics list, cleared by hand: the Android call log that
		// S13 checks, the split mesh lists and the object registry.
		AndroidJavaObject.calls.Clear();
		GameController.applicationPauseHack = -1f;
		SplittableMesh.meshList.Clear();
		SplittableMesh.dynamicMeshList.Clear();
		ObjectRegistry.Cleanup();
	}

	// Quits and starts the game again on the same data folder.
	void Restart()
	{
		// The data folder is the same as before, so the save file, PlayerPrefs copy and cloud file
		// the previous run wrote are what this run loads; Fresh and MakeGlobals then repeat what
		// the constructor and the test did at the start.
		EngineHost.Reset(dataPath);
		Fresh();
		MakeGlobals();
	}

	static T Child<T>(Component parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		// A null parent leaves the new object at the root, as Piece and Dude use it.
		if (parent != null) go.transform.parent = parent.transform;
		// For Transform, which every new GameObject already has, the existing one is returned
		// instead of adding a second.
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	static LevelData Level(string id, int index, int planet, params string[] links)
	{
		// The scene name is "Level_" plus the id, the display name is the 1-based index ("1" for
		// a, "2" for b, as S7's card shows), each level holds 2 critters with 1 blue, and only
		// index 2 (level c) has an orange one; bonusIndex -1 marks a normal level.
		return new LevelData { levelID = id, sceneName = "Level_" + id, index = index, bonusIndex = -1, planetID = planet, links = links, displayName = "" + (index + 1), numCritters = 2, numBlueCritters = 1, numOrangeCritters = index == 2 ? 1 : 0 };
	}

	// The Globals prefab under Resources: levels a -> b -> c -> d on planets 1 and 2, bonus level x on planet 9.
	Globals MakeGlobals(Action<Globals> more = null)
	{
		Globals g = EngineHost.Asset(() => {
			Globals gl = new GameObject("Globals").AddComponent<Globals>();
			gl._audioLibrary = Child<AudioLibrary>(gl, "AudioLibrary");
			gl._tatManagerPrefab = TatPrefab();
			gl.transitionCardPrefab = CardPrefab();
			// The bonus level x starts from the same template, then becomes a Bonus level with
			// bonus index 1 on planet 9.
			LevelData x = Level("x", 4, 9);
			x.type = LevelData.LevelType.Bonus;
			x.bonusIndex = 1;
			// Each level's links name the next one, giving the chain a -> b -> c -> d;
			// lastLevelIndex 3 points at d, and x links to nothing.
			gl.levelData = new List<LevelData> { Level("a", 0, 1, "b"), Level("b", 1, 1, "c"), Level("c", 2, 2, "d"), Level("d", 3, 2), x };
			gl.lastLevelIndex = 3;
			// The total of 10 is the denominator of the bridge counter: S5 expects "4/10" after a
			// and c, 2 critters each.
			gl.numTotalCritters = 10;
			// Planets 1 and 2 each carry a completion achievement; S10 expects it reported as the
			// share of the planet's two levels done, so one of two gives 50.
			gl.planetData = new List<PlanetData> {
				new PlanetData { id = 1, levelIDs = new[] { "a", "b" }, hasAchievement = true, completeAchievement = AchievementID.CompleteForestPlanet },
				new PlanetData { id = 2, levelIDs = new[] { "c", "d" }, hasAchievement = true, completeAchievement = AchievementID.CompleteLavaPlanet },
				new PlanetData { id = 9, levelIDs = new[] { "x" }, type = PlanetData.PlanetType.Bonus } };
			return gl;
		});
		// The callback edits the built Globals before it is registered, which is how S5, S6 and
		// S14 add planets, sound sets or the recording switch.
		more?.Invoke(g);
		// Registered under "Globals", the same path Fresh gives Globals.PATH_TO_GLOBALS.
		EngineHost.RegisterResource("Globals", g.gameObject);
		return g;
	}

	// The audio system's prefab: manager, voice pool, bus fader and music player over a mixer.
	static GameObject TatPrefab()
	{
		GameObject go = new GameObject("Tat");
		// The object stays inactive while its fields are filled, so its components wake only once
		// config, voice prefab and banks are in place; the other builders use the same pattern.
		go.SetActive(false);
		TatConfig config = ScriptableObject.CreateInstance<TatConfig>();
		// The mixer and its three named groups give TatConfig its music, SFX and voice buses.
		config._mixer = new AudioMixer();
		config.music = new AudioMixerGroup { name = "Music" };
		config.sfx = new AudioMixerGroup { name = "SFX" };
		config.vo = new AudioMixerGroup { name = "VO" };
		go.AddComponent<TatManager>().config = config;
		// The same voice layout as EngineTest.TatManagerPrefab: an AudioSource with low- and
		// high-pass filters and a TatChildController.
		GameObject voice = new GameObject("voice");
		voice.AddComponent<AudioSource>();
		voice.AddComponent<AudioLowPassFilter>();
		voice.AddComponent<AudioHighPassFilter>();
		voice.AddComponent<TatChildController>();
		go.AddComponent<TatPoolHostController>().AudioChildPrefab = voice;
		go.AddComponent<TatGroupFader>();
		// One bank serves as both music and ambience bank and holds only the forest clip, the
		// track S12 plays.
		MusicSoundBank bank = ScriptableObject.CreateInstance<MusicSoundBank>();
		bank.forestMusic = new AudioClip { name = "forest" };
		go.AddComponent<TatMusic>().musicBank = bank;
		go.GetComponent<TatMusic>().ambienceBank = bank;
		go.SetActive(true);
		return go;
	}

	// The transition card prefab with its camera, card, centre texts and shadows.
	static GameObject CardPrefab()
	{
		TransitionCard t = new GameObject("TransitionCard").AddComponent<TransitionCard>();
		t.gameObject.SetActive(false);
		t.transitionCamera = Child<Camera>(t, "cam");
		// The card's camera sits 10 units back along -z from the card.
		t.transitionCamera.transform.localPosition = new Vector3(0f, 0f, -10f);
		t.card = Child<Transform>(t, "card");
		t.background = Child<SimpleQuad>(t.card, "bg");
		t.shadingOverlay = Child<SimpleQuad>(t.card, "shade");
		t.background.gameObject.AddComponent<MeshFilter>();
		t.shadingOverlay.gameObject.AddComponent<MeshFilter>();
		t.circleFade = Child<CircleFader>(t.card, "circle");
		// The circle fade starts at radius 3; S7 expects 0 once the basic card has run.
		t.circleFade.Radius = 3f;
		t.centerContent = Child<Transform>(t.card, "center");
		t.centerText = Child<tk2dTextMesh>(t.centerContent, "text");
		t.nextCenterText = Child<tk2dTextMesh>(t.centerContent, "next");
		// The next text sits 3 units right of the current one; S7 expects the centre content at x
		// -3 after the load, which brings this text to x 0.
		t.nextCenterText.transform.localPosition = new Vector3(3f, 0f, 0f);
		t.centerTextAlt = Child<tk2dTextMesh>(t.centerContent, "alt");
		t.nextCenterTextAlt = Child<tk2dTextMesh>(t.centerContent, "nextAlt");
		t.leftShadow = Child<tk2dSprite>(t.card, "l");
		t.rightShadow = Child<tk2dSprite>(t.card, "r");
		t.topShadow = Child<tk2dSprite>(t.card, "t");
		t.bottomShadow = Child<tk2dSprite>(t.card, "b");
		t.gameObject.SetActive(true);
		return t.gameObject;
	}


	static TatSound Sound(string name)
	{
		TatSound sound = ScriptableObject.CreateInstance<TatSound>();
		sound.name = name;
		// One item whose clip shares the set's name, enough for anything that picks a clip from
		// the set.
		sound.Items.Add(new TatSound.Item { clip = new AudioClip { name = name } });
		return sound;
	}

	static GameObject Button(Component parent, string name, GameObject target, string onClick)
	{
		tk2dUIItem item = Child<tk2dUIItem>(parent, name);
		item.gameObject.AddComponent<tk2dSprite>();
		item.gameObject.AddComponent<BoxCollider2D>();
		item.sendMessageTarget = target;
		// SimulateClick on this item raises OnClick and sends onClick to target by SendMessage, so
		// target must carry a component with that method.
		item.SendMessageOnClickMethodName = onClick;
		return item.gameObject;
	}

	static LevelSelectPlanet Planet(Component parent, int id, float x)
	{
		LevelSelectPlanet p = Child<LevelSelectPlanet>(parent, "planet" + id);
		p.id = id;
		// Planet 1 stands at x 0, planet 2 at 30 and bonus planet 9 at 60; S1 and S4 expect the
		// level select camera to end at these x values.
		p.transform.position = new Vector3(x, 0f, 0f);
		p.config = Child<LevelSelectPlanetConfig>(p, "config");
		p.coverVisuals = Child<MeshRenderer>(p, "cover").gameObject;
		p.coverVisuals.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		p.markerContainer = Child<Transform>(p, "markers").gameObject;
		p.linksContainer = Child<Transform>(p, "links").gameObject;
		p.planetCollider = p.gameObject.AddComponent<BoxCollider>();
		return p;
	}

	static LevelMarker Marker(LevelSelectPlanet planet, string id, float x, LevelMarkerVisualSettings settings)
	{
		LevelMarker m = Child<LevelMarker>(planet.markerContainer.transform, "marker_" + id);
		// The id strings match the levelIDs of MakeGlobals, which MarkerOf looks up through
		// LevelID.
		m.randomID = id;
		m.planet = planet;
		// Markers stand 2 units up, at the x the caller gives: a and b either side of planet 1, c
		// and d either side of planet 2.
		m.transform.position = new Vector3(x, 2f, 0f);
		m.visuals = Child<LevelMarkerVisuals>(m, "visuals");
		m.visuals.marker = m;
		m.visuals.settings = settings;
		m.visuals._collider = m.visuals.gameObject.AddComponent<BoxCollider>();
		m.visuals.uiItem = m.visuals.gameObject.AddComponent<tk2dUIItem>();
		// The item sends OnPress on press and OnClick on click to the visuals object itself, so
		// SimulateClick on it, as S3 does, reaches the components there.
		m.visuals.uiItem.sendMessageTarget = m.visuals.gameObject;
		m.visuals.uiItem.SendMessageOnDownMethodName = "OnPress";
		m.visuals.uiItem.SendMessageOnClickMethodName = "OnClick";
		m.visuals.label = Child<tk2dTextMesh>(m.visuals, "label");
		m.visuals.innerSprite = Child<tk2dSprite>(m.visuals, "inner");
		return m;
	}

	static GameObject Connector(bool planetary)
	{
		return EngineHost.Asset(() => {
			LevelMarkerConnector c = new GameObject("link").AddComponent<LevelMarkerConnector>();
			c.isPlanetaryLink = planetary;
			// Planetary links get a tiled sprite, links between levels a plain one; the cast to
			// tk2dBaseSprite gives both branches of the conditional one type.
			c.sprite = planetary ? (tk2dBaseSprite)c.gameObject.AddComponent<tk2dTiledSprite>() : c.gameObject.AddComponent<tk2dSprite>();
			return c.gameObject;
		});
	}

	// The level select scene: planet 1 (a, b), planet 2 (c, d), bonus planet 9 (x), mothership, camera, buttons and scene audio.
	static LevelSelectController BuildLevelSelect()
	{
		GameObject root = new GameObject("LevelSelect");
		root.SetActive(false);
		LevelSelectController ls = root.AddComponent<LevelSelectController>();
		root.AddComponent<SceneAudio>().settings = ScriptableObject.CreateInstance<AudioFaderSettings>();
		LevelSelectAudioLibrary sounds = root.AddComponent<LevelSelectAudioLibrary>();
		// One sound set serves both the level and the planet link draw.
		sounds.newLevelDraw = sounds.newPlanetDraw = Sound("draw");
		ls._testPlanet = Child<Transform>(ls, "test").gameObject;
		ls.cameraContainer = Child<Transform>(ls, "container");
		ls.cameraController = Child<CameraController>(ls.cameraContainer, "camera");
		ls.cameraController.cam = ls.cameraController.gameObject.AddComponent<Camera>();
		ls.cameraController.gameObject.AddComponent<AudioListener>();
		// The camera sits 10 units in front of its container along -z; the start mark is at z -20.
		ls.cameraController.transform.localPosition = new Vector3(0f, 0f, -10f);
		ls.camStartTransform = Child<Transform>(ls, "camStart");
		ls.camStartTransform.position = new Vector3(0f, 0f, -20f);
		ls.UIoverlayCamera = Child<Camera>(ls, "ui");
		ls.uiCamera = ls.UIoverlayCamera.gameObject.AddComponent<tk2dUICamera>();
		ls.ui2Camera = Child<tk2dUICamera>(ls, "ui2");
		ls.inputSystem = Child<LevelSelectInputSystem>(ls, "input");
		ls.inputSystem.cameraController = ls.cameraController;
		ls.inputSystem.worldCamera = ls.cameraController.cam;
		// Share and settings send to the root, where LevelSelectController takes OnClickShareVideo
		// and OnClickSettings; S8 clicks settings and S14 sends the share message directly.
		ls.shareVideoButton = Button(ls, "share", root, "OnClickShareVideo");
		ls.settingsButton = Button(ls, "settings", root, "OnClickSettings");
		ls.planetLinkContainer = Child<Transform>(ls, "planetLinks");
		ls.levelLinkPrefab = Connector(false);
		ls.planetaryLinkPrefab = Connector(true);
		ls.mothership = Child<LevelSelectMothership>(ls, "mothership");
		// The mothership stands at x -20; S5 expects the camera back there after leaving the
		// bridge.
		ls.mothership.transform.position = new Vector3(-20f, 0f, 0f);
		// The mothership's button sends OnPress on press as well as OnClick on click.
		Button(ls.mothership, "button", ls.mothership.gameObject, "OnClick").GetComponent<tk2dUIItem>().SendMessageOnDownMethodName = "OnPress";
		LevelSelectBonusController bonus = ls.bonusController = Child<LevelSelectBonusController>(ls, "bonus");
		bonus.levelSelectController = ls;
		bonus.cameraController = ls.cameraController;
		bonus.endingSequence = Child<EndingSequence>(ls, "ending");
		bonus.endingSequence.mothershipController = ls.mothership;
		// The post-credits shot pans, and moves the ship, from the mothership to the camera
		// container.
		bonus.postCreditsShot.panStart = bonus.postCreditsShot.shipStart = ls.mothership.transform;
		bonus.postCreditsShot.panEnd = bonus.postCreditsShot.shipEnd = ls.cameraContainer;
		bonus.bonusPlanetContainer = Child<Transform>(ls, "bonusPlanets");
		// The bonus container starts switched off, so planet 9 and marker x stay out of
		// FindObjectsOfType until revealed; S4 expects MarkerOf("x") to be null right after the
		// credits.
		bonus.bonusPlanetContainer.gameObject.SetActive(false);

		LevelMarkerVisualSettings look = ScriptableObject.CreateInstance<LevelMarkerVisualSettings>();
		// One linear curve from 0 to 1 serves as the open curve and both label alpha curves.
		look.openValueCurve = look.labelAlphaCurveOne = look.labelAlphaCurveTwo = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		LevelSelectPlanet one = Planet(ls, 1, 0f), two = Planet(ls, 2, 30f), nine = Planet(bonus.bonusPlanetContainer, 9, 60f);
		LevelMarker a = Marker(one, "a", -2f, look), b = Marker(one, "b", 2f, look), c = Marker(two, "c", 28f, look), d = Marker(two, "d", 32f, look);
		// Marker x sits on planet 9 at x 60 and needs no completed link to open.
		Marker(nine, "x", 60f, look).alwaysUnlocked = true;
		// The marker links repeat the Globals chain a -> b -> c -> d.
		a.links.Add(b);
		b.links.Add(c);
		c.links.Add(d);
		ls.firstLevel = a;
		ls.lastLevel = d;
		root.SetActive(true);
		return ls;
	}

	static void Click(GameObject button, string child = null)
	{
		(child == null ? button.transform : button.transform.Find(child)).GetComponent<tk2dUIItem>().SimulateClick();
	}

	// The settings screen, loaded additively over the level select.
	static void BuildSettings()
	{
		GameObject root = new GameObject("Settings");
		root.SetActive(false);
		SettingsScreen s = root.AddComponent<SettingsScreen>();
		s.settingsCamera = Child<Camera>(s, "camera");
		s.settingsCamera.gameObject.AddComponent<tk2dUICamera>();
		s.backgroundSprite = Child<tk2dSprite>(s, "background");
		s.buttonContainer = Child<Transform>(s, "buttons");
		s.buttonBackgroundSprite = Child<tk2dSlicedSprite>(s.buttonContainer, "panel");
		s.closeButton = Button(s, "close", root, "OnClickClose");
		s.creditsOption = Button(s.buttonContainer, "credits", root, "OnClickCredits");
		s.achievementsOption = Button(s.buttonContainer, "achievements", root, "OnClickAchievements");
		s.gpgsOption = Button(s.buttonContainer, "gpgs", root, "OnClickGPGSSignIn");
		s.gpgsText = Child<tk2dTextMesh>(s.gpgsOption.transform, "text");
		// The sign-in labels S8 reads back from gpgsText after each click.
		s.signInText = "Sign In";
		s.signOutText = "Sign Out";
		s.audioOption = Child<Transform>(s.buttonContainer, "audio").gameObject;
		// The music and sfx checkmarks are children of their buttons; S8 expects the music check
		// switched off once music is muted.
		s.musicCheck = Child<Transform>(Button(s.audioOption.transform, "music", root, "OnClickMusic").transform, "check").gameObject;
		s.sfxCheck = Child<Transform>(Button(s.audioOption.transform, "sfx", root, "OnClickSFX").transform, "check").gameObject;
		// Battery saver, recording, resolution, twitch and quit options are bare objects with no
		// buttons.
		s.batterySaverOption = Child<Transform>(s.buttonContainer, "battery").gameObject;
		s.batterySaverCheck = Child<Transform>(s.batterySaverOption.transform, "check").gameObject;
		s.recordingOption = Child<Transform>(s.buttonContainer, "recording").gameObject;
		s.recordingOptionCheck = Child<Transform>(s.recordingOption.transform, "check").gameObject;
		s.resolutionOption = Child<Transform>(s.buttonContainer, "resolution").gameObject;
		s.twitchOption = Child<Transform>(s.buttonContainer, "twitch").gameObject;
		s.quitOption = Child<Transform>(s.buttonContainer, "quit").gameObject;
		root.SetActive(true);
	}

	// A game controller as the title runs it: its split, input and camera systems sit on a switched-off child.
	static GameController Systems(GameObject root, out Transform parked)
	{
		parked = Child<Transform>(root.transform, "systems");
		// The systems child is switched off, so split, input and camera components built on it
		// never wake; BuildTitle points all its cut markers at it.
		parked.gameObject.SetActive(false);
		GameController gc = root.AddComponent<GameController>();
		// S1 expects the input system of this title controller to be disabled after the title
		// starts.
		gc.isTitle = true;
		gc.gameCamera = Child<Camera>(root.transform, "camera");
		gc.splitManager = parked.gameObject.AddComponent<SplitManager>();
		gc.splitManager.input = parked.gameObject.AddComponent<ShiftInputManager>();
		gc.splitManager.splitter = parked.gameObject.AddComponent<Splitter>();
		gc.inputSystem = parked.gameObject.AddComponent<InputSystem>();
		gc.inputSystem.splitManager = gc.splitManager;
		gc.cameraController = parked.gameObject.AddComponent<CameraController>();
		return gc;
	}

	static GameObject Piece(bool physics)
	{
		return EngineHost.Asset(() => {
			SplitMesh m = Child<SplitMesh>(null, "piece");
			// SplitMesh keeps its own references to its object, transform, filter and renderer,
			// filled here as the prefab holds them.
			m.gameObject = m.GetComponent<Transform>().gameObject;
			m.xform = m.transform;
			m.meshFilter = m.gameObject.AddComponent<MeshFilter>();
			m.meshRenderer = m.gameObject.AddComponent<MeshRenderer>();
			// Physics pieces carry an edge collider that starts disabled; plain pieces have none.
			if (physics) (m.edgeCollider = m.gameObject.AddComponent<EdgeCollider2D>()).enabled = false;
			m.splittableMesh = m.gameObject.AddComponent<SplittableMesh>();
			return m.gameObject;
		});
	}

	static TornEdgeGeometry2 Tear(Transform parent)
	{
		TornEdgeGeometry2 e = Child<MeshRenderer>(parent, "tear").gameObject.AddComponent<TornEdgeGeometry2>();
		e.texSize = Vector2.one;
		// A torn-edge strip 0.2 wide and 60 long with a unit texture size.
		e.dimensions = new Vector2(0.2f, 60f);
		return e;
	}

	static ObjectPool Pool(Transform parent, GameObject prefab)
	{
		ObjectPool pool = Child<ObjectPool>(parent, "pool");
		pool.prefab = prefab;
		return pool;
	}

	// A game controller with working split, shift, input and camera systems, as the title scene holds them.
	static GameController SplitSystems(GameObject root)
	{
		GameController gc = root.AddComponent<GameController>();
		gc.isTitle = true;
		// One camera serves as game and UI camera, 15 units back along -z; the shaker moves that
		// same transform.
		gc.gameCamera = gc.uiCamera = Child<Camera>(root.transform, "camera");
		gc.gameCamera.transform.position = new Vector3(0f, 0f, -15f);
		gc.cameraController = gc.gameCamera.gameObject.AddComponent<CameraController>();
		gc.cameraController.cam = gc.gameCamera;
		(gc.cameraController.shaker = gc.gameCamera.gameObject.AddComponent<Shaker>())._transform = gc.gameCamera.transform;
		SplitManager sm = gc.splitManager = root.AddComponent<SplitManager>();
		sm.splitter = root.AddComponent<Splitter>();
		sm.splitter.cutter = root.AddComponent<Cutter>();
		// Two pools: one makes plain pieces, the other pieces with the disabled edge collider.
		sm.splitter.cutter.meshPool = Pool(root.transform, Piece(false));
		sm.splitter.cutter.physicsMeshPool = Pool(root.transform, Piece(true));
		sm.splitter.worldCamera = gc.gameCamera;
		// The split line prefab: a sprite, torn edge geometry for edge and shading, and a right
		// handle inside a container with its own sprite, collider, UI item and shaker.
		sm.splitter.splitLineObjectPool = Pool(root.transform, EngineHost.Asset(() => {
			SplitLineVisuals v = Child<SplitLineVisuals>(null, "line");
			v.sprite = v.gameObject.AddComponent<tk2dSprite>();
			v.tornEdgeGeometry = Tear(v.transform);
			v.tornEdgeShading = Tear(v.transform);
			Transform container = Child<Transform>(v, "container");
			SplitLineHandle h = v.rightHandle = Child<SplitLineHandle>(container, "handle");
			h.container = container;
			h.sprite = h.gameObject.AddComponent<tk2dSprite>();
			h.collider = h.gameObject.AddComponent<BoxCollider>();
			h.uiItem = h.gameObject.AddComponent<tk2dUIItem>();
			h.shaker = h.gameObject.AddComponent<Shaker>();
			return v.gameObject;
		}));
		(sm.animator = root.AddComponent<SplitAnimator>()).splitManager = sm;
		sm.previewer = root.AddComponent<SplitPreviewer>();
		sm.previewer.splitManager = sm;
		sm.previewer.previewLine = Child<MeshRenderer>(root.transform, "preview").gameObject.AddComponent<TornEdgeGeometry>();
		sm.previewer.previewLine.texSize = Vector2.one;
		sm.previewer.splitAnimationLine = Child<tk2dSlicedSprite>(root.transform, "swipe");
		(sm.dynamicSplitter = root.AddComponent<DynamicSplitter>()).splitter = sm.splitter;
		ShiftInputManager shift = sm.input = root.AddComponent<ShiftInputManager>();
		shift.inputCamera = gc.gameCamera;
		shift.splitManager = sm;
		shift.camController = gc.cameraController;
		shift.undoButton = Child<UndoButton>(root.transform, "undo");
		shift.undoButton.splitManager = sm;
		shift.undoButton.sprite = shift.undoButton.gameObject.AddComponent<tk2dSprite>();
		// Five UndoButton tweens are set by reflection to the same 0.1 s scale tween to (1, 1, 1);
		// GetField finds only public fields, so a field that is not public or not named so makes
		// it return null and SetValue throw.
		foreach (string f in new[] { "pressTween", "releaseTween", "showTween", "hideTween", "highlightTween" })
			typeof(UndoButton).GetField(f).SetValue(shift.undoButton, new TweenData { target = shift.undoButton.gameObject, type = TweenData.TweenType.scale, vectorTarget = Vector3.one, duration = 0.1f });
		InputSystem input = gc.inputSystem = root.AddComponent<InputSystem>();
		// Input reads world and UI positions through the same game camera.
		input.worldCamera = input.uiCamera = gc.gameCamera;
		input.splitManager = sm;
		input.cameraController = gc.cameraController;
		input.touchOneVisuals = Child<TouchVisuals>(root.transform, "touch1");
		input.touchTwoVisuals = Child<TouchVisuals>(root.transform, "touch2");
		input.touchOneVisuals.sprite = input.touchOneVisuals.gameObject.AddComponent<tk2dSprite>();
		input.touchTwoVisuals.sprite = input.touchTwoVisuals.gameObject.AddComponent<tk2dSprite>();
		return gc;
	}

	// The swipe title: its game systems, the splittable "swipe" text, the white fade and the level select loaded behind it.
	static SplitTitleInputController BuildSwipeTitle()
	{
		GameObject root = new GameObject("Title");
		root.SetActive(false);
		TitleController t = root.AddComponent<TitleController>();
		t.gameController = SplitSystems(root);
		SplitTitleInputController s = root.AddComponent<SplitTitleInputController>();
		s.title = t;
		s.sceneAudio = root.AddComponent<SceneAudio>();
		s.sceneAudio.settings = ScriptableObject.CreateInstance<AudioFaderSettings>();
		// The title's scene audio is not started on its own at startup.
		s.sceneAudio.activateOnStartup = false;
		s.audioListener = t.gameController.gameCamera.gameObject.AddComponent<AudioListener>();
		s.whiteFader = Child<tk2dSprite>(root.transform, "white");
		// Top and bottom mask are one object.
		s.maskTop = s.maskBottom = Child<Transform>(root.transform, "mask").gameObject;
		s.swipeTextStart = "Swipe to Start";
		s.swipeTextContinue = "Swipe to Continue";
		s.swipeText = Child<tk2dTextMesh>(root.transform, "swipeText");
		// The swipe text's mesh is a 6 by 2 quad from (-3, -1) to (3, 1) in two triangles with
		// white vertex colours; the SplittableMesh on the same object splits this mesh, and S2's
		// swipe from (-6, 0) to (6, 1.2) crosses all of it.
		Mesh quad = new Mesh { vertices = new[] { new Vector3(-3f, -1f), new Vector3(3f, -1f), new Vector3(3f, 1f), new Vector3(-3f, 1f) }, triangles = new[] { 0, 2, 1, 0, 3, 2 },
			uv = new[] { Vector2.zero, Vector2.right, Vector2.one, Vector2.up }, colors = new[] { Color.white, Color.white, Color.white, Color.white } };
		s.swipeText.GetComponent<MeshFilter>().sharedMesh = quad;
		SplittableMesh text = s.swipeText.gameObject.AddComponent<SplittableMesh>();
		s.swipeTextAnim = s.swipeText.gameObject.AddComponent<SwipeTextAnimation>();
		s.swipeTextAnim.text = s.swipeText;
		s.swipeTextAnim.splittableMesh = text;
		t.circleFader = Child<CircleFader>(root.transform, "circle");
		t.playButton = t.playButtonDesktop = Child<tk2dTextMesh>(root.transform, "play");
		// Here the cut markers are the active root, unlike BuildTitle's switched-off systems
		// object.
		t.cutOne = t.cutTwo = t.cutThree = t.cutFour = t.cutFive = t.cutSix = root.transform;
		root.SetActive(true);
		return s;
	}

	// The title scene with the smallest objects: its cut markers are off, so Play skips the cuts.
	static TitleController BuildTitle()
	{
		GameObject root = new GameObject("Title");
		root.SetActive(false);
		Transform parked;
		TitleController t = root.AddComponent<TitleController>();
		t.gameController = Systems(root, out parked);
		t.circleFader = Child<CircleFader>(root.transform, "circle");
		t.cutOne = t.cutTwo = t.cutThree = t.cutFour = t.cutFive = t.cutSix = parked;
		// Both play buttons send OnClickPlay to the root; the text mesh sits on the button object.
		t.playButton = Button(root.transform, "play", root, "OnClickPlay").AddComponent<tk2dTextMesh>();
		t.playButtonDesktop = Button(root.transform, "playDesktop", root, "OnClickPlay").AddComponent<tk2dTextMesh>();
		root.SetActive(true);
		return t;
	}

	// The mothership bridge: screen, doors, terminals, its game systems under coreGameSystems, and the ship's critters (parked, as they wait in the ship).
	static void BuildBridge()
	{
		GameObject root = new GameObject("Bridge");
		root.SetActive(false);
		Transform parked;
		GameObject core = Child<Transform>(root.transform, "core").gameObject;
		// The core object starts switched off and becomes coreGameSystems; Systems puts a title
		// GameController on it, with its systems on a further switched-off child.
		core.SetActive(false);
		Systems(core, out parked);
		ShipBridgeController b = root.AddComponent<ShipBridgeController>();
		root.AddComponent<AudioLibraryIntroSequence>();
		b.sceneAudio = root.AddComponent<SceneAudio>();
		b.sceneAudio.settings = ScriptableObject.CreateInstance<AudioFaderSettings>();
		b.coreGameSystems = core;
		b.cameraStart = Child<Transform>(b, "cameraStart").gameObject;
		b.bridgeUICamera = Child<Transform>(b, "ui").gameObject;
		b.bridgeCamera = Child<Camera>(b, "bridgeCamera");
		b.bridgeCamera.gameObject.AddComponent<AudioListener>();
		b.staticBackground = Child<Transform>(b, "background").gameObject;
		b.warpStarfield = Child<Starfield>(b, "stars").gameObject;
		b.critterCounter = Child<Transform>(b, "counter").gameObject;
		b.critterCounterText = Child<tk2dTextMesh>(b.critterCounter.transform, "text");
		b.screenSpineAnim = Child<Spine.Unity.SkeletonAnimation>(b, "screen");
		// All four doors share one skeleton and both terminals another.
		b.leftDoor = b.rightDoor = b.lowerLeftDoor = b.lowerRightDoor = Child<Spine.Unity.SkeletonAnimation>(b, "door");
		b.leftTerminal = b.rightTerminal = Child<Spine.Unity.SkeletonAnimation>(b, "terminal");
		b.exitButton = Button(b, "exit", root, "ReturnToLevelSelect");
		// The main ship critter stands at x 10, and it and the orange and red critters sit under
		// the switched-off systems child.
		b.mainShipDude = Dude(parked, "shipDude", 10f);
		b.orangeCritter = Child<WalkyDude>(parked, "orange");
		b.redCritter = Child<WalkyDude>(parked, "red");
		root.SetActive(true);
	}

	// A sound library as the game's assets fill it: every sound set, each with one clip.
	static void Sounds(object library)
	{
		foreach (FieldInfo f in library.GetType().GetFields())
			if (f.FieldType.IsAssignableFrom(typeof(TatSound))) f.SetValue(library, Sound(f.Name));
	}

	// A critter as its prefab holds it (body, circle, Spine skeleton, config), standing at x on the floor's line.
	static WalkyDude Dude(Transform parent, string name, float x)
	{
		GameObject go = new GameObject(name) { layer = Layers.CRITTER_INT };
		go.SetActive(false);
		go.transform.parent = parent;
		// At y 0.5 with radius 0.5 the circle's bottom rests on y 0, the line of EndingBridge's
		// floor.
		go.transform.position = new Vector3(x, 0.5f, 0f);
		go.AddComponent<CircleCollider2D>().radius = 0.5f;
		WalkyDude d = go.AddComponent<WalkyDude>();
		(d.body = go.AddComponent<Rigidbody2D>()).constraints = RigidbodyConstraints2D.FreezeRotation;
		d.worldObject = go.AddComponent<WorldObject>();
		d.brent = Child<Spine.Unity.SkeletonAnimation>(d, "brent");
		d.meshRenderer = d.brent.GetComponent<MeshRenderer>();
		d.config = go.AddComponent<WalkyDudeConfig>();
		// The mask holds only the world layer, the layer EndingBridge gives its floor.
		d.config.layerMask = 1 << Layers.WORLD_INT;
		d.config.radius = 0.5f;
		// The ground distance 0.7 reaches beyond the radius 0.5.
		d.config.groundDistance = 0.7f;
		d.config.wallDistance = 1f;
		d.soundConfig = ScriptableObject.CreateInstance<WalkyDudeAudioLibrary>();
		Sounds(d.soundConfig);
		d.speed = 0.5f;
		d.maxSpeed = 2f;
		go.SetActive(true);
		return d;
	}

	static Animation Clip(GameObject go)
	{
		Animation a = go.AddComponent<Animation>();
		// A blank clip lasts 1 second, so after Play, isPlaying stays true for one second of
		// Time.time.
		a.clip = new AnimationClip();
		return a;
	}

	// The level select's ending parts: the saucer with its fly-in animation, and the mothership's liftoff animation and drift.
	static LevelSelectController Ending(LevelSelectController ls)
	{
		// One EndingSequence serves as the bonus controller's ending and as the level select's
		// intro sequence.
		EndingSequence e = ls.introSequence = ls.bonusController.endingSequence;
		LevelSelectMothership m = ls.mothership;
		e.mothership = m.gameObject;
		e.camController = ls.cameraController;
		// Both drunk movements start disabled; the mothership's moves relative to where it stands.
		ls.cameraController.gameObject.AddComponent<DrunkMovement>().enabled = false;
		(m.drunkMovement = m.gameObject.AddComponent<DrunkMovement>()).relative = true;
		m.drunkMovement.enabled = false;
		// One RTPCSpeedModifier is shared by the sequence and the mothership.
		e.mothershipRTPCtracker = m.rtpcTracker = m.gameObject.AddComponent<RTPCSpeedModifier>();
		e.mothershipLiftoffData.mothershipAnimation = Clip(m.gameObject);
		e.mothershipLiftoffData.starfieldEnd = m.transform;
		GameObject ship = new GameObject("saucer");
		ship.SetActive(false);
		// The saucer starts at (32, 2), where marker d stands.
		ship.transform.position = new Vector3(32f, 2f, 0f);
		Spaceship s = e.spaceship = ship.AddComponent<Spaceship>();
		e.spaceshipAnim = Clip(ship);
		s.rtpcSpeedModifier = ship.AddComponent<RTPCSpeedModifier>();
		s.shakeyShip = Child<ShakeyShip>(s, "shakey");
		s.shakeyShip.followTarget = ship.transform;
		s.spineAnim = Child<Spine.Unity.SkeletonAnimation>(s.shakeyShip, "spine");
		s.splittableMesh = Child<MeshRenderer>(s.shakeyShip, "mesh").gameObject.AddComponent<SplittableMesh>();
		// A one-triangle mesh gives the saucer's splittable mesh something to hold.
		s.splittableMesh.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 2, 1 } };
		s.wobbler = s.splittableMesh.gameObject.AddComponent<SpaceshipWobbler>();
		s.critterQuartersContainer = Child<Transform>(s.shakeyShip, "quarters");
		ship.SetActive(true);
		return ls;
	}

	// The bridge's ending parts: a floor, the critter at its post, the hangar saucer carrying the ship's critter, camera marks and stars.
	static void EndingBridge(ShipBridgeController b)
	{
		GameObject floor = new GameObject("floor") { layer = Layers.WORLD_INT };
		// A floor from x -20 to 20 at y 0 on the world layer, for the critters to walk on.
		floor.AddComponent<EdgeCollider2D>().points = new[] { new Vector2(-20f, 0f), new Vector2(20f, 0f) };
		Sounds(b.GetComponent<AudioLibraryIntroSequence>());
		// The bridge critter starts at x -6, the left terminal at -3, the right door at 6 and the
		// final post at 2.
		b.bridgeCritterOne = Dude(b.transform, "bridgeDude", -6f);
		b.leftTerminal.transform.position = new Vector3(-3f, 0.5f, 0f);
		b.rightDoor.transform.position = new Vector3(6f, 0.5f, 0f);
		// One mark serves as bridge, hangar and screen zoom camera position.
		b.bridgeCamPosition = b.hangarCamPosition = b.screenZoomTransform = Child<Transform>(b, "camMark");
		b.shipDudeFinalPosition = Child<Transform>(b, "post");
		b.shipDudeFinalPosition.position = new Vector3(2f, 0.5f, 0f);
		b.shipController = Child<EndSequenceShipController>(b, "hangarSaucer");
		b.shipController.gameObject.SetActive(false);
		b.shipController.spineAnim = b.shipController.gameObject.AddComponent<Spine.Unity.SkeletonAnimation>();
		b.spaceshipAnimator = Clip(b.shipController.gameObject);
		// The hangar saucer starts switched off and carries the ship critter as its child; S6
		// counts the critter as disembarked once its parent is null and its body simulated.
		b.mainShipDude.transform.parent = b.shipController.transform;
		Child<Transform>(b.warpStarfield.transform, "star").gameObject.SetActive(false);
	}

	static LevelMarker MarkerOf(string id)
	{
		// FindObjectsOfType leaves out inactive objects, so a marker under the switched-off bonus
		// container gives null.
		foreach (LevelMarker m in UnityEngine.Object.FindObjectsOfType<LevelMarker>())
			if (m.LevelID == id) return m;
		return null;
	}

	string SaveFile { get { return Path.Combine(dataPath, "useless.junk"); } }

	// Puts a save in the sign-in service's cloud slot, as another device would have.
	void PutCloudSave(Dictionary<string, object> data)
	{
		// The slot holds the save as base64 of UserProfileWrapper.Wrap applied to its JSON, plus a
		// played value of 100.0, under the save name in the saves map of playgames.json.
		var slot = new Dictionary<string, object> { { "data", Convert.ToBase64String(UserProfileWrapper.Wrap(Json.Serialize(data))) }, { "played", 100.0 } };
		var saves = new Dictionary<string, object> { { "splittercritters_save.png", slot } };
		File.WriteAllText(Path.Combine(dataPath, "playgames.json"), Json.Serialize(new Dictionary<string, object> { { "saves", saves } }));
	}

	Dictionary<string, object> CloudSave()
	{
		// Undoes PutCloudSave in reverse: JSON, slot, base64, Unwrap, JSON.
		var d = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(Path.Combine(dataPath, "playgames.json")));
		var slot = (Dictionary<string, object>)((Dictionary<string, object>)d["saves"])["splittercritters_save.png"];
		return (Dictionary<string, object>)Json.Deserialize(UserProfileWrapper.Unwrap(Convert.FromBase64String((string)slot["data"])));
	}

	static Dictionary<string, object> Progress(int version, params string[] levels)
	{
		var done = new Dictionary<string, object>();
		// Each completed level maps to 1; VERSION is what the cloud test raises to 2 to have a
		// save refused.
		foreach (string l in levels) done[l] = 1;
		return new Dictionary<string, object> { { "VERSION", version }, { "completedLevels", done } };
	}

	[Fact]
	public void S1_TitlePlayOpensTheFirstLevelThenTheLevelSelectAtTheNextLevel()
	{
		MakeGlobals();
		string loaded = null;
		EngineHost.RegisterScene(Scenes.TITLE, () => BuildTitle());
		EngineHost.RegisterScene("Level_a", () => loaded = "a");
		EngineHost.RegisterScene(Scenes.LEVEL_SELECT, () => BuildLevelSelect());
		SceneManager.LoadScene(Scenes.TITLE);
		// Two frames let the title start; the title has then marked the run as started from it and
		// left its input system off.
		EngineHost.RunFrames(2);
		TitleController title = UnityEngine.Object.FindObjectOfType<TitleController>();
		Assert.True(GameModel.startedFromTitle);
		Assert.False(title.gameController.inputSystem.enabled);
		Click(title.playButton.gameObject);
		Assert.False(title.playButton.GetComponent<tk2dUIItem>().enabled);
		// 2.5 s after Play the first level has been loaded, which the Level_a builder records, and
		// seenTitle is stored.
		EngineHost.RunSeconds(2.5f);
		Assert.Equal("a", loaded);
		Assert.Equal(1, PlayerPrefs.GetInt("seenTitle"));

		// Back at the title with the first two levels done: the level select opens at the next one.
		GameModel.instance.CompleteLevel("a", false);
		GameModel.instance.CompleteLevel("b", true);
		SceneManager.LoadScene(Scenes.TITLE);
		EngineHost.RunFrames(2);
		Click(UnityEngine.Object.FindObjectOfType<TitleController>().playButton.gameObject);
		EngineHost.RunSeconds(4f);
		Assert.Equal(Scenes.LEVEL_SELECT, SceneManager.GetActiveScene().name);
		// The last argument is the precision in decimal places.
		Assert.Equal(30f, LevelSelectController.instance.cameraController.transform.position.x, 1);
		Assert.Same(MarkerOf("c").planet, LevelSelectController.instance.CurrentPlanet);
	}

	[Fact]
	public void S2_SwipeSplitsTheTitleOpenOntoTheLevelSelect()
	{
		MakeGlobals();
		EngineHost.RegisterScene(Scenes.TITLE, () => BuildSwipeTitle());
		EngineHost.RegisterScene(Scenes.LEVEL_SELECT, () => BuildLevelSelect());
		SceneManager.LoadScene(Scenes.TITLE);
		// After one second the level select has loaded behind the title, its camera still off and
		// not ready, and the local user is signed in.
		EngineHost.RunSeconds(1f);
		SplitTitleInputController title = UnityEngine.Object.FindObjectOfType<SplitTitleInputController>();
		Assert.Equal("Swipe to Start".Localize(), title.swipeText.text);
		LevelSelectController ls = LevelSelectController.instance;
		Assert.False(ls.cameraController.cam.enabled);
		Assert.False(LevelSelectController.readyToStart);
		Assert.True(Social.localUser.authenticated);

		Camera cam = title.title.gameController.gameCamera;
		for (int i = 0; i <= 6; i++)
		{
			// Seven touch points from (-6, 0) to (6, 1.2) in steps of (2, 0.2): the first Began,
			// the rest Moved, one frame each, across the title quad.
			Vector3 p = cam.WorldToScreenPoint(new Vector3(-6f + 2f * i, 0.2f * i, 0f));
			EngineHost.SetTouches(new Touch { fingerId = 0, position = p, phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved });
			EngineHost.Frame();
		}
		// An empty touch set ends the swipe; one split is expected at once.
		EngineHost.SetTouches();
		Assert.Equal(1, title.title.gameController.splitManager.NumSplits);
		// 0.5 s later the level select is ready and its camera on; 4 s after that the title is
		// destroyed, which a destroyed object's false bool value shows.
		EngineHost.RunSeconds(0.5f);
		Assert.True(LevelSelectController.readyToStart);
		Assert.True(ls.cameraController.cam.enabled);
		EngineHost.RunSeconds(4f);
		Assert.False(title);
		Assert.True(ls);
		Assert.Equal(LevelMarker.Status.Unlocked, ls.firstLevel.status);
		Assert.True(ls.cameraController.enabled);
	}

	[Fact]
	public void S3_ProgressionDrawsTheLinkUnlocksTheNextLevelAndItsMarkerPlaysIt()
	{
		MakeGlobals();
		EngineHost.RegisterScene(Scenes.LEVEL_SELECT, () => BuildLevelSelect());
		string loaded = null;
		EngineHost.RegisterScene("Level_b", () => loaded = "b");
		GameModel.instance.CompleteLevel("a", true);
		LevelSelectController.LoadForLevelProgression("a");
		// One frame to load the level select and one more for marker statuses: a completed, b
		// still locked while its link is drawn.
		EngineHost.Frame();
		LevelSelectController ls = LevelSelectController.instance;
		LevelMarker a = MarkerOf("a"), b = MarkerOf("b");
		EngineHost.Frame();
		Assert.Equal(LevelMarker.Status.Completed, a.status);
		Assert.Equal(LevelMarker.Status.Locked, b.status);
		Assert.False(ls.cameraController.enabled);
		// After 5 s the link from a to b is fully drawn, b is open and pulsing, c stays locked and
		// d, two links away, is hidden.
		EngineHost.RunSeconds(5f);
		Assert.Equal(LevelMarker.Status.Unlocked, b.status);
		Assert.Equal(1f, a.GetConnectorForLink(b).Progress, 3);
		Assert.True(b.visuals.isPulsing);
		Assert.Equal(LevelMarker.Status.Locked, MarkerOf("c").status);
		Assert.Equal(LevelMarker.Status.Hidden, MarkerOf("d").status);
		Assert.True(ls.cameraController.enabled);
		Assert.Same(a.planet, ls.CurrentPlanet);

		// Clicking b turns the camera off and, 5 s later, Level_b is the active scene.
		b.visuals.uiItem.SimulateClick();
		Assert.False(ls.cameraController.enabled);
		EngineHost.RunSeconds(5f);
		Assert.Equal("b", loaded);
		Assert.Equal("Level_b", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void S4_AfterTheCreditsTheBonusPlanetPopsInAndStaysRevealed()
	{
		MakeGlobals();
		EngineHost.RegisterScene(Scenes.LEVEL_SELECT, () => BuildLevelSelect());
		// The credits last 1 s, so 1.2 s later the level select is up, before the bonus planet
		// appears.
		EngineHost.RegisterScene(Scenes.CREDITS, () => Make<CreditsController>().creditsDuration = 1f);
		foreach (string id in new[] { "a", "b", "c", "d" }) GameModel.instance.CompleteLevel(id, false);
		GameModel.instance.ForceSave();
		CreditsController.Load(true);
		EngineHost.RunSeconds(1.2f);
		Assert.Equal(Scenes.LEVEL_SELECT, SceneManager.GetActiveScene().name);
		Assert.Null(MarkerOf("x"));
		// 10 s later the bonus is unlocked, planet 9 revealed at full scale and marker x open.
		EngineHost.RunSeconds(10f);
		Assert.True(GameModel.instance.HasUnlockedBonusLevels);
		Assert.True(GameModel.instance.IsBonusPlanetRevealed(9));
		LevelMarker x = MarkerOf("x");
		Assert.Equal(Vector3.one, x.planet.transform.localScale);
		Assert.Equal(LevelMarker.Status.Unlocked, x.status);
		Assert.True(LevelSelectController.instance.cameraController.enabled);

		// The reveal is kept across a restart: the furthest level is now x, with the camera at
		// planet 9's x of 60.
		Restart();
		EngineHost.RegisterScene(Scenes.LEVEL_SELECT, () => BuildLevelSelect());
		LevelSelectController.LoadToFurthestLevel();
		EngineHost.RunSeconds(3f);
		Assert.Equal(LevelMarker.Status.Unlocked, MarkerOf("x").status);
		Assert.Equal(60f, LevelSelectController.instance.cameraController.transform.position.x, 1);
	}

	[Fact]
	public void S5_TheMothershipOpensTheBridgeWithTheCollectedCrittersAndEscReturns()
	{
		MakeGlobals(g => { for (int p = 3; p <= 5; p++) g.planetData.Add(new PlanetData { id = p, levelIDs = new[] { "p" + p } }); });
		EngineHost.RegisterScene(Scenes.LEVEL_SELECT, () => BuildLevelSelect());
		EngineHost.RegisterScene(Scenes.SHIPBRIDGE, BuildBridge);
		GameModel.instance.CompleteLevel("a", false);
		GameModel.instance.CompleteLevel("c", false);
		LevelSelectController.LoadAndShowLevel("c");
		EngineHost.RunSeconds(3f);
		Click(LevelSelectController.instance.mothership.gameObject, "button");
		EngineHost.RunSeconds(4f);
		ShipBridgeController bridge = ShipBridgeController.instance;
		// a and c are done, 2 critters each, so 4 of 10; c is the only level with an orange
		// critter, and the orange one is shown.
		Assert.Equal("4/10", bridge.critterCounterText.text);
		Assert.True(bridge.orangeCritter.gameObject.activeSelf);
		Assert.False(bridge.redCritter.gameObject.activeSelf);
		// The ship critter's body is not simulated while it waits under the switched-off child.
		Assert.False(bridge.mainShipDude.body.simulated);
		Assert.True(GameController.instance.tutorialRunning);
		Assert.True(bridge.exitButton.activeSelf);

		// Escape is held for one frame, then released; the exit item turns off and 4 s later the
		// camera is back at the mothership's x of -20.
		EngineHost.KeyDown(KeyCode.Escape);
		EngineHost.Frame();
		EngineHost.KeyUp(KeyCode.Escape);
		Assert.False(bridge.exitButton.GetComponent<tk2dUIItem>().enabled);
		EngineHost.RunSeconds(4f);
		Assert.Equal(Scenes.LEVEL_SELECT, SceneManager.GetActiveScene().name);
		Assert.Equal(-20f, LevelSelectController.instance.cameraController.transform.position.x, 1);
	}

	[Fact]
	public void S6_EndingPlaysThroughToTheCredits()
	{
		// The ending needs every sound field of the audio library filled.
		MakeGlobals(g => { Sounds(g._audioLibrary); for (int p = 3; p <= 5; p++) g.planetData.Add(new PlanetData { id = p, levelIDs = new[] { "p" + p } }); });
		EngineHost.RegisterScene(Scenes.LEVEL_SELECT, () => Ending(BuildLevelSelect()));
		EngineHost.RegisterScene(Scenes.SHIPBRIDGE, () => { BuildBridge(); EndingBridge(ShipBridgeController.instance); });
		EngineHost.RegisterScene(Scenes.CREDITS, () => Make<CreditsController>().creditsDuration = 2f);
		foreach (string id in new[] { "a", "b", "c", "d" }) GameModel.instance.CompleteLevel(id, false);
		LevelSelectController.LoadAndShowEnding(true);
		EngineHost.Frame();
		LevelSelectController ls = LevelSelectController.instance;
		Animation liftoff = ls.introSequence.mothershipLiftoffData.mothershipAnimation;
		float shipX = ls.mothership.transform.position.x;
		string seen = "";
		bool sent = false;
		// At most 3600 frames, stopping as soon as the level select is no longer the active scene.
		for (int i = 0; i < 60 * 60 && SceneManager.GetActiveScene().name == Scenes.LEVEL_SELECT; i++)
		{
			EngineHost.Frame();
			ShipBridgeController b = ShipBridgeController.instance;
			// Until the bridge has loaded there is nothing to check.
			if (b == null) continue;
			// The liftoff clip's events, sent as the engine would when the clip reaches them.
			if (liftoff.isPlaying && !sent && (sent = true))
				foreach (string e in new[] { "StartWarpstarSpawn", "StartHyperspace", "pausetracker" }) liftoff.gameObject.SendMessage(e);
			// Each milestone is added to seen the first frame it holds, so seen records the order
			// they were first observed; milestones true in one frame follow the array order, and
			// no name is part of another, so Contains finds only whole names.
			foreach (var m in new[] {
				Tuple.Create("bridge", b.bridgeCamera.enabled && !ls.cameraController.cam.enabled),
				Tuple.Create("landed", b.shipController.spineAnim.state?.GetCurrent(0)?.Animation.Name == "landing_bounce"),
				Tuple.Create("disembarked", b.mainShipDude.transform.parent == null && b.mainShipDude.body.simulated),
				Tuple.Create("celebrate", b.bridgeCritterOne.currentState == b.bridgeCritterOne.playAnimState),
				Tuple.Create("liftoff", liftoff.isPlaying && ls.cameraController.cam.enabled),
				Tuple.Create("launched", ls.mothership.transform.position.x > shipX + 19f) })
				if (m.Item2 && !seen.Contains(m.Item1)) seen += m.Item1 + " ";
		}
		Assert.Equal("bridge disembarked landed celebrate liftoff launched ", seen);
		Assert.Equal(Scenes.CREDITS, SceneManager.GetActiveScene().name);
		Assert.False(ShipBridgeController.endingSequence);
		// The credits last 2 s; 15 s later the level select shows the revealed bonus planet with
		// marker x open.
		EngineHost.RunSeconds(15f);
		Assert.Equal(Scenes.LEVEL_SELECT, SceneManager.GetActiveScene().name);
		Assert.True(GameModel.instance.HasUnlockedBonusLevels);
		Assert.True(GameModel.instance.IsBonusPlanetRevealed(9));
		Assert.Equal(LevelMarker.Status.Unlocked, MarkerOf("x").status);
	}

	[Fact]
	public void S7_TransitionCardCoversTheScreenWhileTheNextSceneLoads()
	{
		MakeGlobals();
		// Level_b builds only a camera.
		EngineHost.RegisterScene("Level_b", () => Child<Camera>(null, "levelCamera"));
		GameObject camGo = new GameObject("camera");
		camGo.SetActive(false);
		Camera cam = camGo.AddComponent<Camera>();
		camGo.AddComponent<CameraController>().cam = cam;
		camGo.SetActive(true);
		int loads = 0;
		// The load callback counts the call and plays level b.
		TransitionCard.LevelToLevel(Globals.instance.levelData[0], cam, () => { loads++; GameController.PlayLevel(Globals.instance.levelData[1]); });
		TransitionCard card = UnityEngine.Object.FindObjectOfType<TransitionCard>();
		EngineHost.Frame();
		Assert.True(TransitionCard.isRunning);
		// The card starts off to the right, reaches x 0 by 3.2 s without loading, then loads once
		// by 4.4 s and slides the centre content to -3.
		Assert.True(card.card.localPosition.x > 10f);
		Assert.Equal("1", card.centerText.text);
		Assert.Equal("2", card.nextCenterText.text);
		Assert.False(camGo.GetComponent<CameraController>().enabled);
		EngineHost.RunSeconds(3.2f);
		Assert.Equal(0f, card.card.localPosition.x, 2);
		Assert.Equal(0, loads);
		EngineHost.RunSeconds(1.2f);
		Assert.Equal(1, loads);
		Assert.Equal(-3f, card.centerContent.localPosition.x, 2);
		Assert.Equal("Level_b", SceneManager.GetActiveScene().name);
		// 3.5 s later the card has left to the left and its camera is off.
		EngineHost.RunSeconds(3.5f);
		Assert.False(TransitionCard.isRunning);
		Assert.True(card.card.localPosition.x < -10f);
		Assert.False(card.transitionCamera.enabled);

		// A restart comes down from above and goes back up; a basic card runs at double speed with no centre.
		TransitionCard.RestartLevel(null, null, () => loads++);
		EngineHost.Frame();
		Assert.True(card.card.localPosition.y > 10f);
		EngineHost.RunSeconds(6.5f);
		Assert.True(card.card.localPosition.y > 10f);
		TransitionCard.Basic(() => loads++);
		EngineHost.RunSeconds(3.5f);
		Assert.Equal(3, loads);
		Assert.False(TransitionCard.isRunning);
		Assert.Equal(0f, card.circleFade.Radius);
	}

	[Fact]
	public void S8_SettingsToggleAudioSignInOutAndOpenTheCredits()
	{
		MakeGlobals();
		EngineHost.RegisterScene(Scenes.LEVEL_SELECT, () => BuildLevelSelect());
		EngineHost.RegisterScene(Scenes.SETTINGS, BuildSettings);
		EngineHost.RegisterScene(Scenes.CREDITS, () => Make<CreditsController>().creditsDuration = 2f);
		LevelSelectController.LoadAndShowLevel("a");
		EngineHost.RunSeconds(3f);
		LevelSelectController ls = LevelSelectController.instance;
		Click(ls.settingsButton);
		EngineHost.Frame();
		SettingsScreen s = UnityEngine.Object.FindObjectOfType<SettingsScreen>();
		Assert.True(SettingsScreen.isOpen);
		// While settings are open the level select's input is off.
		Assert.False(ls.inputSystem.InputEnabled);

		Click(s.audioOption, "music");
		Click(s.audioOption, "sfx");
		Assert.True(GameModel.instance.MuteMusic && GameModel.instance.MuteSFX);
		Assert.False(s.musicCheck.activeSelf);
		Assert.Equal(0f, TatGroupFader.Instance.MusicVolume, 3);
		// The first gpgs click signs in and the label becomes "Sign Out"; the second signs out and
		// marks the profile SignedOut; achievements signs in again.
		Click(s.gpgsOption);
		Assert.True(Social.localUser.authenticated);
		Assert.Equal("Sign Out", s.gpgsText.text);
		Click(s.gpgsOption);
		Assert.False(Social.localUser.authenticated);
		Assert.True(GameModel.instance.SignedOut);
		Click(s.achievementsOption);
		Assert.True(Social.localUser.authenticated);

		Click(s.closeButton);
		// 1.5 s after close the settings are destroyed, input is back and the save file, once
		// unwrapped, holds the music mute.
		EngineHost.RunSeconds(1.5f);
		Assert.False(SettingsScreen.isOpen);
		Assert.False(s);
		Assert.True(ls.inputSystem.InputEnabled);
		Assert.Contains("\"muteMusic\":true", UserProfileWrapper.Unwrap(File.ReadAllBytes(SaveFile)));

		Click(ls.settingsButton);
		EngineHost.Frame();
		Click(UnityEngine.Object.FindObjectOfType<SettingsScreen>().creditsOption);
		// Credits open 3 s after the click, last 2 s, and after 2.5 s more the level select is
		// back with the finish event sent.
		EngineHost.RunSeconds(3f);
		Assert.Equal(Scenes.CREDITS, SceneManager.GetActiveScene().name);
		EngineHost.RunSeconds(2.5f);
		Assert.Equal(Scenes.LEVEL_SELECT, SceneManager.GetActiveScene().name);
		Assert.Contains("event Credits FinishEndCredits", Analytics.gua.hits);
	}

	[Fact]
	public void S9_ProgressIsSavedToTheDataFolderAndLoadedOnTheNextRun()
	{
		MakeGlobals();
		GameModel.instance.CompleteLevel("a", true);
		GameModel.instance.MuteMusic = true;
		// A non-ASCII name checks that text keeps its characters through save and load.
		GameModel.instance.TwitchChannel = "café";
		GameModel.instance.ForceSave();
		byte[] bytes = File.ReadAllBytes(SaveFile);
		Assert.Equal(0x89, bytes[0]);

		Restart();
		// After the restart the title start reads the save back: a done, b not, music muted and b
		// the furthest level.
		GameModel.instance.OnTitleStart();
		Assert.True(GameModel.instance.HasCompletedFirstLevel);
		Assert.False(GameModel.instance.HasCompletedLevel("b"));
		Assert.True(GameModel.instance.MuteMusic);
		Assert.Equal("café", GameModel.instance.TwitchChannel);
		Assert.Equal("b", GameModel.instance.FarthestUnlockedLevel());

		// A save that is JSON but not an object loads as empty progress.
		File.WriteAllBytes(SaveFile, UserProfileWrapper.Wrap("[1]"));
		Restart();
		Assert.False(GameModel.instance.HasCompletedFirstLevel);
	}

	[Fact]
	public void S10_SignInReportsPlanetAchievements()
	{
		MakeGlobals();
		GameModel.instance.CompleteLevel("a", false);
		GameModel.instance.CompleteLevel("b", false);
		GameModel.instance.CompleteLevel("c", false);
		bool? result = null;
		// The callback has run by the time Login returns, as the assert right after expects.
		SocialUtil.Login(ok => result = ok);
		Assert.True(result);
		Assert.True(Social.localUser.authenticated);
		var achievements = (Dictionary<string, object>)((Dictionary<string, object>)Json.Deserialize(File.ReadAllText(Path.Combine(dataPath, "playgames.json"))))["achievements"];
		// Planet 1 has both levels done, 100; planet 2 has c of c and d, 50; credits are not
		// reported before the last level.
		Assert.Equal(100.0, Convert.ToDouble(achievements["GPGS_ACHIEVEMENT_ID_PLANET_ONE"]));
		Assert.Equal(50.0, Convert.ToDouble(achievements["GPGS_ACHIEVEMENT_ID_PLANET_LAVA"]));
		Assert.False(achievements.ContainsKey("GPGS_ACHIEVEMENT_ID_CREDITS_GAME"));
		// Completing d while signed in reports at once: credits 100 and the lava planet 100.
		GameModel.instance.CompleteLevel("d", false);
		achievements = (Dictionary<string, object>)((Dictionary<string, object>)Json.Deserialize(File.ReadAllText(Path.Combine(dataPath, "playgames.json"))))["achievements"];
		Assert.Equal(100.0, Convert.ToDouble(achievements["GPGS_ACHIEVEMENT_ID_CREDITS_GAME"]));
		Assert.Equal(100.0, Convert.ToDouble(achievements["GPGS_ACHIEVEMENT_ID_PLANET_LAVA"]));
	}

	[Fact]
	public void S11_AnalyticsReportsALevelWithItsRetriesSplitsAndDeaths()
	{
		MakeGlobals();
		LevelData a = Globals.instance.levelData[0];
		// First attempt: one split and two squish deaths; the second StartLevel on the same level
		// begins another attempt with two splits, then the win and two exits; eight hits are
		// expected, the progress event first.
		AnalyticsTracker.StartLevel(a, false);
		AnalyticsTracker.OnSplit(1);
		AnalyticsTracker.OnFriendlyCritterDeath(WalkyDude.DeathType.Squished);
		AnalyticsTracker.OnFriendlyCritterDeath(WalkyDude.DeathType.Squished);
		AnalyticsTracker.StartLevel(a, false);
		AnalyticsTracker.OnSplit(1);
		AnalyticsTracker.OnSplit(2);
		AnalyticsTracker.OnWinLevel();
		AnalyticsTracker.OnExitLevel();
		AnalyticsTracker.OnExitLevel();
		List<string> hits = Analytics.gua.hits;
		Assert.Equal("event LevelProgress Level_0_Level_a", hits[0]);
		Assert.Contains("timing Level_0_Level_a RetryCount 1000 Level_0_Level_a", hits);
		Assert.Contains("timing Level_0_Level_a NumSplits 2000 Level_0_Level_a", hits);
		Assert.Contains("timing Level_0_Level_a MaxConcurrentSplits 2000 Level_0_Level_a", hits);
		Assert.Contains("timing Level_0_Level_a Death_Squished 500 Level_0_Level_a", hits);
		Assert.Equal(8, hits.Count);
	}

	[Fact]
	public void S12_MuteSettingsDriveTheBusesAndTheWorldTrackPlays()
	{
		MakeGlobals();
		GameModel.instance.MuteMusic = true;
		// The audio setup is built from the Globals prefab; UpdateMute then sets the music bus to
		// 0 and leaves SFX at 1.
		AudioLibrary.EnsureTatSetup();
		AudioLibrary.UpdateMute();
		Assert.Equal(0f, TatGroupFader.Instance.MusicVolume, 3);
		Assert.Equal(1f, TatGroupFader.Instance.SFXVolume, 3);

		GameObject scene = new GameObject("scene");
		// The scene object stays off until the track and fader settings are set.
		scene.SetActive(false);
		scene.AddComponent<WorldBGM>().track = MusicSoundBank.TrackList.Forest;
		SceneAudio audio = scene.AddComponent<SceneAudio>();
		audio.settings = ScriptableObject.CreateInstance<AudioFaderSettings>();
		// The camera-like listener helper is expected to become the library's listener transform.
		AudioListenerHelper listener = Child<AudioListenerHelper>(null, "camera");
		scene.SetActive(true);
		EngineHost.RunSeconds(1.2f);
		Assert.Equal(MusicSoundBank.TrackList.Forest, TatMusic.Instance.currentLevel);
		Assert.Equal(0f, TatGroupFader.Instance.MusicVolume, 3);
		Assert.Same(listener.transform, AudioLibrary.ListenerTransform);

		// FadeOut(true) takes the SFX bus to 0 within 1.2 s.
		audio.FadeOut(true);
		EngineHost.RunSeconds(1.2f);
		Assert.Equal(0f, TatGroupFader.Instance.SFXVolume, 2);
	}

	[Fact]
	public void S13_BatterySaverDisablesEffectsCursorStaysSystemAndBackQuits()
	{
		MakeGlobals();
		GameModel.instance.BatterySaver = true;
		GameObject effect = new GameObject("effect");
		GameObject holder = new GameObject("holder");
		holder.SetActive(false);
		BatterySaverDisabler saver = holder.AddComponent<BatterySaverDisabler>();
		saver.gameObjectToDisable = effect;
		// The disabler wakes only on activation, with battery saver on, and switches the effect
		// object off.
		holder.SetActive(true);
		Assert.False(effect.activeSelf);

		// EnsureInstance creates no cursor object; of two made by hand, a frame later the first is
		// disabled and the second destroyed.
		MouseCursorUtil.EnsureInstance();
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<MouseCursorUtil>());
		MouseCursorUtil cursor = Make<MouseCursorUtil>();
		MouseCursorUtil second = Make<MouseCursorUtil>();
		EngineHost.Frame();
		Assert.False(cursor.enabled);
		Assert.False(second);

		// Quitting logs the Android call that moves the activity to the back.
		QuitUtil.TryQuit();
		Assert.Contains("com.unity3d.player.UnityPlayer.currentActivity.moveTaskToBack", AndroidJavaObject.calls);
	}

	[Fact]
	public void S14_ShareVideoStaysHiddenWithoutARecording()
	{
		MakeGlobals(g => g.allowScreenRecording = true);
		EngineHost.RegisterScene(Scenes.LEVEL_SELECT, () => BuildLevelSelect());
		// With no recorder, level start and starting a recording both fail and the last video
		// counts as discarded.
		Assert.False(RecordingUtil.OnLevelStart());
		GameModel.instance.AllowRecording = true;
		Assert.False(RecordingUtil.StartRecording());
		RecordingUtil.WarmupRecorder();
		Assert.True(RecordingUtil.DidDiscardLastVideo());
		LevelSelectController.LoadAndShowLevel("a");
		EngineHost.RunSeconds(3f);
		LevelSelectController ls = LevelSelectController.instance;
		Assert.False(ls.ShowShareVideoButton);
		Assert.False(ls.shareVideoButton.activeSelf);
		// Even when sent directly, the share message leaves the button hidden after 40 frames
		// while settings stay shown.
		ls.SendMessage("OnClickShareVideo");
		EngineHost.RunFrames(40);
		Assert.False(ls.shareVideoButton.activeSelf);
		Assert.True(ls.settingsButton.activeSelf);
	}

	[Fact]
	public void S15_ResolutionAndFullScreenAreAppliedAndRemembered()
	{
		// Initialize with the default list picks index 0; the list is then replaced with two
		// entries.
		ResolutionManager.Initialize();
		Assert.Equal(0, ResolutionManager.CurrentResolutionIndex);
		ResolutionManager.resolutionList = new[] { new Resolution { width = 1920, height = 1080, refreshRate = 60 }, new Resolution { width = 1280, height = 720, refreshRate = 0 } };
		ResolutionManager.IsFullscreen = false;
		// Index 1 in windowed mode applies 1280 x 720; the Fullscreen pref is read with default 1,
		// so 0 shows it was written.
		ResolutionManager.CurrentResolutionIndex = 1;
		Assert.Equal(1280, Screen.width);
		Assert.False(Screen.fullScreen);
		Assert.Equal(720, PlayerPrefs.GetInt("ResolutionY"));
		Assert.Equal(0, PlayerPrefs.GetInt("Fullscreen", 1));
		Assert.Equal("1280 X 720", ResolutionManager.GetResolutionString(ResolutionManager.CurrentResolution));
	}

	[Fact]
	public void S16_RestartWipesProgressKeepsSettingsAndOpensTheTitle()
	{
		MakeGlobals();
		bool titleBuilt = false;
		EngineHost.RegisterScene(Scenes.TITLE, () => titleBuilt = true);
		GameModel.instance.CompleteLevel("a", false);
		GameModel.instance.HasUnlockedBonusLevels = true;
		GameModel.instance.MuteSFX = true;
		// Restarting from the win screen loads the title within one frame.
		Make<WinGameController>().OnClickRestart();
		EngineHost.Frame();
		Assert.True(titleBuilt);
		Assert.Equal(Scenes.TITLE, SceneManager.GetActiveScene().name);
		// After a relaunch the progress and bonus unlock are gone, the SFX mute stays and the
		// furthest level is a again.
		Restart();
		Assert.False(GameModel.instance.HasCompletedLevel("a"));
		Assert.False(GameModel.instance.HasUnlockedBonusLevels);
		Assert.True(GameModel.instance.MuteSFX);
		Assert.Equal("a", GameModel.instance.FarthestUnlockedLevel());
	}

	// The rules the screens rest on: which level opens next, save files, cloud merges and mute settings.
	[Fact]
	public void Progress_NextLevelFollowsLinksAndBonusUnlocks()
	{
		MakeGlobals();
		GameModel model = GameModel.instance;
		Assert.Equal("a", model.FarthestUnlockedLevel());
		// Completing b before a leaves a as the furthest level; once a is done it jumps to c,
		// since b is done too.
		model.CompleteLevel("b", false);
		Assert.Equal("a", model.FarthestUnlockedLevel());
		model.CompleteLevel("a", false);
		Assert.Equal("c", model.FarthestUnlockedLevel());
		model.CompleteLevel("c", false);
		model.CompleteLevel("d", false);
		// d completes the game and stays the furthest level.
		Assert.True(model.HasCompletedLastLevel);
		Assert.Equal("d", model.FarthestUnlockedLevel());
		// Planet 2 has both its levels done; all 4 levels give 4 x 2 = 8 critters, and level c the
		// 1 orange one.
		Assert.Equal(2, model.NumLevelsCompleted(2));
		Assert.Equal(8, model.NumCrittersCollected());
		Assert.Equal(1, model.NumCrittersCollectedOfType(WalkyDude.Type.Orange));
		Assert.False(model.IsBonusPlanetRevealed(9));
		model.MarkBonusPlanetRevealed(9, true);
		Assert.True(model.IsBonusPlanetRevealed(9));
		// ResetData clears the reveal and the critter count with the rest of the progress.
		model.ResetData();
		Assert.False(model.IsBonusPlanetRevealed(9));
		Assert.Equal(0, model.NumCrittersCollected());
	}

	[Fact]
	public void SaveFiles_CorruptOrMissingFallBackToBackups()
	{
		MakeGlobals();
		GameModel.instance.CompleteLevel("a", true);
		// Non-JSON text replaces the save just written; after the restart a is expected to be
		// lost.
		File.WriteAllText(SaveFile, "{ not json");
		Restart();
		Assert.False(GameModel.instance.HasCompletedLevel("a"));
		GameModel.instance.CompleteLevel("b", true);
		Restart();
		Assert.True(GameModel.instance.HasCompletedLevel("b"));

		// No file: the PlayerPrefs copy; no file and no prefs: the last-resort store.
		File.Delete(SaveFile);
		// With the save file gone, b comes back from the PlayerPrefs copy.
		Restart();
		Assert.True(GameModel.instance.HasCompletedLevel("b"));
		File.Delete(Path.Combine(dataPath, "PlayerPrefs.json"));
		File.Delete(SaveFile);
		// With save file and PlayerPrefs copy gone, the backup file's progress of c is loaded, and
		// b, which it lacks, is not.
		File.WriteAllBytes(Path.Combine(dataPath, "backup_useless.junk"), UserProfileWrapper.Wrap(Json.Serialize(Progress(1, "c"))));
		Restart();
		Assert.True(GameModel.instance.HasCompletedLevel("c"));
		Assert.False(GameModel.instance.HasCompletedLevel("b"));
	}

	[Fact]
	public void CloudSave_MergesMoreProgressRefusesANewerVersionAndPushesBack()
	{
		MakeGlobals();
		GameModel.instance.CompleteLevel("a", true);
		// Local a merges with cloud a, b and c: c becomes done, one merge is counted, d is now
		// furthest and the cloud slot gets c back.
		PutCloudSave(Progress(1, "a", "b", "c"));
		SocialUtil.Login();
		Assert.True(GameModel.instance.HasCompletedLevel("c"));
		Assert.Equal(1, CloudSaveUtil.numMerges);
		Assert.Equal("d", GameModel.instance.FarthestUnlockedLevel());
		Assert.True(((Dictionary<string, object>)CloudSave()["completedLevels"]).ContainsKey("c"));
		// Init does not merge again; after a restart c is still done locally.
		GPSavedGameUtil.Init();
		Assert.Equal(1, CloudSaveUtil.numMerges);
		Restart();
		Assert.True(GameModel.instance.HasCompletedLevel("c"));

		Restart();
		// A version 2 cloud save is refused: d stays undone, the merge count (0 after Fresh) stays
		// 0 and an outdated-merge exception is reported.
		PutCloudSave(Progress(2, "d"));
		SocialUtil.Login();
		Assert.False(GameModel.instance.HasCompletedLevel("d"));
		Assert.Equal(0, CloudSaveUtil.numMerges);
		Assert.Contains("exception MergeErrorOutdated False", Analytics.gua.hits);
		// The iCloud store gives null and leaves no object behind.
		iCloudUtility.Init();
		Assert.Null(iCloudUtility.GetString());
		Assert.Null(UnityEngine.Object.FindObjectOfType<iCloudUtility>());
	}

	[Fact]
	public void Mute_IsKeptAcrossARestartAndSceneFadesLeaveMutedMusicAlone()
	{
		MakeGlobals();
		GameModel.instance.MuteMusic = true;
		GameModel.instance.ForceSave();
		Restart();
		EngineHost.RegisterScene(Scenes.TITLE, () => BuildTitle().gameObject.AddComponent<SceneAudio>().settings = ScriptableObject.CreateInstance<AudioFaderSettings>());
		SceneManager.LoadScene(Scenes.TITLE);
		EngineHost.RunSeconds(1.5f);
		// The saved mute holds after a relaunch: music 0 and SFX 1, and a scene fade out and back
		// in returns SFX to 1 but leaves music at 0.
		Assert.Equal(0f, TatGroupFader.Instance.MusicVolume, 3);
		Assert.Equal(1f, TatGroupFader.Instance.SFXVolume, 3);
		SceneAudio.instance.FadeOut(true);
		EngineHost.RunSeconds(1.2f);
		SceneAudio.instance.FadeIn();
		EngineHost.RunSeconds(1.2f);
		Assert.Equal(0f, TatGroupFader.Instance.MusicVolume, 3);
		Assert.Equal(1f, TatGroupFader.Instance.SFXVolume, 3);
	}
}
