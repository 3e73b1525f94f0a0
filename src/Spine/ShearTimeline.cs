/*
 * Animates one bone's shear as an offset added to its setup shear, with the same entry layout and
 * alpha blending as the scale timeline, so a keyed value of 0 means the setup shear.
 */
namespace Spine {
	public class ShearTimeline : TranslateTimeline {
		public ShearTimeline (int frameCount) : base(frameCount) {
		}

		override public void Apply (Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha) {
			float[] frames = this.frames;
			if (time < frames[0]) return; // Time is before first frame.

			Bone bone = skeleton.bones.Items[boneIndex];
			if (time >= frames[frames.Length - ENTRIES]) { // Time is after last frame.
				// Example: setup shear 10, keyed 5, current 12 and alpha 0.5 give 12 + (15 - 12) *
				// 0.5 = 13.5.
				bone.shearX += (bone.data.shearX + frames[frames.Length + PREV_X] - bone.shearX) * alpha;
				bone.shearY += (bone.data.shearY + frames[frames.Length + PREV_Y] - bone.shearY) * alpha;
				return;
			}

			// Interpolate between the previous frame and the current frame.
			int frameIndex = Animation.binarySearch(frames, time, ENTRIES);
			float prevX = frames[frameIndex + PREV_X];
			float prevY = frames[frameIndex + PREV_Y];
			float frameTime = frames[frameIndex];
			// The fraction runs from 0 at the previous key to 1 at this key, and then goes through
			// GetCurvePercent with the previous key's index, frameIndex / ENTRIES - 1.
			float percent = GetCurvePercent(frameIndex / ENTRIES - 1, 1 - (time - frameTime) / (frames[frameIndex + PREV_TIME] - frameTime));

			bone.shearX += (bone.data.shearX + (prevX + (frames[frameIndex + X] - prevX) * percent) - bone.shearX) * alpha;
			bone.shearY += (bone.data.shearY + (prevY + (frames[frameIndex + Y] - prevY) * percent) - bone.shearY) * alpha;
		}
	}
}
