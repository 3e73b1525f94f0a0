// The gameplay objects that the title and every level scene share: game controller, camera, split
// manager with its splitter, cutter, pools, previewer, animator and shift input, the touch input, and the
// UI camera with the undo, hint and camera buttons and the time speedup indicator.
using UnityEngine;

public static class Rig
{
	public static GameController Build(bool title)
	{
		GameObject root = Make.Obj("Game");
		GameObject camObj = Make.Obj("GameCamera", null, 0f, 1f, -15f);
		camObj.tag = "MainCamera";
		Camera cam = camObj.Add<Camera>(c => c.fieldOfView = 60f);
		camObj.Add<AudioListenerHelper>();
		camObj.Add<TatListener>();
		camObj.Add<WorldObject>(w => w.skipOnManualShift = true);
		DrunkMovement drunk = camObj.Add<DrunkMovement>(d =>
		{
			d.relative = true;
			d.xWave = new SineWaveSettings { baseValue = 0f, magnitude = 0.1f, period = 1f };
			d.yWave = new SineWaveSettings { baseValue = 0f, magnitude = 0.1f, period = 1.3f };
			d.zWave = new SineWaveSettings { baseValue = 0f, magnitude = 0f };
			d.enabled = false;
		});
		CameraController camera = camObj.Add<CameraController>(c =>
		{
			c.cam = cam;
			c.shaker = camObj.Add<Shaker>(s => { s._transform = camObj.transform; s.relative = true; });
		});

		GameObject split = Make.Obj("SplitManager", root.transform);
		SplitManager manager = split.Add<SplitManager>();
		Splitter splitter = split.Add<Splitter>(s =>
		{
			s.worldCamera = cam;
			s.splitLineObjectPool = Pool("SplitLinePool", split.transform, Prefabs.splitLine);
			s.cutter = split.Add<Cutter>(c =>
			{
				c.meshPool = Pool("MeshPool", split.transform, Prefabs.splitMesh);
				c.physicsMeshPool = Pool("PhysicsMeshPool", split.transform, Prefabs.physicsSplitMesh);
			});
		});
		// The UI camera and its buttons, away from the world so that no world query or body meets them.
		GameObject ui = Make.Obj("UI", null, 0f, 100f);
		Camera uiCam = Make.Obj("UICamera", ui.transform, 0f, 0f, -10f).Add<Camera>(c => c.orthographic = true);
		GameObject undo = Make.Obj("UndoButton", ui.transform, 7f, -4f);
		tk2dSprite undoSprite = undo.Add<tk2dSprite>();
		Make.Item(undo, "OnClickUndoButton", "OnPressUndoButton", "OnReleaseUndoButton");
		manager.splitter = splitter;
		manager.dynamicSplitter = split.Add<DynamicSplitter>(d => d.splitter = splitter);
		manager.animator = split.Add<SplitAnimator>(a => a.splitManager = manager);
		manager.input = split.Add<ShiftInputManager>(s =>
		{
			s.inputCamera = cam;
			s.splitManager = manager;
			s.camController = camera;
			s.enableClassifierPerfLogs = false;
			s.undoButton = undo.Add<UndoButton>(u =>
			{
				u.splitManager = manager;
				u.sprite = undoSprite;
				foreach (TweenData t in new[] { u.pressTween, u.releaseTween, u.showTween, u.hideTween, u.highlightTween })
				{
					t.target = undo;
					t.duration = 0.3f;
					t.floatTarget = t == u.hideTween ? 0f : 1f;
				}
			});
		});
		manager.previewer = split.Add<SplitPreviewer>(p =>
		{
			p.splitManager = manager;
			p.previewLine = Make.Obj("PreviewLine", split.transform).Add<TornEdgeGeometry>(t => { t.texSize = Vector2.one; t.dimensions = new Vector2(0.2f, 60f); });
			Make.Render(p.previewLine.gameObject, null);
			p.splitAnimationLine = Make.Sprite<tk2dSlicedSprite>("SplitAnimationLine", split.transform);
			p.commitTween.duration = 0.3f;
		});

		InputSystem input = Make.Obj("Input", root.transform).Add<InputSystem>(i =>
		{
			i.worldCamera = cam;
			i.splitManager = manager;
			i.cameraController = camera;
			i.touchOneVisuals = Touch("TouchOne", i.transform);
			i.touchTwoVisuals = Touch("TouchTwo", i.transform);
			i.uiCamera = uiCam;
			i.speedupVisuals = Speedup(ui.transform);
		});

		return root.Add<GameController>(g =>
		{
			g.isTitle = title;
			g.gameCamera = cam;
			g.cameraController = camera;
			g.cameraDrunkMovement = drunk;
			g.inputSystem = input;
			g.splitManager = manager;
			g.colliderQuerySystem = root.Add<ColliderQuerySystem>();
			g.uiCamera = uiCam;
			g.hintButton = Make.Item(Make.Sprite<tk2dSprite>("HintButton", ui.transform, -7f, 4f).gameObject, "", "OnPress", "OnRelease");
			g.hintButton.gameObject.Add<CommonButton>();
			g.cameraButton = CameraButton(ui.transform);
		});
	}

	static ObjectPool Pool(string name, Transform parent, GameObject prefab)
	{
		return Make.Obj(name, parent).Add<ObjectPool>(p => { p.prefab = prefab; p.initialPoolSize = 4; });
	}

	// The button that hands the camera back to the critter tracker, hidden until the tracker shows it.
	static CameraButton CameraButton(Transform parent)
	{
		GameObject g = Make.Sprite<tk2dSprite>("CameraButton", parent, 7f, 4f).gameObject;
		g.transform.localScale = Vector3.zero;
		Make.Item(g, "OnClick");
		return g.Add<CameraButton>();
	}

	// The time speedup indicator, spinning faster as time speeds up; a hold over its area speeds time up.
	static TimeSpeedupVisuals Speedup(Transform parent)
	{
		GameObject g = Make.Obj("SpeedupVisuals", parent);
		Make.Sprite<tk2dSprite>("Sprite", g.transform);
		return g.Add<TimeSpeedupVisuals>(t =>
		{
			t.autoRotater = g.Add<AutoRotate>();
			t.hitCollider = Make.Obj("SpeedupArea", parent).Add<BoxCollider2D>(b => b.size = new Vector2(20f, 10f));
		});
	}

	static TouchVisuals Touch(string name, Transform parent)
	{
		GameObject g = Make.Obj(name, parent);
		return g.Add<TouchVisuals>(t => t.sprite = Make.Sprite<tk2dSprite>("Sprite", g.transform));
	}
}
