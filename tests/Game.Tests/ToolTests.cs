/*
 * Drives the game's debug and test tooling through whole scenes: post effects and terrain shading,
 * the automatic scene-by-scene test runner, stress scenes that cut and shift terrain, cheats and
 * demo resets, a temporary level select, chat tools, editor snappers, and input and tracker
 * debugging. The constructor clears the static singletons and registries the tests touch, so each
 * test starts from empty globals. The helpers assemble objects the way prefabs and scenes hold
 * them: MakeGlobals registers the Globals resource, Level builds a playable level under an
 * inactive root and then activates it, and Until steps frames until a condition holds or a frame
 * limit runs out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// D1–D7: effects, automatic test runs, stress scenes, cheats, temporary level select, Twitch tools
// and debug helpers, driven through the engine stand-in's frames.
public class ToolTests : EngineTest
{
	public ToolTests()
	{
		// xUnit creates a new class instance for each test, so this runs before every test and
		// nulls each listed static instance through reflection, public or not. Otherwise a
		// singleton left over from an earlier test would be reused.
		foreach (var (t, f) in new[] { (typeof(Globals), "_instance"), (typeof(GameModel), "_instance"), (typeof(UserProfile), "_instance"), (typeof(TatManager), "_instance"),
			(typeof(AudioLibrary), "_instance"), (typeof(GameController), "instance"), (typeof(PostEffectsCamera), "instance"), (typeof(AutoTestRunner), "instance") })
			t.GetField(f, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, null);
		// TatManager's private setupComplete flag is reset as well, so that setup can run again in
		// this test.
		typeof(TatManager).GetField("setupComplete", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		TatPoolHostController._instance = null;
		TatPoolHostController.hasSetup = false;
		TatListener._instance = null;
		TatListener.Transform = null;
		SceneAudio.instance = null;
		GameController.levelConfig = default;
		AreaManager.Instance.areas.Clear();
		SplittableMesh.meshList.Clear();
		SplittableMesh.dynamicMeshList.Clear();
		ObjectRegistry.Cleanup();
	}

	/// <summary>
	/// Components added to an inactive object don't wake until SetActive(true), which gives the
	/// test time to fill their fields first.
	/// </summary>
	static GameObject Inactive(string name)
	{
		GameObject g = new GameObject(name);
		g.SetActive(false);
		return g;
	}

	static GameObject Child(string name, Transform parent)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		return g;
	}

	// Globals with the audio library and the audio system's prefab, as the project's Resources hold them.
	static Globals MakeGlobals(params LevelData[] levels)
	{
		// The audio system's prefab is made first because the Globals builder stores it on
		// _tatManagerPrefab.
		GameObject tat = TatManagerPrefab();
		Globals globals = EngineHost.Asset(() => Add<Globals>(new GameObject("Globals"), g => { g._audioLibrary = g.gameObject.AddComponent<AudioLibrary>(); g._tatManagerPrefab = tat; }));
		globals.levelData = new List<LevelData>(levels);
		// Registered under the resource name "Globals", so code that loads Globals by that name
		// finds this object. levelData holds only the levels passed in, and is empty when none are
		// given.
		EngineHost.RegisterResource("Globals", globals.gameObject);
		return globals;
	}

	// An object pool whose prefab build makes: a split piece, or the split line with its torn edges and handle.
	static ObjectPool Pool(Transform parent, Func<GameObject, Component> build)
	{
		// build runs once on the new prefab object. Its Component return value is ignored; it only
		// lets the callers pass a single expression.
		GameObject prefab = EngineHost.Asset(() =>
		{
			GameObject g = new GameObject("Pooled");
			build(g);
			return g;
		});
		return Add<ObjectPool>(Child("Pool", parent), p => p.prefab = prefab);
	}

	static TornEdgeGeometry2 Edge(Transform parent)
	{
		GameObject g = Child("Edge", parent);
		g.AddComponent<MeshFilter>();
		g.AddComponent<MeshRenderer>();
		return Add<TornEdgeGeometry2>(g, e => { e.texSize = Vector2.one; e.dimensions = new Vector2(0.2f, 60f); });
	}

	static SplitMesh Piece(GameObject g, bool physics)
	{
		g.AddComponent<MeshFilter>();
		g.AddComponent<MeshRenderer>();
		// Physics pieces get an EdgeCollider2D that starts disabled. For other pieces GetComponent
		// finds none, so edgeCollider stays null.
		if (physics) g.AddComponent<EdgeCollider2D>().enabled = false;
		SplittableMesh sm = g.AddComponent<SplittableMesh>();
		return Add<SplitMesh>(g, m => { m.meshFilter = g.GetComponent<MeshFilter>(); m.meshRenderer = g.GetComponent<MeshRenderer>(); m.splittableMesh = sm; m.xform = g.transform; m.gameObject = g; m.edgeCollider = g.GetComponent<EdgeCollider2D>(); });
	}

	// A level as its scene file holds it: camera, split system, input, undo button and the game
	// controller, built under an inactive root that wakes at once; terrain is an 8x8 square.
	static GameController Level(Action<GameObject> extra = null)
	{
		// Everything is built under an inactive root, so every component wakes together at
		// SetActive(true), after all cross-references have been set.
		GameObject root = Inactive("Level");
		GameObject camObj = Child("GameCamera", root.transform);
		// The MainCamera tag lets Camera.main lookups find this camera.
		camObj.tag = "MainCamera";
		camObj.transform.position = new Vector3(0f, 0f, -15f);
		Camera cam = camObj.AddComponent<Camera>();
		CameraController cc = Add<CameraController>(camObj, c => c.cam = cam);
		// The shaker moves a child "Shake" transform, not the camera object itself.
		cc.shaker = Add<Shaker>(camObj, k => k._transform = Child("Shake", camObj.transform).transform);
		GameObject gcObj = Child("GameController", root.transform);
		GameController gc = gcObj.AddComponent<GameController>();
		SplitManager sm = gc.splitManager = gcObj.AddComponent<SplitManager>();
		sm.splitter = Add<Splitter>(gcObj, s => s.worldCamera = cam);
		// The cutter gets two pools: plain pieces, and pieces that carry a disabled edge collider
		// for physics.
		sm.splitter.cutter = Add<Cutter>(gcObj, c => { c.meshPool = Pool(gcObj.transform, g => Piece(g, false)); c.physicsMeshPool = Pool(gcObj.transform, g => Piece(g, true)); });
		sm.splitter.splitLineObjectPool = Pool(gcObj.transform, g =>
		{
			SplitLineVisuals v = g.AddComponent<SplitLineVisuals>();
			v.sprite = g.AddComponent<tk2dSprite>();
			v.tornEdgeGeometry = Edge(g.transform);
			v.tornEdgeShading = Edge(g.transform);
			GameObject h = Child("Handle", Child("Container", g.transform).transform);
			// The handle sits under a "Container" child, and its container field points at that
			// parent.
			return v.rightHandle = Add<SplitLineHandle>(h, k => { k.sprite = h.AddComponent<tk2dSprite>(); k.collider = h.AddComponent<BoxCollider>(); k.uiItem = h.AddComponent<tk2dUIItem>(); k.shaker = h.AddComponent<Shaker>(); k.container = h.transform.parent; });
		});
		sm.animator = Add<SplitAnimator>(gcObj, a => a.splitManager = sm);
		sm.previewer = Add<SplitPreviewer>(gcObj, p => p.splitManager = sm);
		GameObject preview = Child("Preview", gcObj.transform);
		preview.AddComponent<MeshFilter>();
		preview.AddComponent<MeshRenderer>();
		sm.previewer.previewLine = Add<TornEdgeGeometry>(preview, e => { e.texSize = Vector2.one; e.dimensions = new Vector2(0.2f, 60f); });
		sm.previewer.splitAnimationLine = Child("Swipe", gcObj.transform).AddComponent<tk2dSlicedSprite>();
		sm.dynamicSplitter = Add<DynamicSplitter>(gcObj, d => d.splitter = sm.splitter);
		GameObject undo = Child("Undo", root.transform);
		sm.input = Add<ShiftInputManager>(gcObj, i => { i.splitManager = sm; i.camController = cc; i.inputCamera = cam; i.enableClassifierPerfLogs = false; });
		sm.input.undoButton = Add<UndoButton>(undo, u => { u.splitManager = sm; u.sprite = undo.AddComponent<tk2dSprite>(); });
		// Reflection fills all five public tween fields with a 0.1 s scale-to-one tween, so
		// presses and show/hide calls on the undo button have data to run.
		foreach (string f in new[] { "pressTween", "releaseTween", "showTween", "hideTween", "highlightTween" })
			typeof(UndoButton).GetField(f).SetValue(sm.input.undoButton, new TweenData { target = undo, type = TweenData.TweenType.scale, vectorTarget = Vector3.one, duration = 0.1f });
		gc.inputSystem = Add<InputSystem>(gcObj, i => { i.worldCamera = cam; i.splitManager = sm; i.cameraController = cc; i.uiCamera = cam; });
		gc.cameraController = cc;
		gc.gameCamera = cam;
		gc.colliderQuerySystem = gcObj.AddComponent<ColliderQuerySystem>();
		GameObject terrain = Child("Terrain", root.transform);
		terrain.layer = Layers.WORLD_INT;
		// The terrain is an 8 by 8 square on the world layer, from −4 to 4 on both axes. Its mesh,
		// physics shape and the SplittableMesh's convex hull are all built from this outline.
		Vector2[] square = { new Vector2(-4f, -4f), new Vector2(4f, -4f), new Vector2(4f, 4f), new Vector2(-4f, 4f) };
		terrain.AddComponent<MeshFilter>().sharedMesh = ShapeGenerator.BuildMesh(square, new ShapeGenerator.ShapeSettings());
		terrain.AddComponent<MeshRenderer>();
		ShapeGenerator.BuildMeshPhysics(terrain, square);
		SplittableMesh smesh = terrain.AddComponent<SplittableMesh>();
		ConvexHullGenerator.Compute(terrain.GetComponent<MeshFilter>().sharedMesh, null, smesh.convexHull);
		// extra runs before activation, so whatever it adds wakes along with the rest of the
		// level.
		extra?.Invoke(root);
		root.SetActive(true);
		return gc;
	}

	static void Until(Func<bool> done, int frames = 600)
	{
		// Stops at the first frame on which done returns true, or after the given number of
		// frames. It doesn't fail by itself; the assertions that follow catch a condition that
		// never came true.
		for (int i = 0; i < frames && !done(); i++) EngineHost.Frame();
	}

	/// <summary>
	/// Reads the material's main-texture scale and offset: x and y are the scale, z and w the
	/// offset.
	/// </summary>
	static Vector4 ST(Material m) => m.GetVector(Shader.PropertyToID("_MainTex_ST"));

	[Fact]
	public void D1_PostEffectsTornEdgeShadingLightingAndFlashers()
	{
		Camera main = Make<Camera>("main");
		main.gameObject.tag = "MainCamera";
		GameObject camObj = Inactive("fxcam");
		camObj.AddComponent<Camera>();
		PostEffectsCamera fxCam = camObj.AddComponent<PostEffectsCamera>();
		// mainCamera is set while the object is still inactive, so it is in place when the effects
		// camera wakes.
		fxCam.mainCamera = main;
		camObj.SetActive(true);

		GameObject edge = Inactive("edge");
		edge.AddComponent<MeshFilter>();
		Material edgeMat = new Material(new Shader());
		edge.AddComponent<MeshRenderer>().sharedMaterial = edgeMat;
		TornEdgeGeometry geo = edge.AddComponent<TornEdgeGeometry>();
		geo.dimensions = new Vector2(4f, 2f);
		geo.texSize = Vector2.one;
		geo.uvRect = new UVRect(0f, 0f, 1f, 1f);
		// With dimensions 4 by 2, the quad runs from (−2, −1) to (2, 1). alphaTopExtend adds a row
		// one unit above the top at y = 2, and the test expects that row to have zero alpha.
		geo.alphaTopExtend = 1f;
		TornEdgePostEffect torn = edge.AddComponent<TornEdgePostEffect>();
		torn.renderOrder = 2;
		GameObject tintObj = Inactive("tint");
		tintObj.AddComponent<MeshFilter>().sharedMesh = new Mesh();
		Material tintMat = new Material(new Shader());
		tintObj.AddComponent<MeshRenderer>().sharedMaterial = tintMat;
		PostEffect tint = tintObj.AddComponent<PostEffect>();
		tint.renderOrder = 1;
		tint.needsScreenTexture = false;
		edge.SetActive(true);
		tintObj.SetActive(true);

		// Effects are listed by renderOrder, so tint (1) comes before torn (2) regardless of the
		// order in which they were enabled.
		Assert.Equal(new PostEffect[] { tint, torn }, fxCam.effects);
		Mesh mesh = edge.GetComponent<MeshFilter>().sharedMesh;
		Assert.Same(mesh, torn.mesh);
		Vector3[] v = mesh.vertices;
		Assert.Equal(new Vector3(-2f, -1f, 0f), v[0]);
		Assert.Equal(new Vector3(2f, 1f, 0f), v[3]);
		Assert.Equal(new Vector3(-2f, 2f, 0f), v[4]);
		Assert.Equal(2f, mesh.uv[3].y, 4);
		Assert.Equal(0, mesh.colors32[4].a);

		// After one frame, the effects camera has made a screen-sized render texture, set it as
		// the main camera's target, and given it to effects that need the screen. tint asked for
		// none, so its material has no _MainTex.
		EngineHost.Frame();
		Assert.True(fxCam.enabled);
		Assert.NotNull(fxCam.renderTexture);
		Assert.Same(fxCam.renderTexture, main.targetTexture);
		Assert.Equal(Screen.width, fxCam.renderTexture.width);
		Assert.Same(fxCam.renderTexture, edgeMat.GetTexture("_MainTex"));
		Assert.Null(tintMat.GetTexture("_MainTex"));

		// MaskEndX 0.5 moves the right edge from x = 2 to −2 + 0.5 × 4 = 0.
		geo.MaskEndX = 0.5f;
		EngineHost.Frame();
		Assert.Equal(0f, mesh.vertices[1].x, 4);
		// With both effects gone, the list is empty, the camera disables itself and the main
		// camera renders to the screen again.
		edge.SetActive(false);
		tint.enabled = false;
		EngineHost.Frame();
		Assert.Empty(fxCam.effects);
		Assert.False(fxCam.enabled);
		Assert.Null(main.targetTexture);

		// Terrain shading: the overlay builds its 4x4 grid; the replacement instances shaded materials and writes UV2.
		GameObject shaderObj = new GameObject("area");
		shaderObj.transform.position = new Vector3(10f, 0f, 0f);
		TerrainShader area = shaderObj.AddComponent<TerrainShader>();
		area.width = 5f;
		area.height = 2f;
		GameObject overlayObj = new GameObject("overlay");
		overlayObj.AddComponent<MeshFilter>();
		TerrainShaderOverlay overlay = overlayObj.AddComponent<TerrainShaderOverlay>();
		overlay.meshRenderer = overlayObj.AddComponent<MeshRenderer>();
		overlay.baseMaterial = new Material(new Shader());
		overlay.genWidth = 2f;
		overlay.genHeight = 1f;
		overlay.outerPadding = 1f;
		Texture2D shadeTex = new Texture2D(4, 4);
		overlay.texture = shadeTex;
		// Vertex 0 is the padded corner, −(genWidth + outerPadding), −(genHeight + outerPadding) =
		// (−3, −2). Vertex 10 lands on the inner corner (genWidth, genHeight).
		overlay.ManualRegenerate();
		Mesh grid = overlayObj.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(new Vector3(-3f, -2f, 0f), grid.vertices[0]);
		Assert.Equal(new Vector3(2f, 1f, 0f), grid.vertices[10]);
		Assert.Equal(new Vector2(1f, 0f), grid.uv[2]);
		Assert.Same(shadeTex, overlay.meshRenderer.sharedMaterial.mainTexture);
		overlayObj.AddComponent<SplittableMesh>();

		GameObject terrain = new GameObject("terrain") { tag = "ShadedTerrain" };
		terrain.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(5f, -2f, 0f), new Vector3(15f, 2f, 0f), new Vector3(10f, 0f, 0f) }, triangles = new[] { 0, 1, 2 } };
		Material terrainMat = new Material(new Shader());
		terrainMat.SetTexture("_ShadingTex", null);
		terrain.AddComponent<MeshRenderer>().sharedMaterial = terrainMat;
		terrain.AddComponent<SplittableMesh>();
		TerrainShaderReplacement shading = Make<TerrainShaderReplacement>();
		shading.overlay = overlay;
		shading.terrainShader = area;
		shading.texture = shadeTex;
		EngineHost.RunFrames(2);
		// The width and height of 5 and 2 act as half-sizes around (10, 0): the minimum corner is
		// (5, −2) and the full size is (10, 4).
		Assert.Equal(new Vector4(5f, -2f, 10f, 4f), shading.shadingArea);
		Material shaded = terrain.GetComponent<MeshRenderer>().sharedMaterial;
		// The shaded renderer gets its own material instance, and the original keeps its null
		// _ShadingTex.
		Assert.NotSame(terrainMat, shaded);
		Assert.Same(shadeTex, shaded.GetTexture("_ShadingTex"));
		Assert.Null(terrainMat.GetTexture("_ShadingTex"));
		Vector2[] uv2 = terrain.GetComponent<MeshFilter>().sharedMesh.uv2;
		// UV2 is the position inside the area divided by its size: (15, 2) maps to (10/10, 4/4) =
		// (1, 1), and (10, 0) maps to (0.5, 0.5).
		Assert.Equal(new Vector2(1f, 1f), uv2[1]);
		Assert.Equal(new Vector2(0.5f, 0.5f), uv2[2]);
		// Once the replacement is running, the overlay's renderer and its SplittableMesh are both
		// switched off.
		Assert.False(overlay.meshRenderer.enabled);
		Assert.False(overlayObj.GetComponent<SplittableMesh>().enabled);

		// Lighting, scrolling texture, material copies and flashers.
		Light light = Make<Light>();
		GameObject lit = Inactive("lighting");
		LightingSetup setup = lit.AddComponent<LightingSetup>();
		setup.applySettingsAutomatically = true;
		setup.backgroundColor = Color.blue;
		setup.ambientColor = Color.red;
		setup.lightType = LightType.Spot;
		setup.lightIntensity = 3f;
		// applySettingsAutomatically applies the colours and light settings without any call from
		// the test; they are checked after nine frames.
		lit.SetActive(true);
		GameObject scroll = Inactive("scroll");
		Material shared = new Material(new Shader());
		scroll.AddComponent<MeshRenderer>().sharedMaterial = shared;
		TexCoordAnimator anim = scroll.AddComponent<TexCoordAnimator>();
		anim.animSpeed = new Vector2(0.5f, 2f);
		// The renderer ends up with a copy of the material, but the scroll offsets asserted below
		// are read from the original material.
		scroll.AddComponent<MaterialDuplicator>();
		scroll.SetActive(true);
		Material copy = scroll.GetComponent<MeshRenderer>().sharedMaterial;
		Assert.NotSame(shared, copy);
		tk2dSprite sprite = Make<tk2dSprite>();
		Flasher flasher = sprite.gameObject.AddComponent<Flasher>();
		// SetData applies the flash colour at once. The checks after 9 frames and then 12 more
		// expect the sprite to turn back to white and then red again.
		flasher.SetData(Color.red, sprite, 0.2f, 0.1f);
		Assert.Equal(Color.red, sprite.color);
		tk2dSprite pulse = Make<tk2dSprite>();
		SineFlasher sine = pulse.gameObject.AddComponent<SineFlasher>();
		sine.sprite = pulse;
		sine.fromColor = Color.black;
		sine.toColor = Color.white;

		EngineHost.RunFrames(9);
		Assert.Equal(Color.red, RenderSettings.ambientLight);
		Assert.Equal(Color.blue, main.backgroundColor);
		Assert.Equal(LightType.Spot, light.type);
		Assert.Equal(3f, light.intensity);
		Vector4 st = ST(shared);
		// The offsets are animSpeed times the current time, wrapped into the 0 to 1 range.
		Assert.Equal((0.5f * Time.time) % 1f, st.z, 4);
		Assert.Equal((2f * Time.time) % 1f, st.w, 4);
		Assert.Equal(Color.white, sprite.color);
		// The red channel follows sin(time) mapped into 0 to 1, blended from black to white.
		Assert.Equal(Mathf.Sin(Time.time) * 0.5f + 0.5f, pulse.color.r, 4);
		EngineHost.RunFrames(12);
		Assert.Equal(Color.red, sprite.color);
		// Destroying the scrolling object resets the original material's scale and offset to the
		// identity (1, 1, 0, 0).
		UnityEngine.Object.Destroy(scroll);
		EngineHost.Frame();
		Assert.Equal(new Vector4(1f, 1f, 0f, 0f), ST(shared));
	}


	// A critter as its prefab holds it, dropped between two walls on the level's terrain, so that it
	// turns back and forth and then has no way out.
	static void TrappedCritter(GameObject root)
	{
		// The walls stand at x = ±1.5 and are 1 wide, so their inner faces at ±1 leave a 2-unit
		// gap. The critter's diameter is 1, and its wall distance of 1 reaches both walls from the
		// middle.
		foreach (float x in new[] { -1.5f, 1.5f })
		{
			GameObject wall = Child("Wall", root.transform);
			wall.layer = Layers.WORLD_INT;
			wall.transform.position = new Vector3(x, 5f, 0f);
			wall.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
		}
		WalkyDudeConfig config = EngineHost.Asset(() => new GameObject("DudeConfig").AddComponent<WalkyDudeConfig>());
		config.layerMask = 1 << Layers.WORLD_INT;
		config.radius = 0.5f;
		config.groundDistance = 0.7f;
		config.wallDistance = 1f;
		config.extraWallDistance = 0.1f;
		GameObject g = Child("Critter", root.transform);
		g.layer = Layers.CRITTER_INT;
		// The terrain top is at y = 4. A radius-0.5 body at y 4.6 hangs 0.1 above it, within the
		// 0.7 ground distance.
		g.transform.position = new Vector3(0f, 4.6f, 0f);
		Rigidbody2D body = Add<Rigidbody2D>(g, b => b.constraints = RigidbodyConstraints2D.FreezeRotation);
		g.AddComponent<CircleCollider2D>().radius = 0.5f;
		GameObject ship = Child("ShippyDude", g.transform);
		// ShippyDude starts disabled. waitOnStart false lets the critter start walking on its
		// first frames.
		ShippyDude shippy = Add<ShippyDude>(ship, d => d.enabled = false);
		shippy.spineAnim = ship.AddComponent<SkeletonAnimation>();
		Add<WalkyDude>(g, d =>
		{
			d.config = config;
			d.soundConfig = ScriptableObject.CreateInstance<WalkyDudeAudioLibrary>();
			d.body = body;
			d.worldObject = g.AddComponent<WorldObject>();
			d.brent = Child("brent", g.transform).AddComponent<SkeletonAnimation>();
			d.meshRenderer = d.brent.GetComponent<MeshRenderer>();
			d.shippyDude = shippy;
			d.speed = 0.5f;
			d.maxSpeed = 2f;
			d.waitOnStart = false;
		});
	}

	[Fact]
	public void D2_AutoTestRunnerPassesAndFailsScenesInTurn()
	{
		MakeGlobals();
		EngineHost.RegisterScene("T1", () => Level(root => {
			// T1 runs at double speed and passes after 0.5 s; T2 fails after 0.5 s.
			TestConfig config = root.AddComponent<TestConfig>();
			config.timeSpeedup = 2f;
			config.passAfterSeconds = 0.5f;
		}));
		EngineHost.RegisterScene("T2", () => Level(root => root.AddComponent<TestConfig>().failAfterSeconds = 0.5f));
		EngineHost.RegisterScene("Stuck", () => Level(root => { TrappedCritter(root); root.AddComponent<AssertCrittersGetStuck>(); }));
		EngineHost.RegisterScene("NotStuck", () => Level(root => { TrappedCritter(root); root.AddComponent<AssertCrittersNotGetStuck>(); }));
		GameObject runnerObj = Inactive("runner");
		AutoTestRunner runner = runnerObj.AddComponent<AutoTestRunner>();
		runner.scenes = new List<string> { "T1", "T2" };
		runnerObj.SetActive(true);
		EngineHost.Frame();
		Assert.Equal("T1", SceneManager.GetActiveScene().name);
		Assert.Equal(2f, Time.timeScale);
		float start = Time.time;
		Until(() => runner.testsPassed > 0);
		// Time.time moves at the scaled rate, so passAfterSeconds is counted in game time and the
		// pass lands between 0.5 and 0.55.
		Assert.InRange(Time.time - start, 0.5f, 0.55f);
		EngineHost.Frame();
		Assert.Equal("T2", SceneManager.GetActiveScene().name);
		// Under the runner, the game controller of the loaded scene has its death sequence
		// disabled.
		Assert.True(GameController.instance.disableDeathSequence);
		EngineHost.RunSeconds(0.45f);
		Assert.Empty(runner.failedTests);
		Until(() => runner.testsFailed > 0);
		Assert.Equal(new[] { "T2" }, runner.failedTests);
		// Finishing the last listed scene counts a loop, raises TimeScaler to 1.5 and starts again
		// at T1, now at 2 × 1.5 = 3.
		Assert.Equal(1, runner.numLoops);
		Assert.Equal(1.5f, AutoTestRunner.TimeScaler);
		EngineHost.Frame();
		Assert.Equal("T1", SceneManager.GetActiveScene().name);
		Assert.Equal(3f, Time.timeScale);

		// A critter boxed in by walls goes to its stuck state: one scene fails on it, the other passes,
		// each once, and every listed scene runs once, in order.
		List<string> walked = new List<string>();
		// walked records every scene load, including the T1 that starts the next loop.
		SceneManager.sceneLoaded += (scene, mode) => walked.Add(scene.name);
		runner.scenes = new List<string> { "T1", "NotStuck", "Stuck", "T2" };
		int passed = runner.testsPassed, loops = runner.numLoops;
		runner.StartTests();
		Until(() => runner.numLoops > loops, 2000);
		EngineHost.Frame();
		Assert.Equal(new[] { "T1", "NotStuck", "Stuck", "T2", "T1" }, walked);
		Assert.Equal(passed + 2, runner.testsPassed);
		// T1 and Stuck pass, while NotStuck and T2 fail. Their names are added after the T2 from
		// the first round, so failedTests keeps every failure in order.
		Assert.Equal(new[] { "T2", "NotStuck", "T2" }, runner.failedTests);
	}


	/// <summary>
	/// A square of side 2 × half, centred on at.
	/// </summary>
	static SplittableMesh Block(Transform parent, Vector3 at, float half)
	{
		GameObject g = Child("Block", parent);
		g.transform.position = at;
		Vector2[] box = { new Vector2(-half, -half), new Vector2(half, -half), new Vector2(half, half), new Vector2(-half, half) };
		g.AddComponent<MeshFilter>().sharedMesh = ShapeGenerator.BuildMesh(box, new ShapeGenerator.ShapeSettings());
		g.AddComponent<MeshRenderer>();
		return g.AddComponent<SplittableMesh>();
	}

	[Fact]
	public void D3_StressScenesCutShiftToggleTweenAndTrack()
	{
		MakeGlobals();
		TestPerfCutter cutter = null;
		TestMarkDynamicBug toggler = null;
		TestXFormTween mover = null;
		TestArea area = null;
		SplittableMesh backdrop = null;
		TestStaticRebuilder rebuilder = null;
		Level(root =>
		{
			root.AddComponent<MovingBackgroundTest>();
			backdrop = Block(root.transform, new Vector3(10f, 0f, 30f), 1f);
			backdrop.lockParallaxOnSplit = true;
			// Its splittableMesh is set after Level returns, once the terrain can be found by
			// name.
			rebuilder = Add<TestStaticRebuilder>(root, r => r.frequency = 0.5f);
			// The cutter waits 0.5 s, makes two cuts from (−1, −6) toward the target at (1, 6),
			// slides by 0.1 and moves the next cut by (2, 0, 0).
			cutter = Add<TestPerfCutter>(Child("Cutter", root.transform), c => { c.delay = 0.5f; c.numCuts = 2; c.slide = 0.1f; c.offsetPerCut = new Vector3(2f, 0f, 0f); });
			cutter.transform.position = new Vector3(-1f, -6f, 0f);
			cutter.targXform = Child("Target", root.transform).transform;
			cutter.targXform.position = new Vector3(1f, 6f, 0f);
			toggler = Add<TestMarkDynamicBug>(Child("Toggler", root.transform), t => { t.interval = 0.3f; t.sprite = t.gameObject.AddComponent<tk2dSprite>(); });
			toggler.testObj = Block(root.transform, new Vector3(20f, 0f, 0f), 1f);
			mover = Add<TestXFormTween>(Child("Mover", root.transform), m => { m.marker = Child("Marker", root.transform).transform; m.config = new SuperSimpleTweenSettings(0.2f, GoEaseType.Linear); });
			mover.targets = new List<Transform> { Child("A", root.transform).transform, Child("B", root.transform).transform };
			mover.targets[0].position = new Vector3(3f, 0f, 0f);
			mover.targets[1].position = new Vector3(0f, 3f, 0f);
			GameObject areaObj = Child("Area", root.transform);
			areaObj.transform.position = new Vector3(30f, 0f, 0f);
			area = areaObj.AddComponent<TestArea>();
			BaseArea.SubArea sub = new BaseArea.SubArea { xform = areaObj.transform, parent = area };
			sub.points.AddRange(new[] { new Vector2(-1f, -1f), new Vector2(-1f, 1f), new Vector2(1f, 1f), new Vector2(1f, -1f) });
			BaseArea.CalculateBounds(sub);
			area.subAreas.Add(sub);
			Transform inside = Child("In", root.transform).transform, outside = Child("Out", root.transform).transform;
			inside.position = new Vector3(30.5f, 0f, 0f);
			outside.position = new Vector3(35f, 0f, 0f);
			area.testObjects = new List<Transform> { inside, outside };
		});
		SplitManager sm = GameController.instance.splitManager;
		rebuilder.splittableMesh = GameObject.Find("Terrain").GetComponent<SplittableMesh>();
		EngineHost.RunSeconds(0.25f);
		// By 0.25 s the 0.2 s tween has carried the marker onto the first target.
		Assert.Equal(new Vector3(3f, 0f, 0f), mover.marker.position);
		// Only "In", 0.5 units inside the 2 by 2 area centred at (30, 0), counts as an occupant;
		// "Out" at x 35 does not.
		Assert.Equal(new[] { GameObject.Find("In") }, area.occupantList);
		Assert.Equal(Color.Lerp(Color.red, Color.green, Mathf.PingPong(Time.time, 1f)), toggler.sprite.color);
		EngineHost.RunSeconds(0.1f);
		// After the first 0.3 s interval the block is marked dynamic and moves from meshList to
		// dynamicMeshList. It moves back after the next interval.
		Assert.True(toggler.testObj.isDynamic);
		Assert.True(SplittableMesh.dynamicMeshList.Contains(toggler.testObj));
		Assert.False(SplittableMesh.meshList.Contains(toggler.testObj));
		EngineHost.RunSeconds(0.3f);
		Assert.False(toggler.testObj.isDynamic);
		Assert.True(SplittableMesh.meshList.Contains(toggler.testObj));

		// By 0.65 s the first cut, due after the 0.5 s delay, has been made.
		Assert.Equal(1, sm.NumSplits);
		EngineHost.RunSeconds(1f);
		SplitData first = sm.CurrentSplit;
		Assert.Equal(2f, Mathf.Abs(Vector2.Dot(first.rightShift, first.normal)), 3);
		// Both sides shift by the same amount in opposite directions, and the right side's shift
		// along the normal has size 2.
		Assert.Equal(-first.rightShift, first.leftShift);
		Assert.Equal(2, Pieces(rebuilder.splittableMesh));
		Transform cam = GameController.instance.cameraController.xform;
		Vector3 was = backdrop.xform.position;
		cam.position += new Vector3(1f, 0.5f, 0f);
		EngineHost.Frame();
		// With parallax locked, moving the camera by (1, 0.5) moves the backdrop by twice that in
		// the opposite direction, (−2, −1).
		Assert.Equal(was - new Vector3(2f, 1f, 0f), backdrop.xform.position);
		EngineHost.RunSeconds(1.2f);
		Assert.Equal(2, sm.NumSplits);
		SplitData second = sm.CurrentSplit;
		// The second cut passes through (−1, −6) and (3, 6): the far end has moved by offsetPerCut
		// while the start stays where it was.
		Assert.Equal(0f, LineSegmentDistance(second, new Vector2(-1f, -6f)), 3);
		Assert.Equal(0f, LineSegmentDistance(second, new Vector2(3f, 6f)), 3);
		EngineHost.RunSeconds(1f);
		// After the second cut, three pieces share the terrain as their root.
		Assert.Equal(3, Pieces(rebuilder.splittableMesh));

		EngineHost.RegisterScene("Shifting", () => Level(root => Add<TestShiftingPerformance>(root, t =>
		{
			t.tween = new SuperSimpleTweenSettings(0.3f, GoEaseType.Linear);
			t.shiftAmount = 0.05f;
			t.start = Child("From", root.transform).transform;
			t.end = Child("To", root.transform).transform;
			t.start.position = new Vector3(-1f, -6f, 0f);
			t.end.position = new Vector3(1f, 6f, 0f);
		})));
		SceneManager.LoadScene("Shifting");
		EngineHost.RunSeconds(2.1f);
		// The shifting scene's single split is in place after 2.1 s.
		Assert.Equal(1, GameController.instance.splitManager.NumSplits);
		SplitData swing = GameController.instance.splitManager.CurrentSplit;
		float lo = 0f, hi = 0f;
		// Over 120 frames the shift along the normal is expected to swing fully between −1 and 1.
		for (int i = 0; i < 120; i++)
		{
			EngineHost.Frame();
			lo = Mathf.Min(lo, Vector2.Dot(swing.rightShift, swing.normal));
			hi = Mathf.Max(hi, Vector2.Dot(swing.rightShift, swing.normal));
		}
		Assert.Equal(1f, hi, 3);
		Assert.Equal(-1f, lo, 3);
	}

	static int Pieces(SplittableMesh root)
	{
		int n = 0;
		// Counts the pieces in meshList whose rootSplittableMesh is root, which covers the root
		// itself if it is still listed.
		for (int i = 0; i < SplittableMesh.meshList.Count; i++) if (SplittableMesh.meshList[i].rootSplittableMesh == root) n++;
		return n;
	}

	/// <summary>
	/// The absolute projection of p − start onto d.tangent. D3 expects zero for both end points of
	/// the cut.
	/// </summary>
	static float LineSegmentDistance(SplitData d, Vector2 p) => Mathf.Abs(Vector2.Dot(p - d.start, d.tangent));

	[Fact]
	public void D4_CheatPlanetUnlocksOrClearsAndDemoGestureResets()
	{
		// Level "x" has index −1, and UnlockAllLevels is expected to leave it out.
		MakeGlobals(new LevelData { levelID = "a", index = 0 }, new LevelData { levelID = "b", index = 1 }, new LevelData { levelID = "x", index = -1 });
		EngineHost.RegisterScene("LevelSelect", () => new GameObject("select"));
		EngineHost.RegisterScene("Title", () => new GameObject("title"));
		CheatPlanet cheat = Make<CheatPlanet>();
		cheat.UnlockAllLevels();
		EngineHost.Frame();
		Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
		// After unlocking, the level select opens with its entry sequence aimed at "a", the first
		// level.
		Assert.Equal("a", typeof(LevelSelectController).GetField("entrySequenceTarget", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
		// The cached model and profile are dropped so that the next read loads saved progress, not
		// in-memory state.
		ReloadProgress();
		Assert.True(GameModel.instance.HasCompletedLevel("a"));
		Assert.True(GameModel.instance.HasCompletedLevel("b"));
		Assert.False(GameModel.instance.HasCompletedLevel("x"));
		Make<CheatPlanet>().ClearProgress();
		EngineHost.Frame();
		Assert.Equal("Title", SceneManager.GetActiveScene().name);
		ReloadProgress();
		Assert.False(GameModel.instance.HasCompletedLevel("a"));

		GameModel.instance.CompleteLevel("b", false);
		DemoUtil demo = Make<DemoUtil>();
		EngineHost.Frame();
		// DemoUtil disables itself on its first frame, so the test re-enables it.
		Assert.False(demo.enabled);
		demo.enabled = true;
		for (int i = 0; i < 3; i++)
		{
			Assert.True(GameModel.instance.HasCompletedLevel("b"));
			// Each gesture is one frame with four touches and one frame with none. The third
			// gesture clears progress, and on the following frame the DemoUtil object is gone and
			// the title scene is loaded.
			EngineHost.SetTouches(new Touch[4]);
			EngineHost.Frame();
			EngineHost.SetTouches();
			EngineHost.Frame();
		}
		Assert.False(GameModel.instance.HasCompletedLevel("b"));
		EngineHost.Frame();
		Assert.Null(GameObject.Find("DemoUtil"));
		Assert.NotNull(GameObject.Find("title"));
	}

	static void ReloadProgress()
	{
		// Only the static references are cleared; the next access to GameModel.instance or
		// UserProfile builds them again.
		typeof(GameModel).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		typeof(UserProfile).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}

	[Fact]
	public void D5_TempLevelSelectMakesAButtonPerLevelInRowsAndLoadsTheChosenScene()
	{
		MakeGlobals(new LevelData { sceneName = "Level_1", index = 0 }, new LevelData { sceneName = "Level_2", index = 1 }, new LevelData { sceneName = "Level_3", index = 2 });
		EngineHost.RegisterScene("Level_2", () => new GameObject("level2"));
		TempLevelSelectController select = Make<TempLevelSelectController>();
		select.startingPoint = new GameObject("start").transform;
		select.rightEdgePoint = new GameObject("edge").transform;
		select.rightEdgePoint.position = new Vector3(3f, 0f, 0f);
		select.spacing = new Vector2(2f, 1.5f);
		GameObject prefab = new GameObject("button");
		LevelSelectButton button = prefab.AddComponent<LevelSelectButton>();
		button.label = new GameObject("label").AddComponent<tk2dTextMesh>();
		button.label.transform.parent = prefab.transform;
		button.label.transform.localPosition = new Vector3(0f, -0.5f, 0f);
		button.labelBackground = new GameObject("bg").AddComponent<tk2dSlicedSprite>();
		button.labelBackground.transform.parent = prefab.transform;
		button.labelBackgroundPadding = new Vector2(4f, 6f);
		tk2dUIItem item = prefab.AddComponent<tk2dUIItem>();
		item.sendMessageTarget = prefab;
		item.SendMessageOnClickMethodName = "OnClick";
		select.buttonPrefab = prefab;
		EngineHost.Frame();
		// spacing.x is replaced by 3, the distance from startingPoint to rightEdgePoint. That puts
		// two buttons in each row, at x 0 and 3, and the third wraps to y −1.5.
		Assert.Equal(3f, select.spacing.x, 4);
		// The prefab is deactivated, and only its copies serve as buttons.
		Assert.False(prefab.activeSelf);

		LevelSelectButton[] made = UnityEngine.Object.FindObjectsOfType<LevelSelectButton>();
		// Labels show the level index plus one.
		Assert.Equal(new[] { "1", "2", "3" }, Array.ConvertAll(made, m => m.label.text));
		Assert.Equal(new[] { Vector3.zero, new Vector3(3f, 0f, 0f), new Vector3(0f, -1.5f, 0f) }, Array.ConvertAll(made, m => m.transform.position));
		Assert.All(made, m => Assert.Same(select, m.controller));
		Assert.Equal(1, made[1].levelIndex);
		Assert.Equal(new Vector2(4f, 56f), made[1].labelBackground.dimensions);
		// The click sends OnClick to the button, which has its controller load levelData[1]'s
		// scene, "Level_2".
		made[1].GetComponent<tk2dUIItem>().SimulateClick();
		EngineHost.Frame();
		Assert.Equal("Level_2", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void D6_TwitchOAuthCommandChattersAndChatBubbles()
	{
		TestTwitchOAuth oauth = Make<TestTwitchOAuth>();
		oauth.ircThing = oauth.gameObject.AddComponent<TwitchIRC>();
		oauth.clientID = "id1";
		oauth.command = "PRIVMSG #c :hi";
		oauth.sendCommand = true;
		oauth.getToken = true;
		EngineHost.Frame();
		// sendCommand sends the command on the first frame and clears itself.
		Assert.Equal(new[] { "PRIVMSG #c :hi" }, oauth.ircThing.sent);
		Assert.False(oauth.sendCommand);
		Assert.Empty(EngineHost.openedURLs);
		// getToken opens nothing on the first frame. After 1.1 s, exactly one authorization
		// address carrying the client id has been opened.
		EngineHost.RunSeconds(1.1f);
		Assert.Equal("https://api.twitch.tv/kraken/oauth2/authorize?response_type=token&client_id=id1&redirect_uri=http://localhost/twitch.html&scope=chat_login",
			Assert.Single(EngineHost.openedURLs));

		File.WriteAllText(Path.Combine(dataPath, "chan.json"), "{\"chatters\":{\"viewers\":[\"ann\",\"bob\"]}}");
		// Uri escapes the {0} placeholder, so the braces are put back for the channel name to be
		// filled into the file path.
		oauth.chattersURL = new Uri(Path.Combine(dataPath, "{0}.json")).AbsoluteUri.Replace("%7B0%7D", "{0}");
		List<string> names = null;
		oauth.GetChatters("chan", n => names = n);
		// The chatter list comes back through the callback, not immediately, so frames are run
		// with short sleeps, up to 100 times.
		for (int i = 0; i < 100 && names == null; i++)
		{
			System.Threading.Thread.Sleep(5);
			EngineHost.Frame();
		}
		Assert.Equal(new[] { "ann", "bob" }, names);

		TestTwitchChatBubbs bubbs = Make<TestTwitchChatBubbs>();
		bubbs.twitchIRC = oauth.ircThing;
		bubbs.chatBubble = Bubble("one");
		bubbs.chatBubble2 = Bubble("two");
		EngineHost.Frame();
		oauth.ircThing.Receive("tester", "hello");
		oauth.ircThing.Receive("viewer", "yo");
		// The first message received goes to chatBubble and activates it; the second goes to
		// chatBubble2.
		Assert.Equal("hello", bubbs.chatBubble.text.text);
		Assert.True(bubbs.chatBubble.gameObject.activeSelf);
		Assert.Equal("yo", bubbs.chatBubble2.text.text);
	}

	static TestChatBubble Bubble(string name)
	{
		GameObject g = Inactive(name);
		TestChatBubble b = g.AddComponent<TestChatBubble>();
		b.text = g.AddComponent<tk2dTextMesh>();
		return b;
	}

	[Fact]
	public void D7_SnappersReplacerAndZFixer()
	{
		GridSnapperUtil grid = Make<GridSnapperUtil>();
		Transform a = new GameObject("a").transform;
		a.parent = grid.transform;
		a.position = new Vector3(1.3f, -0.7f, 0.4f);
		grid.snap = new Vector3(0.5f, 0.5f, 0f);
		grid.doSnap = true;
		RadialSnapUtil radial = Make<RadialSnapUtil>();
		Transform b = new GameObject("b").transform;
		b.parent = radial.transform;
		b.localPosition = 2f * 40f.DegToVector();
		radial.snapAngle = 30f;
		radial.snapOffset = 15f;
		radial.radius = 3f;
		radial.doSnap = true;
		EditorZFixer z = Make<EditorZFixer>();
		z.transform.localPosition = new Vector3(1f, 2f, 5f);
		EngineHost.Frame();
		// The grid snap of 0.5 rounds (1.3, −0.7) to (1.5, −0.5). Its z step of 0 leaves z at 0.4,
		// and doSnap resets to false after one snap.
		Assert.Equal(new Vector3(1.5f, -0.5f, 0.4f), a.position);
		Assert.False(grid.doSnap);
		// 40 degrees snaps to the nearest of 15 + 30k, which is 45, and the distance is forced to
		// the radius of 3.
		Assert.Equal(3f * Mathf.Cos(45f * Mathf.Deg2Rad), b.localPosition.x, 4);
		Assert.Equal(3f * Mathf.Sin(45f * Mathf.Deg2Rad), b.localPosition.y, 4);
		// EditorZFixer keeps x and y and sets z to −0.025.
		Assert.Equal(new Vector3(1f, 2f, -0.025f), z.transform.localPosition);

		GameObject prefab = EngineHost.Asset(() => new GameObject("crate"));
		Transform parent = new GameObject("parent").transform;
		parent.position = new Vector3(5f, 0f, 0f);
		GameObject holder = Inactive("replacer");
		holder.transform.parent = parent;
		holder.transform.localPosition = new Vector3(1f, 1f, 0f);
		holder.AddComponent<PrefabReplacer>().prefab = prefab;
		holder.SetActive(true);
		// The replacer leaves the holder at the world origin. The prefab copy is parented to the
		// holder's parent and also placed at the origin.
		Assert.Equal(Vector3.zero, holder.transform.position);
		GameObject crate = GameObject.Find("crate(Clone)");
		Assert.Same(parent, crate.transform.parent);
		Assert.Equal(Vector3.zero, crate.transform.position);
	}

	[Fact]
	public void D7_DebugInputShowsTouchesAndTrackerDebugFeedsTargets()
	{
		Camera cam = Make<Camera>("cam");
		cam.transform.position = new Vector3(0f, 0f, -10f);
		GameObject inputObj = Inactive("input");
		InputSystem input = Add<InputSystem>(inputObj, i => { i.worldCamera = cam; i.debugMode = true; });
		GameObject marker = Child("marker", inputObj.transform);
		input.touchOneVisuals = Add<TouchVisuals>(marker, v => v.sprite = marker.AddComponent<tk2dSprite>());
		inputObj.SetActive(true);
		EngineHost.RunFrames(2);
		// Two frames after waking with debugMode on, the input system is in its debug state, with
		// the touch marker hidden.
		Assert.IsType<DebugInputState>(input.CurrentState);
		Assert.False(marker.activeSelf);
		Vector3 at = cam.WorldToScreenPoint(new Vector3(2f, 1f, 0f));
		EngineHost.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
		EngineHost.Frame();
		Assert.True(input.touchOneVisuals.isActivated);
		Assert.True(marker.activeSelf);
		EngineHost.SetTouches(new Touch { position = cam.WorldToScreenPoint(new Vector3(-3f, 2f, 0f)), phase = TouchPhase.Moved });
		EngineHost.Frame();
		// The marker follows the moved touch to its world point (−3, 2).
		Assert.Equal(-3f, marker.transform.position.x, 3);
		Assert.Equal(2f, marker.transform.position.y, 3);
		EngineHost.SetTouches(new Touch { position = at, phase = TouchPhase.Ended });
		EngineHost.Frame();
		Assert.False(input.touchOneVisuals.isActivated);
		// Destroying this camera and input object keeps them out of the level built next.
		UnityEngine.Object.Destroy(cam.gameObject);
		UnityEngine.Object.Destroy(inputObj);
		EngineHost.Frame();

		MakeGlobals();
		CritterTrackerDebug debug = null;
		CritterTracker tracker = null;
		Level(root =>
		{
			tracker = Add<CritterTracker>(Child("Tracker", root.transform), t => { t.settings = ScriptableObject.CreateInstance<CritterTrackerSettings>(); t.customOrigin = t.transform; });
			// Target limits of 100 are large enough that the rectangle of the two targets is not
			// clamped.
			tracker.settings.maxTargetWidth = tracker.settings.maxTargetHeight = 100f;
			debug = Add<CritterTrackerDebug>(Child("TrackerDebug", root.transform));
			debug.targets = new List<Transform> { Child("T1", root.transform).transform, Child("T2", root.transform).transform };
			debug.targets[0].position = new Vector3(-3f, 1f, 0f);
			debug.targets[1].position = new Vector3(5f, 2f, 0f);
		});
		EngineHost.RunSeconds(1.2f);
		Assert.Same(debug, tracker.debug);
		// The debug component hooks itself into the tracker and hides its own object.
		Assert.False(debug.gameObject.activeSelf);
		// The two targets span x −3 to 5 and y 1 to 2, so their centre is (1, 1.5).
		Assert.Equal(Rect.MinMaxRect(-3f, 1f, 5f, 2f), tracker.UnclampedTargetRect);
		Assert.Equal(new Vector2(1f, 1.5f), tracker.TargetCenter);
		debug.gameObject.SetActive(true);
		EngineHost.Frame();
	}

	// Rules the jobs rest on.

	[Fact]
	public void Rules_PostEffectsRegisterByOrderOnlyWithALiveCamera()
	{
		PostEffect Effect(string name, int order)
		{
			GameObject g = Inactive(name);
			g.AddComponent<MeshFilter>().sharedMesh = new Mesh();
			g.AddComponent<MeshRenderer>().sharedMaterial = new Material(new Shader());
			PostEffect e = Add<PostEffect>(g, x => x.renderOrder = order);
			g.SetActive(true);
			return e;
		}
		// This effect is enabled before any effects camera exists, and it is expected never to be
		// added to the list later.
		PostEffect early = Effect("early", 0);
		Camera main = Make<Camera>("main");
		GameObject camObj = Inactive("fxcam");
		camObj.AddComponent<Camera>();
		PostEffectsCamera fxCam = Add<PostEffectsCamera>(camObj, c => c.mainCamera = main);
		camObj.SetActive(true);
		PostEffect c3 = Effect("c3", 3), a1 = Effect("a1", 1), b1 = Effect("b1", 1), d2 = Effect("d2", 2);
		fxCam.AddEffect(a1);
		// Effects are sorted by renderOrder, and equal orders keep their enable order, a1 before
		// b1. Adding a1 a second time does not duplicate it.
		Assert.Equal(new[] { a1, b1, d2, c3 }, fxCam.effects);
		Assert.DoesNotContain(early, fxCam.effects);
		EngineHost.Frame();
		Assert.Same(fxCam.renderTexture, main.targetTexture);
		Assert.Same(fxCam.renderTexture, b1.material.GetTexture("_MainTex"));
		// Disabling an effect removes it from the list at once.
		b1.enabled = false;
		Assert.Equal(new[] { a1, d2, c3 }, fxCam.effects);
		UnityEngine.Object.Destroy(camObj);
		EngineHost.Frame();
		// Destroying the effects camera clears its static instance and gives the main camera back
		// its screen output.
		Assert.Null(PostEffectsCamera.instance);
		Assert.Null(main.targetTexture);
	}

	[Fact]
	public void Rules_TornEdge2CropsTextureFromTheLeftAndMapsUV2ByPosition()
	{
		const float maskEnd = 0.25f, uStart = 0.75f;
		GameObject g = Inactive("edge2");
		g.AddComponent<MeshFilter>();
		g.AddComponent<MeshRenderer>();
		TornEdgeGeometry2 edge = Add<TornEdgeGeometry2>(g, e => { e.texSize = new Vector2(4f, 2f); e.dimensions = new Vector2(4f, 2f); e.anchor = tk2dBaseSprite.Anchor.LowerLeft; e.uvRect = new UVRect(0f, 0f, 1f, 1f); });
		g.SetActive(true);
		// With mask end 0.25 of a 4-wide, lower-left-anchored edge, the right vertices sit at x =
		// 1. The texture is cropped from the left, so u runs from 0.75 to 1.
		edge.MaskEndX = maskEnd;
		edge.UV2Offset = new Vector2(0.5f, 0f);
		EngineHost.Frame();
		Mesh mesh = g.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(uStart, mesh.uv[0].x, 4);
		Assert.Equal(1f, mesh.uv[1].x, 4);
		Assert.Equal(4f * maskEnd, mesh.vertices[1].x, 4);
		// UV2 x is the offset 0.5 plus the vertex's fraction of the width, 1/4 = 0.25.
		Assert.Equal(0.5f + maskEnd, mesh.uv2[1].x, 4);
		Assert.Equal(1f, mesh.uv2[3].y, 4);
	}

	[Fact]
	public void Rules_ShadingInstancesEachMaterialOnceAndLeavesUnshadedAlone()
	{
		TerrainShader area = Make<TerrainShader>();
		Texture2D tex = new Texture2D(2, 2);
		Material shadedMat = new Material(new Shader()), plainMat = new Material(new Shader());
		shadedMat.SetTexture("_ShadingTex", null);
		SplittableMesh Piece(string tag, Material mat)
		{
			GameObject g = new GameObject(tag) { tag = tag };
			g.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
			g.AddComponent<MeshRenderer>().sharedMaterial = mat;
			return g.AddComponent<SplittableMesh>();
		}
		// a and b share the material that has _ShadingTex under the two shaded tags; c has the
		// plain material, which lacks that property.
		SplittableMesh a = Piece("ShadedTerrain", shadedMat), b = Piece("ShadedTerrainDecal", shadedMat), c = Piece("ShadedTerrain", plainMat);
		GameObject overlayObj = new GameObject("overlay");
		overlayObj.AddComponent<MeshFilter>().sharedMesh = new Mesh();
		TerrainShaderOverlay overlay = Add<TerrainShaderOverlay>(overlayObj, o => o.meshRenderer = overlayObj.AddComponent<MeshRenderer>());
		overlayObj.AddComponent<SplittableMesh>();
		Add<TerrainShaderReplacement>(new GameObject("shading"), r => { r.overlay = overlay; r.terrainShader = area; r.texture = tex; });
		EngineHost.RunFrames(2);
		Assert.NotSame(shadedMat, a.meshRenderer.sharedMaterial);
		// Pieces that share a source material share the single shaded instance made from it.
		Assert.Same(a.meshRenderer.sharedMaterial, b.meshRenderer.sharedMaterial);
		Assert.Same(plainMat, c.meshRenderer.sharedMaterial);
		Assert.True(a.hasUV2 && b.hasUV2);
		// The plain-material piece keeps its material and gets no UV2 data.
		Assert.False(c.hasUV2);
		Assert.Empty(c.meshFilter.sharedMesh.uv2);
	}

	[Fact]
	public void Rules_DemoGesturesSpreadOverMoreThanTwoSecondsDoNotReset()
	{
		MakeGlobals(new LevelData { levelID = "a" });
		GameModel.instance.CompleteLevel("a", false);
		DemoUtil demo = Make<DemoUtil>();
		EngineHost.Frame();
		demo.enabled = true;
		for (int i = 0; i < 3; i++)
		{
			EngineHost.SetTouches(new Touch[4]);
			// Each gesture is 1.8 s apart, so three of them span more than 2 s and progress is
			// kept.
			EngineHost.RunSeconds(0.9f);
			EngineHost.SetTouches();
			EngineHost.RunSeconds(0.9f);
		}
		Assert.True(GameModel.instance.HasCompletedLevel("a"));
		Assert.NotNull(GameObject.Find("DemoUtil"));
	}

	[Fact]
	public void Rules_TestSceneWithoutRunnerOnlyLogs()
	{
		MakeGlobals();
		TestConfig config = null;
		Level(root => config = Add<TestConfig>(root, c => { c.passAfterSeconds = 0.2f; c.failAfterSeconds = 0.3f; c.skipGameIntro = true; }));
		// skipGameIntro marks the level config as a retry, and with no runner the time scale stays
		// 1.
		Assert.True(GameController.levelConfig.isRetry);
		Assert.Equal(1f, Time.timeScale);
		EngineHost.RunSeconds(0.5f);
		Assert.True(GameController.instance.disableDeathSequence);
		Assert.True(GameController.instance.HasLevelStarted);
		// Passing and failing don't load any scene without a runner, so the active scene name
		// stays empty.
		Assert.Equal("", SceneManager.GetActiveScene().name);
	}
}
