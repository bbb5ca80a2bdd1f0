using UnityEngine;
using System.Collections;

public class Projectile : MonoBehaviour
{
	public AudioClip Detonation;
	public float LifeTime = 10;
	public int Damage = 10;
	public float ExplosionStrength = 100.0f;
	public float ExplosionRadius = 10.0f;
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
	/// Hits on other projectiles or itself are ignored so shells do not destroy each other.
	/// </summary>
	public void OnCollisionEnter(Collision collision)
	{
		if(collision.gameObject.tag == "Projectile" || collision.gameObject == gameObject)
			return;
		Damage damage = collision.gameObject.GetComponent<Damage>();
		if(damage != null){
			damage.TakeDamage(Damage);
		}
		if(collision.gameObject.tag == "Turret")
		{
			// Pushes the shell itself, since it is the shell's rigidbody that gets the explosion
			// force.
			rigidbody.AddExplosionForce(ExplosionStrength, transform.position, ExplosionRadius);
		}

		DestroyThis();
	}

	void DestroyThis()
	{
		audio.PlayOneShot(Detonation);
		// The half-second delay leaves time for the detonation sound.
		Destroy(gameObject, 0.5f);
	}
}
