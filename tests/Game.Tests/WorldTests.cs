/*
 * Builds small level scenes entirely in code and steps engine frames to check how the level's
 * machinery responds: power chains, lasers, moving platforms, water and force areas, ropes,
 * capsules, ship beacons and bullets. The constructor resets static singletons and registries
 * before each test. Every test then calls Level() first, because that creates the Globals
 * resource, the shared critter config and the GameController that later helpers and split calls
 * read. Helpers create GameObjects inactive through Off, set their fields through a wire callback,
 * and only then activate them, so components start with their references already filled. Each test
 * advances time with EngineHost.RunSeconds, RunFrames or Frame and asserts positions, power flags
 * and states after every step, so the durations chosen are part of what each test checks.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// P12–P19: the level's machinery (power, lasers, platforms, water, ropes, capsules, beacons, bullets),
// built as a level scene would hold it and run through engine frames.
public class WorldTests : EngineTest
{
	/// <summary>
	/// Covers both public and non-public static fields, so the constructor can reset each singleton
	/// field whatever its access.
	/// </summary>
	const BindingFlags Static = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
	/// <summary>
	/// Shared sound that Sounds() writes into every sound-typed slot. Its single item, pointing at
	/// clip, is added in the constructor.
	/// </summary>
	readonly TatSound silent = ScriptableObject.CreateInstance<TatSound>();
	/// <summary>
	/// 4410 samples at 44100 Hz on one channel gives a 0.1 s clip, not streamed.
	/// </summary>
	readonly AudioClip clip = AudioClip.Create("blip", 4410, 1, 44100, false);
	/// <summary>
	/// Created inside Level's Globals asset and handed to every critter, so Critter() needs Level()
	/// to have run first.
	/// </summary>
	WalkyDudeConfig config;
	/// <summary>
	/// The level controller from Level(). Tests reach the split manager, critter counts and pools
	/// through it.
	/// </summary>
	GameController game;

	/// <summary>
	/// xUnit builds a new instance for each test, so this reset runs before every test and no
	/// singleton or registry carries over from an earlier one.
	/// </summary>
	public WorldTests()
	{
		// Each pair names a type and its static singleton field. Setting the field to null makes
		// the next access or Awake create a fresh instance.
		foreach (var (t, f) in new[] { (typeof(TatManager), "_instance"), (typeof(TatGroupFader), "_instance"), (typeof(Globals), "_instance"), (typeof(AudioLibrary), "_instance"), (typeof(AreaManager), "_instance"), (typeof(TatPoolHostController), "_instance"), (typeof(TatListener), "_instance") })
			t.GetField(f, Static).SetValue(null, null);
		// Clears the one-time setup flag, so TatManager runs its setup again for this test's
		// Globals.
		typeof(TatManager).GetField("setupComplete", Static).SetValue(null, false);
		TatPoolHostController.hasSetup = false;
		ObjectRegistry.Cleanup();
		// Both mesh lists are static and would otherwise still hold blocks from earlier tests.
		SplittableMesh.meshList.Clear(); SplittableMesh.dynamicMeshList.Clear();
		GameController.instance = null;
		// Added here rather than at field initialisation, so each instance's silent sound has
		// exactly one item.
		silent.Items.Add(new TatSound.Item { clip = clip });
	}

	// Every sound slot of a library filled, as the game's assets are.
	T Sounds<T>(T lib)
	{
		// Fields are matched by exact declared type, so a field typed as a subclass of these is
		// left unset. SetValue of silent into a TatSoundObject field only succeeds because
		// TatSound is assignable to it.
		foreach (FieldInfo f in typeof(T).GetFields())
			if (f.FieldType == typeof(TatSoundObject) || f.FieldType == typeof(TatSound)) f.SetValue(lib, silent);
			else if (f.FieldType == typeof(AudioClip)) f.SetValue(lib, clip);
		// Returns the same object it was given, so callers can fill it inline while adding the
		// component.
		return lib;
	}

	// The Globals prefab (sounds, Tat manager) and a level's controller objects: split manager,
	// splitter, cutter, animator, camera; the controller itself stays disabled so no intro runs.
	void Level()
	{
		// Built through EngineHost.Asset as a stand-alone prefab, then registered under the name
		// "Globals" so the game's resource lookup finds it.
		GameObject globals = EngineHost.Asset(() =>
		{
			GameObject tat = TatManagerPrefab();
			GameObject go = new GameObject("Globals");
			Globals g = go.AddComponent<Globals>();
			g._tatManagerPrefab = tat;
			g._audioLibrary = Sounds(go.AddComponent<AudioLibrary>());
			config = go.AddComponent<WalkyDudeConfig>();
			// A radius of 0.5 matches the critter's CircleCollider2D radius. The ground check uses
			// only the World layer bit, so critters stand on blocks and not on each other.
			config.radius = 0.5f; config.groundDistance = 0.7f; config.layerMask = 1 << Layers.WORLD_INT;
			return go;
		});
		EngineHost.RegisterResource("Globals", globals);
		GameObject root = new GameObject("Game");
		// The root is kept inactive until every controller reference is assigned at the end of
		// this method, so no component wakes up with missing links.
		root.SetActive(false);
		Camera cam = root.AddComponent<Camera>();
		CameraController cc = root.AddComponent<CameraController>();
		// The camera controller stays disabled. The shaker is given the root transform because
		// nothing else assigns it.
		cc.cam = cam; cc.enabled = false; cc.shaker = root.AddComponent<Shaker>();
		cc.shaker._transform = root.transform;
		game = root.AddComponent<GameController>();
		game.enabled = false;
		// Keeps a critter's death from starting the death sequence, so the laser tests can go on
		// running after a kill.
		game.disableDeathSequence = true;
		game.cameraController = cc;
		game.colliderQuerySystem = root.AddComponent<ColliderQuerySystem>();
		SplitManager sm = game.splitManager = root.AddComponent<SplitManager>();
		sm.splitter = root.AddComponent<Splitter>();
		sm.splitter.worldCamera = cam;
		sm.splitter.cutter = root.AddComponent<Cutter>();
		sm.dynamicSplitter = root.AddComponent<DynamicSplitter>();
		sm.dynamicSplitter.splitter = sm.splitter;
		sm.animator = root.AddComponent<SplitAnimator>();
		sm.animator.splitManager = sm;
		sm.input = root.AddComponent<ShiftInputManager>();
		// Player input is off. Splits happen only when a test calls splitManager.Split directly.
		sm.input.splitManager = sm; sm.input.enabled = false;
		root.SetActive(true);
	}

	/// <summary>
	/// Every scene helper starts from this inactive object and activates it only after wiring.
	/// </summary>
	static GameObject Off(string name, Vector3 pos)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = pos;
		return go;
	}

	/// <summary>
	/// Returns a closed loop of five points, with the first corner repeated at the end. For size
	/// (20,2), h=(10,1), giving (-10,-1),(-10,1),(10,1),(10,-1),(-10,-1): bottom-left, top-left,
	/// top-right, bottom-right, a clockwise order with y up.
	/// </summary>
	static Vector2[] Box(Vector2 size)
	{
		Vector2 h = size * 0.5f;
		return new[] { new Vector2(-h.x, -h.y), new Vector2(-h.x, h.y), new Vector2(h.x, h.y), new Vector2(h.x, -h.y), new Vector2(-h.x, -h.y) };
	}

	// A block of terrain: mesh, renderer, edge collider loop on the World layer.
	static SplittableMesh Block(string name, Vector3 pos, Vector2 size, Action<SplittableMesh> wire = null, bool solid = true)
	{
		GameObject go = Off(name, pos);
		go.layer = Layers.WORLD_INT;
		Vector2[] pts = Box(size);
		Mesh mesh = new Mesh();
		// The mesh uses only the four distinct corners. Triangles 0,1,2 and 0,2,3 cover the quad.
		mesh.vertices = new Vector3[] { pts[0], pts[1], pts[2], pts[3] };
		mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		go.AddComponent<MeshRenderer>();
		// With solid false the block has no collider. The capsule glass and the ship hull use
		// this, so they don't block critters.
		if (solid) go.AddComponent<EdgeCollider2D>().points = pts;
		SplittableMesh sm = go.AddComponent<SplittableMesh>();
		// Runs while the object is still inactive, so flags such as isDynamic are already set when
		// SplittableMesh first runs.
		wire?.Invoke(sm);
		go.SetActive(true);
		return sm;
	}

	// An area as the editor bakes it: one clockwise subarea.
	static T Area<T>(Vector3 pos, Vector2 size, Action<T> wire = null) where T : BaseArea
	{
		// AreaHelper is added before the area component, and the subarea is filled before
		// activation, so the area starts up with its shape already set.
		GameObject go = Off(typeof(T).Name, pos);
		go.AddComponent<AreaHelper>();
		T area = go.AddComponent<T>();
		BaseArea.SubArea sub = new BaseArea.SubArea { xform = go.transform, parent = area };
		// [..4] drops Box's closing point, leaving the four clockwise corners the area expects.
		sub.points.AddRange(Box(size)[..4]);
		// Bounds are computed before the subarea is added, so the area never holds a subarea
		// without bounds.
		BaseArea.CalculateBounds(sub);
		area.subAreas.Add(sub);
		wire?.Invoke(area);
		go.SetActive(true);
		return area;
	}

	/// <summary>
	/// A critter on the Critter layer with a 0.5 radius circle. Rotation is frozen so it stays
	/// upright while it walks and is pushed.
	/// </summary>
	WalkyDude Critter(Vector3 pos, Action<WalkyDude> wire = null)
	{
		GameObject go = Off("critter", pos);
		go.layer = Layers.CRITTER_INT;
		go.AddComponent<CircleCollider2D>().radius = 0.5f;
		WalkyDude dude = go.AddComponent<WalkyDude>();
		dude.body = go.AddComponent<Rigidbody2D>();
		dude.body.constraints = RigidbodyConstraints2D.FreezeRotation;
		dude.meshRenderer = go.AddComponent<MeshRenderer>();
		dude.worldObject = go.AddComponent<WorldObject>();
		dude.config = config;
		dude.soundConfig = Sounds(ScriptableObject.CreateInstance<WalkyDudeAudioLibrary>());
		// Child object "brent" carries the skeleton. The capsule and ship tests check its parent
		// to see where the critter has been moved.
		GameObject brent = new GameObject("brent");
		brent.transform.SetParent(go.transform, false);
		dude.brent = brent.AddComponent<Spine.Unity.SkeletonAnimation>();
		// ShippyDude is added disabled, so it does nothing unless a test enables it.
		dude.shippyDude = Add<ShippyDude>(brent, d => { d.spineAnim = dude.brent; d.enabled = false; });
		wire?.Invoke(dude);
		go.SetActive(true);
		return dude;
	}

	/// <summary>
	/// One switch press runs the whole chain: the floor switch turns on the generator's Switchable
	/// and the rotator, the generator feeds the wire, the wire powers the door, and the door's
	/// MovingPlatform lifts doorMesh.
	/// </summary>
	[Fact]
	public void P12_FloorSwitchPowersGeneratorWireAndDoor()
	{
		Level();
		Block("floor", new Vector3(0, -1), new Vector2(20, 2));
		GameObject gen = Off("generator", new Vector3(-3, 1));
		Switchable genSwitch = gen.AddComponent<Switchable>();
		PowerGenerator generator = gen.AddComponent<PowerGenerator>();
		gen.SetActive(true);
		Transform gate = new GameObject("gate").transform;
		GameObject rot = Off("rotator", Vector3.zero);
		PoweredRotation rotation = Add<PoweredRotation>(rot, r => { r.target = gate; r.rotation = 90; r.tweenSettings = new SuperSimpleTweenSettings(0.2f, GoEaseType.Linear); });
		rot.SetActive(true);
		GameObject doorGo = Off("door", new Vector3(3, 1));
		Powered door = doorGo.AddComponent<Powered>();
		Transform open = new GameObject("open").transform;
		open.position = new Vector3(3, 4);
		SplittableMesh doorMesh = Block("doorMesh", new Vector3(3, 1), new Vector2(1, 2), m => m.isDynamic = true);
		// The door deck is dynamic and has a single waypoint at the open position (3,4). The 2 s
		// delay keeps it parked there for the rest of the test.
		MovingPlatform platform = Add<MovingPlatform>(doorGo, p => { p.target = doorMesh; p.waypoints.Add(open); p.delayBetweenWaypoints = 2; p.tweenSettings = new SuperSimpleTweenSettings(0.5f, GoEaseType.Linear); });
		doorGo.SetActive(true);
		GameObject wireGo = Off("wire", Vector3.zero);
		PowerWire wire = Add<PowerWire>(wireGo, w => { w.source = gen; w.receiver = doorGo; });
		wireGo.SetActive(true);
		SplittableMesh button = Block("button", new Vector3(0, 0.2f), new Vector2(1, 0.2f));
		FloorSwitchArea floorSwitch = Area<FloorSwitchArea>(new Vector3(0, 0.5f), new Vector2(2, 1), a =>
		{
			a.buttonTop = button;
			a.buttonPressOffset = new Vector3(0, -0.15f);
			a.buttonPressTween = new SuperSimpleTweenSettings(0.1f, GoEaseType.Linear);
			a.targets = new[]
			{
				new SwitchArea.SwitchTarget { switchable = genSwitch, activateAction = SwitchArea.ActionType.SwitchOn, deactivateAction = SwitchArea.ActionType.SwitchOff },
				new SwitchArea.SwitchTarget { switchable = rotation, activateAction = SwitchArea.ActionType.SwitchOn, deactivateAction = SwitchArea.ActionType.None },
			};
		});
		// The critter starts at x=6, outside the switch area (x -1..1), so nothing is powered
		// during the first half second.
		WalkyDude dude = Critter(new Vector3(6, 0.5f));

		EngineHost.RunSeconds(0.5f);
		Assert.False(floorSwitch.HasPower());
		Assert.False(generator.HasPower());
		Assert.False(door.IsPowered);
		Assert.Equal(new Vector3(3, 1), doorMesh.transform.position);

		// Teleports the critter into the switch area, which is centred at (0,0.5) and measures 2
		// by 1.
		dude.xform.position = new Vector3(0, 0.5f);
		EngineHost.RunSeconds(0.05f);
		Assert.True(floorSwitch.HasPower());
		Assert.True(generator.HasPower());
		// The switch and generator report power within 0.05 s, but the door is still unpowered
		// then: power through the wire arrives later.
		Assert.False(door.IsPowered);
		EngineHost.RunSeconds(0.2f);
		Assert.True(wire.HasPower());
		Assert.True(door.IsPowered);
		// The button started at y 0.2. The press offset of -0.15 over a 0.1 s tween leaves it at
		// 0.05.
		Assert.Equal(0.05f, button.transform.position.y, 3);
		// The 0.2 s rotation tween has finished by now, 0.25 s after the press.
		Assert.Equal(90f, gate.eulerAngles.z, 1);
		EngineHost.RunSeconds(0.6f);
		// The 0.5 s platform tween has reached the open waypoint 0.8 s after the press.
		Assert.Equal(new Vector3(3, 4), doorMesh.transform.position);
	}

	/// <summary>
	/// Shorthand for a switch target with its actions on entering and on leaving.
	/// </summary>
	static SwitchArea.SwitchTarget Target(Switchable s, SwitchArea.ActionType on, SwitchArea.ActionType off)
	{
		return new SwitchArea.SwitchTarget { switchable = s, activateAction = on, deactivateAction = off };
	}

	// A generator (with its switch) feeding a wire into receiver.
	static (Switchable, PowerWire) Source(GameObject receiver, bool on = true)
	{
		GameObject gen = Off("generator", Vector3.zero);
		Switchable sw = gen.AddComponent<Switchable>();
		sw.isActive = on;
		gen.AddComponent<PowerGenerator>();
		gen.SetActive(true);
		return (sw, Wire(gen, receiver));
	}

	/// <summary>
	/// The wire is wired to its ends while inactive, so it sees both ends as soon as it starts.
	/// </summary>
	static PowerWire Wire(GameObject source, GameObject receiver)
	{
		GameObject go = Off("wire", Vector3.zero);
		PowerWire wire = Add<PowerWire>(go, w => { w.source = source; w.receiver = receiver; });
		go.SetActive(true);
		return wire;
	}

	/// <summary>
	/// Three switch kinds side by side. The release switch (x=0) follows its occupant. The
	/// stay-switched one (x=5) fires once and then disables itself. The lever (x=10) acts only when
	/// E is pressed inside it.
	/// </summary>
	[Fact]
	public void P12_SwitchesReleaseOnLeavingHoldWhenStaySwitchedAndLeverTogglesOnE()
	{
		Level();
		Block("floor", new Vector3(0, -1), new Vector2(30, 2));
		Powered door = new GameObject("door").AddComponent<Powered>();
		int offs = 0;
		door.OnPowerOff += () => offs++;
		// The generator starts off. The critter standing on the release switch at x=0 is what
		// turns it on.
		var (genSwitch, wire) = Source(door.gameObject, false);
		FloorSwitchArea release = Area<FloorSwitchArea>(new Vector3(0, 0.5f), new Vector2(2, 1), a =>
		{
			a.buttonTop = Block("button", new Vector3(0, 0.1f), new Vector2(1, 0.2f));
			a.targets = new[] { Target(genSwitch, SwitchArea.ActionType.SwitchOn, SwitchArea.ActionType.SwitchOff) };
		});
		Switchable latch = new GameObject("latch").AddComponent<Switchable>();
		FloorSwitchArea stay = Area<FloorSwitchArea>(new Vector3(5, 0.5f), new Vector2(2, 1), a =>
		{
			a.buttonTop = Block("button2", new Vector3(5, 0.1f), new Vector2(1, 0.2f));
			a.staySwitched = true;
			a.targets = new[] { Target(latch, SwitchArea.ActionType.Toggle, SwitchArea.ActionType.Toggle) };
		});
		GameObject spinner = Off("spinner", Vector3.zero);
		PoweredAutoRotate spin = Add<PoweredAutoRotate>(spinner, r => { r.target = spinner.transform; r.rotationSpeed = 90; });
		spinner.SetActive(true);
		LeverSwitchArea lever = Area<LeverSwitchArea>(new Vector3(10, 0.5f), new Vector2(2, 1), a =>
		{
			a.onLever = Block("on", new Vector3(10, 1), new Vector2(0.2f, 0.5f));
			a.offLever = Block("off", new Vector3(10, 1), new Vector2(0.2f, 0.5f));
			a.targets = new[] { Target(spin, SwitchArea.ActionType.SwitchOn, SwitchArea.ActionType.SwitchOff) };
		});
		// The critter spawns on the release switch, so that switch is already pressed during the
		// first 0.3 s.
		WalkyDude dude = Critter(new Vector3(0, 0.5f));

		EngineHost.RunSeconds(0.3f);
		Assert.True(release.HasPower());
		Assert.True(door.IsPowered);
		dude.xform.position = new Vector3(5, 0.5f);
		// Moving onto the stay switch leaves the release switch. The generator switches off at
		// once, but the door stays powered for a short time afterwards.
		EngineHost.RunSeconds(0.05f);
		Assert.False(release.HasPower());
		Assert.False(genSwitch.isActive);
		Assert.True(door.IsPowered);
		EngineHost.RunSeconds(0.25f);
		Assert.False(wire.HasPower());
		Assert.False(door.IsPowered);
		// Exactly one power-off event reached the door.
		Assert.Equal(1, offs);
		// The stay switch toggled the latch on when entered.
		Assert.True(latch.isActive);

		dude.xform.position = new Vector3(10, 0.5f);
		EngineHost.RunSeconds(0.1f);
		Assert.True(stay.HasPower());
		// After firing, the stay-switched area keeps reporting power but is disabled. Leaving it
		// therefore never runs its Toggle deactivate action, and the latch stays on.
		Assert.False(stay.enabled);
		Assert.True(latch.isActive);
		Assert.False(lever.HasPower());
		// Standing in the lever area without pressing E changes nothing, and the on-lever mesh
		// stays hidden.
		Assert.False(lever.onLever.IsVisible);
		// A press and release across one frame. The spinner then turns at 90°/s for about a
		// second, so its angle lands near 90 (80–100 allows for timing).
		EngineHost.KeyDown(KeyCode.E);
		EngineHost.Frame();
		EngineHost.KeyUp(KeyCode.E);
		EngineHost.RunSeconds(1f);
		Assert.True(lever.HasPower());
		Assert.True(lever.onLever.IsVisible);
		Assert.False(lever.offLever.IsVisible);
		Assert.InRange(spin.transform.eulerAngles.z, 80f, 100f);

		// Outside the lever area, pressing E leaves the lever powered, so a key press away from
		// the area is ignored.
		dude.xform.position = new Vector3(15, 0.5f);
		EngineHost.RunSeconds(0.1f);
		EngineHost.KeyDown(KeyCode.E);
		EngineHost.Frame();
		Assert.True(lever.HasPower());
	}

	/// <summary>
	/// Checks the splitter's all-inputs rule, the capacitor's charge, hold and drain, the coupling
	/// sprite colour following power, and a cycler driving a lamp from its curve.
	/// </summary>
	[Fact]
	public void P12_SplitterNeedsAllInputsCapacitorHoldsThenDrainsCouplingAndCyclerFollow()
	{
		Level();
		GameObject split = Off("splitter", Vector3.zero);
		GameObject cap = Off("capacitor", Vector3.zero);
		// Charges at 2/s, drains at 4/s after a 0.5 s delay, and needs at least 0.5 s to fill.
		PowerCapacitor capacitor = Add<PowerCapacitor>(cap, c => { c.chargeSpeed = 2; c.dischargeSpeed = 4; c.dischargeDelay = 0.5f; c.minimumFillTime = 0.5f; });
		var (sw1, wire1) = Source(split);
		var (sw2, wire2) = Source(split);
		// The splitter needs both generator wires powered to feed the capacitor.
		PowerSplitter splitter = Add<PowerSplitter>(split, s => { s.inputs = new[] { wire1.gameObject, wire2.gameObject }; s.outputs = new[] { cap }; });
		split.SetActive(true);
		cap.SetActive(true);
		GameObject coupleGo = Off("coupling", Vector3.zero);
		// The coupling's sprite sits on a block mesh. The test expects it yellow while powered and
		// black while not.
		tk2dSprite sprite = Block("couplingMesh", Vector3.zero, Vector2.one).gameObject.AddComponent<tk2dSprite>();
		PowerCoupling coupling = Add<PowerCoupling>(coupleGo, c => c.sprite = sprite);
		coupleGo.SetActive(true);
		Wire(cap, coupleGo);

		EngineHost.RunSeconds(0.3f);
		Assert.True(splitter.HasPower());
		// At 2/s, 0.3 s would give 0.6. The 0.4–0.8 range allows for when charging starts. The
		// capacitor reports no power until it is full.
		Assert.InRange(capacitor.charge, 0.4f, 0.8f);
		Assert.False(capacitor.HasPower());
		EngineHost.RunSeconds(0.4f);
		Assert.True(capacitor.HasPower());
		Assert.True(coupling.HasPower());
		Assert.Equal(Color.yellow, sprite.color);

		// Turning off one of two inputs drops the splitter, but the charged capacitor keeps the
		// coupling powered for a while.
		sw2.SwitchOff();
		EngineHost.RunSeconds(0.3f);
		Assert.False(wire2.HasPower());
		Assert.False(splitter.HasPower());
		Assert.True(capacitor.HasPower());
		EngineHost.RunSeconds(1.2f);
		// After the 0.5 s hold, draining a full charge at 4/s takes 0.25 s, so it is long empty
		// after 1.2 s.
		Assert.Equal(0f, capacitor.charge);
		Assert.False(coupling.isPowered);
		Assert.Equal(Color.black, sprite.color);

		// With the rule relaxed, the one remaining input powers the splitter again, and the
		// capacitor refills within 0.7 s.
		splitter.requireAllInputs = false;
		EngineHost.RunSeconds(0.7f);
		Assert.True(splitter.HasPower());
		Assert.True(coupling.isPowered);
		// Disabling the coupling makes HasPower false straight away, even though its isPowered
		// flag was true.
		coupling.enabled = false;
		Assert.False(coupling.HasPower());

		GameObject cyc = Off("cycler", Vector3.zero);
		// A linear curve from 0 to 1 over one unit of time. The test expects the lamp off after
		// 0.3 s and on after 0.8 s.
		Add<PowerCycler>(cyc, c => c.powerCycle = AnimationCurve.Linear(0, 0, 1, 1));
		cyc.SetActive(true);
		Powered lamp = new GameObject("lamp").AddComponent<Powered>();
		Wire(cyc, lamp.gameObject);
		EngineHost.RunSeconds(0.3f);
		Assert.False(lamp.IsPowered);
		EngineHost.RunSeconds(0.5f);
		Assert.True(lamp.IsPowered);
	}

	// A turret at the origin aiming along +x, hitting terrain and critters.
	static BeamTurret Turret(Action<BeamTurret> wire = null)
	{
		GameObject go = Off("turret", Vector3.zero);
		Transform aimer = new GameObject("aimer").transform;
		aimer.SetParent(go.transform, false);
		aimer.localRotation = Quaternion.AngleAxis(-90, Vector3.forward);
		BeamTurret turret = Add<BeamTurret>(go, t =>
		{
			t.aimer = aimer; t.range = 30; t.maxReflections = 3;
			t.beamMesh = go.AddComponent<MeshFilter>();
			t.raycastLayerMask = (1 << Layers.WORLD_INT) | (1 << Layers.CRITTER_INT);
		});
		wire?.Invoke(turret);
		go.SetActive(true);
		return turret;
	}

	// An outlet above the mirror at x, facing down at the beam, charging a powered door.
	static LaserOutlet Outlet(float x, Powered door)
	{
		LaserOutlet outlet = null;
		Block("outlet", new Vector3(x, 5), new Vector2(2, 1), m =>
		{
			m.transform.rotation = Quaternion.AngleAxis(180, Vector3.forward);
			m.gameObject.AddComponent<Spine.Unity.SkeletonAnimation>();
			outlet = Add<LaserOutlet>(m.gameObject, o => { o.spineAnim = m.GetComponent<Spine.Unity.SkeletonAnimation>(); o.powerTarget = door; });
			m.gameObject.AddComponent<LaserOutletTarget>().outlet = outlet;
		});
		return outlet;
	}

	/// <summary>
	/// The beam along y=0 kills the critter at x=4, hits the 45° mirror, turns to +y and charges
	/// the outlet above it, which then powers the door.
	/// </summary>
	[Fact]
	public void P13_LaserKillsCritterReflectsAndChargesOutlet()
	{
		Level();
		Block("floor", new Vector3(0, -1.5f), new Vector2(30, 2));
		// The mirror is 0.2 thick, tilted 45°. Its lower face passes through (7.93, 0.07) along
		// direction (1,1), so the beam at y=0 meets it at x ≈ 7.86 and reflects from +x to +y.
		Block("mirror", new Vector3(8, 0), new Vector2(2.8f, 0.2f), m => { m.isReflective = true; m.transform.rotation = Quaternion.AngleAxis(45, Vector3.forward); });
		Powered door = new GameObject("door").AddComponent<Powered>();
		LaserOutlet outlet = Outlet(7.86f, door);
		WalkyDude dude = Critter(new Vector3(4, 0));
		// One frame before the turret exists confirms the critter is alive, so its death can only
		// come from the beam.
		EngineHost.Frame();
		Assert.False(dude.isDead);
		BeamTurret turret = Turret();

		EngineHost.Frame();
		Assert.True(dude.isDead);
		EngineHost.RunSeconds(0.5f);
		// One beam instance runs to the mirror and a second runs from the mirror up to the outlet.
		Assert.Equal(2, turret.beamInstances.FindAll(b => b.isActive).Count);
		Assert.Equal(7.86f, turret.endpoint.x, 1);
		Assert.Equal(4.5f, turret.endpoint.y, 1);
		Assert.True(outlet.hasPower);
		// The outlet has taken the beam but is only partly charged after 0.5 s, and the door stays
		// off until it is full.
		Assert.InRange(outlet.powerLevel, 0.3f, 0.6f);
		Assert.False(door.IsPowered);
		EngineHost.RunSeconds(0.7f);
		Assert.True(outlet.HasPower());
		Assert.True(door.IsPowered);
	}

	/// <summary>
	/// Turns the beam off and on with a Switchable, swings the mirror away and back, then uses a
	/// turret with killsCritters off to feed a critter that needs power.
	/// </summary>
	[Fact]
	public void P13_SwitchedTurretAndMovedMirrorCutOutletPower()
	{
		Level();
		SplittableMesh mirror = Block("mirror", new Vector3(8, 0), new Vector2(2.8f, 0.2f), m => { m.isReflective = true; m.transform.rotation = Quaternion.AngleAxis(45, Vector3.forward); });
		Powered door = new GameObject("door").AddComponent<Powered>();
		LaserOutlet outlet = Outlet(7.86f, door);
		Switchable power = null;
		// The Switchable is added before activation and starts off, so the turret begins with no
		// beam.
		BeamTurret turret = Turret(t => power = t.gameObject.AddComponent<Switchable>());

		EngineHost.RunSeconds(0.5f);
		Assert.False(turret.beamActive);
		Assert.DoesNotContain(turret.beamInstances, b => b.isActive);
		Assert.False(outlet.hasPower);
		power.SwitchOn();
		EngineHost.RunSeconds(1.2f);
		Assert.True(door.IsPowered);

		// At -45° the mirror sends the beam down instead of up. Two frames later the endpoint is
		// below y=-1 and the outlet and door have lost power.
		mirror.transform.rotation = Quaternion.AngleAxis(-45, Vector3.forward);
		EngineHost.RunFrames(2);
		Assert.True(turret.endpoint.y < -1f);
		Assert.False(outlet.hasPower);
		Assert.False(door.IsPowered);
		EngineHost.RunSeconds(1.2f);
		// Without the beam, the outlet's charge drains to zero.
		Assert.Equal(0f, outlet.powerLevel);

		mirror.transform.rotation = Quaternion.AngleAxis(45, Vector3.forward);
		EngineHost.RunSeconds(1.2f);
		Assert.True(door.IsPowered);
		power.SwitchOff();
		EngineHost.Frame();
		Assert.False(outlet.hasPower);

		// This floor spans x -5..5 only, so the critter at x=4 rests in the beam path before the
		// mirror.
		turret.killsCritters = false;
		Block("floor", new Vector3(0, -1.5f), new Vector2(10, 2));
		WalkyDude needy = Critter(new Vector3(4, 0), d => { d.needsPower = true; d.powerLevel = 0; });
		power.SwitchOn();
		EngineHost.RunFrames(2);
		Assert.False(needy.isDead);
		// A needy critter hit by a non-lethal beam survives and is filled to power 1. It drops to
		// 0 one frame after the beam stops.
		Assert.Equal(1f, needy.powerLevel);
		power.SwitchOff();
		EngineHost.Frame();
		Assert.Equal(0f, needy.powerLevel);
	}

	// A platform driver at pos whose dynamic deck it carries.
	static MovingPlatform Platform(Vector3 pos, Vector2 size, Action<MovingPlatform> wire)
	{
		GameObject go = Off("platform", pos);
		SplittableMesh deck = Block("deck", pos, size, m => m.isDynamic = true);
		MovingPlatform p = Add<MovingPlatform>(go, m => { m.target = deck; m.tweenSettings = new SuperSimpleTweenSettings(1f, GoEaseType.Linear); });
		wire(p);
		go.SetActive(true);
		return p;
	}

	// A track quad scrolling its texture with platforms; returns its renderer.
	static MeshRenderer Track(Action<MovingPlatformTrack> wire)
	{
		// A track quad whose material is created with a null shader, only so the test can read its
		// mainTextureOffset.
		GameObject go = Off("track", new Vector3(0, -2));
		go.AddComponent<MeshFilter>();
		MeshRenderer r = go.AddComponent<MeshRenderer>();
		r.sharedMaterial = new Material((Shader)null);
		Add(go, wire);
		go.SetActive(true);
		return r;
	}

	/// <summary>
	/// The first platform carries its rider along one 4.5-unit leg, and its track texture scrolls
	/// with it. The second platform tilts under a critter sitting off-centre.
	/// </summary>
	[Fact]
	public void P14_PlatformCarriesCritterScrollsTrackAndTeeterTilts()
	{
		Level();
		Transform end = new GameObject("end").transform;
		end.position = new Vector3(4.5f, 0);
		// A 5 s waypoint delay keeps the deck parked at the end for the rest of the test.
		MovingPlatform platform = Platform(Vector3.zero, new Vector2(4, 0.5f), p => { p.waypoints.Add(end); p.delayBetweenWaypoints = 5; });
		MeshRenderer track = Track(t => t.movingPlatform = platform);
		// y 0.75 is the deck top (0.25) plus the critter radius, so the rider starts standing on
		// the deck.
		WalkyDude rider = Critter(new Vector3(0, 0.75f));
		MovingPlatform teeter = Platform(new Vector3(10, 0), new Vector2(4, 0.2f), p => p.applyRotation = true);
		TeeterTotterPlatform tilt = Add<TeeterTotterPlatform>(teeter.gameObject, t => t.platform = teeter);
		WalkyDude sitter = Critter(new Vector3(11.5f, 0.6f));

		EngineHost.RunSeconds(0.5f);
		Assert.True(platform.dudes.Contains(rider));
		// Halfway through the 1 s leg, the deck is around x=2.25.
		Assert.InRange(platform.target.transform.position.x, 1.5f, 3f);
		EngineHost.RunSeconds(1f);
		Assert.Equal(new Vector3(4.5f, 0), platform.target.transform.position);
		Assert.Equal(4.5f, rider.xform.position.x, 1);
		// The rider moved with the deck to x 4.5 and stayed at deck height.
		Assert.Equal(0.75f, rider.xform.position.y, 1);
		Assert.Equal(-0.5f, track.sharedMaterial.mainTextureOffset.x, 2);

		Assert.True(teeter.dudes.Contains(sitter));
		EngineHost.RunSeconds(3f);
		// The sitter is 1.5 right of centre. The tilt settles between -6° and -9°, and DeltaAngle
		// turns the deck's 0–360 angle into the same signed value.
		Assert.InRange(tilt.rotation, -9f, -6f);
		Assert.Equal(tilt.rotation, Mathf.DeltaAngle(0, teeter.target.transform.eulerAngles.z), 2);
	}

	/// <summary>
	/// A powered platform pauses mid-leg when power is cut and resumes when it returns. A track
	/// filtered to waypoint index 1 scrolls only on the leg toward that waypoint.
	/// </summary>
	[Fact]
	public void P14_UnpoweredPlatformHoldsMidMoveResumesLoopsBackAndFilteredTrackCountsOneLeg()
	{
		Level();
		Transform end = new GameObject("end").transform;
		end.position = new Vector3(4.5f, 0);
		Switchable sw = null;
		MovingPlatform platform = Platform(Vector3.zero, new Vector2(4, 0.5f), p =>
		{
			p.gameObject.AddComponent<Powered>();
			p.waypoints.Add(end);
			p.delayBetweenWaypoints = 0.5f;
			(sw, _) = Source(p.gameObject, false);
		});
		MeshRenderer track = Track(t => t.filteredPlatforms.Add(new MovingPlatformTrack.PlatformFilterTrack { platform = platform, waypointIndex = 1 }));
		Transform deck = platform.target.transform;

		EngineHost.RunSeconds(0.5f);
		// With no power, the platform is inactive and the deck stays at x=0.
		Assert.False(platform.isActive);
		Assert.Equal(0f, deck.position.x);
		sw.SwitchOn();
		EngineHost.RunSeconds(0.6f);
		Assert.InRange(deck.position.x, 1.5f, 3f);
		sw.SwitchOff();
		EngineHost.RunSeconds(0.3f);
		Assert.False(platform.isActive);
		float held = deck.position.x;
		EngineHost.RunSeconds(1f);
		// While unpowered, the deck holds exactly where it stopped.
		Assert.Equal(held, deck.position.x);
		sw.SwitchOn();
		EngineHost.RunSeconds(0.6f);
		// The remaining part of the leg finishes in the next 0.6 s.
		Assert.Equal(4.5f, deck.position.x, 3);
		Assert.Equal(-0.5f, track.sharedMaterial.mainTextureOffset.x, 2);
		// A 0.5 s delay plus a 1 s leg bring the deck back to waypoint 0. The filtered track
		// ignores that return leg, so its offset is still -0.5.
		EngineHost.RunSeconds(1.5f);
		Assert.Equal(0f, deck.position.x, 3);
		Assert.Equal(0, platform.CurrentWaypoint);
		Assert.Equal(-0.5f, track.sharedMaterial.mainTextureOffset.x, 2);
	}

	// Tuned so the springs stay stable at the 0.02 s physics step.
	static RopeSettings RopeSettings()
	{
		// Each call makes a new settings asset, so a test that changes one rope's settings leaves
		// every other rope's untouched.
		RopeSettings s = ScriptableObject.CreateInstance<RopeSettings>();
		s.springConstant = 30;
		s.airFriction = 1;
		return s;
	}

	/// <summary>
	/// Checks buoyancy and drag in water, a current that pushes critters and turns them left while
	/// scrolling its polygon texture, and wind swaying a hanging rope.
	/// </summary>
	[Fact]
	public void P15_WaterFloatsCritterCurrentPushesAndScrollsWindSwaysRope()
	{
		Level();
		Block("bed", new Vector3(0, -4), new Vector2(8, 2));
		GameObject splash = EngineHost.Asset(() => { GameObject g = new GameObject("splash"); g.AddComponent<ParticleSystem>(); return g; });
		// The water spans y -3..1 and pushes up with 15. The critter dropped from y=3 should end
		// up floating near the surface.
		WaterArea water = Area<WaterArea>(new Vector3(0, -1), new Vector2(6, 4), w => { w.force = new Vector2(0, 15); w.splashEffect = splash; });
		WalkyDude swimmer = Critter(new Vector3(0, 3));
		Block("floor", new Vector3(10, -1), new Vector2(8, 2));
		ForceArea current = Area<ForceArea>(new Vector3(10, 0.5f), new Vector2(4, 1), f =>
		{
			f.force = new Vector2(30, 0);
			// The current pushes along +x yet forces critters to face Left. The helper turns this
			// into a 180° fill rotation and a scroll speed of 30.
			f.forceCritterDirection = true;
			f.critterDirection = WalkyDude.Direction.Left;
			f.gameObject.AddComponent<MeshFilter>();
			f.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			PolygonGenerator poly = f.gameObject.AddComponent<PolygonGenerator>();
			Add<WaterCurrentHelper>(f.gameObject, h => { h.forceArea = f; h.polyGenerator = poly; });
		});
		WalkyDude drifter = Critter(new Vector3(9, 0.5f));
		GameObject ropeGo = Off("rope", new Vector3(20, 5));
		Rope rope = Add<Rope>(ropeGo, r => r.settings = RopeSettings());
		ropeGo.SetActive(true);
		// Wind of strength 0.5 with a fixed random scaler of 1. The test expects a positive value
		// that pushes the rope's free end to x 20.3–21.5.
		WindManager wind = Add<WindManager>(new GameObject("wind"), w => { w.windForce = 0.5f; w.randScaler = new RandomSettings(1, 1); w.valueSmoothing = new SmoothDampSettings(0.1f); });

		EngineHost.RunSeconds(0.25f);
		Assert.Equal(180f, current.GetComponent<PolygonGenerator>().fillRotation);
		Assert.Equal(30f, current.GetComponent<PolygonGenerator>().scrollSpeed);
		Assert.Equal(0.5f, current.GetComponent<MeshRenderer>().sharedMaterial.mainTextureOffset.x, 2);
		EngineHost.RunSeconds(2.75f);
		Assert.True(swimmer.isInWater);
		// In water the critter uses the config's water drag, and entering the water spawned splash
		// particles.
		Assert.Equal(config.waterLinearDrag, swimmer.body.drag);
		Assert.InRange(swimmer.xform.position.y, 0.3f, 1.6f);
		int splashes = UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Length;
		Assert.NotEqual(0, splashes);
		Assert.True(drifter.xform.position.x > 11f);
		Assert.Equal(WalkyDude.Direction.Left, drifter.direction);
		Assert.True(wind.value > 0f);
		Assert.InRange(rope.segments[rope.numSegments - 1].position.x, 20.3f, 21.5f);

		// Lifting the swimmer out restores normal drag and spawns exactly one more splash.
		swimmer.xform.position = new Vector3(10, 3);
		EngineHost.RunFrames(2);
		Assert.False(swimmer.isInWater);
		Assert.Equal(config.linearDrag, swimmer.body.drag);
		Assert.Equal(splashes + 1, UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Length);
	}

	/// <summary>
	/// Two overlapping water areas (x -2..2 and 1..5) act as one body. A critter that starts inside
	/// makes no splash, and an impulse area with continuous off pushes only once.
	/// </summary>
	[Fact]
	public void P15_OverlappingWaterCountsBodiesRestingStartIsQuietOneShotAreaPushesOnce()
	{
		Level();
		Block("bed", new Vector3(5, -2.5f), new Vector2(30, 1));
		GameObject splash = EngineHost.Asset(() => { GameObject g = new GameObject("splash"); g.AddComponent<ParticleSystem>(); return g; });
		Area<WaterArea>(new Vector3(0, 0), new Vector2(4, 4), w => { w.force = Vector2.zero; w.splashEffect = splash; });
		Area<WaterArea>(new Vector3(3, 0), new Vector2(4, 4), w => { w.force = Vector2.zero; w.splashEffect = splash; });
		// A one-off upward impulse of 5. The test expects the critter to be launched and then to
		// land and stay on the bed while still counted inside the area.
		ForceArea jumpPad = Area<ForceArea>(new Vector3(12, 1), new Vector2(4, 6), f => { f.force = new Vector2(0, 5); f.forceMode = ForceMode2D.Impulse; f.continuous = false; });
		// The critter starts inside the overlap and resting on the bed (top at y -2), at y -1.5.
		WalkyDude dude = Critter(new Vector3(1.5f, -1.5f));
		Func<int> splashes = () => UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Length;

		EngineHost.RunSeconds(0.2f);
		Assert.True(dude.isInWater);
		Assert.Equal(0, splashes());
		// Moving into just the first area still counts as in water and makes no splash, so leaving
		// one of two overlapping areas is not an exit.
		dude.xform.position = new Vector3(-1, -1.5f);
		EngineHost.RunSeconds(0.1f);
		Assert.True(dude.isInWater);
		Assert.Equal(0, splashes());
		// Only leaving both areas splashes, once.
		dude.xform.position = new Vector3(7, -1.5f);
		EngineHost.RunSeconds(0.1f);
		Assert.False(dude.isInWater);
		Assert.Equal(1, splashes());

		dude.xform.position = new Vector3(12, -1.5f);
		EngineHost.RunFrames(2);
		Assert.True(dude.body.velocity.y > 4f);
		EngineHost.RunSeconds(2f);
		Assert.Equal(1, jumpPad.numOccupants);
		// After landing, the critter rests at -1.5 with no vertical speed: the pad did not push it
		// again.
		Assert.Equal(-1.5f, dude.xform.position.y, 1);
		Assert.Equal(0f, dude.body.velocity.y, 1);
	}

	/// <summary>
	/// Builds a rope with fresh settings and a spring length of 0.3, plus a mesh and an
	/// AdvancedRopeRenderer. The wire callback runs before activation.
	/// </summary>
	Rope RopeAt(Vector3 pos, Action<Rope> wire)
	{
		GameObject go = Off("rope", pos);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		Rope rope = Add<Rope>(go, r => { r.settings = RopeSettings(); r.settings.springLength = 0.3f; });
		go.AddComponent<AdvancedRopeRenderer>();
		wire(rope);
		go.SetActive(true);
		return rope;
	}

	/// <summary>
	/// A power cable rope carries the visual pulse of its wire. A cuttable hanging rope is split by
	/// a horizontal cut, leaving a loose piece that falls and is removed.
	/// </summary>
	[Fact]
	public void P16_RopeHangsCarriesPowerPulseAndIsCutBySplit()
	{
		Level();
		Powered lamp = new GameObject("lamp").AddComponent<Powered>();
		lamp.transform.position = new Vector3(4, 5);
		var (sw, wire) = Source(lamp.gameObject);
		// The cable hangs from (-4,5) with its far end held at the lamp's (4,5). Setting wire.rope
		// ties the wire's visuals to it.
		Rope cable = RopeAt(new Vector3(-4, 5), r => r.oppositeAnchor = lamp.transform);
		wire.rope = cable;
		GameObject sparks = Off("sparks", Vector3.zero);
		sparks.AddComponent<MeshFilter>();
		sparks.AddComponent<MeshRenderer>();
		ElectricityVisuals visuals = Add<ElectricityVisuals>(sparks, v => { v.rope = cable; v.powerWire = wire; });
		sparks.SetActive(true);
		// An end width of 0 makes the rope taper, so the width at a cut lies strictly between its
		// two ends.
		Rope rope = RopeAt(new Vector3(10, 5), r => { r.cuttable = true; r.GetComponent<AdvancedRopeRenderer>().endWidth = 0; });
		// A WindManager with default settings, so the ropes have a wind source.
		new GameObject("wind").AddComponent<WindManager>();

		EngineHost.RunSeconds(1f);
		// The free rope's last segment hangs to y 1.5–2.5 straight below its anchor at x=10.
		Assert.InRange(rope.segments[9].position.y, 1.5f, 2.5f);
		Assert.Equal(10f, rope.segments[9].position.x, 0);
		Assert.Equal(new Vector2(4, 5), cable.segments[9].position);
		Assert.True(lamp.IsPowered);
		// While powered, the visuals draw the whole rope, from 0 to 1.
		Assert.Equal(1f, visuals.drawEnd);
		Assert.Equal(0f, visuals.drawStart);
		Assert.NotEmpty(sparks.GetComponent<MeshFilter>().sharedMesh.vertices);
		sw.SwitchOff();
		EngineHost.RunSeconds(0.1f);
		// After the switch turns off, drawStart moves along the cable. The lamp loses power only
		// once it reaches 1.
		Assert.InRange(visuals.drawStart, 0.3f, 0.7f);
		EngineHost.RunSeconds(0.2f);
		Assert.False(lamp.IsPowered);
		Assert.Equal(1f, visuals.drawStart);

		// A cut along y=3.6 from x 8 to 12 crosses only the free rope, splitting it into the
		// anchored part and a loose lower piece.
		game.splitManager.Split(new Vector2(8, 3.6f), new Vector2(12, 3.6f), false);
		Assert.Equal(3, ObjectRegistry.ropes.Count);
		Rope loose = ObjectRegistry.ropes.Find(r => r.isCutSegment);
		Assert.True(rope.numSegments < 10);
		Assert.Equal(rope.numSegments, rope.segments.Count);
		// The loose piece starts exactly where the shortened rope now ends, at the cut height.
		Assert.Equal(rope.segments[rope.numSegments - 1].position, loose.segments[0].position);
		Assert.Equal(3.6f, loose.segments[0].position.y, 2);
		Assert.Null(loose.anchor);
		Assert.True(loose.isDestroying);
		Assert.False(rope.isDestroying);
		Assert.InRange(rope.ropeRenderer.endWidth, 0.1f, 0.9f);
		// The two pieces share the width at the cut, so the taper continues across the break.
		Assert.Equal(rope.ropeRenderer.endWidth, loose.ropeRenderer.startWidth);
		EngineHost.RunSeconds(1f);
		Assert.True(loose.segments[0].position.y < 3.3f);
		EngineHost.RunSeconds(2.2f);
		// The loose piece, marked for destruction, falls and is gone after about 3.2 s, leaving
		// the cable and the shortened rope.
		Assert.DoesNotContain(loose, ObjectRegistry.ropes);
		Assert.Equal(2, ObjectRegistry.ropes.Count);
	}

	/// <summary>
	/// A cut just below the anchor leaves too short a stub, so both pieces are dropped. A
	/// non-cuttable rope set to react only jiggles and keeps all its segments.
	/// </summary>
	[Fact]
	public void P16_CutNearAnchorDropsBothPiecesAndReactingRopeOnlyJiggles()
	{
		Level();
		Rope shortCut = RopeAt(new Vector3(0, 5), r => r.cuttable = true);
		// The jiggle force is fixed at 5, and it changes only this rope's own settings.
		Rope reacting = RopeAt(new Vector3(3, 6), r => { r.reactToCut = true; r.settings.reactionJiggleForce = new RandomSettings(5, 5); });
		EngineHost.RunSeconds(1f);

		// The cut at y=4.5 lies 0.5 below the first rope's anchor and also crosses the reacting
		// rope hanging from (3,6).
		game.splitManager.Split(new Vector2(-2, 4.5f), new Vector2(5, 4.5f), false);
		Assert.Equal(3, ObjectRegistry.ropes.Count);
		// With a spring length of 0.3, only 2–3 segments are above the cut. That part loses its
		// anchor and is destroyed along with the lower piece.
		Assert.InRange(shortCut.numSegments, 2, 3);
		Assert.Null(shortCut.anchor);
		Assert.True(shortCut.isDestroying);
		Assert.True(ObjectRegistry.ropes.Find(r => r != shortCut && r != reacting).isDestroying);
		Assert.Equal(10, reacting.numSegments);
		Assert.False(reacting.isDestroying);
		// The reacting rope keeps its 10 segments, and at least one segment gets a speed above 4
		// from the jiggle.
		Assert.Contains(reacting.segments, s => s.velocity.magnitude > 4f);
		EngineHost.RunSeconds(3.2f);
		Assert.Equal(new[] { reacting }, ObjectRegistry.ropes);
	}

	// A capsule holding a critter on the floor, fed by a generator through a wire.
	(CritterCapsule, WalkyDude, Switchable) Capsule()
	{
		Block("floor", new Vector3(0, -1), new Vector2(30, 2));
		WalkyDude dude = Critter(new Vector3(0, 0.5f));
		GameObject go = Off("capsule", new Vector3(0, 0.5f));
		SplittableMesh glass = Block("glass", new Vector3(0, 0.5f), new Vector2(1.5f, 1.5f), solid: false);
		CritterCapsule capsule = Add<CritterCapsule>(go, c => { c.critter = dude; c.visuals = glass.gameObject; c.visualsSplittableMesh = glass; });
		go.SetActive(true);
		var (sw, _) = Source(go);
		return (capsule, dude, sw);
	}

	/// <summary>
	/// While powered, the capsule keeps the critter in its prison state. Losing power hides the
	/// glass, releases the critter to wait, then lets it walk away.
	/// </summary>
	[Fact]
	public void P17_CapsuleFreesCritterWhenPowerIsLost()
	{
		Level();
		var (capsule, dude, sw) = Capsule();

		EngineHost.RunSeconds(1f);
		Assert.Same(dude.prisonState, dude.currentState);
		// The prison state records the floor block the critter stands on.
		Assert.Equal("floor", dude.prisonState.smesh.name);
		Assert.True(capsule.visualsSplittableMesh.IsVisible);
		sw.SwitchOff();
		EngineHost.RunSeconds(0.3f);
		Assert.Same(dude.waitState, dude.currentState);
		Assert.False(capsule.visualsSplittableMesh.IsVisible);
		// On release, the capsule drops its reference to the critter.
		Assert.Null(capsule.critter);
		EngineHost.RunSeconds(1f);
		Assert.Same(dude.walkState, dude.currentState);
		EngineHost.RunSeconds(1f);
		Assert.True(dude.xform.position.x > 0.5f);
	}

	/// <summary>
	/// BeginLevel does not free a captive critter. Repowering after a release shows the glass again
	/// but doesn't recapture or harm the critter.
	/// </summary>
	[Fact]
	public void P17_LevelStartKeepsCaptiveAndRepoweringAfterReleaseOnlyShowsGlass()
	{
		Level();
		var (capsule, dude, sw) = Capsule();
		EngineHost.RunSeconds(0.5f);
		dude.BeginLevel();
		EngineHost.RunSeconds(0.5f);
		Assert.Same(dude.prisonState, dude.currentState);
		// The critter stays at the capsule's x=0 through the level start.
		Assert.Equal(0f, dude.xform.position.x, 2);

		sw.SwitchOff();
		EngineHost.RunSeconds(0.5f);
		Assert.False(capsule.visualsSplittableMesh.IsVisible);
		sw.SwitchOn();
		EngineHost.RunSeconds(0.2f);
		Assert.True(capsule.visualsSplittableMesh.IsVisible);
		EngineHost.RunSeconds(1f);
		Assert.Same(dude.walkState, dude.currentState);
		Assert.False(dude.isDead);
	}

	// The level's spaceship resting at pos: hull, skeleton, shaker, quarters, exit area.
	Spaceship Ship(Vector3 pos)
	{
		GameObject go = Off("ship", pos);
		GameObject visual = new GameObject("visual");
		visual.transform.SetParent(go.transform, false);
		GameObject quarters = new GameObject("quarters");
		quarters.transform.SetParent(go.transform, false);
		Spaceship ship = Add<Spaceship>(go, s =>
		{
			s.spineAnim = visual.AddComponent<Spine.Unity.SkeletonAnimation>();
			s.shakeyShip = Add<ShakeyShip>(visual, k => k.followTarget = go.transform);
			s.wobbler = visual.AddComponent<SpaceshipWobbler>();
			s.rtpcSpeedModifier = go.AddComponent<RTPCSpeedModifier>();
			s.critterQuartersContainer = s.critterQuarters = quarters.transform;
			s.splittableMesh = Block("hull", pos, new Vector2(3, 2), solid: false);
			s.hoverOffset = new Vector3(0, 3);
			s.approachTweenSettings = new SuperSimpleTweenSettings(1f, GoEaseType.Linear);
			s.landingTweenSettings = new SuperSimpleTweenSettings(1f, GoEaseType.Linear);
			s.landingGearDelay = 0.5f;
		});
		go.SetActive(true);
		// The exit area centred on the ship links back to it. The test expects it enabled once the
		// ship has landed.
		ship.exitArea = Area<CritterExitArea>(pos, new Vector2(2, 2), a => a.spaceship = ship);
		return ship;
	}

	/// <summary>
	/// A beacon powered through a wire calls the ship from its start position (10,20) down to its
	/// landing spot (10,0), then lets a critter board.
	/// </summary>
	[Fact]
	public void P18_PoweredBeaconCallsShipDownFromItsStart()
	{
		Level();
		Spaceship ship = Ship(new Vector3(10, 0));
		new GameObject("start").transform.position = new Vector3(10, 20);
		// GameObject.Find finds the "start" object just created, which LevelLoaded then uses as
		// the ship's start position.
		Add<SpaceshipStartPosition>(GameObject.Find("start"));
		ship.LevelLoaded(false);
		GameObject go = Off("beacon", Vector3.zero);
		go.AddComponent<Powered>();
		LandingBeacon beacon = Add<LandingBeacon>(go, b =>
		{
			b.spineAnim = go.AddComponent<Spine.Unity.SkeletonAnimation>();
			b.splittableMesh = Block("dish", Vector3.zero, Vector2.one);
			b.shipArrivalDelay = 0.5f;
		});
		go.SetActive(true);
		var (sw, _) = Source(go, false);

		EngineHost.RunSeconds(0.5f);
		// Without beacon power, the ship stays at the start position and has no beacon.
		Assert.Equal(new Vector3(10, 20), ship.transform.position);
		Assert.Null(ship.landingBeacon);
		sw.SwitchOn();
		EngineHost.RunSeconds(0.2f);
		Assert.Same(beacon, ship.landingBeacon);
		Assert.True(beacon.splittableMesh.isDynamic);
		// Once powered, the beacon claims the ship, makes its dish dynamic and plays "activate".
		Assert.Equal("activate", beacon.spineAnim.AnimationName);
		EngineHost.RunSeconds(0.5f);
		Assert.False(ship.critterQuartersContainer.gameObject.activeSelf);
		// After the 0.5 s arrival delay the ship descends, with the critter quarters hidden.
		Assert.InRange(ship.transform.position.y, 12f, 20f);
		EngineHost.RunSeconds(0.9f);
		// After the 1 s approach, the ship is near its hover point at y≈3.
		Assert.InRange(ship.transform.position.y, 2.5f, 4f);
		EngineHost.RunSeconds(1.5f);
		Assert.Equal(new Vector3(10, 0), ship.transform.position);
		Assert.True(ship.critterQuartersContainer.gameObject.activeSelf);
		Assert.True(ship.wobbler.enabled);
		Assert.False(ship.shakeyShip.enabled);
		Assert.True(ship.exitArea.enabled);
		// After landing, the quarters are shown, the wobbler runs, the shaker stops, the exit area
		// opens, and "landing_bounce" plays.
		Assert.Equal("landing_bounce", ship.spineAnim.AnimationName);
		EngineHost.RunSeconds(2f);
		Assert.False(beacon.splittableMesh.isDynamic);

		// A critter dropped onto the landed ship's exit area goes home: the home count rises and
		// its "brent" child is moved under the quarters.
		game.numCritters = 2;
		Block("pad", new Vector3(10, -1.5f), new Vector2(6, 2));
		WalkyDude dude = Critter(new Vector3(10, 0));
		EngineHost.RunSeconds(1f);
		Assert.Equal(1, game.numCrittersHome);
		Assert.Same(ship.critterQuarters, dude.brent.transform.parent);
	}

	// The level's bullet and explosion pools, and a gun firing from the pool as a shooter would.
	void Pools()
	{
		GameObject bullet = EngineHost.Asset(() =>
		{
			GameObject g = new GameObject("bullet");
			Bullet b = g.AddComponent<Bullet>();
			b.speed = 10;
			// Bullets move at 10 units/s and hit the Default layer (bit 0) and the World layer.
			b.raycastLayerMask = 1 | 1 << Layers.WORLD_INT;
			return g;
		});
		GameObject boom = EngineHost.Asset(() =>
		{
			GameObject g = new GameObject("explosion");
			Explosion e = g.AddComponent<Explosion>();
			e.explosionSprite = g.AddComponent<tk2dSprite>();
			e.duration = 0.5f;
			return g;
		});
		GameObject pools = Off("pools", Vector3.zero);
		game.bulletPool = Add<ObjectPool>(pools, p => { p.prefab = bullet; p.initialPoolSize = 2; });
		game.explosionPool = Add<ObjectPool>(pools, p => { p.prefab = boom; p.initialPoolSize = 1; });
		pools.SetActive(true);
	}

	/// <summary>
	/// Takes a bullet from the pool at from, with no rotation, and starts it along dir.
	/// </summary>
	Bullet Fire(Vector3 from, Vector2 dir)
	{
		Bullet b = game.bulletPool.GetObject(from, Quaternion.identity).GetComponent<Bullet>();
		b.Init(dir);
		return b;
	}

	/// <summary>
	/// A 1×1 box target on the World layer with gravity off, so a hit's push shows up as horizontal
	/// velocity.
	/// </summary>
	static BulletTarget Target(Vector3 pos, float health)
	{
		GameObject go = Off("target", pos);
		go.layer = Layers.WORLD_INT;
		go.AddComponent<BoxCollider2D>();
		go.AddComponent<Rigidbody2D>().gravityScale = 0;
		BulletTarget t = Add<BulletTarget>(go, b => b.health = health);
		go.SetActive(true);
		return t;
	}

	/// <summary>
	/// A bullet damages and pushes a target and leaves a red explosion that fades and resets. A
	/// second hit destroys the target without growing the pool, and one shot can't hit two targets.
	/// </summary>
	[Fact]
	public void P19_BulletHitsTargetExplodesAndKillsIt()
	{
		Level();
		Pools();
		BulletTarget target = Target(new Vector3(5, 0), 2);
		Bullet shot = Fire(Vector3.zero, Vector2.right);

		// The target's box starts at x=4.5, which the bullet reaches at about 0.45 s.
		EngineHost.RunSeconds(0.6f);
		Assert.False(shot.gameObject.activeSelf);
		Assert.Equal(1f, target.health);
		Assert.True(target.GetComponent<Rigidbody2D>().velocity.x > 0.5f);
		Explosion boom = UnityEngine.Object.FindObjectOfType<Explosion>();
		Assert.Equal(Color.red, boom.explosionSprite.color);
		Assert.Equal(4.5f, boom.transform.position.x, 1);
		// The explosion sits at the hit point, at z=-1.
		Assert.Equal(-1f, boom.transform.position.z);
		EngineHost.RunSeconds(0.5f);
		Assert.False(boom.gameObject.activeSelf);
		// When finished, the explosion deactivates with its sprite back at scale one and fully
		// faded.
		Assert.Equal(Vector3.one, boom.explosionSprite.scale);
		Assert.Equal(0f, boom.explosionSprite.Alpha, 3);

		// Fired 3 units behind the target's current position, which accounts for the push from the
		// first hit.
		Fire(target.transform.position - new Vector3(3, 0), Vector2.right);
		EngineHost.RunSeconds(0.5f);
		Assert.False(target.gameObject.activeSelf);
		// Both shots reused the two prebuilt bullets.
		Assert.Equal(2, game.bulletPool.currentPoolSize);

		// Two targets that one step's cast crosses together: only one is hit.
		BulletTarget upper = Target(new Vector3(5, 10.2f), 2);
		BulletTarget lower = Target(new Vector3(5, 10), 2);
		Fire(new Vector3(0, 10), Vector2.right);
		EngineHost.RunSeconds(0.6f);
		// The boxes at y 10 and 10.2 overlap, and the bullet at y=10 crosses both, yet only one
		// loses a point of health: 2 + 1 = 3.
		Assert.Equal(3f, upper.health + lower.health);
	}

	/// <summary>
	/// A disabled target lets bullets pass, terrain hits explode white, an OnDie handler keeps the
	/// target active, and a bullet that hits nothing expires after about 4 s.
	/// </summary>
	[Fact]
	public void P19_DisabledTargetIsPassedTerrainExplodesWhiteOnDieHandlerAndLifetimeEnd()
	{
		Level();
		Pools();
		// The wall's left face is at x=7, and it is on the Default layer, which bullets also hit.
		Block("wall", new Vector3(8, 0), new Vector2(2, 4), m => m.gameObject.layer = 0);
		BulletTarget off = Target(new Vector3(4, 0), 5);
		off.enabled = false;
		BulletTarget handled = Target(new Vector3(4, 6), 1);
		int deaths = 0;
		// With a handler set, a killed target calls it and stays active.
		handled.OnDie = () => deaths++;

		Bullet shot = Fire(Vector3.zero, Vector2.right);
		EngineHost.RunSeconds(0.8f);
		Assert.Equal(5f, off.health);
		Assert.False(shot.gameObject.activeSelf);
		Explosion boom = UnityEngine.Object.FindObjectOfType<Explosion>();
		Assert.Equal(Color.white, boom.explosionSprite.color);
		// The bullet passed through the disabled target and exploded in white on the wall face.
		Assert.Equal(7f, boom.transform.position.x, 1);

		Fire(new Vector3(0, 6), Vector2.right);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(1, deaths);
		Assert.True(handled.gameObject.activeSelf);

		// Fired upward with nothing in its path: still active at 3.9 s, gone by 4.1 s, and no
		// bullet is left in the registry.
		Bullet stray = Fire(new Vector3(20, 0), Vector2.up);
		EngineHost.RunSeconds(3.9f);
		Assert.True(stray.gameObject.activeSelf);
		EngineHost.RunSeconds(0.2f);
		Assert.False(stray.gameObject.activeSelf);
		Assert.Empty(ObjectRegistry.bullets);
	}

	/// <summary>
	/// Builds a beacon at pos. The power callback runs on the inactive object first, so the beacon
	/// starts with its power source in place.
	/// </summary>
	LandingBeacon Beacon(Vector3 pos, Action<GameObject> power)
	{
		GameObject go = Off("beacon", pos);
		power(go);
		LandingBeacon beacon = Add<LandingBeacon>(go, b =>
		{
			b.spineAnim = go.AddComponent<Spine.Unity.SkeletonAnimation>();
			b.splittableMesh = Block("dish", pos, Vector2.one);
			b.shipArrivalDelay = 0.5f;
		});
		go.SetActive(true);
		return beacon;
	}

	/// <summary>
	/// A short power loss on the beacon the ship landed at doesn't lift it off. Powering a second
	/// beacon takes the ship over and makes it leave.
	/// </summary>
	[Fact]
	public void P18_FlickerDoesNotRecallShipAndSecondBeaconTakesOver()
	{
		Level();
		Spaceship ship = Ship(new Vector3(10, 0));
		Switchable sw = null;
		// Beacon a is fed by a wire from a generator that starts off. Beacon b has its own
		// Switchable, which starts off.
		LandingBeacon a = Beacon(Vector3.zero, go => { go.AddComponent<Powered>(); (sw, _) = Source(go, false); });
		Switchable lever = null;
		LandingBeacon b = Beacon(new Vector3(20, 0), go => lever = go.AddComponent<Switchable>());
		ship.LevelLoaded(false);

		sw.SwitchOn();
		EngineHost.RunSeconds(4f);
		Assert.Same(a, ship.landingBeacon);
		Assert.Equal(new Vector3(10, 0), ship.transform.position);
		// A 0.5 s power flicker leaves the ship landed at the same beacon with its quarters shown.
		sw.SwitchOff();
		EngineHost.RunSeconds(0.5f);
		sw.SwitchOn();
		EngineHost.RunSeconds(1f);
		Assert.Same(a, ship.landingBeacon);
		Assert.Equal(new Vector3(10, 0), ship.transform.position);
		Assert.True(ship.critterQuartersContainer.gameObject.activeSelf);

		lever.SwitchOn();
		EngineHost.RunSeconds(0.1f);
		// Within 0.1 s the newly powered beacon claims the ship.
		Assert.Same(b, ship.landingBeacon);
		Assert.True(b.activated);
		// Past the 0.5 s arrival delay, the ship hides its quarters and rises off its landing
		// spot.
		EngineHost.RunSeconds(0.6f);
		Assert.False(ship.critterQuartersContainer.gameObject.activeSelf);
		Assert.True(ship.transform.position.y > 0.5f);
	}
}
