/*
 * Keeps a health value that each bullet hit lowers by that bullet's damage; at zero or below,
 * OnDie runs if it is set, and otherwise the object is deactivated.
 */
using System;

using UnityEngine;

public class BulletTarget : MonoBehaviour
{
	public float health = 10f;
	public float recoilScaler = 1f;
	public Action OnDie;

	public void HitByBullet(Bullet bullet)
	{
		health -= bullet.damage;
		if (health <= 0f)
		{
			Die();
		}
	}

	public void Die()
	{
		if (OnDie != null)
		{
			OnDie();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
