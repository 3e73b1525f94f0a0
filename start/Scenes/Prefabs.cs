// The project's assets that the scripts load or instantiate: the Globals prefab (level table, audio
// library, audio manager, transition card) and the prefabs that the scenes' pools and critters use.
using UnityEngine;
using UnityEngine.Audio;

public static class Prefabs
{
	/// <summary>
	/// These level IDs tie the level table together: links, backlinks and the planet's levelIDs all
	/// use them.
	/// </summary>
	public const string FIRST = "simple_intro", SECOND = "simple_down";

	public static GameObject splitLine, splitMesh, physicsSplitMesh;
	public static WalkyDudeConfig critterConfig;
	public static WalkyDudeAudioLibrary critterSounds;

	/// <summary>
	/// Register must run before any scene Build, since Rig's pools and LevelScene's critter read
	/// the fields it sets.
	/// </summary>
	public static void Register()
	{
		splitLine = Make.Prefab(SplitLine);
		splitMesh = Make.Prefab(() => SplitMesh(false));
		physicsSplitMesh = Make.Prefab(() => SplitMesh(true));
		// Make.Prefab has already cleared its flag when the component is added, but the object was
		// made with the flag set, so it is neither deactivated nor queued for Wake.
		critterConfig = Make.Prefab(() => Make.Obj("CritterConfig")).Add<WalkyDudeConfig>(c =>
		{
			// The mask selects only the World layer that Make.Ground puts terrain on.
			c.layerMask = 1 << Layers.WORLD_INT;
			c.radius = 0.5f;
			// The ground probe reaches 0.2 past the 0.5 radius, and the wall probe 0.1 past it
			// plus 0.1 extra.
			c.groundDistance = 0.7f;
			c.wallDistance = 0.6f;
			c.extraWallDistance = 0.1f;
		});
		critterSounds = Make.Sounds(Make.Asset<WalkyDudeAudioLibrary>("BlueCritterSounds"));
		EngineHost.RegisterResource(Globals.PATH_TO_GLOBALS, Make.Prefab(GlobalsPrefab));
	}

	static LevelData Level(string scene, string id, int index, string name, string[] links, string[] backlinks)
	{
		// Each level counts one critter, which is blue.
		return new LevelData { sceneName = scene, levelID = id, index = index, displayName = name, links = links, backlinks = backlinks, numCritters = 1, numBlueCritters = 1 };
	}

	static GameObject GlobalsPrefab()
	{
		GameObject g = Make.Obj("Globals");
		g.Add<Globals>(gl =>
		{
			// 1-1 links forward to 1-2 and 1-2 back to 1-1. The empty arrays stand in for no
			// links, never null. Indices 0 and 1 set the marker positions on the level select.
			gl.levelData.Add(Level(Scenes.LEVELSIMPLEINTRO, FIRST, 0, "1-1", new[] { SECOND }, new string[0]));
			gl.levelData.Add(Level(Scenes.LEVELSIMPLEDOWN, SECOND, 1, "1-2", new string[0], new[] { FIRST }));
			gl.planetData.Add(new PlanetData { name = "Moon", realName = "Moon", levelIDs = new[] { FIRST, SECOND }, lineColor = Color.white });
			// This is the index of the last table entry.
			gl.lastLevelIndex = 1;
			// Two levels at one blue critter each gives 2.
			gl.numTotalCritters = gl.numBlueCritters = 2;
			// This object has no parent, but it is built inside GlobalsPrefab while the prefab
			// flag is set, so it is not queued for Wake. TatManager and TransitionCard below are
			// built the same way.
			gl._audioLibrary = Make.Sounds(Make.Obj("AudioLibrary").Add<AudioLibrary>());
			gl._tatManagerPrefab = TatManager();
			gl.transitionCardPrefab = TransitionCard();
		});
		return g;
	}

	// The audio manager as the game keeps it: TatManager with its config and mixer, the voice pool, the bus fader
	// and the music player with its music and ambience banks, kept across scenes with the manager.
	static GameObject TatManager()
	{
		// The voice object is the prefab that TatPoolHostController is given. Its AudioSource does
		// not play on awake.
		GameObject voice = Make.Obj("TatAudioChild");
		voice.Add<AudioSource>(a => a.playOnAwake = false);
		voice.Add<AudioLowPassFilter>();
		voice.Add<AudioHighPassFilter>();
		voice.Add<TatChildController>();
		AudioMixer mixer = new AudioMixer();
		// Each bus parameter starts at 0.
		foreach (string bus in new[] { "vo", "sfx", "music" })
			mixer.SetFloat(bus, 0f);
		GameObject g = Make.Obj("TatManager");
		g.Add<TatManager>(m => m.config = Make.Asset<TatConfig>("TatConfig", c =>
		{
			c._mixer = mixer;
			// The group names match the mixer's bus parameters.
			c.vo = new AudioMixerGroup { name = "vo" };
			c.sfx = new AudioMixerGroup { name = "sfx" };
			c.music = new AudioMixerGroup { name = "music" };
			c.MinVoiceCount = 8;
		}));
		g.Add<TatPoolHostController>(p => p.AudioChildPrefab = voice);
		g.Add<TatGroupFader>();
		g.Add<TatMusic>(m =>
		{
			// Both banks get a blank sound or clip in every public slot.
			m.musicBank = Make.Sounds(Make.Asset<MusicSoundBank>("Music"));
			m.ambienceBank = Make.Sounds(Make.Asset<MusicSoundBank>("Ambience"));
			m.loop = true;
		});
		return g;
	}

	static GameObject TransitionCard()
	{
		GameObject g = Make.Obj("TransitionCard");
		Transform card = Make.Obj("Card", g.transform).transform;
		Transform center = Make.Obj("Center", card).transform;
		g.Add<TransitionCard>(t =>
		{
			// The transition camera is orthographic and starts disabled.
			t.transitionCamera = Make.Obj("TransitionCamera", g.transform, 0f, 0f, -10f).Add<Camera>(c => { c.orthographic = true; c.enabled = false; });
			t.card = card;
			t.centerContent = center;
			t.background = Quad("Background", card);
			t.shadingOverlay = Quad("Shading", card);
			t.circleFade = Make.Obj("Circle", center).Add<CircleFader>(c => c.Radius = 3f);
			t.centerText = Make.Text("Text", center, "");
			t.centerTextAlt = Make.Text("TextAlt", center, "");
			// The next texts wait 20 units to the right of the current ones.
			t.nextCenterText = Make.Text("NextText", center, "", 20f);
			t.nextCenterTextAlt = Make.Text("NextTextAlt", center, "", 20f);
			t.leftShadow = Make.Sprite<tk2dSprite>("LeftShadow", card);
			t.rightShadow = Make.Sprite<tk2dSprite>("RightShadow", card);
			t.topShadow = Make.Sprite<tk2dSprite>("TopShadow", card);
			t.bottomShadow = Make.Sprite<tk2dSprite>("BottomShadow", card);
			t.slideInTween.duration = t.slideOutTween.duration = 1f;
			t.centerSwitchTween.duration = 0.5f;
		});
		return g;
	}

	static SimpleQuad Quad(string name, Transform parent)
	{
		GameObject g = Make.Obj(name, parent);
		// This gives a renderer with no mesh, since Render is passed null.
		Make.Render(g, null);
		return g.Add<SimpleQuad>(q => q.color = Color.black);
	}

	static TornEdgeGeometry2 Tear(string name, Transform parent)
	{
		GameObject g = Make.Obj(name, parent);
		Make.Render(g, null);
		// These are the same texture size and dimensions as the rig's preview line.
		return g.Add<TornEdgeGeometry2>(t => { t.texSize = Vector2.one; t.dimensions = new Vector2(0.2f, 60f); });
	}

	// The torn edge drawn along a split, with the handle that drags it.
	static GameObject SplitLine()
	{
		GameObject g = Make.Obj("SplitLine");
		GameObject h = Make.Obj("Handle", g.transform);
		Transform container = Make.Obj("Container", h.transform).transform;
		g.Add<SplitLineVisuals>(v =>
		{
			v.sprite = Make.Sprite<tk2dSprite>("Line", g.transform);
			v.tornEdgeGeometry = Tear("Tear", g.transform);
			v.tornEdgeShading = Tear("Shading", g.transform);
			v.rightHandle = h.Add<SplitLineHandle>(s =>
			{
				s.container = container;
				s.sprite = Make.Sprite<tk2dSprite>("HandleSprite", container);
				s.collider = s.sprite.gameObject.Add<BoxCollider>();
				s.uiItem = s.sprite.gameObject.Add<tk2dUIItem>();
				// offScale is zero, so the handle's off state is scaled to nothing.
				s.offScale = Vector3.zero;
			});
		});
		return g;
	}

	// A cut-off piece of terrain, as the cutter's pools hand them out; the physics pool's pieces carry an edge collider.
	static GameObject SplitMesh(bool physics)
	{
		GameObject g = Make.Obj(physics ? "PhysicsSplitMesh" : "SplitMesh");
		MeshRenderer r = Make.Render(g, null);
		// Only the physics pool's pieces get an edge collider. The other pool's pieces get null
		// here.
		EdgeCollider2D e = physics ? g.Add<EdgeCollider2D>() : null;
		SplittableMesh s = g.Add<SplittableMesh>();
		g.Add<SplitMesh>(m =>
		{
			m.meshFilter = g.GetComponent<MeshFilter>();
			m.meshRenderer = r;
			m.splittableMesh = s;
			m.xform = g.transform;
			m.edgeCollider = e;
			m.gameObject = g;
		});
		return g;
	}
}
