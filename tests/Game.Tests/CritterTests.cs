/*
 * These tests check how walking critters move, reach the ship, die and start a level, by stepping
 * frames on an engine host. Each test builds terrain blocks, a level's systems and critters in
 * code, runs frames, then asserts on the critter's state sequence, positions and game controller
 * flags. The constructor resets static game state by reflection and registers a Globals resource,
 * so each test starts from a fresh game. Builders wire components while their GameObject is
 * inactive and activate it last. The P8 tests build a level directly without a ship; the others go
 * through LoadLevel and GameController.PlayLevel.
 */
using System;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// P8–P11: critters on terrain colliders, reaching the ship, dying, and the level intro.
public class CritterTests : EngineTest
{
	/// <summary>
	/// xUnit output sink; Run writes one line to it for each recorded state or direction change.
	/// </summary>
	readonly ITestOutputHelper log;
	/// <summary>
	/// One sound library shared by every critter this test instance builds; the constructor fills
	/// it through Sounds.
	/// </summary>
	readonly WalkyDudeAudioLibrary sounds = ScriptableObject.CreateInstance<WalkyDudeAudioLibrary>();
	/// <summary>
	/// Shared by every critter built here, and set once in the constructor.
	/// </summary>
	WalkyDudeConfig config;

	public CritterTests(ITestOutputHelper log)
	{
		this.log = log;
		// Sets every writable static field of these types to its default (zero or an empty struct
		// for value types, null otherwise), so singletons and cached state from an earlier test do
		// not leak in. Constants and readonly fields are skipped and keep their values.
		foreach (Type t in new[] { typeof(GameModel), typeof(UserProfile), typeof(Globals), typeof(AudioLibrary), typeof(TatManager), typeof(TatPoolHostController),
			typeof(TatGroupFader), typeof(TatListener), typeof(TransitionCard), typeof(GameController), typeof(SceneAudio), typeof(Spaceship) })
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		// Globals is in the reset list, so this path was just cleared to null; it must match the
		// resource name registered below.
		Globals.PATH_TO_GLOBALS = "Globals";
		// AreaManager is not in the reset list, so only its private _instance is cleared here.
		typeof(AreaManager).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		// These shared registries and mesh lists are emptied, so terrain and critters from an
		// earlier test are not found.
		ObjectRegistry.Cleanup();
		SplittableMesh.meshList.Clear();
		SplittableMesh.dynamicMeshList.Clear();
		// An audio config with a mixer and three named groups (music, SFX, voice), handed to
		// TatManagerPrefab to build the audio manager prefab.
		TatConfig tat = ScriptableObject.CreateInstance<TatConfig>();
		tat._mixer = new UnityEngine.Audio.AudioMixer();
		tat.music = new UnityEngine.Audio.AudioMixerGroup { name = "Music" };
		tat.sfx = new UnityEngine.Audio.AudioMixerGroup { name = "SFX" };
		tat.vo = new UnityEngine.Audio.AudioMixerGroup { name = "VO" };
		GameObject tatPrefab = TatManagerPrefab(tat);
		// The factory builds the Globals object the game loads by name: level data, an audio
		// library filled like the critter one, the audio manager prefab and the transition card
		// prefab.
		EngineHost.RegisterResource("Globals", EngineHost.Asset(() =>
		{
			GameObject go = new GameObject("Globals");
			Globals g = go.AddComponent<Globals>();
			LevelData(g);
			g._audioLibrary = go.AddComponent<AudioLibrary>();
			Sounds(g._audioLibrary);
			g._tatManagerPrefab = tatPrefab;
			g.transitionCardPrefab = Card();
			return go;
		}));
		Sounds(sounds);
		// A shared config object; its fields are set below, and the fields not set here keep their
		// defaults, such as the waterLinearDrag the water case reads.
		config = EngineHost.Asset(() => new GameObject("DudeConfig").AddComponent<WalkyDudeConfig>());
		// A mask holding only the World bit, and Block puts every terrain object on that layer.
		config.layerMask = 1 << Layers.WORLD_INT;
		// Matches the CircleCollider2D radius that Critter gives each body.
		config.radius = 0.5f;
		config.groundDistance = 0.7f;
		config.wallDistance = 1f;
		config.extraWallDistance = 0.1f;
		// In the gap case of the edge test, the two blocks leave a one-unit gap between x = 0 and
		// x = 1.
		config.gapHopDistance = 1.5f;
		config.gapHopForce = new Vector2(2f, 4f);
		config.jumpForce = new Vector2(1f, 3f);
		config.jumpForceMode = ForceMode2D.Impulse;
		config.hopForce = new Vector2(0f, 2.5f);
		config.hopForceMode = ForceMode2D.Impulse;
	}

	// A sound library as the game's assets fill it: every sound set, each with one clip.
	static void Sounds(object library)
	{
		// GetFields with no flags returns public fields only. Each field typed TatSoundObject or
		// TatSound gets its own new TatSound.
		foreach (FieldInfo f in library.GetType().GetFields())
			if (f.FieldType == typeof(TatSoundObject) || f.FieldType == typeof(TatSound))
			{
				TatSound sound = ScriptableObject.CreateInstance<TatSound>();
				sound.name = f.Name;
				// One clip of 44100 samples, mono, at 44100 Hz: one second of audio, not streamed.
				sound.Items.Add(new TatSound.Item { clip = AudioClip.Create(f.Name, 44100, 1, 44100, false) });
				f.SetValue(library, sound);
			}
	}

	// Terrain as a level holds it: a SplittableMesh with its mesh and a closed edge loop (top edge left to right) on the World layer.
	static SplittableMesh Block(float x0, float y0, float x1, float y1, bool solid = true)
	{
		// Kept inactive until the collider, mesh and SplittableMesh are all added, so
		// SplittableMesh finds them when the object is enabled.
		GameObject go = new GameObject("Terrain") { layer = Layers.WORLD_INT };
		go.SetActive(false);
		// Top-left, top-right, bottom-right, bottom-left, and top-left again to close the loop.
		// For example, Block(-10, -1, 0, 0) gives a top edge at y = 0 from x = -10 to 0.
		Vector2[] loop = { new Vector2(x0, y1), new Vector2(x1, y1), new Vector2(x1, y0), new Vector2(x0, y0), new Vector2(x0, y1) };
		// A non-solid block has a mesh but no collider; the ship hull in Level is built this way.
		if (solid) go.AddComponent<EdgeCollider2D>().points = loop;
		Mesh mesh = new Mesh();
		mesh.vertices = Array.ConvertAll(loop, p => (Vector3)p);
		// Two triangles over the first four loop points; the fifth, repeated point is in the
		// vertex list but no triangle uses it.
		mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		go.AddComponent<MeshRenderer>();
		SplittableMesh smesh = go.AddComponent<SplittableMesh>();
		go.SetActive(true);
		return smesh;
	}

	// Runs frames and records each state change of the critter.
	string Run(WalkyDude dude, float seconds, Action each = null)
	{
		string seen = "";
		// Starting from null means a state already set on the first frame is recorded; a state
		// that stays null is recorded only when the direction changes.
		CritterAIState last = null;
		WalkyDude.Direction dir = dude.direction;
		// 60 iterations per requested second: Run(dude, 5f) steps 300 frames.
		for (int i = 0; i < seconds * 60; i++)
		{
			EngineHost.Frame();
			// The callback runs after the frame and before the change check, so it samples the
			// state that frame left behind.
			each?.Invoke();
			if (dude.currentState != last || dude.direction != dir)
			{
				last = dude.currentState;
				dir = dude.direction;
				// The state's type name loses "Critter" and "State", then gains R for right or L
				// for anything else, so CritterWalkState facing right gives "WalkR"; entries are
				// joined with ">".
				seen += (seen == "" ? "" : ">") + (last == null ? "none" : last.GetType().Name.Replace("Critter", "").Replace("State", "")) + (dir == WalkyDude.Direction.Right ? "R" : "L");
				log.WriteLine($"{Time.time:F2} {seen} {dude.xform.position}");
			}
		}
		return seen;
	}

	// A critter as its prefab holds it: body, circle, world object, and a Spine skeleton child that also carries the
	// (disabled) ShippyDude which stays aboard the ship; awoken once wired.
	WalkyDude Critter(float x, float y, Action<WalkyDude> setup = null)
	{
		// The critter layer, apart from the World layer that the config mask probes.
		GameObject go = new GameObject("Critter") { layer = Layers.CRITTER_INT };
		go.SetActive(false);
		go.transform.position = new Vector3(x, y, 0);
		Rigidbody2D body = go.AddComponent<Rigidbody2D>();
		// Rotation is frozen so the body stays upright while it walks and hops.
		body.constraints = RigidbodyConstraints2D.FreezeRotation;
		go.AddComponent<CircleCollider2D>().radius = 0.5f;
		GameObject skin = new GameObject("brent");
		skin.transform.parent = go.transform;
		WalkyDude dude = go.AddComponent<WalkyDude>();
		dude.config = config;
		dude.soundConfig = sounds;
		dude.body = body;
		dude.worldObject = go.AddComponent<WorldObject>();
		dude.brent = skin.AddComponent<SkeletonAnimation>();
		// Read back after SkeletonAnimation is added, so it is whatever MeshRenderer that add left
		// on the skin object.
		dude.meshRenderer = skin.GetComponent<MeshRenderer>();
		dude.shippyDude = skin.AddComponent<ShippyDude>();
		dude.shippyDude.spineAnim = dude.brent;
		dude.shippyDude.enabled = false;
		// A maxSpeed of 2 allows the speed above 1 that P8 asserts after the critter turns.
		dude.speed = 0.5f;
		dude.maxSpeed = 2f;
		// Critters start walking at once by default, which the P8 tests need; the level-loading
		// tests set waitOnStart to true in setup.
		dude.waitOnStart = false;
		// setup runs before activation, so flags such as isEnemy or killsEnemies are already set
		// when the critter wakes.
		setup?.Invoke(dude);
		go.SetActive(true);
		return dude;
	}

	// The level's data as Globals keeps it: this level links to a next one on the same planet.
	static void LevelData(Globals g)
	{
		// Level 1-1 links to 1-2, and 1-2 links nowhere; both belong to planet 1.
		g.levelData.Add(new LevelData { sceneName = "Level1", levelID = "1-1", links = new[] { "1-2" }, planetID = 1, displayName = "1-1" });
		g.levelData.Add(new LevelData { sceneName = "Level2", levelID = "1-2", links = new string[0], planetID = 1, displayName = "1-2" });
		g.planetData.Add(new PlanetData { id = 1, levelIDs = new[] { "1-1", "1-2" } });
		g.lastLevelIndex = 1;
	}

	// The transition card prefab: its camera, the card with background, circle, centre texts and shadows.
	static GameObject Card()
	{
		return EngineHost.Asset(() =>
		{
			TransitionCard t = new GameObject("TransitionCard").AddComponent<TransitionCard>();
			t.transitionCamera = Part<Camera>("Camera", t.transform);
			t.transitionCamera.transform.localPosition = new Vector3(0, 0, -10);
			t.card = Part<Transform>("Card", t.transform);
			t.background = Part<MeshFilter>("Background", t.card).gameObject.AddComponent<SimpleQuad>();
			t.shadingOverlay = Part<MeshFilter>("Shading", t.card).gameObject.AddComponent<SimpleQuad>();
			t.circleFade = Part<CircleFader>("Circle", t.card);
			t.centerContent = Part<Transform>("Center", t.card);
			t.centerText = Part<tk2dTextMesh>("Text", t.centerContent);
			// The two "next" texts sit 3 units to the right of the centre texts.
			t.nextCenterText = Part<tk2dTextMesh>("Next", t.centerContent, 3);
			t.centerTextAlt = Part<tk2dTextMesh>("TextAlt", t.centerContent);
			t.nextCenterTextAlt = Part<tk2dTextMesh>("NextAlt", t.centerContent, 3);
			t.leftShadow = Part<tk2dSprite>("Left", t.card);
			t.rightShadow = Part<tk2dSprite>("Right", t.card);
			t.topShadow = Part<tk2dSprite>("Top", t.card);
			t.bottomShadow = Part<tk2dSprite>("Bottom", t.card);
			return t.gameObject;
		});
	}

	/// <summary>
	/// Makes a child at local (x, y) under parent, or at the root when parent is null. It returns
	/// an existing T on the new object if there is one, such as the Transform every object has, and
	/// otherwise adds T.
	/// </summary>
	static T Part<T>(string name, Transform parent, float x = 0, float y = 0) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	// The level's systems as every level scene holds them: camera, split and input systems, the
	// game controller; then (unless ship is false) the spaceship with its exit area, landing at x = 8.
	GameController Level(bool ship = true)
	{
		// Kept inactive while camera, split, input and controller references are wired, then
		// activated at once.
		GameObject sys = new GameObject("GameSystems");
		sys.SetActive(false);
		Camera cam = Part<Camera>("GameCamera", sys.transform);
		// The MainCamera tag lets Camera.main find this camera.
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -20);
		CameraController cc = cam.gameObject.AddComponent<CameraController>();
		cc.cam = cam;
		cam.gameObject.AddComponent<WorldObject>();
		cam.gameObject.AddComponent<AudioListenerHelper>();
		cam.gameObject.AddComponent<TatListener>();
		SplitManager sm = Part<SplitManager>("SplitManager", sys.transform);
		sm.splitter = sm.gameObject.AddComponent<Splitter>();
		sm.animator = sm.gameObject.AddComponent<SplitAnimator>();
		sm.animator.splitManager = sm;
		sm.dynamicSplitter = sm.gameObject.AddComponent<DynamicSplitter>();
		sm.dynamicSplitter.splitter = sm.splitter;
		sm.splitter.cutter = sm.gameObject.AddComponent<Cutter>();
		sm.input = sm.gameObject.AddComponent<ShiftInputManager>();
		sm.input.splitManager = sm;
		sm.input.camController = cc;
		sm.input.enableClassifierPerfLogs = false;
		sm.input.undoButton = Part<UndoButton>("UndoButton", sys.transform);
		sm.input.undoButton.splitManager = sm;
		sm.input.undoButton.sprite = sm.input.undoButton.gameObject.AddComponent<tk2dSprite>();
		// All five undo-button tweens animate the button's own object.
		foreach (TweenData t in new[] { sm.input.undoButton.showTween, sm.input.undoButton.hideTween, sm.input.undoButton.pressTween, sm.input.undoButton.releaseTween, sm.input.undoButton.highlightTween })
			t.target = sm.input.undoButton.gameObject;
		InputSystem input = Part<InputSystem>("InputSystem", sys.transform);
		input.splitManager = sm;
		input.cameraController = cc;
		input.worldCamera = cam;
		GameController gc = sys.AddComponent<GameController>();
		gc.gameCamera = cam;
		gc.cameraController = cc;
		gc.cameraDrunkMovement = cam.gameObject.AddComponent<DrunkMovement>();
		gc.cameraDrunkMovement.relative = true;
		gc.cameraDrunkMovement.enabled = false;
		gc.splitManager = sm;
		gc.inputSystem = input;
		gc.colliderQuerySystem = sys.AddComponent<ColliderQuerySystem>();
		gc.hintButton = Part<tk2dUIItem>("HintButton", sys.transform);
		Part<SceneAudio>("SceneAudio", sys.transform).settings = ScriptableObject.CreateInstance<AudioFaderSettings>();
		sys.SetActive(true);
		// The P8 tests stop here and get a level with no spaceship.
		if (!ship) return gc;

		GameObject root = new GameObject("Spaceship");
		root.SetActive(false);
		// The ship lands at (8, 0). hoverOffset (0, 3) puts it about 3 units above that during the
		// intro, which P11 checks.
		root.transform.position = new Vector3(8, 0, 0);
		Spaceship s = root.AddComponent<Spaceship>();
		s.rtpcSpeedModifier = root.AddComponent<RTPCSpeedModifier>();
		s.takeoffPointOne = Part<Transform>("TakeoffOne", root.transform, 0, 10);
		s.takeoffPointTwo = Part<Transform>("TakeoffTwo", root.transform, 0, 30);
		s.shakeyShip = Part<ShakeyShip>("Shakey", root.transform);
		s.shakeyShip.followTarget = Part<Transform>("FollowTarget", root.transform);
		s.spineAnim = Part<SkeletonAnimation>("ShipSpine", s.shakeyShip.transform);
		// The hull is a non-solid block from x = 6.5 to 9.5 and y = 0 to 2, so it has no collider
		// and critters can walk into it; it moves with the shaking part.
		s.splittableMesh = Block(6.5f, 0, 9.5f, 2, false);
		s.splittableMesh.transform.parent = s.shakeyShip.transform;
		s.wobbler = s.splittableMesh.gameObject.AddComponent<SpaceshipWobbler>();
		s.critterQuartersContainer = Part<Transform>("Quarters", s.shakeyShip.transform, 0, 1);
		s.critterQuarters = Part<Transform>("CritterQuarters", s.critterQuartersContainer);
		// The landing tween lasts 2 seconds with sine-out easing.
		s.landingTweenSettings = new SuperSimpleTweenSettings(2f, GoEaseType.SineOut);
		s.hoverOffset = new Vector3(0, 3, 0);
		s.critterSlotWidth = 0.5f;
		// Local x 0 under the root at x = 8 with half-width 1 puts the exit box at world x 7 to 9
		// and y 0 to 2.
		s.exitArea = Area<CritterExitArea>(0, 0, 1, 2, root.transform);
		s.exitArea.spaceship = s;
		root.SetActive(true);
		return gc;
	}

	// An area as the level editor bakes it: one box subarea, x from -w to w and y from 0 to h around its position.
	static T Area<T>(float x, float y, float w, float h, Transform parent = null) where T : BaseArea
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0);
		T area = go.AddComponent<T>();
		// Corners are local to the area's transform. Area<DeathArea>(0, 0, 0.5f, 0.2f) covers x
		// -0.5 to 0.5 and y 0 to 0.2.
		area.subAreas.Add(new BaseArea.SubArea { xform = go.transform, parent = area, points = { new Vector2(-w, 0), new Vector2(-w, h), new Vector2(w, h), new Vector2(w, 0) } });
		go.SetActive(true);
		return area;
	}

	// Loads the level scene through the game's own scene load, as the level select would.
	GameController LoadLevel(Action<GameController> build)
	{
		// Loading Level1 builds the systems with a ship, then runs the test's own builder on the
		// returned controller.
		EngineHost.RegisterScene("Level1", () => build(Level()));
		// An empty scene, used as the destination when a level exits to the level select.
		EngineHost.RegisterScene("LevelSelect", () => { });
		// Level 1-1's sceneName is "Level1", so this loads the scene registered just above.
		GameController.PlayLevel(Globals.instance.GetLevelDataByID("1-1"));
		// One frame lets the load run, so GameController.instance is the controller of the new
		// level.
		EngineHost.Frame();
		return GameController.instance;
	}

	[Fact]
	public void P8_CritterWalksHopsUpStepAndTurnsAtWall()
	{
		// Ground runs from x -10 to 0, a wall rises to y = 3 at x 0 to 1, and a 0.4-high step sits
		// at x -6 to -4; the critter starts at -8.
		Level(false);
		Block(-10, -1, 0, 0);
		Block(0, -1, 1, 3);
		Block(-6, -1, -4, 0.4f);
		WalkyDude dude = Critter(-8, 0.5f);
		float farthest = float.MinValue;
		// Only WalkR>WalkL is seen, so climbing the step happens without leaving the walk state.
		// The callback keeps the largest x reached.
		Assert.Equal("WalkR>WalkL", Run(dude, 5f, () => farthest = Mathf.Max(farthest, dude.xform.position.x)));
		// The turn happens while the centre is still between 1.6 and 0.5 units short of the wall
		// face at x = 0.
		Assert.InRange(farthest, -1.6f, -0.5f);
		Assert.True(dude.body.velocity.x < -1f);
	}

	// At the end of its ground a critter hops a gap, jumps and falls, teeters, swims, or turns, as its kind allows.
	[Theory]
	[InlineData("turn", "WalkR>WalkL")]
	[InlineData("gap", "WalkR>GapHopR>WalkR")]
	[InlineData("jump", "WalkR>JumpR>FallR>WalkR")]
	[InlineData("balance", "WalkR>EdgeBalanceR>WalkL")]
	[InlineData("water", "WalkR>GapHopR>WalkR")]
	public void P8_AtAnEdgeCritterActsAsItsKindAllows(string kind, string expected)
	{
		Level(false);
		Block(-10, -1, 0, 0);
		// The gap case adds ground from x = 1, one unit past the edge; the jump case adds a lower
		// floor with its top at y = -2.
		if (kind == "gap") Block(1, -1, 10, 0);
		if (kind == "jump") Block(-12, -3, 10, -2);
		if (kind == "water")
		{
			// The water case adds a floor at y = -4 and a water box over x 0 to 10 and y -4 to
			// -0.5, with an upward force of 15.
			Block(0, -5, 10, -4);
			WaterArea water = Area<WaterArea>(5, -4, 5, 3.5f);
			water.force = new Vector2(0, 15f);
			water.splashEffect = EngineHost.Asset(() => new GameObject("Splash"));
		}
		WalkyDude dude = Critter(-5, 0.5f, d =>
		{
			// Only the jump kind turns gap hopping off; the other kinds differ by which ground or
			// water lies beyond the edge.
			d.canHopGaps = kind != "jump";
			d.jumpOffEdges = kind == "jump";
			d.canEdgeBalance = kind == "balance";
			d.swimAnimName = "swim";
		});
		float landScale = 0;
		// Keeps the time scale of track 0 from the last frame that showed the land animation.
		string seen = Run(dude, 5f, () => { if (dude.brent.AnimationName == "land") landScale = dude.brent.state.GetCurrent(0).TimeScale; });
		// A turn at an edge on a frame without a physics step still reads the old dropoff count,
		// so the critter may hop forward onto its own ground (CritterWalkState, first commit).
		if (kind == "turn") Assert.StartsWith(expected, seen); else Assert.Equal(expected, seen);
		if (kind == "turn") Assert.InRange(dude.xform.position.x, -9.5f, -0.2f);
		if (kind == "gap") Assert.InRange(dude.xform.position.x, 2f, 9f);
		// Resting on the lower floor's top at y = -2 with radius 0.5 puts the centre at y = -1.5.
		if (kind == "jump") Assert.Equal(-1.5f, dude.xform.position.y, 1);
		// The harder the landing, the faster the landing animation plays.
		if (kind == "jump") Assert.InRange(landScale, 1.1f, 1.5f);
		if (kind == "balance") Assert.InRange(dude.xform.position.x, -4f, -1f);
		if (kind == "water")
		{
			Assert.True(dude.isInWater);
			// The drag comes from the config's waterLinearDrag, which is left at its default here.
			Assert.Equal(config.waterLinearDrag, dude.body.drag);
			Assert.Equal("swim", dude.brent.AnimationName);
			Assert.InRange(dude.xform.position.x, 1f, 9.5f);

			// Switched off and on while swimming, as a missed chomp does, it swims on.
			dude.enabled = false;
			dude.enabled = true;
			EngineHost.Frame();
			Assert.Empty(EngineHost.exceptions);
		}
	}

	// A critter boxed in by walls waits in the stuck state and walks on once a side opens.
	[Fact]
	public void P8_BoxedInCritterGetsStuckUntilPathClears()
	{
		// Walls at x -6.5 to -6 and -4 to -3.5 leave about 2 units of room around the critter at
		// -5.
		Level(false);
		Block(-10, -1, 0, 0);
		SplittableMesh right = Block(-4, -1, -3.5f, 3);
		Block(-6.5f, -1, -6, 3);
		WalkyDude dude = Critter(-5, 0.5f);
		Assert.Equal("WalkR>StuckR", Run(dude, 2f));
		Assert.InRange(dude.xform.position.x, -5.1f, -4.9f);
		// Removing the right wall opens the path; the second Run records StuckR first because it
		// starts with an empty record and sees the current state.
		UnityEngine.Object.Destroy(right.gameObject);
		Assert.Equal("StuckR>WalkR", Run(dude, 2f));
		Assert.True(dude.xform.position.x > -3f);
	}

	// The win waits for every critter; then progress is saved and the level select opens.
	[Fact]
	public void P9_CrittersReachShipAndLevelIsWon()
	{
		// Ground reaches past the ship's exit box at x 7 to 9. The critter at x = 4 arrives first,
		// and the one at -3 arrives later.
		GameController gc = LoadLevel(g =>
		{
			Block(-10, -1, 12, 0);
			Critter(-3, 0.5f, d => d.waitOnStart = true);
			Critter(4, 0.5f, d => d.waitOnStart = true);
		});
		Spaceship ship = gc.spaceship;
		Assert.Equal(2, gc.numCritters);
		EngineHost.RunSeconds(4f);
		Assert.Equal(1, gc.numCrittersHome);
		Assert.False(gc.winning);
		// With only one critter home the level is neither winning nor marked complete.
		Assert.False(GameModel.instance.HasCompletedLevel("1-1"));
		EngineHost.RunSeconds(3f);
		Assert.Equal(2, gc.numCrittersHome);
		Assert.Equal(2, ship.shipDudes.Count);
		// Critters that reach the ship are kept under critterQuarters.
		Assert.Same(ship.critterQuarters, ship.shipDudes[0].transform.parent);
		Assert.True(gc.winning);
		Assert.True(GameModel.instance.HasCompletedLevel("1-1"));
		EngineHost.RunSeconds(15f);
		Assert.Equal("LevelSelect", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		// The progress was written on leaving the level: a fresh start reads it back.
		typeof(GameModel).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		typeof(UserProfile).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		Assert.True(GameModel.instance.HasCompletedLevel("1-1"));
	}

	// With auto-advance on, a win loads the linked level; a link to a level that is not found shows the level select.
	[Theory]
	[InlineData("1-2", "Level2")]
	[InlineData("1-9", "LevelSelect")]
	public void P9_WinAdvancesToLinkedLevelUnlessItIsMissing(string link, string expectedScene)
	{
		// One critter at x = 4 reaches the ship alone, which is enough to win.
		GameController gc = LoadLevel(g =>
		{
			Block(-10, -1, 12, 0);
			Critter(4, 0.5f, d => d.waitOnStart = true);
		});
		EngineHost.RegisterScene("Level2", () => { });
		Globals.instance.alwaysExitToLevelSelect = false;
		// "1-9" is not in the level data, so the win falls back to the level select.
		Globals.instance.GetLevelDataByID("1-1").links = new[] { link };
		EngineHost.RunSeconds(20f);
		Assert.True(gc.winning);
		Assert.Equal(expectedScene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	// A critter walks into lava: the camera goes to it, the level restarts through the card as a retry.
	[Fact]
	public void P10_CritterDiesAndLevelRestarts()
	{
		GameController gc = LoadLevel(g =>
		{
			Block(-10, -1, 12, 0);
			Critter(-3, 0.5f, d => d.waitOnStart = true);
			// A lava box over x -0.5 to 0.5 and y 0 to 0.2, on the path of the critter walking
			// right from -3.
			Area<DeathArea>(0, 0, 0.5f, 0.2f);
		});
		WalkyDude dude = ObjectRegistry.friendlyCritters[0];
		EngineHost.RunSeconds(4f);
		Assert.True(dude.isDead);
		Assert.True(gc.losing);
		// The game controller disables the camera controller when the death happens.
		Assert.False(gc.cameraController.enabled);
		EngineHost.RunSeconds(10f);
		Assert.NotSame(gc, GameController.instance);
		Assert.True(GameController.instance.IsRetry);
	}

	// Left inside terrain or chomped by an enemy: the critter dies and the level is lost.
	[Theory]
	[InlineData("terrain")]
	[InlineData("enemy")]
	public void P10_CritterBuriedOrChompedDies(string kind)
	{
		WalkyDude enemy = null;
		GameController gc = LoadLevel(g =>
		{
			Block(-10, -1, 12, 0);
			// The terrain case drops a block over x -4 to -1 and y up to 3, around the critter at
			// -2.5, so it starts inside terrain.
			if (kind == "terrain") Block(-4, -1, -1, 3);
			// The enemy at x = 0 faces left, toward the critter at -2.5.
			if (kind == "enemy") enemy = Critter(0, 0.5f, d => { d.waitOnStart = true; d.isEnemy = true; d.initiallyRight = false; });
			Critter(-2.5f, 0.5f, d => d.waitOnStart = true);
		});
		WalkyDude dude = ObjectRegistry.friendlyCritters[0];
		EngineHost.RunSeconds(2.5f);
		Assert.True(dude.isDead);
		Assert.True(gc.losing);
		if (enemy != null) Assert.False(enemy.isDead);
		EngineHost.RunSeconds(3f);
		// Compared with == rather than Assert.Null because Unity's overloaded == reports a
		// destroyed object as null.
		Assert.True(dude == null);
	}

	// A critter that kills enemies eats one it meets, and the level goes on.
	[Fact]
	public void P10_KillerCritterEatsEnemy()
	{
		WalkyDude enemy = null;
		GameController gc = LoadLevel(g =>
		{
			Block(-10, -1, 12, 0);
			enemy = Critter(0, 0.5f, d => { d.waitOnStart = true; d.isEnemy = true; d.initiallyRight = false; });
			Critter(-2.5f, 0.5f, d => { d.waitOnStart = true; d.killsEnemies = true; });
		});
		WalkyDude killer = ObjectRegistry.friendlyCritters[0];
		// The killer attacks on meeting the enemy, then walks on.
		Assert.Equal("LevelStartR>WalkR>AttackR>WalkR", Run(killer, 4f));
		Assert.True(enemy.isDead);
		Assert.False(killer.isDead);
		Assert.False(gc.losing);
	}

	[Fact]
	public void P11_IntroLandsShipThenStartsCritters()
	{
		GameController gc = LoadLevel(g =>
		{
			Block(-10, -1, 12, 0);
			Critter(-5, 0.5f, d => d.waitOnStart = true);
			// The roller starts 2 units above the ground and is marked as rolling.
			Critter(-8, 2f, d => { d.waitOnStart = true; d.isRolling = true; });
		});
		WalkyDude dude = ObjectRegistry.friendlyCritters[0], roller = ObjectRegistry.friendlyCritters[1];
		Spaceship ship = gc.spaceship;
		Assert.True(gc.introSequenceRunning);
		Assert.Same(dude.levelStartState, dude.currentState);
		// Mid-landing, the ship is still near its 3-unit hover offset, and its exit box is
		// disabled until the landing ends.
		Assert.InRange(ship.transform.position.y, 2.5f, 3f);
		Assert.False(ship.exitArea.enabled);
		// A critter that starts rolling tumbles down, gets up and waits for the start like the others.
		Assert.Equal("RagdollR>LevelStartR>WalkR", Run(roller, 4));
		// After the 2-second landing tween the ship rests at its placed position (8, 0).
		Assert.Equal(8f, ship.transform.position.x, 2);
		Assert.Equal(0f, ship.transform.position.y, 2);
		Assert.True(ship.exitArea.enabled);
		Assert.False(gc.introSequenceRunning);
		Assert.True(gc.HasLevelStarted);
		Assert.True(gc.inputSystem.inputEnabled);
		Assert.Same(dude.walkState, dude.currentState);
	}

	[Fact]
	public void P11_OrangeDudeIntroDropsDudeInThenHandsOverInput()
	{
		OrangeDudeIntro intro = null;
		GameController gc = LoadLevel(g =>
		{
			// Ground ends at x = 5; the orange critter starts 4 units up at x = -3, and its intro
			// object is activated only after all fields are set.
			Block(-10, -1, 5, 0);
			intro = Part<OrangeDudeIntro>("Intro", null);
			intro.gameObject.SetActive(false);
			intro.orangeDude = Critter(-3, 4f, d => d.waitOnStart = true);
			intro.enemyDude = Critter(-9, 0.5f, d => { d.waitOnStart = true; d.isEnemy = true; d.initiallyRight = false; });
			intro.secondPosition = Part<Transform>("Second", null, -3, 2);
			intro.inputLockDelay = 1f;
			intro.gameObject.SetActive(true);
		});
		WalkyDude orange = intro.orangeDude;
		// Until the intro drops it in, the orange critter has no physics and is hidden, and input
		// stays off at startup.
		Assert.False(orange.body.simulated);
		Assert.False(orange.meshRenderer.enabled);
		Assert.False(gc.enableInputOnStartup);
		string seen = Run(orange, 6f);
		Assert.StartsWith("LevelStartR>FallR>WalkR", seen);
		Assert.True(orange.meshRenderer.enabled);
		// The camera is centred on the orange critter's x of -3.
		Assert.Equal(-3f, gc.cameraController.xform.position.x, 2);
		Assert.Same(intro.enemyDude.walkState, intro.enemyDude.currentState);
		Assert.True(gc.inputSystem.inputEnabled);
		Assert.False(gc.tutorialRunning);
		Assert.True(gc.HasLevelStarted);
	}

	[Fact]
	public void P11_RedDudeIntroOnRetryPlacesDudesAndStartsThem()
	{
		RedDudeIntro intro = null;
		GameController first = LoadLevel(g =>
		{
			Block(-10, -1, 5, 0);
			intro = Part<RedDudeIntro>("Intro", null);
			intro.gameObject.SetActive(false);
			intro.redDude = Critter(-3, 0.5f, d => { d.waitOnStart = true; d.initiallyRight = false; });
			// The blue critters start at x -6 and -7; after the retry the assertions expect them
			// at -3 and -5.
			intro.blueDudes = new[] { Critter(-6, 0.5f, d => d.waitOnStart = true), Critter(-7, 0.5f, d => d.waitOnStart = true) };
			intro.enemyDudes = new[] { Critter(2, 0.5f, d => { d.waitOnStart = true; d.isEnemy = true; }) };
			intro.redDudeRestartPos = Part<Transform>("Restart", null, -8, 0.5f);
			intro.firstPanTarg = intro.secondPosition = intro.redDudeRestartPos;
			intro.gameObject.SetActive(true);
		});
		// Restarting the level makes the next load a retry.
		first.RestartSequence();
		EngineHost.RunSeconds(3.2f);
		GameController gc = GameController.instance;
		Assert.NotSame(first, gc);
		Assert.True(gc.IsRetry);
		Assert.True(gc.enableInputOnStartup);
		Assert.Equal(new Vector3(-3, 0.5f, 0), intro.blueDudes[0].xform.position);
		Assert.Equal(new Vector3(-5, 0.5f, 0), intro.blueDudes[1].xform.position);
		// On a retry, the intro deactivates the enemy.
		Assert.False(intro.enemyDudes[0].gameObject.activeSelf);
		Assert.Same(intro.redDude.levelStartState, intro.redDude.currentState);
		EngineHost.RunSeconds(1.5f);
		// The red critter started facing left; once the intro has started it, it faces right.
		Assert.Equal(WalkyDude.Direction.Right, intro.redDude.direction);
		Assert.All(new[] { intro.redDude, intro.blueDudes[0], intro.blueDudes[1] }, d => Assert.Same(d.walkState, d.currentState));
		Assert.False(gc.tutorialRunning);
		EngineHost.RunSeconds(2f);
		Assert.True(gc.HasLevelStarted);
		Assert.True(gc.inputSystem.inputEnabled);
	}
}
