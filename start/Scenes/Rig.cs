// The gameplay objects that the title and every level scene share: game controller, camera, split
// manager with its splitter, cutter, pools, previewer, animator and shift input, and the touch input.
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
		GameObject undo = Make.Obj("UndoButton", root.transform, 12f, -6f);
		tk2dSprite undoSprite = undo.Add<tk2dSprite>();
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
			g.hintButton = Make.Sprite<tk2dSprite>("HintButton", root.transform, -12f, 6f).gameObject.Add<tk2dUIItem>();
		});
	}

	static ObjectPool Pool(string name, Transform parent, GameObject prefab)
	{
		return Make.Obj(name, parent).Add<ObjectPool>(p => { p.prefab = prefab; p.initialPoolSize = 4; });
	}

	static TouchVisuals Touch(string name, Transform parent)
	{
		GameObject g = Make.Obj(name, parent);
		return g.Add<TouchVisuals>(t => t.sprite = Make.Sprite<tk2dSprite>("Sprite", g.transform));
	}
}
