// The level select: the map camera and its input, one planet holding a marker per level of the
// level table, linked in order, and the controller that plays the entry sequence it was loaded for.
using System.Collections.Generic;
using UnityEngine;

public static class LevelSelectScene
{
	public static void Build()
	{
		GameObject root = Make.Obj("LevelSelect");
		GameObject camObj = Make.Obj("MapCamera", null, 0f, 0f, -15f);
		// Tagging it MainCamera makes it the camera that Camera.main returns.
		camObj.tag = "MainCamera";
		Camera cam = camObj.Add<Camera>(c => c.fieldOfView = 60f);
		camObj.Add<TatListener>();
		CameraController camera = camObj.Add<CameraController>(c =>
		{
			c.cam = cam;
			c.shaker = camObj.Add<Shaker>(s => { s._transform = camObj.transform; s.relative = true; });
		});
		// Make.Sounds fills each public sound and clip field of the library with a blank one.
		Make.Obj("Audio").Add<LevelSelectAudioLibrary>(a => Make.Sounds(a));
		// Passing a track forces it, so this scene needs no WorldBGM.
		Make.Music(MusicSoundBank.TrackList.LevelSelect);

		LevelSelectPlanetConfig config = Make.Obj("PlanetConfig").Add<LevelSelectPlanetConfig>();
		GameObject planetObj = Make.Obj("Moon", null, 0f, 0f, 0f);
		GameObject markers = Make.Obj("Markers", planetObj.transform);
		GameObject links = Make.Obj("Links", planetObj.transform);
		GameObject cover = Make.Obj("Cover", planetObj.transform);
		// The cover is a flat 16-by-16 square centred on the planet.
		Make.Render(cover, Make.Poly(Make.Box(-8f, -8f, 8f, 8f)));
		LevelSelectPlanet planet = planetObj.Add<LevelSelectPlanet>(p =>
		{
			p.config = config;
			p.planetName = "Moon";
			p.isBonus = false;
			p.visuals = planetObj;
			p.coverVisuals = cover;
			p.markerContainer = markers;
			p.linksContainer = links;
			p.planetCollider = planetObj.Add<BoxCollider>();
		});
		// A ScriptableObject, not a scene object, so it needs no Wake and all markers share this
		// one instance.
		LevelMarkerVisualSettings settings = Make.Asset<LevelMarkerVisualSettings>("MarkerSettings", s =>
		{
			s.innerClosedScale = Vector3.one * 0.5f;
			s.innerOpenScale = Vector3.one;
			s.openValueCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		});
		List<LevelMarker> list = new List<LevelMarker>();
		// This reads the level table from Globals.instance, so the Globals object must exist
		// before Build runs. With the two levels in Prefabs, this gives markers at indices 0 and
		// 1.
		foreach (LevelData level in Globals.instance.levelData)
			list.Add(Marker(level, markers.transform, planet, settings));
		// Each marker links only to the next one, and the last links to none. With two levels,
		// only 1-1 gets a link, to 1-2. list[0] below needs at least one level, or it throws.
		for (int i = 0; i + 1 < list.Count; i++)
			list[i].links.Add(list[i + 1]);

		LevelSelectController controller = root.Add<LevelSelectController>(l =>
		{
			l.cameraController = camera;
			l.cameraContainer = Make.Obj("CameraContainer", root.transform).transform;
			l.camStartTransform = Make.Obj("CameraStart", root.transform, 0f, 0f, -15f).transform;
			l.UIoverlayCamera = cam;
			l.uiCamera = root.Add<tk2dUICamera>();
			l.ui2Camera = root.Add<tk2dUICamera>();
			l.inputSystem = Make.Obj("Input", root.transform).Add<LevelSelectInputSystem>(i => { i.worldCamera = cam; i.cameraController = camera; });
			l.planetLinkContainer = Make.Obj("PlanetLinks", root.transform).transform;
			l._testPlanet = Make.Obj("TestPlanet", root.transform);
			l.shareVideoButton = Button("ShareVideo", root.transform);
			l.settingsButton = Button("Settings", root.transform);
			// The lambdas defer Link until Make.Prefab has set its prefab flag, so the links are
			// not queued as scene roots.
			l.levelLinkPrefab = Make.Prefab(() => Link(false));
			l.planetaryLinkPrefab = Make.Prefab(() => Link(true));
			l.firstLevel = list[0];
			l.lastLevel = list[list.Count - 1];
		});
		// This is made after the controller because its levelSelectController field needs the
		// finished controller, which the lambda above could not yet see.
		controller.bonusController = Make.Obj("Bonus", root.transform).Add<LevelSelectBonusController>(b =>
		{
			b.cameraController = camera;
			b.levelSelectController = controller;
			b.bonusPlanetContainer = Make.Obj("BonusPlanets", root.transform).transform;
		});
		Make.Wake();
	}

	static LevelMarker Marker(LevelData level, Transform parent, LevelSelectPlanet planet, LevelMarkerVisualSettings settings)
	{
		// Markers are spaced 6 units apart from x -3: index 0 sits at -3 and index 1 at 3.
		GameObject g = Make.Obj(level.displayName, parent, -3f + 6f * level.index, 0f);
		return g.Add<LevelMarker>(m =>
		{
			m.randomID = level.levelID;
			m.sceneName = level.sceneName;
			m.displayName = level.displayName;
			m.index = level.index;
			m.planet = planet;
			m.visuals = g.Add<LevelMarkerVisuals>(v =>
			{
				v.marker = m;
				v.settings = settings;
				v._collider = g.Add<BoxCollider>();
				// Clicks, presses and releases are sent as messages to the marker's own object.
				v.uiItem = Make.Item(g, "OnClick", "OnPress", "OnRelease");
				// The label sits one unit below the marker.
				v.label = Make.Text("Label", g.transform, level.displayName, 0f, -1f);
				v.innerSprite = Make.Sprite<tk2dSprite>("Inner", g.transform);
			});
		});
	}

	// A corner button of blank art, with the 2D collider that the controller turns off while settings are open.
	static GameObject Button(string name, Transform parent)
	{
		GameObject g = Make.Sprite<tk2dSprite>(name, parent).gameObject;
		g.Add<BoxCollider2D>();
		return g;
	}

	static GameObject Link(bool planetary)
	{
		GameObject g = Make.Obj(planetary ? "PlanetLink" : "LevelLink");
		g.Add<LevelMarkerConnector>(c =>
		{
			c.isPlanetaryLink = planetary;
			// The cast gives both branches a common type: planetary links get a tiled sprite,
			// level links a plain one.
			c.sprite = planetary ? (tk2dBaseSprite)Make.Sprite<tk2dTiledSprite>("Line", g.transform) : Make.Sprite<tk2dSprite>("Line", g.transform);
		});
		return g;
	}
}
