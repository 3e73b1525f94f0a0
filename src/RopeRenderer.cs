/*
 * Base for rope renderers: it finds the Rope on the same object if none is set, holds the width
 * range, and splits that range when the rope is cut.
 */
using UnityEngine;

public class RopeRenderer : MonoBehaviour
{
	public Rope rope;

	public float startWidth = 1f;

	public float endWidth = 1f;

	protected virtual void Awake()
	{
		this.Init();
	}

	public virtual void Init()
	{
		if (this.rope == null)
		{
			this.rope = base.GetComponent<Rope>();
		}
	}

	public virtual void OnCut(RopeRenderer newRenderer, float cutRatio)
	{
		// Example: widths 1 and 0.5 with cutRatio 0.4 give 0.8, which becomes the new renderer's
		// start width.
		this.endWidth = Mathf.Lerp(this.startWidth, this.endWidth, cutRatio);
		newRenderer.startWidth = this.endWidth;
	}
}
