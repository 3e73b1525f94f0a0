/*
 * Serializable settings for a generated texture: a ChannelProperties for each of red, green, blue
 * and alpha, plus output size and a file path. Each channel has a base value, optional value, x
 * and y curves, circular flags, invert, a scaler and a remap curve that defaults to mapping 0 to 0
 * and 1 to 1.
 */
using UnityEngine;
using System;

public class TextureGenerator : MonoBehaviour
{
	[Serializable]
	public class ChannelProperties
	{
		public float value;

		public bool useValueCurve;
		public AnimationCurve valueCurve;

		public bool useXCurve;
		public AnimationCurve xCurve;

		public bool useYCurve;
		public AnimationCurve yCurve;

		public bool circular;
		public bool circularX;
		public bool circularY;
		public bool circularNormalized;

		public bool invert;

		public AnimationCurve remapCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

		public float scaler = 1f;
	}

	public ChannelProperties redChannel;
	public ChannelProperties greenChannel;
	public ChannelProperties blueChannel;
	public ChannelProperties alphaChannel;

	public int width = 128;
	public int height = 128;

	public string filename = "Assets/GeneratedTexture.png";
}
