// Stand-in for spine-unity's components: SkeletonDataAsset holds (blank placeholder) skeleton data,
// SkeletonRenderer keeps the skeleton (drawing nothing), SkeletonAnimation ticks an AnimationState.
using UnityEngine;

namespace Spine.Unity {
	public class SkeletonDataAsset : ScriptableObject {
		SkeletonData data;
		public SkeletonData GetSkeletonData(bool quiet) => data ?? (data = new SkeletonData());
	}

	[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
	public class SkeletonRenderer : MonoBehaviour {
		public SkeletonDataAsset skeletonDataAsset;
		public Skeleton skeleton;
		[System.NonSerialized] public bool valid;

		public Skeleton Skeleton { get { Initialize(false); return skeleton; } }
		// The skeleton's tint alpha.
		public float Alpha { get { return skeleton.a; } set { skeleton.a = value; } }

		public virtual void Awake() { Initialize(false); }

		// With no data asset the skeleton is made from blank data.
		public virtual void Initialize(bool overwrite) {
			if (valid && !overwrite) return;
			// spine-unity logs an error for a missing data asset and leaves the renderer invalid,
			// unlike this stub.
			skeleton = new Skeleton(skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData());
			valid = true;
		}

		public virtual void LateUpdate() {}
	}

	public class SkeletonAnimation : SkeletonRenderer {
		public AnimationState state;
		[SerializeField] string _animationName;
		public bool loop;
		public float timeScale = 1f;

		public string AnimationName {
			get {
				if (!valid) return _animationName;
				TrackEntry entry = state.GetCurrent(0);
				return entry == null ? null : entry.Animation.Name;
			}
			set {
				if (valid && AnimationName == value) return;
				_animationName = value;
				if (!valid) return;
				if (string.IsNullOrEmpty(value)) state.ClearTrack(0); else state.SetAnimation(0, value, loop);
			}
		}

		public override void Initialize(bool overwrite) {
			if (valid && !overwrite) return;
			base.Initialize(overwrite);
			state = new AnimationState(new AnimationStateData(skeleton.data));
			if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
		}

		public void Update() {
			if (!valid) return;
			float delta = Time.deltaTime * timeScale;
			state.Update(delta);
			// spine-unity's Update goes on to raise its update events and update the skeleton's
			// world transform; here the pose stops at local bone values.
			state.Apply(skeleton);
		}
	}
}
