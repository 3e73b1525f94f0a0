/*
 * Exercises the shared utilities by building small objects directly, advancing time with
 * EngineHost frames or seconds, and asserting on the results. It covers tweens and fades,
 * time-scale slowdown, shaking and following, pools, per-platform values, mesh and list helpers,
 * geometry math, touch and velocity tracking, value generators, Spine playback and timelines, and
 * frame-rate capping. Most checks come after a RunSeconds or Frame call, so expected values are
 * worked out from elapsed time against a linear ease. Windows such as 1.8 to 2.2 leave room for
 * frame steps that don't land exactly on the half-way time.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// U1–U14: the shared utilities, driven through the engine stand-in's frames.
public class SharedUtilityTests : EngineTest
{
	[Fact]
	public void U1_TweensMoveTransformsSpritesAndValues()
	{
		Transform xform = new GameObject("box").transform;
		// A linear move of x from 0 to 4 over 1 s should sit near 2 after 0.5 s.
		xform.TweenLocalPosition(new Vector3(4f, 0f, 0f), 1f, GoEaseType.Linear);
		tk2dSprite sprite = Make<tk2dSprite>();
		// Alpha eases linearly to 0 over 1 s, so it is about 0.5 at the half-way check.
		sprite.TweenAlpha(0f, 1f, GoEaseType.Linear);
		float seen = -1f;
		// The callback stores every tweened value in seen, so the test can read the midpoint
		// (about 5 of 0 to 10) without holding the tween's value field.
		SimpleTweener st = SimpleTweener.Tween(0f, 10f, 1f, GoEaseType.Linear, v => seen = v);
		// Building TweenData starts nothing; the scale is only asserted after RunInstantly plus
		// 0.6 s, which is longer than its 0.5 s duration.
		TweenData data = new TweenData { target = xform.gameObject, type = TweenData.TweenType.scale, vectorTarget = new Vector3(2f, 2f, 2f), duration = 0.5f };

		EngineHost.RunSeconds(0.5f);
		Assert.InRange(xform.localPosition.x, 1.8f, 2.2f);
		Assert.InRange(sprite.Alpha, 0.4f, 0.6f);
		Assert.InRange(seen, 4.5f, 5.5f);

		data.RunInstantly();
		// After 1.1 s in total, every 1 s tween is past its end, so exact end values are expected
		// to three decimals.
		EngineHost.RunSeconds(0.6f);
		Assert.Equal(4f, xform.localPosition.x, 3);
		Assert.Equal(0f, sprite.Alpha, 3);
		Assert.Equal(10f, st.value, 3);
		Assert.Equal(new Vector3(2f, 2f, 2f), xform.localScale);
	}

	[Fact]
	public void U2_FaderFadesOverlayAndSpritesDeactivate()
	{
		Fader fader = Make<Fader>();
		fader.sprite = fader.gameObject.AddComponent<tk2dSprite>();
		fader.fadeSettings = new SuperSimpleTweenSettings(0.5f, GoEaseType.Linear);
		// FadeIn makes the overlay fully opaque at once and then fades it to zero. The 0.7 s run
		// is more than the 0.5 s duration, after which the fader's object is expected to be
		// inactive.
		fader.FadeIn(0.5f);
		Assert.Equal(1f, fader.sprite.Alpha);
		EngineHost.RunSeconds(0.7f);
		Assert.Equal(0f, fader.sprite.Alpha, 3);
		Assert.False(fader.gameObject.activeSelf);

		GameObject group = new GameObject("group");
		tk2dTextMesh text = new GameObject("text").AddComponent<tk2dTextMesh>();
		text.transform.parent = group.transform;
		// The fade reaches sprites on child objects. After 0.5 s, longer than the 0.3 s fade, the
		// child text is transparent and the parent is deactivated.
		group.FadeOutSprites(0.3f);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(0f, text.Alpha, 3);
		Assert.False(group.activeSelf);
		// A zero duration applies at once: the group is active and the text opaque with no frame
		// in between.
		group.FadeInSprites(0f);
		Assert.True(group.activeSelf);
		Assert.Equal(1f, text.Alpha);
	}

	[Fact]
	public void U3_SlowdownTweensTimeScaleInRealTime()
	{
		// Time scale is tweened down to 0.1. The 0.7 s window is only enough if the tween isn't
		// slowed by the scale it is lowering.
		SlowdownUtil.TweenTimeScale(0.1f, 0.5f, GoEaseType.Linear);
		EngineHost.RunSeconds(0.7f);
		Assert.Equal(0.1f, Time.timeScale, 3);
		SlowdownUtil.TweenTimeScale(1f, 0.5f);
		EngineHost.RunFrames(2);
		// Kill after two frames of the climb back to 1 must leave the time scale frozen at
		// whatever value it had reached.
		SlowdownUtil.Kill();
		float frozen = Time.timeScale;
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(frozen, Time.timeScale);
		// A zero-duration call sets the time scale immediately, with no frame needed.
		SlowdownUtil.TweenTimeScale(1f, 0f);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void U4_ShakerOffsetsAroundBaseThenSettles()
	{
		Shaker shaker = Make<Shaker>();
		shaker._transform = shaker.transform;
		shaker.relative = true;
		shaker.transform.localPosition = new Vector3(10f, 5f, 0f);
		// A relative shake works around the current local position (10, 5). With magnitude 2, the
		// first frame's offset is expected within one unit on each axis.
		shaker.Shake(2f, 0.5f);
		EngineHost.Frame();
		Vector3 p = shaker.transform.localPosition;
		Assert.InRange(p.x, 9f, 11f);
		Assert.InRange(p.y, 4f, 6f);
		// One second is twice the 0.5 s shake, so falloff has reached 0 and the object is back
		// within 0.1 of its base.
		EngineHost.RunSeconds(1f);
		Assert.Equal(0f, shaker.falloffValue, 1);
		Assert.InRange(shaker.transform.localPosition.x, 9.9f, 10.1f);
	}

	[Fact]
	public void U5_FollowTargetAndRotationApproachTarget()
	{
		Transform target = new GameObject("target").transform;
		target.position = new Vector3(3f, 4f, 9f);
		target.rotation = Quaternion.Euler(0f, 0f, 90f);
		FollowTarget follow = Make<FollowTarget>();
		FollowRotation turn = follow.gameObject.AddComponent<FollowRotation>();
		turn.target = target;
		// The follower copies only x and y; its z stays 0 even though the target sits at z 9.
		follow.SetTarget(target);
		EngineHost.RunSeconds(2f);
		Assert.Equal(3f, follow.transform.position.x, 2);
		Assert.Equal(4f, follow.transform.position.y, 2);
		Assert.Equal(0f, follow.transform.position.z);
		// FollowRotation is expected to have turned to the target's 90 degrees about z within the
		// same 2 s.
		Assert.Equal(90f, follow.transform.eulerAngles.z, 1);

		target.position = new Vector3(-1f, 0f, 0f);
		// Passing true snaps at once: x equals the target's −1 exactly, with no frame run.
		follow.SetTarget(target, true);
		Assert.Equal(-1f, follow.transform.position.x);
	}

	[Fact]
	public void U6_PoolsReuseObjects()
	{
		GameObject prefab = EngineHost.Asset(() => new GameObject("bullet"));
		ObjectPool pool = new GameObject("pool").AddComponent<ObjectPool>();
		pool.prefab = prefab;
		pool.initialPoolSize = 2;
		pool.reparentInRuntime = true;
		// Awake is called by hand after prefab and initialPoolSize are set, and the pool then
		// reports two available objects.
		pool.Awake();
		Assert.Equal(2, pool.currentPoolSize);
		GameObject a = pool.GetObject();
		Assert.True(a.activeSelf);
		Assert.Equal(1, pool.currentPoolSize);
		// Cleanup takes back every handed-out object: a is deactivated and the count returns to 2.
		pool.Cleanup();
		Assert.False(a.activeSelf);
		Assert.Equal(2, pool.currentPoolSize);

		ManagedObjectPool<List<int>> lists = new ManagedObjectPool<List<int>>(1);
		List<int> first = lists.GetObject();
		lists.PutObject(first);
		// Putting the same list back twice stores it once. The first Get reuses it, the second has
		// to create a new list, and numCreated becomes 2.
		lists.PutObject(first);
		Assert.Same(first, lists.GetObject());
		Assert.NotSame(first, lists.GetObject());
		Assert.Equal(2, lists.numCreated);
	}

	[Fact]
	public void U7_PerPlatformValuesPickTheDetectedPlatform()
	{
		Platform current = PlatformDetector.GetPlatform();
		// The test assumes the detected platform is Mobile or a tablet. It builds the matching
		// entry from the detection, so the expected 3 holds either way while the Desktop entry is
		// skipped.
		PerPlatformValues match = current == Platform.Mobile ? PerPlatformValues.Mobile : PerPlatformValues.MobileTablet;
		PerPlatformFloat f = new PerPlatformFloat(1f) {
			platformEntries = new[] {
				new PerPlatformFloat.Entry { platform = PerPlatformValues.Desktop, value = 2f },
				new PerPlatformFloat.Entry { platform = match, value = 3f } } };
		Assert.Equal(3f, (float)f);
		// With no entry for the current platform, the cast falls back to the constructor's default
		// of 1.
		Assert.Equal(1f, (float)new PerPlatformFloat(1f) { platformEntries = new[] { new PerPlatformFloat.Entry { platform = PerPlatformValues.Desktop, value = 2f } } });

		GameObject shown = new GameObject("shown");
		shown.AddComponent<PlatformActivator>();
		Assert.True(shown.activeSelf);
		GameObject hidden = new GameObject("hidden");
		// showOnAndroid is cleared while the object is inactive, so the check runs on activation
		// with the flag already false. The object ends inactive, which means the running platform
		// counts as Android.
		hidden.SetActive(false);
		hidden.AddComponent<PlatformActivator>().showOnAndroid = false;
		hidden.SetActive(true);
		Assert.False(hidden.activeSelf);
	}

	[Fact]
	public void U8_MeshBuilderAndListsBuildMeshes()
	{
		// The arguments reserve room for 4 vertices and 6 indices. Only 3 vertices and one
		// triangle are used, and UpdateMesh copies them into builder.mesh.
		MeshBuilder builder = new MeshBuilder(4, 6);
		builder.AddVertex(new Vector3(0f, 0f), new Vector2(0f, 0f), new Color32(255, 0, 0, 255));
		builder.AddVertex(new Vector3(1f, 0f), new Vector2(1f, 0f), new Color32(255, 0, 0, 255));
		builder.AddVertex(new Vector3(0f, 1f), new Vector2(0f, 1f), new Color32(255, 0, 0, 255));
		builder.AddTriangle(0, 1, 2);
		builder.UpdateMesh();
		Mesh mesh = builder.mesh;
		Assert.Equal(new[] { 0, 1, 2 }, mesh.triangles[0..3]);
		Assert.Equal(new Vector3(1f, 0f), mesh.vertices[1]);

		// A capacity of 1 still accepts two items, and Pop returns the last one added.
		FastList<string> list = new FastList<string>(1);
		list.Add("a");
		list.Add("b");
		Assert.Equal(2, list.Count);
		Assert.Equal("b", list.Pop());
		FastValueList<Vector2> values = new FastValueList<Vector2>(1);
		values.Add(new Vector2(3f, 0f));
		values.Add(new Vector2(1f, 0f));
		values.Add(new Vector2(2f, 0f));
		// The values 3, 1, 2 (by x) come out with 3 first and 1 last, so the sort orders them by
		// descending x.
		Util.InsertionSortIntersections(values);
		Assert.Equal(new Vector2(3f, 0f), values[0]);
		Assert.Equal(new Vector2(1f, 0f), values[2]);

		// topRight is x + width by y + height: (0.5 + 0.5, 0.25 + 0.5) = (1, 0.75).
		UVRect uv = new UVRect(0.5f, 0.25f, 0.5f, 0.5f);
		Assert.Equal(new Vector2(1f, 0.75f), uv.topRight);
		SerializableDictionary<string, int> dict = new SerializableDictionary<string, int> { { "x", 1 } };
		// OnBeforeSerialize saves the entries, Clear empties the live dictionary, and
		// OnAfterDeserialize rebuilds it, so "x" maps to 1 again.
		dict.OnBeforeSerialize();
		dict.Clear();
		dict.OnAfterDeserialize();
		Assert.Equal(1, dict["x"]);
	}

	[Fact]
	public void U9_GeometryHelpersComputeIntersectionsAreasAndSides()
	{
		Vector2 hit = Vector2.zero;
		Assert.True(Util.IntersectLineSegmentsV2(new Vector2(-1f, 0f), new Vector2(1f, 0f), new Vector2(0f, -1f), new Vector2(0f, 1f), ref hit));
		Assert.Equal(Vector2.zero, hit);
		// The vertical segment at x = 2 lies past the end of the horizontal one, which stops at x
		// = 1, so there is no hit.
		Assert.False(Util.IntersectLineSegmentsV2(new Vector2(-1f, 0f), new Vector2(1f, 0f), new Vector2(2f, -1f), new Vector2(2f, 1f), ref hit));
		Vector2[] square = { new Vector2(0f, 0f), new Vector2(2f, 0f), new Vector2(2f, 2f), new Vector2(0f, 2f) };
		// The 2 by 2 square has area 4. Abs is used because the sign of the polygon area depends
		// on winding order.
		Assert.Equal(4f, Mathf.Abs(Util.GetPolygonArea(square)), 3);
		Assert.Equal(new Vector3(1f, 1f, 0f), Util.CalculateCentroid(square));
		Assert.True(MathUtil.PointInPolygon2D(square, new Vector2(1f, 1f)));
		Assert.False(MathUtil.PointInPolygon2D(square, new Vector2(3f, 1f)));
		Assert.True(MathUtil.IsConvex(square));

		LineSegment line = new LineSegment(new Vector2(0f, 0f), new Vector2(4f, 0f));
		// The point (2, 2) lies 2 units straight above the segment along the x axis.
		Assert.Equal(2f, line.DistanceToPoint(new Vector2(2f, 2f)), 3);
		// Points on opposite sides of the line must give different GetSide results.
		Assert.NotEqual(line.GetSide(new Vector2(1f, 1f)), line.GetSide(new Vector2(1f, -1f)));
		Assert.True(line.Intersects(new LineSegment(new Vector2(1f, -1f), new Vector2(1f, 1f))));
		Assert.Equal(90f, new Vector2(0f, 1f).VectorToDeg(), 3);
		Assert.Equal("XIV", 14.ToRoman());
	}

	[Fact]
	public void U10_TouchesAndVelocityTracking()
	{
		// The touch set here stays in effect until the next SetTouches. On its Began frame,
		// TouchDown is true only for finger 0.
		EngineHost.SetTouches(new Touch { fingerId = 0, position = new Vector2(10f, 20f), phase = TouchPhase.Began });
		EngineHost.Frame();
		Assert.True(TouchUtil.TouchDown(0));
		Assert.False(TouchUtil.TouchDown(1));
		Assert.Equal(new Vector2(10f, 20f), TouchUtil.TouchPosition(0));
		EngineHost.Frame();
		Assert.True(TouchUtil.IsTouching(0));
		EngineHost.SetTouches(new Touch { fingerId = 0, position = new Vector2(10f, 20f), phase = TouchPhase.Ended });
		EngineHost.Frame();
		Assert.True(TouchUtil.TouchUp(0));

		// With 4 samples, one value of (4, 0, 0) averages to (1, 0, 0), so the empty slots count
		// as zero.
		VelocityTracker tracker = VelocityTracker.Create(4);
		tracker.AddValue(new Vector3(4f, 0f, 0f));
		Assert.Equal(new Vector3(1f, 0f, 0f), tracker.Get);
		tracker.Zero();
		Assert.Equal(Vector3.zero, tracker.Get);
	}

	[Fact]
	public void U11_InspectorValueGenerators()
	{
		RandomSettings random = new RandomSettings(2f, 3f);
		for (int i = 0; i < 20; i++)
			Assert.InRange(random.GetValue(), 2f, 3f);
		// At t = 0 the value is the base, 1. At t = 1 it is base plus the full magnitude, 3, which
		// puts the sine at its peak there.
		SineWaveSettings sine = new SineWaveSettings { baseValue = 1f, magnitude = 2f, period = Mathf.PI / 2f };
		Assert.Equal(1f, sine.GetValue(0f), 3);
		Assert.Equal(3f, sine.GetValue(1f), 3);
		SmoothDampSettings damp = new SmoothDampSettings(0.1f);
		float v = 0f;
		for (int i = 0; i < 100; i++)
		{
			EngineHost.Frame();
			// Smooth damping with a 0.1 smooth time, fed one call per frame over 100 frames, is
			// expected to settle at 5 to one decimal.
			v = damp.GetValue(v, 5f);
		}
		Assert.Equal(5f, v, 1);
	}

	[Fact]
	public void U12_SpineAnimationsPlayAndTint()
	{
		Spine.Unity.SkeletonAnimation anim = Make<Spine.Unity.SkeletonAnimation>();
		int completed = 0;
		// The Complete handler counts completions. A non-looping "walk" is expected to complete
		// exactly once within 1.2 s.
		anim.state.Complete += (state, track, loops) => completed++;
		Spine.TrackEntry entry = anim.PlayAnimation("walk", false);
		Assert.Equal("walk", anim.AnimationName);
		EngineHost.RunSeconds(1.2f);
		Assert.Equal(1, completed);
		// SetColor writes each channel onto the skeleton, so its green reads back as 0.5.
		anim.SetColor(new Color(1f, 0.5f, 0.25f, 0.5f));
		Assert.Equal(0.5f, anim.skeleton.g);
		anim.TweenAlpha(0f, 0.5f, GoEaseType.Linear);
		EngineHost.RunSeconds(0.6f);
		Assert.Equal(0f, anim.skeleton.a, 3);
	}

	[Fact]
	public void U13_ScaleAndShearTimelinesInterpolateBoneKeys()
	{
		Spine.SkeletonData data = new Spine.SkeletonData();
		Spine.BoneData boneData = new Spine.BoneData(0, "root", null) { scaleX = 2f, scaleY = 1f };
		data.bones.Add(boneData);
		Spine.Skeleton skeleton = new Spine.Skeleton(data);
		Spine.ScaleTimeline scale = new Spine.ScaleTimeline(2) { BoneIndex = 0 };
		// The keys are at time 1 with scale (1, 1) and time 2 with (3, 5). Applying at 1.25 gives
		// (1.5, 2), which is multiplied by the bone's setup scale (2, 1) to make scaleX 3 and
		// scaleY 2.
		scale.SetFrame(0, 1f, 1f, 1f);
		scale.SetFrame(1, 2f, 3f, 5f);
		scale.Apply(skeleton, 0f, 1.25f, null, 1f);
		Spine.Bone bone = skeleton.bones.Items[0];
		Assert.Equal(2f * 1.5f, bone.scaleX, 3);
		Assert.Equal(2f, bone.scaleY, 3);
		// Time 0.5 is before the first key, and scaleX keeps the 3 from the previous apply.
		scale.Apply(skeleton, 0f, 0.5f, null, 1f);
		Assert.Equal(3f, bone.scaleX, 3);
		// Past the last key the target is 2 × 3 = 6, and alpha 0.5 blends the current 3 halfway
		// toward it, giving 4.5.
		scale.Apply(skeleton, 0f, 3f, null, 0.5f);
		Assert.Equal(4.5f, bone.scaleX, 3);

		Spine.ShearTimeline shear = new Spine.ShearTimeline(2) { BoneIndex = 0 };
		shear.SetFrame(0, 0f, 0f, 0f);
		shear.SetFrame(1, 1f, 10f, 20f);
		// At half-way between the keys (0, 0) and (10, 20), the shear is (5, 10).
		shear.Apply(skeleton, 0f, 0.5f, null, 1f);
		Assert.Equal(5f, bone.shearX, 3);
		Assert.Equal(10f, bone.shearY, 3);
	}

	[Fact]
	public void U14_FramerateSetterCapsFrameRate()
	{
		GameObject go = new GameObject("fps");
		go.SetActive(false);
		// Both components are added while the object is inactive, so the frame rate of 30 is
		// applied when it is activated.
		go.AddComponent<FramerateSetter>().targetFramerate = 30;
		go.AddComponent<HideAllChildren>();
		go.SetActive(true);
		Assert.Equal(30, Application.targetFrameRate);
	}
}
