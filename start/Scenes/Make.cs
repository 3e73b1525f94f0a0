// The host's tools for building scenes as a scene file would: objects woken with their fields
// wired, prefabs, and blank placeholders where the game has art and sound.
using System;
using System.Collections.Generic;
using System.Reflection;
using Spine.Unity;
using UnityEngine;

public static class Make
{
	static readonly List<GameObject> roots = new List<GameObject>();
	static bool prefab;

	// Scene roots stay inactive until Wake, so their scripts awake with every field set, as after a scene load.
	public static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
	{
		GameObject g = new GameObject(name);
		if (parent != null)
			g.transform.SetParent(parent, false);
		else if (!prefab)
		{
			g.SetActive(false);
			roots.Add(g);
		}
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	public static void Wake()
	{
		foreach (GameObject g in roots.ToArray())
			g.SetActive(true);
		roots.Clear();
	}

	// A prefab: built outside any scene, never awoken; the game instantiates it.
	public static GameObject Prefab(Func<GameObject> build)
	{
		prefab = true;
		try { return EngineHost.Asset(build); }
		finally { prefab = false; }
	}

	public static T Add<T>(this GameObject g, Action<T> set = null) where T : Component
	{
		T c = g.AddComponent<T>();
		set?.Invoke(c);
		return c;
	}

	public static T Asset<T>(string name, Action<T> set = null) where T : ScriptableObject
	{
		T o = ScriptableObject.CreateInstance<T>();
		o.name = name;
		set?.Invoke(o);
		return o;
	}

	// A flat mesh of a convex outline, fanned from its first point, with uvs and white vertex colours.
	public static Mesh Poly(params Vector2[] p)
	{
		Mesh m = new Mesh();
		Vector3[] v = new Vector3[p.Length];
		Color32[] c = new Color32[p.Length];
		List<int> tris = new List<int>();
		for (int i = 0; i < p.Length; i++)
		{
			v[i] = p[i];
			c[i] = new Color32(255, 255, 255, 255);
			if (i >= 2)
				tris.AddRange(new[] { 0, i - 1, i });
		}
		m.vertices = v;
		m.uv = p;
		m.colors32 = c;
		m.triangles = tris.ToArray();
		m.RecalculateBounds();
		return m;
	}

	public static Vector2[] Box(float x0, float y0, float x1, float y1)
	{
		return new[] { new Vector2(x0, y0), new Vector2(x0, y1), new Vector2(x1, y1), new Vector2(x1, y0) };
	}

	public static MeshRenderer Render(GameObject g, Mesh mesh)
	{
		g.Add<MeshFilter>().sharedMesh = mesh;
		MeshRenderer r = g.Add<MeshRenderer>();
		r.sharedMaterial = new Material((Shader)null);
		return r;
	}

	// Terrain as the levels keep it: a splittable mesh on the World layer whose edge collider closes its
	// outline, with the convex hull that the editor bakes into the scene.
	public static SplittableMesh Ground(string name, Transform parent, params Vector2[] p)
	{
		GameObject g = Obj(name, parent);
		g.layer = Layers.WORLD_INT;
		Render(g, Poly(p));
		List<Vector2> loop = new List<Vector2>(p) { p[0] };
		g.Add<EdgeCollider2D>().points = loop.ToArray();
		return g.Add<SplittableMesh>(m => m.convexHull = new List<Vector2>(p));
	}

	public static T Sprite<T>(string name, Transform parent, float x = 0f, float y = 0f) where T : tk2dBaseSprite
	{
		return Obj(name, parent, x, y).Add<T>();
	}

	public static tk2dTextMesh Text(string name, Transform parent, string text, float x = 0f, float y = 0f)
	{
		GameObject g = Obj(name, parent, x, y);
		g.Add<MeshRenderer>();
		return g.Add<tk2dTextMesh>(t => t.text = text);
	}

	// A tk2d UI item that sends its click, press and release to the handlers on its own object.
	public static tk2dUIItem Item(GameObject g, string click, string down = "", string release = "")
	{
		return g.Add<tk2dUIItem>(b =>
		{
			b.sendMessageTarget = g;
			b.SendMessageOnClickMethodName = click;
			b.SendMessageOnDownMethodName = down;
			b.SendMessageOnReleaseMethodName = release;
		});
	}

	// A Spine skeleton with no art: every animation the scripts ask for exists by name.
	public static SkeletonAnimation Skel(string name, Transform parent, float x = 0f, float y = 0f)
	{
		GameObject g = Obj(name, parent, x, y);
		Render(g, Poly(Box(-0.5f, 0f, 0.5f, 1f)));
		return g.Add<SkeletonAnimation>();
	}

	// The scene's SceneAudio: it fades the buses and has TatMusic play the forced track, else the WorldBGM's.
	public static SceneAudio Music(MusicSoundBank.TrackList track = MusicSoundBank.TrackList.None)
	{
		return Obj("SceneAudio").Add<SceneAudio>(s =>
		{
			s.settings = Asset<AudioFaderSettings>("AudioFader");
			s.forceTrack = track != MusicSoundBank.TrackList.None;
			s.track = track;
		});
	}

	public static AudioClip Clip(string name, float seconds = 0.5f)
	{
		return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
	}

	// A sound the Tat audio system plays: one blank clip.
	public static TatSound Sound(string name)
	{
		return Asset<TatSound>(name, s => s.Items.Add(new TatSound.Item { clip = Clip(name) }));
	}

	// Every sound slot of a library gets its sound, every clip slot its clip, as the game's asset has them.
	public static T Sounds<T>(T lib) where T : class
	{
		foreach (FieldInfo f in lib.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			if (f.FieldType == typeof(TatSoundObject) || f.FieldType == typeof(TatSound))
				f.SetValue(lib, Sound(f.Name));
			else if (f.FieldType == typeof(AudioClip))
				f.SetValue(lib, Clip(f.Name));
		return lib;
	}
}
