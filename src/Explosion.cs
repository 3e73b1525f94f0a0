/*
 * Plays a pooled explosion effect. Init places the sprite at the hit point with z set to -1, tints
 * it, sets its start scale and a random start alpha, and then tweens scale and alpha toward random
 * end values over duration. When the tween completes, the explosion goes back into the game
 * controller's explosion pool.
 */
using System;

using UnityEngine;

public class Explosion : MonoBehaviour
{
	public tk2dSprite explosionSprite;
	public Vector3 startScale = Vector3.zero, endMinScale = Vector3.one, endMaxScale = Vector3.one;
	public float startMinAlpha = 1f, startMaxAlpha = 1f,
	endMinAlpha = 0f, endMaxAlpha = 0f;
	public float duration = 1f;

	public void Init(Vector3 worldPos, Color color)
	{
		worldPos.z = -1f;
		transform.position = worldPos;
		explosionSprite.color = color;
		explosionSprite.scale = startScale;
		explosionSprite.Alpha = UnityEngine.Random.Range(startMinAlpha, startMaxAlpha);

		// Each axis is picked on its own, so the end scale is uneven unless the min and max
		// vectors are uniform.
		Vector3 endScale = new Vector3(UnityEngine.Random.Range(endMinScale.x, endMaxScale.x),
									   UnityEngine.Random.Range(endMinScale.y, endMaxScale.y),
									   UnityEngine.Random.Range(endMinScale.z, endMaxScale.z));
		GoTweenConfig conf = new GoTweenConfig();
		conf.vector3Prop("scale", endScale);
		conf.floatProp("Alpha", UnityEngine.Random.Range(endMinAlpha, endMaxAlpha));
		conf.onComplete(OnComplete);

		Go.to(explosionSprite, duration, conf);
	}

	private void OnComplete(AbstractGoTween tween)
	{
		GameController.instance.explosionPool.PutObject(this);
	}
}
