/*
 * A shell that deals its Damage to whatever it hits and then detonates, or detonates on its own
 * after LifeTime seconds. DestroyThis is guarded by _detonated, so the detonation sound plays once
 * and the object is destroyed after a 0.5 s delay.
 */
using UnityEngine;
using System.Collections;

public class Projectile : MonoBehaviour
{
	public AudioClip Detonation;
	public float LifeTime = 10;
	public int Damage = 10;
	public float ExplosionStrength = 100.0f;
	public float ExplosionRadius = 10.0f;
	bool _detonated;
	public void Start()
	{
		StartCoroutine("LifeTimer");
	}
	IEnumerator LifeTimer()
	{
		yield return new WaitForSeconds(LifeTime);
		DestroyThis();
	}

	/// <summary>
	/// Hits on other projectiles or itself, and any hit after the shell has detonated, are ignored.
	/// </summary>
	public void OnCollisionEnter(Collision collision)
	{
		if(_detonated || collision.gameObject.tag == "Projectile" || collision.gameObject == gameObject)
			return;
		Damage damage = collision.gameObject.GetComponent<Damage>();
		if(damage != null){
			damage.TakeDamage(Damage);
		}
		if(collision.gameObject.tag == "Turret")
		{
			// On a turret hit, the explosion force acts on this shell's own rigidbody, centered on
			// its own position.
			rigidbody.AddExplosionForce(ExplosionStrength, transform.position, ExplosionRadius);
		}

		DestroyThis();
	}

	void DestroyThis()
	{
		if(_detonated)
			return;
		_detonated = true;
		audio.PlayOneShot(Detonation);
		Destroy(gameObject, 0.5f);
	}
}
