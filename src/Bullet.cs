/*
 * Moves a pooled projectile along a fixed direction on every physics step, ages it out when its
 * lifetime runs out, and linecasts over the stretch it just covered to find hits. Init must run
 * each time the bullet leaves the pool, because it resets the rotation, the tracked position and
 * the lifetime. OnEnable and OnDisable keep ObjectRegistry.bullets matched to the active bullets.
 * A hit on an enabled BulletTarget applies recoil and damage, and a hit on layer 0 counts as
 * terrain; both go through Explode, which returns the bullet to its pool when an explosion pool
 * exists.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
	private Transform xform;
	private GameObject gameObj;
	private Vector3 direction;
	private Vector3 lastPos;

	public LayerMask raycastLayerMask;
	public float damage = 1f;
	public float speed = 5f, maxLifetime = 4f;
	private float lifetime;
	private RaycastHit2D[] results = new RaycastHit2D[4];

	void Awake()
	{
		xform = transform;
		gameObj = gameObject;
	}

	public void Init(Vector2 direction)
	{
		// Turns the bullet to face its direction of travel; for example, a direction of (0, 1)
		// gives 90 degrees about Z.
		xform.localRotation = Quaternion.AngleAxis(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg, Vector3.forward);
		this.direction = direction;
		// Movement builds up in lastPos rather than being read back from the transform on each
		// step.
		lastPos = xform.position;
		lifetime = maxLifetime;
	}

	void OnEnable()
	{
		ObjectRegistry.bullets.Add(this);
	}

	void OnDisable()
	{
		ObjectRegistry.bullets.Remove(this);
	}

	void FixedUpdate()
	{
		lifetime -= Time.fixedDeltaTime;
		// ReturnToPool does not leave this method, so the bullet still moves and linecasts during
		// the step in which it expires.
		if (lifetime < 0f)
		{
			ReturnToPool();
		}

		Vector3 travel = direction * speed * Time.fixedDeltaTime;
		lastPos += travel;
		xform.position = lastPos;

		// The cast runs back from the new position over twice the step length, so it overlaps the
		// previous step; at speed 5 and a 0.02 s step, the bullet moves 0.1 and the cast covers
		// 0.2.
		travel *= 2;

		// Only four hits fit in results, and any further hits are dropped.
		int numResults = Physics2D.LinecastNonAlloc(lastPos - travel, lastPos, results, raycastLayerMask.value);
		if (numResults > 0)
		{
			// Hits are processed in order until the first one that damages or explodes, so one
			// step affects at most one collider.
			for (int index = 0; index < numResults; index++)
			{
				RaycastHit2D result = results[index];

				BulletTarget target = result.collider.GetComponent<BulletTarget>();
				// Disabled targets are passed over, and so are colliders that are neither targets
				// nor on layer 0.
				if (target != null)
				{
					if (target.enabled)
					{
						if (target.recoilScaler > 0f)
						{
							Rigidbody2D rigid = target.GetComponent<Rigidbody2D>();	
							if (rigid != null)
							{
								rigid.AddForce(direction * target.recoilScaler, ForceMode2D.Impulse);
							}
						}

						target.HitByBullet(this);
						Explode(result.point, Color.red);
						break;
					}
				}

				//we hit terrain
				else if (result.collider.gameObject.layer == 0)
				{
					Explode(result.point, Color.white);
					break;
				}
			}
		}

		// Start and end points
		Debug.DrawLine(lastPos - travel, lastPos, Color.magenta);
	}

	public void Explode(Vector3 pt, Color color)
	{
		// Without an explosion pool, nothing spawns and the bullet is not returned here, so it
		// keeps flying until its lifetime runs out.
		if (GameController.instance.explosionPool != null)
		{
			Explosion explosion = GameController.instance.explosionPool.GetObject<Explosion>();
			explosion.Init(pt, color);

			ReturnToPool();
		}
	}

	public void ReturnToPool()
	{
		GameController.instance.bulletPool.PutObject(gameObj);
	}
}
