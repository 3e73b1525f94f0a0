/*
 * Builds whole levels in the engine host and plays them with synthetic touches, keys and UI
 * clicks, then checks splits, camera, audio, tutorials and pause. The constructor clears static
 * singletons and registries before each test, and the base class turns off test parallelism, so
 * each test sees only its own objects. Build makes every scene object inactive, wires its fields,
 * then activates the roots in one pass, so Awake and OnEnable run against complete references.
 * Play runs the start sequence on top of Build. Drag, Tap, Slide and Swipe turn gestures into
 * per-frame touch phases, and Tris, Area and Pieces read back the meshes a cut produced.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// P1–P7, P20–P22: playing a level — split, shift, undo, taps, speedup, camera, hint, tutorials, pause.
public class SplittingTests : EngineTest
{
	/// <summary>
	/// Holds the components Build wires, so tests can drive them and assert on them without
	/// searching the scene.
	/// </summary>
	class Level
	{
		public Camera cam;
		public CameraController camCtl;
		public GameController gc;
		public SplitManager sm;
		public InputSystem input;
		public ShiftInputManager shift;
		public UndoButton undo;
		public Globals globals;
		public SplittableMesh terrain;
	}

	/// <summary>
	/// An 8 by 8 square centred on the origin with area 64, which the cut and undo tests expect the
	/// pieces to add up to.
	/// </summary>
	static readonly Vector2[] Square = { new Vector2(-4, -4), new Vector2(4, -4), new Vector2(4, 4), new Vector2(-4, 4) };
	// A U: two posts joined at the bottom; a horizontal cut through the posts gives three pieces of outline.
	static readonly Vector2[] U = { new Vector2(-4, -4), new Vector2(4, -4), new Vector2(4, 4), new Vector2(2, 4), new Vector2(2, -2), new Vector2(-2, -2), new Vector2(-2, 4), new Vector2(-4, 4) };

	/// <summary>
	/// Runs after the base constructor has reset the engine host. It drops every cached instance
	/// and static list that an earlier test could have left behind, pointing at destroyed objects.
	/// </summary>
	public SplittingTests()
	{
		// These "_instance" fields are non-public statics, so reflection is the only way to null
		// them. If a type has no field by that name, GetField returns null and this line throws.
		foreach (var (t, f) in new[] { (typeof(TatManager), "_instance"), (typeof(Globals), "_instance"), (typeof(AudioLibrary), "_instance"), (typeof(GameModel), "_instance") })
			t.GetField(f, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		// Clearing setupComplete lets TatManager set itself up again from this test's prefab
		// instead of skipping setup.
		typeof(TatManager).GetField("setupComplete", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		TatPoolHostController._instance = null; TatPoolHostController.hasSetup = false;
		TatListener._instance = null; TatListener.Transform = null; TatRtpcDict.Subscribers.Clear(); SceneAudio.instance = null;
		GameController.instance = null; GameController.levelConfig = default;
		// Emptying these lists makes counts such as meshList.Count in the undo test count only the
		// meshes this test made.
		SplittableMesh.meshList.Clear(); SplittableMesh.dynamicMeshList.Clear(); ObjectRegistry.Cleanup();
		// AreaManager keeps its existing Instance, and only its area lists are emptied.
		AreaManager.Instance.areas.Clear(); AreaManager.Instance.waterAreas.Clear();
	}

	/// <summary>
	/// The object is created inactive so no component wakes before the caller has set its fields.
	/// Parenting is done while it is still inactive.
	/// </summary>
	static GameObject Off(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	/// <summary>
	/// A 0.1 second tween that scales the target to one, used for each of the undo button's tween
	/// fields.
	/// </summary>
	static TweenData Tween(GameObject target) { return new TweenData { target = target, type = TweenData.TweenType.scale, vectorTarget = Vector3.one, duration = 0.1f }; }

	// The pooled piece a cut makes: what the game's split-mesh prefab carries.
	static GameObject PiecePrefab(bool physics)
	{
		// The builder's object serves as the pool's prefab, and the cut pieces are taken from that
		// pool.
		return EngineHost.Asset(() =>
		{
			GameObject go = new GameObject(physics ? "PhysicsSplitMesh" : "SplitMesh");
			SplitMesh m = null;
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			// Only the physics variant gets an edge collider, and it starts disabled. On the plain
			// variant GetComponent finds none, so edgeCollider ends up null.
			if (physics) go.AddComponent<EdgeCollider2D>().enabled = false;
			SplittableMesh sm = go.AddComponent<SplittableMesh>();
			m = go.AddComponent<SplitMesh>();
			// SplitMesh gets hand-wired references to the components on its own object, as a saved
			// prefab would store them.
			m.meshFilter = go.GetComponent<MeshFilter>(); m.meshRenderer = go.GetComponent<MeshRenderer>();
			m.splittableMesh = sm; m.xform = go.transform; m.gameObject = go; m.edgeCollider = go.GetComponent<EdgeCollider2D>();
			return go;
		});
	}

	/// <summary>
	/// A torn-edge strip with a 1 by 1 texture size and 0.2 by 60 dimensions, used for the split
	/// line's tear and its shading.
	/// </summary>
	static TornEdgeGeometry2 Edge(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		TornEdgeGeometry2 e = go.AddComponent<TornEdgeGeometry2>();
		e.texSize = new Vector2(1, 1); e.dimensions = new Vector2(0.2f, 60f);
		return e;
	}

	/// <summary>
	/// A split line prefab: the sprite, tear and shading strips, and a right handle inside a
	/// Container child. The handle's UI item sends OnPressHandle and OnReleaseHandle to the
	/// handle's own object.
	/// </summary>
	static GameObject LinePrefab()
	{
		return EngineHost.Asset(() =>
		{
			GameObject go = new GameObject("SplitLine");
			SplitLineVisuals v = go.AddComponent<SplitLineVisuals>();
			v.sprite = go.AddComponent<tk2dSprite>();
			v.tornEdgeGeometry = Edge("Tear", go.transform);
			v.tornEdgeShading = Edge("Shading", go.transform);
			GameObject container = new GameObject("Container");
			container.transform.parent = go.transform;
			GameObject h = new GameObject("Handle");
			h.transform.parent = container.transform;
			SplitLineHandle handle = h.AddComponent<SplitLineHandle>();
			handle.sprite = h.AddComponent<tk2dSprite>();
			handle.collider = h.AddComponent<BoxCollider>();
			handle.uiItem = h.AddComponent<tk2dUIItem>();
			handle.shaker = h.AddComponent<Shaker>();
			handle.container = container.transform;
			handle.uiItem.sendMessageTarget = h;
			handle.uiItem.SendMessageOnDownMethodName = "OnPressHandle";
			handle.uiItem.SendMessageOnReleaseMethodName = "OnReleaseHandle";
			v.rightHandle = handle;
			return go;
		});
	}

	/// <summary>
	/// A touch marker with a sprite, left inactive until Build activates it with the other roots.
	/// </summary>
	static TouchVisuals Marker(string name)
	{
		GameObject go = Off(name);
		TouchVisuals tv = go.AddComponent<TouchVisuals>();
		tv.sprite = go.AddComponent<tk2dSprite>();
		return tv;
	}

	// A level as its scene file would hold it: every object made inactive, its fields wired, then woken together.
	static Level Build(Vector2[] shape, Action<Globals> tune = null)
	{
		Level L = new Level();
		// The audio manager prefab from the base class. Globals keeps it so the audio manager can
		// be spawned from Globals.
		GameObject tatPrefab = TatManagerPrefab();
		// tune runs after the defaults above, including splitTangentOffset 0, so a test's
		// overrides always take effect.
		GameObject globals = EngineHost.Asset(() =>
		{
			GameObject go = new GameObject("Globals");
			L.globals = go.AddComponent<Globals>();
			L.globals._audioLibrary = Sounds(go.AddComponent<AudioLibrary>());
			L.globals._tatManagerPrefab = tatPrefab;
			L.globals.splitTangentOffset = 0f;
			tune?.Invoke(L.globals);
			return go;
		});
		// Registered under "Globals" so a resource lookup by that name returns this object.
		EngineHost.RegisterResource("Globals", globals);

		// Top-level scene objects, activated together in list order at the end of Build.
		var roots = new List<GameObject>();
		GameObject camGo = Off("GameCamera"); roots.Add(camGo);
		// The MainCamera tag makes Camera.main resolve to this camera.
		camGo.tag = "MainCamera";
		// The camera sits 15 units back on −z and looks at the z = 0 plane that the shapes lie in.
		// Scr projects world points onto the screen through this camera.
		camGo.transform.position = new Vector3(0, 0, -15);
		L.cam = Add<Camera>(camGo, c => c.fieldOfView = 60f);
		// FoV can range from 60 to 90. The camera constraint test checks that zoom requests are
		// clamped to these limits.
		L.camCtl = Add<CameraController>(camGo, c => { c.cam = L.cam; c.minFoV = 60f; c.maxFoV = 90f; });
		L.camCtl.shaker = Add<Shaker>(camGo, s => s._transform = camGo.transform);

		// All the gameplay controllers share this one root, so deactivating it (as the level
		// select test does) silences all of them.
		GameObject root = Off("GameController"); roots.Add(root);
		L.gc = root.AddComponent<GameController>();
		L.sm = root.AddComponent<SplitManager>();
		Splitter splitter = root.AddComponent<Splitter>();
		Cutter cutter = root.AddComponent<Cutter>();
		SplitAnimator animator = root.AddComponent<SplitAnimator>();
		SplitPreviewer previewer = root.AddComponent<SplitPreviewer>();
		L.shift = root.AddComponent<ShiftInputManager>();
		DynamicSplitter dyn = root.AddComponent<DynamicSplitter>();
		L.input = root.AddComponent<InputSystem>();

		// Each pool object is activated at once, but its root is still inactive, so the pool does
		// not wake until its prefab is set and the root comes on.
		ObjectPool Pool(string name, GameObject prefab)
		{
			GameObject go = Off(name, root.transform);
			go.SetActive(true);
			return Add<ObjectPool>(go, p => p.prefab = prefab);
		}
		// Two piece pools: one for plain pieces and one for pieces that carry an edge collider.
		cutter.meshPool = Pool("MeshPool", PiecePrefab(false));
		cutter.physicsMeshPool = Pool("PhysicsMeshPool", PiecePrefab(true));
		splitter.cutter = cutter; splitter.worldCamera = L.cam;
		splitter.splitLineObjectPool = Pool("LinePool", LinePrefab());
		animator.splitManager = L.sm;
		// Preview and Swipe are turned on under the still-inactive root, so they wake together
		// with the root.
		GameObject preview = Off("Preview", root.transform); preview.SetActive(true);
		preview.AddComponent<MeshFilter>(); preview.AddComponent<MeshRenderer>();
		previewer.previewLine = Add<TornEdgeGeometry>(preview, e => { e.texSize = Vector2.one; e.dimensions = new Vector2(0.2f, 60f); });
		GameObject swipe = Off("Swipe", root.transform); swipe.SetActive(true);
		previewer.splitAnimationLine = swipe.AddComponent<tk2dSlicedSprite>();
		previewer.splitManager = L.sm;
		dyn.splitter = splitter;
		// SplitManager's input is the ShiftInputManager, not the InputSystem, which holds its own
		// reference to SplitManager.
		L.sm.splitter = splitter; L.sm.previewer = previewer; L.sm.animator = animator; L.sm.input = L.shift; L.sm.dynamicSplitter = dyn;

		GameObject undoGo = Off("UndoButton"); roots.Add(undoGo);
		L.undo = Add<UndoButton>(undoGo, u => { u.splitManager = L.sm; u.sprite = undoGo.AddComponent<tk2dSprite>(); });
		// Each tween field is public and is set by name, each to its own tween on the undo button
		// object.
		foreach (var f in new[] { "pressTween", "releaseTween", "showTween", "hideTween", "highlightTween" })
			typeof(UndoButton).GetField(f).SetValue(L.undo, Tween(undoGo));
		// A click on the undo object sends OnClickUndoButton to that same object.
		Add<tk2dUIItem>(undoGo, i => { i.sendMessageTarget = undoGo; i.SendMessageOnClickMethodName = "OnClickUndoButton"; });

		L.shift.inputCamera = L.cam; L.shift.splitManager = L.sm; L.shift.camController = L.camCtl; L.shift.undoButton = L.undo;
		L.shift.enableClassifierPerfLogs = false;
		// The game camera also serves as the UI camera, so UI touches use the same projection. The
		// speedup test swaps in an orthographic one.
		L.input.worldCamera = L.cam; L.input.splitManager = L.sm; L.input.cameraController = L.camCtl; L.input.uiCamera = L.cam;
		// The touch markers are their own roots, so they are activated with the rest.
		L.input.touchOneVisuals = Marker("TouchOne"); L.input.touchTwoVisuals = Marker("TouchTwo");
		roots.Add(L.input.touchOneVisuals.gameObject); roots.Add(L.input.touchTwoVisuals.gameObject);
		L.gc.colliderQuerySystem = root.AddComponent<ColliderQuerySystem>();
		L.gc.cameraController = L.camCtl; L.gc.inputSystem = L.input; L.gc.splitManager = L.sm; L.gc.gameCamera = L.cam; L.gc.uiCamera = L.cam;

		// With a null shape there is no terrain. The tracker and tutorial tests build levels this
		// way.
		if (shape != null)
		{
			L.terrain = Piece("Terrain", shape);
			roots.Add(L.terrain.gameObject);
		}
		// The roots come on in the order they were added: camera, controller root, undo button,
		// the two markers, then the terrain.
		foreach (GameObject go in roots) go.SetActive(true);
		return L;
	}

	// Runs the level's start sequence until input is handed to the player.
	static Level Play(Vector2[] shape, Action<Globals> tune = null)
	{
		Level L = Build(shape, tune);
		// After 1.2 seconds the start sequence is expected to have handed over input. The assert
		// stops the test here if it has not.
		EngineHost.RunSeconds(1.2f);
		Assert.True(L.input.inputEnabled);
		return L;
	}

	/// <summary>
	/// fingerId tells the fingers apart in two-finger gestures. Single-finger helpers use id 0.
	/// </summary>
	static Touch T(Vector3 screen, TouchPhase phase, int id = 0) { return new Touch { fingerId = id, position = screen, phase = phase }; }

	/// <summary>
	/// Maps a point on the z = 0 plane to screen pixels. The returned z is its depth in front of
	/// the camera.
	/// </summary>
	static Vector3 Scr(Level L, Vector2 world) { return L.cam.WorldToScreenPoint(new Vector3(world.x, world.y, 0f)); }

	// A finger drawn from a to b over a few frames, then lifted.
	static void Drag(Level L, Vector2 a, Vector2 b, int steps = 6)
	{
		EngineHost.SetTouches(T(Scr(L, a), TouchPhase.Began));
		EngineHost.Frame();
		// Step i moves the finger to a + (b − a)·i/steps. With 6 steps the last Moved touch lands
		// on b itself, then Ended follows on b, for steps + 2 frames in all.
		for (int i = 1; i <= steps; i++)
		{
			EngineHost.SetTouches(T(Scr(L, a + (b - a) * (i / (float)steps)), TouchPhase.Moved));
			EngineHost.Frame();
		}
		EngineHost.SetTouches(T(Scr(L, b), TouchPhase.Ended));
		EngineHost.Frame();
	}

	/// <summary>
	/// Returns each triangle's three corners in order, offset by the piece's position. Rotation and
	/// scale are not applied, and the implicit Vector2 conversion drops z.
	/// </summary>
	static Vector2[] Tris(SplittableMesh m, out int count)
	{
		Mesh mesh = m.meshFilter.sharedMesh;
		Vector3[] v = mesh.vertices; int[] t = mesh.triangles;
		var pts = new Vector2[t.Length];
		// Vertex and position are both Vector3, so the sum is exact before z is discarded.
		for (int i = 0; i < t.Length; i++) pts[i] = v[t[i]] + m.xform.position;
		count = t.Length / 3;
		return pts;
	}

	/// <summary>
	/// Sums half the absolute cross product of each triangle's edges. For example, (0,0), (4,0),
	/// (0,4) gives a cross z of 16 and an area of 8, and the square's two triangles give 64.
	/// </summary>
	static float Area(SplittableMesh m)
	{
		Vector2[] p = Tris(m, out int n);
		float a = 0f;
		for (int i = 0; i < n; i++) a += Mathf.Abs(Vector3.Cross(p[i * 3 + 1] - p[i * 3], p[i * 3 + 2] - p[i * 3]).z) * 0.5f;
		return a;
	}

	/// <summary>
	/// The pieces a split made from m, read through its children's splittableMesh references.
	/// </summary>
	static List<SplittableMesh> Pieces(SplittableMesh m)
	{
		var l = new List<SplittableMesh>();
		for (int i = 0; i < m.children.Count; i++) l.Add(m.children[i].splittableMesh);
		return l;
	}

	/// <summary>
	/// Began and Ended on consecutive frames with no Moved phase in between, so input sees a touch
	/// that neither travelled nor lasted.
	/// </summary>
	static void Tap(Level L, Vector2 at)
	{
		EngineHost.SetTouches(T(Scr(L, at), TouchPhase.Began));
		EngineHost.Frame();
		EngineHost.SetTouches(T(Scr(L, at), TouchPhase.Ended));
		EngineHost.Frame();
	}

	// A sound library as the game's assets fill it: every sound set, each with one clip.
	static T Sounds<T>(T library)
	{
		foreach (FieldInfo f in library.GetType().GetFields())
			if (f.FieldType == typeof(TatSoundObject) || f.FieldType == typeof(TatSound))
			{
				TatSound sound = ScriptableObject.CreateInstance<TatSound>();
				sound.Items.Add(new TatSound.Item { clip = AudioClip.Create(f.Name, 4410, 1, 44100, false) });
				f.SetValue(library, sound);
			}
		return library;
	}

	// Ground a critter walks on: a static collider on the World layer.
	static void Ground(float x0, float x1, float top)
	{
		// The World layer is what the critter's layerMask and the turret's raycast mask select.
		GameObject go = new GameObject("Ground") { layer = Layers.WORLD_INT };
		// The box is one unit tall and centred half a unit below top, so its upper face is at top.
		// Ground(−10, 80, 0) centres it at (35, −0.5) with size 90 by 1.
		go.transform.position = new Vector3((x0 + x1) * 0.5f, top - 0.5f);
		go.AddComponent<BoxCollider2D>().size = new Vector2(x1 - x0, 1f);
	}

	// A critter as its prefab holds it: body, circle, Spine skeleton child; it sets off when the level starts.
	static WalkyDude Critter(Vector2 at)
	{
		// The config's radius matches the 0.5 circle collider added below, and its mask sees only
		// World-layer ground.
		WalkyDudeConfig config = EngineHost.Asset(() => new GameObject("DudeConfig").AddComponent<WalkyDudeConfig>());
		config.layerMask = 1 << Layers.WORLD_INT; config.radius = 0.5f; config.groundDistance = 0.7f; config.wallDistance = 1f;
		GameObject go = Off("Critter");
		go.layer = Layers.CRITTER_INT;
		go.transform.position = at;
		// The setter also adds the body, collider and skeleton child while the critter is
		// inactive, so they all exist before it wakes.
		WalkyDude dude = Add<WalkyDude>(go, d =>
		{
			d.config = config; d.soundConfig = Sounds(ScriptableObject.CreateInstance<WalkyDudeAudioLibrary>());
			d.body = Add<Rigidbody2D>(go, b => b.constraints = RigidbodyConstraints2D.FreezeRotation);
			Add<CircleCollider2D>(go, c => c.radius = 0.5f);
			d.worldObject = go.AddComponent<WorldObject>();
			GameObject skin = new GameObject("brent");
			skin.transform.parent = go.transform;
			d.brent = skin.AddComponent<Spine.Unity.SkeletonAnimation>();
			d.meshRenderer = skin.GetComponent<MeshRenderer>();
			// ShippyDude is disabled from the start.
			d.shippyDude = Add<ShippyDude>(skin, s => { s.spineAnim = d.brent; s.enabled = false; });
			d.speed = 0.5f; d.maxSpeed = 2f;
		});
		// Activated last, once every reference is in place.
		go.SetActive(true);
		return dude;
	}

	// The level's camera start marker, critter tracker and recentre button, as a level scene holds them.
	static CritterTracker Tracker(Level L, Action<CritterTracker> set)
	{
		// The CameraButton starts inactive and is assigned to the game controller. The
		// critter-follow test expects it to appear after the player pans away.
		Add<CameraStart>(new GameObject("CameraStart"));
		GameObject b = Off("CameraButton");
		L.gc.cameraButton = b.AddComponent<CameraButton>();
		Add<tk2dUIItem>(b, i => { i.sendMessageTarget = b; i.SendMessageOnClickMethodName = "OnClick"; });
		GameObject go = Off("CritterTracker");
		// settings gets a fresh instance before set runs, so each test's set adjusts its own copy.
		// P7_ActivatedBeacon reuses it for the second tracker.
		CritterTracker t = Add<CritterTracker>(go, c => { c.settings = ScriptableObject.CreateInstance<CritterTrackerSettings>(); set(c); });
		go.SetActive(true);
		return t;
	}

	// A turret aiming along +x; a Switchable keeps its beam off until switched on.
	static BeamTurret Turret(Vector2 at, bool switched = false)
	{
		GameObject go = Off("Turret");
		go.transform.position = at;
		Transform aimer = new GameObject("Aimer").transform;
		aimer.SetParent(go.transform, false);
		// A −90 degree turn about z maps the aimer's local +y onto world +x.
		aimer.localRotation = Quaternion.AngleAxis(-90, Vector3.forward);
		if (switched) go.AddComponent<Switchable>();
		// A 60-unit range, raycast only against World. The zoom test's wall at x 20.5, one unit
		// wide, stops a beam from x −10 at x 20.
		BeamTurret t = Add<BeamTurret>(go, b => { b.aimer = aimer; b.range = 60; b.beamMesh = go.AddComponent<MeshFilter>(); b.raycastLayerMask = 1 << Layers.WORLD_INT; });
		go.SetActive(true);
		return t;
	}

	// A splittable piece of the level, inactive: mesh, colliders and the hull the level editor bakes into the scene.
	static SplittableMesh Piece(string name, Vector2[] shape, Transform parent = null)
	{
		GameObject t = Off(name, parent);
		t.layer = Layers.WORLD_INT;
		// The render mesh and the colliders are both built from the same outline. The hull is
		// computed from the render mesh into the SplittableMesh's own list.
		Add<MeshFilter>(t, f => f.sharedMesh = ShapeGenerator.BuildMesh(shape, new ShapeGenerator.ShapeSettings()));
		t.AddComponent<MeshRenderer>();
		// The object is left inactive. Build activates the terrain as a root, and the other
		// callers call SetActive themselves.
		ShapeGenerator.BuildMeshPhysics(t, shape);
		SplittableMesh m = t.AddComponent<SplittableMesh>();
		ConvexHullGenerator.Compute(t.GetComponent<MeshFilter>().sharedMesh, null, m.convexHull);
		return m;
	}

	/// <summary>
	/// Sets the local position, which equals the world position when parent is null, as Gesture and
	/// the tutorial areas rely on.
	/// </summary>
	static Transform Child(string name, Transform parent, float x = 0, float y = 0)
	{
		Transform t = new GameObject(name).transform;
		t.parent = parent;
		t.localPosition = new Vector3(x, y);
		return t;
	}

	// The spaceship as its prefab holds it, landed at land; its placed start position keeps it up at start until called down.
	static Spaceship Ship(Vector2 land, Vector2 start)
	{
		GameObject root = Off("Spaceship");
		// The root stands at the landing point. The start marker made at the end of Ship holds the
		// position the ship starts from.
		root.transform.position = land;
		Spaceship s = root.AddComponent<Spaceship>();
		s.rtpcSpeedModifier = root.AddComponent<RTPCSpeedModifier>();
		s.shakeyShip = Child("Shakey", root.transform).gameObject.AddComponent<ShakeyShip>();
		s.shakeyShip.followTarget = Child("FollowTarget", root.transform);
		s.spineAnim = Child("ShipSpine", s.shakeyShip.transform).gameObject.AddComponent<Spine.Unity.SkeletonAnimation>();
		// A 3 by 2 splittable hull sitting on the landing point, parented under the shaking child.
		s.splittableMesh = Piece("ShipMesh", new[] { new Vector2(-1.5f, 0), new Vector2(1.5f, 0), new Vector2(1.5f, 2), new Vector2(-1.5f, 2) }, s.shakeyShip.transform);
		s.wobbler = s.splittableMesh.gameObject.AddComponent<SpaceshipWobbler>();
		s.critterQuartersContainer = Child("Quarters", s.shakeyShip.transform, 0, 1);
		s.critterQuarters = Child("CritterQuarters", s.critterQuartersContainer);
		// The takeoff points are 10 and 30 units straight above the landing point.
		s.takeoffPointOne = Child("TakeoffOne", root.transform, 0, 10);
		s.takeoffPointTwo = Child("TakeoffTwo", root.transform, 0, 30);
		s.landingTweenSettings = new SuperSimpleTweenSettings(2f, GoEaseType.SineOut);
		s.hoverOffset = new Vector3(0, 3, 0);
		s.exitArea = Child("ExitArea", root.transform).gameObject.AddComponent<CritterExitArea>();
		s.exitArea.spaceship = s;
		// The exit area's one sub-area is a 2 by 2 square in the exit area's own space.
		s.exitArea.subAreas.Add(new BaseArea.SubArea { xform = s.exitArea.transform, parent = s.exitArea, points = { new Vector2(-1, 0), new Vector2(-1, 2), new Vector2(1, 2), new Vector2(1, 0) } });
		root.SetActive(true);
		// Piece leaves the mesh inactive, so it must be turned on separately even though the root
		// is active.
		s.splittableMesh.gameObject.SetActive(true);
		Add<SpaceshipStartPosition>(new GameObject("ShipStart")).transform.position = start;
		return s;
	}

	/// <summary>
	/// A tutorial hand with a hand sprite child and a right-click sprite, activated at once.
	/// </summary>
	static TutorialHand Hand()
	{
		GameObject go = Off("TutorialHand");
		TutorialHand h = go.AddComponent<TutorialHand>();
		h.hand = Child("Hand", go.transform).gameObject;
		h.hand.AddComponent<tk2dSprite>();
		h.rightClickSprite = Child("RightClick", go.transform).gameObject.AddComponent<tk2dSprite>();
		go.SetActive(true);
		return h;
	}

	/// <summary>
	/// Each point becomes a parentless transform placed at that world point. With no points, the
	/// gesture has an empty points array.
	/// </summary>
	static TutorialHand.TutorialSettings Gesture(params Vector2[] points)
	{
		return new TutorialHand.TutorialSettings { points = Array.ConvertAll(points, p => Child("Point", null, p.x, p.y)) };
	}

	// The hand lies on the gesture from a to b, mapped to the UI camera.
	static void OnGesture(Level L, TutorialHand h, Vector2 a, Vector2 b)
	{
		// Both ends go to screen space and back through the game camera, which Build also uses as
		// the UI camera. The hand must lie within 0.01 of the segment between them.
		Vector2 ha = L.cam.ScreenToWorldPoint(Scr(L, a)), hb = L.cam.ScreenToWorldPoint(Scr(L, b)), p = h.transform.position;
		Assert.True(Vector2.Distance(p, LineSegment.ClosestPointOnLineSegment(ha, hb, p)) < 0.01f, "hand at " + p);
	}

	// A finger pressed beside the line and slid along its normal, then lifted.
	static void Slide(Level L, Vector2 from, Vector2 dir)
	{
		EngineHost.SetTouches(T(Scr(L, from), TouchPhase.Began));
		EngineHost.Frame();
		for (int i = 1; i <= 10; i++)
		{
			EngineHost.SetTouches(T(Scr(L, from + dir * (0.4f * i)), TouchPhase.Moved));
			EngineHost.Frame();
		}
		EngineHost.SetTouches(T(Scr(L, from + dir * 4f), TouchPhase.Ended));
		EngineHost.Frame();
	}

	/// <summary>
	/// Viewport x runs from 0 at the left edge to 1 at the right, so 0.5 is the centre of the view.
	/// </summary>
	static float ViewX(Level L, Vector3 world) { return L.cam.WorldToViewportPoint(world).x; }

	/// <summary>
	/// The line crosses the square's bottom at x −2/3 and its top at x 2/3, so it splits the square
	/// into two 32-unit halves.
	/// </summary>
	static readonly Vector2 CutA = new Vector2(-1, -6), CutB = new Vector2(1, 6);

	[Fact]
	public void P1_DrawnLineIsPreviewedThenCutsMeshAndColliders()
	{
		// Play enables input before this test touches the screen.
		Level L = Play(Square);
		EngineHost.SetTouches(T(Scr(L, CutA), TouchPhase.Began));
		EngineHost.Frame();
		EngineHost.SetTouches(T(Scr(L, CutB), TouchPhase.Moved));
		// The finger is held on CutB with no Ended phase, so the cut is only previewed and
		// NumSplits stays 0.
		EngineHost.RunFrames(3);
		Assert.Same(L.input.splitState, L.input.CurrentState);
		Assert.True(L.sm.previewer.previewLine.gameObject.activeSelf);
		Assert.Equal(0, L.sm.NumSplits);
		EngineHost.SetTouches(T(Scr(L, CutB), TouchPhase.Ended));
		// Ending the touch commits the cut, and 1.5 seconds covers the split animation.
		EngineHost.RunSeconds(1.5f);

		Assert.Equal(1, L.sm.NumSplits);
		// The whole terrain is disabled and replaced by its pieces.
		Assert.False(L.terrain.enabled);
		var pieces = Pieces(L.terrain);
		Assert.Equal(2, pieces.Count);
		// The last argument is the number of decimal places, so the pieces' areas must add up to
		// 64 to within 0.01.
		Assert.Equal(64f, Area(pieces[0]) + Area(pieces[1]), 2);
		SplitData sd = L.sm.CurrentSplit;
		foreach (SplittableMesh p in pieces)
		{
			Assert.True(p.enabled);
			Assert.Equal(1, p.NumActivePhysics);
			Assert.True(p.GetCollider(0).enabled);
			Assert.InRange(Area(p), 25f, 39f);
			// Every vertex of a piece lies on its own side of the cut (before the halves slide).
			Vector2[] v = Tris(p, out _);
			bool right = sd.rightList.Contains(p);
			// Taking away each side's offset undoes the slide before the side test. Points lying
			// on the cut count for either side.
			Assert.All(v, q => Assert.True(Cutter.GetSide(sd.start, sd.end, q - (right ? sd.rightOffset : sd.leftOffset)) == right || sd.splitLine.DistanceToPoint(q - (right ? sd.rightOffset : sd.leftOffset)) < 0.01f));
		}
		Assert.NotNull(sd.lineVisuals);
		Assert.False(L.sm.previewer.previewLine.gameObject.activeSelf);
	}

	// A mesh of two submeshes whose first lies wholly right of the cut: the left piece still gets the left outline's collider.
	[Fact]
	public void P1_CutOfTwoSubmeshMeshGivesEachSideItsCollider()
	{
		Level L = Build(Square);
		Mesh mesh = new Mesh();
		// Vertices 1, 4, 5 and 2 form the strip from x 2 to 4, which lies wholly right of the cut.
		// Vertices 0 to 3 form the rectangle from −4 to 2, which the cut crosses.
		mesh.vertices = new[] { new Vector3(-4, -4), new Vector3(2, -4), new Vector3(2, 4), new Vector3(-4, 4), new Vector3(4, -4), new Vector3(4, 4) };
		// The uv, uv2 and color arrays each get six zero entries to match the six vertices.
		mesh.uv = mesh.uv2 = new Vector2[6];
		mesh.colors32 = new Color32[6];
		mesh.subMeshCount = 2;
		mesh.SetTriangles(new[] { 1, 4, 5, 1, 5, 2 }, 0);
		mesh.SetTriangles(new[] { 0, 1, 2, 0, 2, 3 }, 1);
		L.terrain.meshFilter.sharedMesh = mesh;
		// One material per submesh.
		L.terrain.meshRenderer.sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null) };
		EngineHost.RunSeconds(1.2f);
		Drag(L, CutA, CutB);
		EngineHost.RunSeconds(1.5f);

		SplitData sd = L.sm.CurrentSplit;
		// Three pieces in all: the whole right strip and the two halves of the rectangle.
		Assert.Equal(3, Pieces(L.terrain).Count);
		SplittableMesh left = Assert.Single(sd.leftList);
		Assert.Equal(1, left.NumActivePhysics);
		Assert.True(left.GetCollider(0).enabled);
		// The first right piece has one active collider and the second has none.
		Assert.Equal((1, 0), (sd.rightList[0].NumActivePhysics, sd.rightList[1].NumActivePhysics));
	}

	// With sound effects muted, previewing a cut starts none of its sounds.
	[Fact]
	public void P1_PreviewIsSilentWithSoundEffectsMuted()
	{
		Level L = Play(Square);
		// A TatListener on the camera lets voices play during the preview.
		L.cam.gameObject.AddComponent<TatListener>();
		GameModel.instance.MuteSFX = true;
		EngineHost.SetTouches(T(Scr(L, CutA), TouchPhase.Began));
		EngineHost.Frame();
		EngineHost.SetTouches(T(Scr(L, CutB), TouchPhase.Moved));
		EngineHost.RunFrames(3);
		Assert.True(L.sm.previewer.previewLine.gameObject.activeSelf);
		// Finds playing voices whose clip names begin with "split", which Sounds gives to clips of
		// fields named that way. They are collected before sound effects are unmuted again.
		var splitSounds = TatPoolHostController.Instance.activeVoices.FindAll(v => v.source.isPlaying && v.source.clip.name.StartsWith("split"));
		GameModel.instance.MuteSFX = false;	// the saved settings outlive this test
		Assert.Empty(splitSounds);
	}

	[Fact]
	public void P2_DraggingBesideTheLineSlidesTheHalvesApart()
	{
		Level L = Play(Square);
		Drag(L, CutA, CutB);
		EngineHost.RunSeconds(1f);
		SplitData sd = L.sm.CurrentSplit;
		var pieces = Pieces(L.terrain);
		Vector3 r0 = sd.rightList[0].xform.position, l0 = sd.leftList[0].xform.position;

		// At y −2 the cut runs through x −1/3, so a press at (2, −2) lands right of the line and
		// starts a shift, not a new cut.
		EngineHost.SetTouches(T(Scr(L, new Vector2(2, -2)), TouchPhase.Began));
		EngineHost.Frame();
		Assert.Same(L.input.shiftState, L.input.CurrentState);
		for (int i = 1; i <= 10; i++)
		{
			// Ten steps of 0.4 along the normal move the finger 4 units across the line.
			EngineHost.SetTouches(T(Scr(L, new Vector2(2, -2) + sd.normal * (0.4f * i)), TouchPhase.Moved));
			EngineHost.Frame();
		}
		Assert.True(L.shift.IsShifting);
		Assert.True(sd.IsUsed);
		Vector2 moved = sd.rightList[0].xform.position - r0;
		Assert.True(Vector2.Dot(moved, sd.normal) > 1f, "right half moves with the finger: " + moved);
		Assert.True(Vector2.Dot((Vector2)(sd.leftList[0].xform.position - l0), sd.normal) < -1f, "left half moves the other way");
		EngineHost.SetTouches(T(Scr(L, new Vector2(2, 2)), TouchPhase.Ended));
		EngineHost.RunSeconds(1.5f);
		Assert.False(L.shift.IsShifting);
		Assert.True(sd.ShiftDistance > 0.5f);
		// rightOffset alone accounts for the right half's whole displacement from its position
		// before the slide.
		Assert.Equal(sd.rightOffset.x + r0.x, sd.rightList[0].xform.position.x, 3);
	}

	[Fact]
	public void P3_UndoButtonAndQuickTapUnsplit()
	{
		Level L = Play(Square);
		Drag(L, CutA, CutB);
		EngineHost.RunSeconds(1f);
		Assert.True(L.undo.isShowing);
		L.undo.GetComponent<tk2dUIItem>().SimulateClick();
		// The unsplit animation starts in the same call as the click, with no frame between.
		Assert.True(L.sm.animator.IsBusy);
		EngineHost.RunSeconds(1.5f);
		Assert.Equal(0, L.sm.NumSplits);
		Assert.True(L.terrain.enabled);
		Assert.Equal(0, L.terrain.children.Count);
		Assert.Equal(Vector3.zero, L.terrain.xform.position);
		Assert.Equal(1f, Time.timeScale);

		Drag(L, CutA, CutB);
		EngineHost.RunSeconds(1f);
		Assert.Equal(1, L.sm.NumSplits);
		// With the default Globals, a quick tap after a cut also unsplits.
		Tap(L, new Vector2(2, 0));
		EngineHost.RunSeconds(1.5f);
		Assert.Equal(0, L.sm.NumSplits);
		Assert.True(L.terrain.enabled);
	}

	[Fact]
	public void P4_QuickTapTogglesLineLockOrTapsObjects()
	{
		// The tune callback turns off tap-to-unsplit and turns on line-lock toggling, so a tap
		// toggles the lock instead.
		Level L = Play(Square, g => { g.tapAnywhereUnsplit = false; g.tapToToggleLineLock = true; });
		Drag(L, CutA, CutB);
		EngineHost.RunSeconds(1f);
		Tap(L, new Vector2(2, 0));
		Assert.True(L.sm.CurrentSplit.locked);
		// The two frames between the taps keep them from being read as a single touch.
		EngineHost.RunFrames(2);
		Tap(L, new Vector2(2, 0));
		Assert.False(L.sm.CurrentSplit.locked);
		Assert.Equal(1, L.sm.NumSplits);

		L.globals.tapToToggleLineLock = false;
		// With toggling off and the line locked, a tap does not start a shift, so it reaches the
		// objects under it.
		L.input.LockSplitLine(true);
		Wobbler w = L.terrain.gameObject.AddComponent<Wobbler>();
		w.splittableMesh = L.terrain;
		EngineHost.RunFrames(2);
		Tap(L, new Vector2(-2, 1));
		EngineHost.RunFrames(3);
		// Checks only that the terrain's z rotation moved off zero.
		Assert.NotEqual(0f, Mathf.DeltaAngle(0f, L.terrain.xform.localEulerAngles.z));
	}

	[Fact]
	public void P5_HoldOnTheSpeedupMarkerSpeedsUpTime()
	{
		// Build rather than Play, so the speedup marker and UI camera are in place before the
		// start sequence.
		Level L = Build(Square);
		GameObject ui = new GameObject("UICamera");
		Camera uiCam = Add<Camera>(ui, c => { c.orthographic = true; c.orthographicSize = 5f; });
		L.input.uiCamera = uiCam;
		GameObject marker = new GameObject("Speedup");
		marker.SetActive(false);
		// The marker is wired while inactive. Its 100 by 100 hit box lives on its own object at
		// the origin.
		L.input.speedupVisuals = Add<TimeSpeedupVisuals>(marker, v => { v.autoRotater = marker.AddComponent<AutoRotate>(); v.hitCollider = Add<BoxCollider2D>(new GameObject("SpeedupArea"), b => b.size = new Vector2(100, 100)); });
		marker.SetActive(true);
		EngineHost.RunSeconds(1.2f);

		// The press is held at a fixed pixel with no Moved phase, so it never becomes a cut or a
		// pan.
		EngineHost.SetTouches(T(new Vector3(300, 300), TouchPhase.Began));
		EngineHost.RunSeconds(0.3f);
		// Time is still normal after 0.3 seconds of holding.
		Assert.Equal(1f, Time.timeScale);
		EngineHost.RunSeconds(1.5f);
		Assert.True(L.input.isSpeedingUp);
		Assert.Equal(2f, Time.timeScale, 2);
		Assert.True(marker.transform.localScale.x > 0.5f);
		EngineHost.SetTouches(T(new Vector3(300, 300), TouchPhase.Ended));
		EngineHost.Frame();
		// Lifting the finger restores the time scale on the very next frame.
		Assert.Equal(1f, Time.timeScale);
		Assert.False(L.input.isSpeedingUp);
		Assert.Equal(0, L.sm.NumSplits);
	}

	[Fact]
	public void P6_TwoFingersPanAndPinchZoom()
	{
		Level L = Play(Square);
		Vector3 cam0 = L.cam.transform.position;
		// Two fingers 300 pixels apart.
		Vector3 a = new Vector3(800, 500), b = new Vector3(1100, 500);
		EngineHost.SetTouches(T(a, TouchPhase.Began, 0), T(b, TouchPhase.Began, 1));
		EngineHost.Frame();
		Assert.Same(L.input.panState, L.input.CurrentState);
		for (int i = 1; i <= 5; i++)
		{
			// Both fingers move 40 pixels right per frame, which pans the view without changing
			// the pinch distance.
			EngineHost.SetTouches(T(a + new Vector3(40 * i, 0), TouchPhase.Moved, 0), T(b + new Vector3(40 * i, 0), TouchPhase.Moved, 1));
			EngineHost.Frame();
		}
		Assert.True(L.cam.transform.position.x < cam0.x - 0.5f, "the camera moves against the fingers");
		Assert.Equal(60f, L.camCtl.targetFoV);
		for (int i = 1; i <= 5; i++)
		{
			// The gap between the fingers grows by 120 pixels a frame, from 300 to 900. targetFoV
			// stays at 60, the minimum set in Build.
			EngineHost.SetTouches(T(a + new Vector3(200 - 60 * i, 0), TouchPhase.Moved, 0), T(b + new Vector3(200 + 60 * i, 0), TouchPhase.Moved, 1));
			EngineHost.Frame();
		}
		Assert.Equal(60f, L.camCtl.targetFoV);
		for (int i = 1; i <= 5; i++)
		{
			// The fingers come back in the same steps until their gap is 300 again.
			EngineHost.SetTouches(T(a + new Vector3(200 - 60 * (5 - i), 0), TouchPhase.Moved, 0), T(b + new Vector3(200 + 60 * (5 - i), 0), TouchPhase.Moved, 1));
			EngineHost.Frame();
		}
		EngineHost.SetTouches(T(a, TouchPhase.Ended, 0), T(b, TouchPhase.Ended, 1));
		EngineHost.Frame();
		Assert.Null(L.input.CurrentState);
		Assert.Equal(0, L.sm.NumSplits);

		// The right arrow key scrolls the camera right while it is held.
		float x0 = L.cam.transform.position.x;
		EngineHost.KeyDown(KeyCode.RightArrow);
		EngineHost.RunFrames(3);
		float x1 = L.cam.transform.position.x;
		// Holding the key moves the camera, and after the key is released the camera stays where
		// it was.
		Assert.True(x1 > x0 + 0.1f && L.camCtl.isScrolling);
		EngineHost.KeyUp(KeyCode.RightArrow);
		EngineHost.RunFrames(3);
		Assert.Equal(x1, L.cam.transform.position.x);
	}

	// One finger held then dragged by dx screen pixels over 8 frames, then lifted.
	static void Swipe(Vector3 at, float dx)
	{
		// The touch begins, moves dx/8 pixels each frame for 8 frames, then ends at the full dx.
		EngineHost.SetTouches(T(at, TouchPhase.Began));
		EngineHost.Frame();
		for (int i = 1; i <= 8; i++)
		{
			EngineHost.SetTouches(T(at + new Vector3(dx * i / 8f, 0), TouchPhase.Moved));
			EngineHost.Frame();
		}
		EngineHost.SetTouches(T(at + new Vector3(dx, 0), TouchPhase.Ended));
		EngineHost.Frame();
	}

	[Fact]
	public void P6_OneFingerPansInSingleTouchControlAndOnTheLevelSelect()
	{
		// With SingleTouchPanControl, one finger pans instead of cutting.
		Level L = Play(Square, g => g.controlType = InputSystem.ControlType.SingleTouchPan);
		EngineHost.SetTouches(T(new Vector3(900, 500), TouchPhase.Began));
		EngineHost.Frame();
		Assert.IsType<PanAltInputState>(L.input.CurrentState);
		Assert.True(L.camCtl.isPanning);
		// After 1.5 seconds of holding, targetFoV has reached the controller's zoomFoV.
		EngineHost.RunSeconds(1.5f);
		Assert.Equal(L.camCtl.zoomFoV, L.camCtl.targetFoV, 1);
		EngineHost.SetTouches(T(new Vector3(900, 500), TouchPhase.Ended));
		EngineHost.Frame();
		float x0 = L.cam.transform.position.x;
		Swipe(new Vector3(900, 500), 300);
		Assert.True(L.cam.transform.position.x < x0 - 1f, "the camera moves against the finger");
		Assert.Null(L.input.CurrentState);
		Assert.Equal(0, L.sm.NumSplits);

		// The level select map: one finger pans with a throw that carries on after release, two fingers switch to the pinch pan.
		GameObject map = Off("LevelSelectCamera");
		Camera cam = Add<Camera>(map, c => c.fieldOfView = 60f);
		map.transform.position = new Vector3(0, 0, -15);
		CameraController cc = Add<CameraController>(map, c => c.cam = cam);
		LevelSelectInputSystem ls = Add<LevelSelectInputSystem>(map, s => { s.worldCamera = cam; s.cameraController = cc; });
		// Deactivating the game controller root stops its input system from also reading these
		// touches.
		L.gc.gameObject.SetActive(false);
		map.SetActive(true);
		EngineHost.RunFrames(3);
		// A leftward swipe moves the map camera right.
		Swipe(new Vector3(900, 500), -300);
		float released = map.transform.position.x;
		Assert.True(released > 1f);
		EngineHost.RunSeconds(0.5f);
		Assert.True(map.transform.position.x > released + 0.1f, "the throw carries on");
		EngineHost.SetTouches(T(new Vector3(900, 500), TouchPhase.Began, 0));
		EngineHost.Frame();
		Assert.IsType<SingleTouchPanState>(ls.CurrentState);
		// The first finger is still down when a second one begins, which switches to the
		// two-finger pan.
		EngineHost.SetTouches(T(new Vector3(900, 500), TouchPhase.Moved, 0), T(new Vector3(1200, 500), TouchPhase.Began, 1));
		EngineHost.Frame();
		Assert.IsType<PanInputState>(ls.CurrentState);
		EngineHost.SetTouches(T(new Vector3(900, 500), TouchPhase.Ended, 0), T(new Vector3(1200, 500), TouchPhase.Ended, 1));
		EngineHost.Frame();
		Assert.Null(ls.CurrentState);
	}

	[Fact]
	public void P7_CameraBoundsKeepTheViewInsideTheLevel()
	{
		Level L = Play(Square);
		GameObject b = new GameObject("CameraBounds");
		b.SetActive(false);
		Ferr2D_Path path = b.AddComponent<Ferr2D_Path>();
		// An 80 by 40 rectangle centred on the origin. With a zero inset, boundsRect is exactly
		// its extent.
		path.pathVerts = new List<Vector2> { new Vector2(-40, -20), new Vector2(40, -20), new Vector2(40, 20), new Vector2(-40, 20) };
		Add<CameraBoundsHelper>(b, h => { h.path = path; h.boundsInsetSize = Vector2.zero; });
		b.SetActive(true);
		EngineHost.Frame();
		Assert.True(L.camCtl.hasBoundsConstraints);
		Assert.Equal(Rect.MinMaxRect(-40, -20, 40, 20), L.camCtl.boundsRect);
		// The shift is far larger than the bounds, so the view ends pinned at the right and top
		// edges of the bounds.
		L.camCtl.AddPanShift(new Vector3(-500, -500));
		Rect view = L.camCtl.ScreenRect;
		Assert.Equal(40f, view.xMax, 2);
		Assert.Equal(20f, view.yMax, 2);
	}

	[Fact]
	public void P7_CameraFollowsACritterUntilThePlayerPansAwayThenTheButtonRecentres()
	{
		// No terrain, so touches fall on empty space and the critter walks on a plain strip of
		// ground.
		Level L = Build(null);
		Ground(-10, 80, 0);
		// The critter starts at y 0.5, resting its 0.5 radius on ground whose top is at 0.
		WalkyDude dude = Critter(new Vector2(-2, 0.5f));
		CritterTracker tracker = Tracker(L, t => { t.trackX = true; t.hasSafeZoneX = true; t.safeZoneXStart = 0.3f; t.safeZoneXEnd = 0.7f; });
		EngineHost.RunSeconds(1.2f);
		// The camera offset taken at start is 4.
		Assert.Equal(4f, tracker.cameraOffsetX, 2);
		EngineHost.RunSeconds(4f);
		// The critter walked right; the camera kept it, with the offset taken at the start, inside the safe zone.
		Assert.InRange(dude.xform.position.x, 5f, 12f);
		Assert.True(L.cam.transform.position.x > dude.xform.position.x - 4f, "camera follows: " + L.cam.transform.position.x);
		Assert.InRange(ViewX(L, dude.xform.position), 0.5f, 0.7f);

		// Two fingers drag the view back to the left: the tracker gives the camera up and shows the button.
		Vector3 a = new Vector3(800, 500), b = new Vector3(1100, 500);
		EngineHost.SetTouches(T(a, TouchPhase.Began, 0), T(b, TouchPhase.Began, 1));
		EngineHost.Frame();
		for (int i = 1; i <= 8; i++)
		{
			// Both fingers move 60 pixels right per frame over 8 frames, 480 pixels in all, which
			// pulls the view left.
			EngineHost.SetTouches(T(a + new Vector3(60 * i, 0), TouchPhase.Moved, 0), T(b + new Vector3(60 * i, 0), TouchPhase.Moved, 1));
			EngineHost.Frame();
		}
		EngineHost.SetTouches(T(a + new Vector3(480, 0), TouchPhase.Ended, 0), T(b + new Vector3(480, 0), TouchPhase.Ended, 1));
		EngineHost.Frame();
		Assert.True(L.gc.disableCritterTracker);
		Assert.True(L.gc.cameraButton.gameObject.activeSelf);
		EngineHost.RunSeconds(1f);
		float left = L.cam.transform.position.x;
		// One second later the button has grown to full scale.
		Assert.Equal(1f, L.gc.cameraButton.transform.localScale.x, 2);
		EngineHost.RunSeconds(2f);
		// With the tracker given up, the camera holds still while the critter walks on past 0.75
		// of the view.
		Assert.Equal(left, L.cam.transform.position.x, 3);
		Assert.True(ViewX(L, dude.xform.position) > 0.75f);

		// The recentre button hands the camera back: it catches up with the critter.
		L.gc.cameraButton.GetComponent<tk2dUIItem>().SimulateClick();
		Assert.False(L.gc.disableCritterTracker);
		EngineHost.RunSeconds(4f);
		// Once recentred, the button is back to zero scale.
		Assert.Equal(0f, L.gc.cameraButton.transform.localScale.x, 2);
		Assert.InRange(ViewX(L, dude.xform.position), 0.5f, 0.7f);
		Assert.Same(dude.walkState, dude.currentState);
	}

	[Fact]
	public void P7_TrackerZoomsToFitTurretsAndBeamEnds()
	{
		// At this resolution the FoV helper raises minFoV to 65, as the next assert shows.
		Screen.SetResolution(960, 640, true);
		Level L = Build(null);
		GameObject helper = Off("FoVHelper");
		Add<CameraFoVHelper>(helper, f => f.camController = L.camCtl);
		helper.SetActive(true);
		Assert.Equal(65f, L.camCtl.minFoV);
		Assert.Equal(65f, L.cam.fieldOfView);
		GameObject wall = new GameObject("Wall") { layer = Layers.WORLD_INT };
		// The wall's left face is at x 20, so a beam from x −10 along +x ends at x 20.
		wall.transform.position = new Vector3(20.5f, 0);
		wall.AddComponent<BoxCollider2D>().size = new Vector2(1, 20);
		// The turret at y 0 waits for its Switchable, while the one at y −2 fires from the start.
		BeamTurret off = Turret(new Vector2(-10, 0), true), on = Turret(new Vector2(-10, -2));
		Tracker(L, t => { t.trackX = true; t.trackLaserEndpoints = true; t.zoomToFit = true; t.autoCenterX = true; t.grabOffsetXOnStart = false;
			t.zoomSafeZoneXStart = t.zoomSafeZoneYStart = 0.1f; t.zoomSafeZoneXEnd = t.zoomSafeZoneYEnd = 0.9f; t.zoomOutSpeed = 5f; });
		EngineHost.RunSeconds(8f);
		Assert.Equal(20f, on.endpoint.x, 1);
		Assert.False(off.beamActive);
		// The idle turret and the beam's far end both fit inside the zoom safe zone, the view centred between them.
		Rect view = L.camCtl.ScreenRect;
		Assert.InRange(L.camCtl.targetFoV, 75f, 85f);
		// The zoom safe zone spans 0.1 to 0.9, or 80% of the view width. That 80% must cover the
		// 30 units from the idle turret at −10 to the beam's end at 20, so the view is 37.5 wide,
		// centred on 5.
		Assert.Equal(30f, view.width * 0.8f, 0);
		Assert.Equal(5f, L.cam.transform.position.x, 0);

		off.GetComponent<Switchable>().SwitchOn();
		EngineHost.RunSeconds(6f);
		Assert.True(off.beamActive);
		// With both beams running, the view settles at the 65 minimum, centred on x 20.
		Assert.Equal(65f, L.camCtl.targetFoV, 1);
		Assert.Equal(20f, L.cam.transform.position.x, 0);
	}

	[Fact]
	public void P20_HintUndoesTheSplitsAndDrawsEachSolutionCut()
	{
		Level L = Build(Square);
		CritterTracker tracker = Tracker(L, t => { });
		GameObject hb = Off("HintButton");
		hb.AddComponent<CommonButton>();
		L.gc.hintButton = hb.AddComponent<tk2dUIItem>();
		GameObject h = Off("LevelHint");
		// The four markers make two cuts: CutA to CutB, and (−6, 1.5) to (6, 0.5).
		foreach (Vector2 p in new[] { CutA, CutB, new Vector2(-6, 1.5f), new Vector2(6, 0.5f) })
		{
			Transform m = new GameObject("Marker").transform;
			m.parent = h.transform;
			m.position = p;
		}
		LevelHint hint = Add<LevelHint>(h, x => { x.revealTime = 2; x.lineTween = new SuperSimpleTweenSettings(0.5f);
			x.hintLinePrefab = EngineHost.Asset(() => Add<tk2dTiledSprite>(new GameObject("HintLine"), t => t.dimensions = new Vector2(20, 20)).gameObject); });
		h.SetActive(true);
		EngineHost.RunSeconds(1.2f);
		// A cut that matches neither hint cut. The hint button is hidden right after it.
		Drag(L, new Vector2(-6, -3), new Vector2(6, -2));
		Assert.False(hb.activeSelf);
		EngineHost.RunSeconds(3.5f);
		Assert.True(hb.activeSelf);
		Assert.Equal(1f, hb.transform.localScale.x, 2);
		Assert.Equal(1, L.sm.NumSplits);

		// Clicking the hint starts it, and it disables the tracker and the button until it is
		// done.
		hb.GetComponent<tk2dUIItem>().SimulateClick();
		Assert.True(hint.running);
		Assert.False(tracker.enabled);
		Assert.False(L.gc.hintButton.enabled);
		EngineHost.RunSeconds(1.5f);
		// The player's split is undone before any hint line is drawn.
		Assert.Equal(0, L.sm.NumSplits);
		Assert.True(L.terrain.enabled);
		EngineHost.RunSeconds(1.5f);
		var lines = UnityEngine.Object.FindObjectsOfType<tk2dTiledSprite>();
		Assert.Equal(2, lines.Length);
		// The sprite's length runs along its local y, so its z rotation is the cut's tilt from
		// vertical. A cut that rises 12 while moving 2 right tilts by −atan2(2, 12), about −9.5
		// degrees.
		tk2dTiledSprite first = Array.Find(lines, l => l.transform.position == (Vector3)CutA);
		// Along the cut, in whole 20 px tiles at 100 px a unit: 12.17 units need 61 tiles.
		Assert.Equal(-Mathf.Atan2(2, 12) * Mathf.Rad2Deg, Mathf.DeltaAngle(0, first.transform.eulerAngles.z), 1);
		Assert.Equal(1220f, first.dimensions.y, 1);
		Assert.True(tracker.enabled);
		Assert.Equal(0, L.sm.NumSplits);
		// Another 3.5 seconds ends the hint. The lines are gone 2 seconds after that.
		EngineHost.RunSeconds(3.5f);
		Assert.False(hint.running);
		Assert.True(L.gc.hintButton.enabled);
		Assert.Equal(1f, hb.transform.localScale.x, 2);
		EngineHost.RunSeconds(2f);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<tk2dTiledSprite>());
	}

	[Fact]
	public void P21_FirstTutorialTeachesSplitShiftUndoThenCallsTheShip()
	{
		// The tutorial starts before the game controller, so input stays locked for it.
		FirstTutorial ft = Off("FirstTutorial").AddComponent<FirstTutorial>();
		Level L = Build(Square);
		Ground(-12, 30, -4);
		WalkyDude dude = Critter(new Vector2(-8, -3.5f));
		// The ship lands at (10, −4), and its start marker holds it up at y 20 until it is called
		// down.
		Spaceship ship = Ship(new Vector2(10, -4), new Vector2(10, 20));
		ft.tutorial = Hand(); ft.critter = dude; ft.minShiftDistance = 1f; ft.landingSequenceWaitTime = 1f;
		ft.splitAnim = Gesture(CutA, CutB); ft.shiftAnim = Gesture(new Vector2(2, -2), new Vector2(4, -2)); ft.unsplitAnim = Gesture();
		// Two pairs of points, at y 5 and y −5, spanning x −3 to 3. The taught cut CutA to CutB
		// runs between both pairs.
		ft.validAreaStart = Child("A", null, -3, 5); ft.validAreaEnd = Child("B", null, 3, 5);
		ft.validAreaStart2 = Child("C", null, -3, -5); ft.validAreaEnd2 = Child("D", null, 3, -5);
		ft.gameObject.SetActive(true);
		TutorialHand hand = ft.tutorial;
		// After 2.5 seconds the tutorial is running with its hand shown and input on, while the
		// critter and ship still wait.
		EngineHost.RunSeconds(2.5f);
		Assert.True(L.gc.tutorialRunning);
		Assert.True(hand.tutorialActive);
		Assert.True(L.input.inputEnabled);
		Assert.Same(dude.levelStartState, dude.currentState);
		Assert.Equal(20f, ship.transform.position.y, 2);

		// A cut that misses the taught place is refused; the taught one is made.
		Drag(L, new Vector2(-6, 1), new Vector2(6, 1.5f));
		EngineHost.RunSeconds(1f);
		Assert.Equal(0, L.sm.NumSplits);
		EngineHost.RunSeconds(1.5f);
		OnGesture(L, hand, CutA, CutB);
		Drag(L, CutA, CutB);
		EngineHost.RunSeconds(1f);
		Assert.Equal(1, L.sm.NumSplits);
		// After the taught cut, further cuts are blocked while the shift lesson runs.
		Assert.False(L.input.allowSplits);
		Assert.True(hand.tutorialActive);
		OnGesture(L, hand, new Vector2(2, -2), new Vector2(4, -2));

		// Sliding the halves ends the shift lesson; the undo button comes in.
		Slide(L, new Vector2(2, -2), L.sm.CurrentSplit.normal);
		// Lifting the finger after the slide hides the hand. It comes back within 2 seconds for
		// the undo lesson.
		Assert.False(hand.tutorialActive);
		EngineHost.RunSeconds(2f);
		Assert.True(L.sm.CurrentSplit.ShiftDistance > 1f);
		Assert.True(L.undo.isShowing);
		Assert.True(hand.tutorialActive);
		Assert.True(L.input.allowUnsplits);

		// Undoing the split ends the tutorial, allows cuts again and sets the critter walking.
		L.undo.GetComponent<tk2dUIItem>().SimulateClick();
		EngineHost.RunSeconds(1.5f);
		Assert.Equal(0, L.sm.NumSplits);
		Assert.False(hand.tutorialActive);
		Assert.False(L.gc.tutorialRunning);
		Assert.True(L.input.allowSplits);
		Assert.Same(dude.walkState, dude.currentState);
		EngineHost.RunSeconds(4f);
		// Within 4 more seconds the ship has come down onto its landing point and opened its exit
		// area.
		Assert.True(Vector2.Distance(new Vector2(10, -4), ship.transform.position) < 0.01f, "ship at " + ship.transform.position);
		Assert.True(ship.exitArea.enabled);
	}

	[Fact]
	public void P21_PanningTutorialWaitsForAPanThenTheTapHandFollowsTheCritter()
	{
		PanningTutorial pan = Off("PanningTutorial").AddComponent<PanningTutorial>();
		TapCritterTutorial tap = Off("TapCritterTutorial").AddComponent<TapCritterTutorial>();
		MultisplitTutorial multi = Off("MultisplitTutorial").AddComponent<MultisplitTutorial>();
		Level L = Build(null);
		Ground(-12, 40, 0);
		WalkyDude dude = Critter(new Vector2(-6, 0.5f));
		pan.tutorial = Hand(); pan.panAnim = Gesture(new Vector2(-2, 0), new Vector2(2, 0));
		// The tap tutorial and the multisplit tutorial share one hand. The trigger object stands
		// at x −3.
		tap.tutorial = multi.tutorial = Hand(); tap.tapTutorial = Gesture(); tap.critter = dude;
		tap.triggerObject = Child("Trigger", null, -3, 0).gameObject.AddComponent<WorldObject>();
		foreach (Component c in new Component[] { pan, tap, multi }) c.gameObject.SetActive(true);
		EngineHost.RunSeconds(1.5f);
		Assert.True(L.gc.tutorialRunning);
		// The tutorial is running at 1.5 seconds, but the hand only shows a second later.
		Assert.False(pan.tutorial.tutorialActive);
		EngineHost.RunSeconds(1f);
		Assert.True(pan.tutorial.tutorialActive);
		Assert.False(L.input.allowSplits);
		Assert.Same(dude.levelStartState, dude.currentState);
		OnGesture(L, pan.tutorial, new Vector2(-2, 0), new Vector2(2, 0));

		Vector3 a = new Vector3(800, 500), b = new Vector3(1100, 500);
		EngineHost.SetTouches(T(a, TouchPhase.Began, 0), T(b, TouchPhase.Began, 1));
		EngineHost.Frame();
		// A 40-pixel move of both fingers counts as the pan. The hand hides while the fingers are
		// still down.
		EngineHost.SetTouches(T(a + new Vector3(40, 0), TouchPhase.Moved, 0), T(b + new Vector3(40, 0), TouchPhase.Moved, 1));
		EngineHost.RunFrames(2);
		Assert.False(pan.tutorial.tutorialActive);
		Assert.False(L.input.allowSplits);
		Assert.True(L.gc.tutorialRunning);
		EngineHost.SetTouches(T(a, TouchPhase.Ended, 0), T(b, TouchPhase.Ended, 1));
		EngineHost.RunFrames(2);
		// Cuts are allowed again, and the tutorial stops, only once the fingers lift.
		Assert.True(L.input.allowSplits);
		Assert.False(L.gc.tutorialRunning);

		// The level starts: once the critter walks past the trigger the tap hand follows it.
		EngineHost.RunSeconds(1f);
		Assert.Same(dude.walkState, dude.currentState);
		Assert.False(tap.tutorial.tutorialActive);
		// Runs at most 600 frames, stopping on the frame the hand appears, which happens as the
		// critter reaches the trigger at x −3.
		for (int i = 0; i < 600 && !tap.tutorial.tutorialActive; i++) EngineHost.Frame();
		Assert.InRange(dude.xform.position.x, -3f, -2.9f);
		Assert.Same(dude, tap.tutorial.critter);
		EngineHost.RunSeconds(1f);
		// One second later the hand stays between one unit behind the critter and 0.1 ahead of it.
		Assert.InRange(tap.tutorial.transform.position.x - dude.xform.position.x, -1f, 0.1f);
		// It gives up after tapAnimDuration, 4 s.
		EngineHost.RunSeconds(2.9f);
		Assert.True(tap.tutorial.tutorialActive);
		// At 4.1 seconds after the hand appeared it is gone. At 3.9 it was still showing.
		EngineHost.RunSeconds(0.2f);
		Assert.False(tap.tutorial.tutorialActive);
	}

	[Fact]
	public void P7_ParallaxLockedLayerMovesAgainstTheCameraAfterASplit()
	{
		Level L = Build(Square);
		SplittableMesh back = Piece("Backdrop", Square);
		// The backdrop sits at z 7.5, 22.5 units from a camera at −15, while the terrain sits at z
		// 0.
		back.transform.position = new Vector3(0, 0, 7.5f);
		back.lockParallaxOnSplit = true;
		back.gameObject.SetActive(true);
		GameObject go = Off("ParallaxLocker");
		Add<ParallaxLocker>(go, p => { p.splitManager = L.sm; p.cameraController = L.camCtl; });
		go.SetActive(true);
		EngineHost.RunSeconds(1.2f);
		// Before any split, panning leaves the backdrop where it is.
		L.camCtl.AddPanShift(new Vector3(-1, 0));
		EngineHost.Frame();
		Assert.Equal(7.5f, back.xform.position.z);
		Assert.Equal(0f, back.xform.position.x);

		// Split is called directly, so no touch input takes part in this cut.
		L.sm.Split(CutA, CutB, true);
		EngineHost.RunSeconds(1f);
		var backs = Pieces(back);
		var fronts = Pieces(L.terrain);
		// Records each piece's position after the split, so only the next pan's effect is
		// measured.
		Vector3[] b0 = backs.ConvertAll(m => m.xform.position).ToArray(), f0 = fronts.ConvertAll(m => m.xform.position).ToArray();
		// A locked piece at half the far depth shifts by half the camera's move, the other way; the front layer stays.
		L.camCtl.AddPanShift(new Vector3(-2, 0));
		EngineHost.Frame();
		for (int i = 0; i < 2; i++)
		{
			Assert.Equal(b0[i].x - 1f, backs[i].xform.position.x, 3);
			Assert.Equal(f0[i].x, fronts[i].xform.position.x, 3);
		}
	}

	[Fact]
	public void P7_ActivatedBeaconSwapsInTheNextTracker()
	{
		Level L = Build(null);
		Ship(new Vector2(10, -4), new Vector2(10, 20));
		CritterTracker first = Tracker(L, t => { });
		CritterTracker next = Add<CritterTracker>(Off("NextTracker"), c => c.settings = first.settings);
		GameObject trig = Off("TrackerTrigger");
		Add<CritterTrackerTrigger>(trig, t => t.newTracker = next);
		trig.SetActive(true);
		SplittableMesh dish = Piece("Beacon", new[] { new Vector2(-1, -4), new Vector2(1, -4), new Vector2(0, -2) });
		Switchable power = dish.gameObject.AddComponent<Switchable>();
		// shipArrivalDelay is 30 seconds, far longer than the 1.1 seconds this test waits after
		// switching the beacon on.
		Add<LandingBeacon>(dish.gameObject, b => { b.spineAnim = dish.gameObject.AddComponent<Spine.Unity.SkeletonAnimation>(); b.splittableMesh = dish; b.shipArrivalDelay = 30f; });
		dish.gameObject.SetActive(true);
		EngineHost.RunSeconds(1.5f);
		Assert.Same(first, L.gc.critterTracker);
		power.SwitchOn();
		// At 0.9 seconds after switching on, the first tracker is still active. At 1.1 seconds the
		// next one has taken over.
		EngineHost.RunSeconds(0.9f);
		Assert.True(first.gameObject.activeSelf);
		EngineHost.RunSeconds(0.2f);
		Assert.False(first.gameObject.activeSelf);
		Assert.True(next.gameObject.activeSelf);
		Assert.Same(next, L.gc.critterTracker);
	}

	[Fact]
	public void P22_PauseButtonAndEscapeStopTimeAndInput()
	{
		Level L = Play(Square);
		// OnClickPause needs the pause prefab and the UI anchor in place before it is called.
		L.gc.pausePrefab = EngineHost.Asset(() => { GameObject p = new GameObject("Pause"); p.AddComponent<PauseScreen>(); return p; });
		L.gc.uiCenterAnchor = new GameObject("Anchor").transform;
		L.gc.OnClickPause();
		Assert.True(L.gc.isPaused);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(L.input.inputEnabled);
		Assert.True(L.undo.Disabled);
		EngineHost.RunFrames(2);
		// Escape is pressed and released on separate frames, which resumes the game.
		EngineHost.KeyDown(KeyCode.Escape);
		EngineHost.Frame();
		EngineHost.KeyUp(KeyCode.Escape);
		EngineHost.Frame();
		Assert.False(L.gc.isPaused);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(L.input.inputEnabled);
		Assert.False(L.undo.Disabled);
	}

	[Fact]
	public void Cuts_ConcaveShapeKeepsEachPostAsItsOwnColliderAndAMissLeavesTheMeshWhole()
	{
		// The U's area is the 8 by 8 square minus the 4 by 6 gap: 64 − 24 = 40.
		Level L = Play(U);
		// The cut at y 1 takes the top 3 units of both posts, each 2 wide: 6 + 6 = 12 above the
		// cut and 28 below.
		L.sm.Split(new Vector2(-6, 1), new Vector2(6, 1), true);
		EngineHost.RunSeconds(1f);
		var pieces = Pieces(L.terrain);
		Assert.Equal(2, pieces.Count);
		// The top piece is the one centred above y 0.5 with less than 20 units of area.
		SplittableMesh top = pieces.Find(p => p.xform.position.y + p.boundingCircleCenter.y > 1f - 0.5f && Area(p) < 20f);
		SplittableMesh bottom = pieces.Find(p => p != top);
		Assert.Equal(12f, Area(top), 2);
		Assert.Equal(28f, Area(bottom), 2);
		// The two posts above the cut stay one mesh, but each keeps its own 6-unit collider
		// outline.
		Assert.Equal(2, top.NumActivePhysics);
		Assert.Equal(1, bottom.NumActivePhysics);
		foreach (int i in new[] { 0, 1 })
			Assert.Equal(6f, Mathf.Abs(Util.GetPolygonArea(new FastValueList<Vector2>(top.GetPhysics(i)))), 2);

		// A line past the shape still makes a split, but cuts nothing: the mesh moves whole with its side.
		L.sm.Split(new Vector2(10, -6), new Vector2(11, 6), true);
		// A line wholly right of the shape still records a split. Both existing pieces are put on
		// a side and none is cut.
		EngineHost.RunSeconds(1f);
		SplitData miss = L.sm.CurrentSplit;
		Assert.Equal(2, L.sm.NumSplits);
		Assert.Equal(0, miss.createdMeshes.Count);
		Assert.Equal(0, miss.deactivatedMeshes.Count);
		Assert.Equal(2, miss.leftList.Count + miss.rightList.Count);
		Assert.True(top.enabled && bottom.enabled);
	}

	[Fact]
	public void Unsplit_UndoesCutsNewestFirstAndRestoresTheWholeMesh()
	{
		Level L = Play(Square);
		Drag(L, CutA, CutB);
		EngineHost.RunSeconds(1f);
		// An unlocked line turns a touch into a slide, so the line is locked before the next cut.
		L.input.LockSplitLine(true);
		// This cut crosses both halves of the first cut, replacing 2 meshes with 4.
		Drag(L, new Vector2(-6, 1.5f), new Vector2(6, 0.5f));
		EngineHost.RunSeconds(1f);
		Assert.Equal(2, L.sm.NumSplits);
		SplitData first = L.sm.GetSplit(0), second = L.sm.GetSplit(1);
		Assert.Equal(4, second.createdMeshes.Count);
		Assert.Equal(2, second.deactivatedMeshes.Count);
		Assert.Equal(4, SplittableMesh.meshList.Count);
		Vector2 p = new Vector2(3, 3);
		// Mapping a point through the splits and back again returns the same point.
		Assert.Equal(p, (Vector2)L.sm.GetUnsplitPosition(L.sm.GetSplitPosition(p)));

		// Two quick presses: the second is queued while the first animates, and they run newest first.
		var order = new List<SplitData>();
		// Records each unsplit in the order it finishes.
		L.sm.OnUnSplit += d => order.Add(d);
		tk2dUIItem undo = L.undo.GetComponent<tk2dUIItem>();
		undo.SimulateClick();
		EngineHost.Frame();
		// The second click comes while the first unsplit is still animating.
		undo.SimulateClick();
		EngineHost.RunSeconds(2f);
		Assert.Equal(new[] { second, first }, order);
		Assert.Equal(0, L.sm.NumSplits);
		Assert.True(L.terrain.enabled);
		Assert.Equal(0, L.terrain.children.Count);
		// After both undos, the whole terrain is once again the only registered mesh.
		Assert.Equal(1, SplittableMesh.meshList.Count);
		Assert.Equal(Vector3.zero, L.terrain.xform.position);
		Assert.Equal(64f, Area(L.terrain), 2);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void CameraConstraint_CentresAViewLargerThanTheBounds()
	{
		Level L = Play(Square);
		// The bounds are 24 by 10. At FoV 60 and 15 units back the view is 2·15·tan 30° ≈ 17.3
		// tall, taller than the bounds, so the camera is held at their centre, y 0 and x (−2 +
		// 22)/2 = 10, whatever the pan.
		L.camCtl.SetCameraBoundsRect(Rect.MinMaxRect(-2, -5, 22, 5));
		L.camCtl.AddPanShift(new Vector3(-3, 4));
		Assert.Equal(10f, L.cam.transform.position.x, 2);
		Assert.Equal(0f, L.cam.transform.position.y, 2);
		// Zoom requests beyond the limits are clamped to the 60 to 90 FoV range set in Build, and
		// the camera stays centred.
		L.camCtl.ZoomToTarget(-10f, new Vector3(960, 540));
		Assert.Equal(60f, L.camCtl.targetFoV);
		L.camCtl.ZoomToTarget(100f, new Vector3(960, 540));
		Assert.Equal(90f, L.camCtl.targetFoV);
		Assert.Equal(10f, L.cam.transform.position.x, 2);
	}
}
