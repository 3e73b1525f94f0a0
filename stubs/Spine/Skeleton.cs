// Stand-in for the Spine runtime's skeleton model: setup data (SkeletonData, BoneData, SlotData)
// and the posed skeleton (Skeleton, Bone, Slot) with local bone values and colours.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Spine {
	public class ExposedList<T> : IEnumerable<T> {
		public T[] Items = new T[4];
		public int Count;

		public void Add(T item) {
			if (Count == Items.Length) Array.Resize(ref Items, Count * 2);
			Items[Count++] = item;
		}

		public IEnumerator<T> GetEnumerator() { for (int i = 0; i < Count; i++) yield return Items[i]; }
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class BoneData {
		public int index;
		public string name;
		public BoneData parent;
		public float x, y, rotation, scaleX = 1f, scaleY = 1f, shearX, shearY;
		public BoneData(int index, string name, BoneData parent) { this.index = index; this.name = name; this.parent = parent; }
	}

	public class SlotData {
		public int index;
		public string name;
		public BoneData boneData;
		public float r = 1f, g = 1f, b = 1f, a = 1f;
		public SlotData(int index, string name, BoneData boneData) { this.index = index; this.name = name; this.boneData = boneData; }
	}

	public class SkeletonData {
		// Duration given to an animation asked for by name that the data does not hold.
		public const float PlaceholderDuration = 1f;
		public ExposedList<BoneData> bones = new ExposedList<BoneData>();
		public ExposedList<SlotData> slots = new ExposedList<SlotData>();
		public ExposedList<Animation> animations = new ExposedList<Animation>();

		// The data is a blank placeholder: a missing animation is made, with no timelines.
		public Animation FindAnimation(string name) {
			// Spine's FindAnimation returns null for a name it lacks and throws on a null name;
			// here both get a new empty animation, which is added to the list so later lookups
			// return the same one.
			foreach (var anim in animations) if (anim.Name == name) return anim;
			var made = new Animation(name, new ExposedList<Timeline>(), PlaceholderDuration);
			animations.Add(made);
			return made;
		}
	}

	/// <summary>
	/// Spine's Bone also keeps world transform values worked out from its parent chain; this stub
	/// keeps only local values, and nothing here computes world positions.
	/// </summary>
	public class Bone {
		public BoneData data;
		public Skeleton skeleton;
		public Bone parent;
		public float x, y, rotation, scaleX, scaleY, shearX, shearY;

		public Bone(BoneData data, Skeleton skeleton, Bone parent) {
			this.data = data;
			this.skeleton = skeleton;
			this.parent = parent;
			SetToSetupPose();
		}

		public void SetToSetupPose() {
			x = data.x; y = data.y; rotation = data.rotation;
			scaleX = data.scaleX; scaleY = data.scaleY; shearX = data.shearX; shearY = data.shearY;
		}
	}

	public class Slot {
		public SlotData data;
		public Bone bone;
		public float r, g, b, a;

		public Slot(SlotData data, Bone bone) { this.data = data; this.bone = bone; SetToSetupPose(); }

		public void SetToSetupPose() { r = data.r; g = data.g; b = data.b; a = data.a; }
		public void SetColor(Color c) { r = c.r; g = c.g; b = c.b; a = c.a; }
	}

	public class Skeleton {
		public SkeletonData data;
		public ExposedList<Bone> bones = new ExposedList<Bone>();
		public ExposedList<Slot> slots = new ExposedList<Slot>();
		public float r = 1f, g = 1f, b = 1f, a = 1f;
		public bool FlipX, FlipY;

		public Skeleton(SkeletonData data) {
			this.data = data;
			foreach (var bd in data.bones) bones.Add(new Bone(bd, this, bd.parent == null ? null : bones.Items[bd.parent.index]));
			foreach (var sd in data.slots) slots.Add(new Slot(sd, bones.Items[sd.boneData.index]));
		}

		public Slot FindSlot(string name) {
			foreach (var s in slots) if (s.data.name == name) return s;
			return null;
		}

		public void SetToSetupPose() {
			foreach (var bone in bones) bone.SetToSetupPose();
			foreach (var slot in slots) slot.SetToSetupPose();
		}

		public void SetColor(Color c) { r = c.r; g = c.g; b = c.b; a = c.a; }
	}
}
