/*
 * Each frame finds a target within FiringRange on TargetLayer, yaws Top toward it, aims Canon at a
 * predicted position and keeps a Fire coroutine launching projectiles while a target exists.
 * Update starts Fire only while _firing is false, and Fire sets it; losing the target clears the
 * flag and stops the coroutine.
 */
using UnityEngine;
using System.Collections;

public class Turret : MonoBehaviour
{
	public Transform Target;
	public LayerMask TargetLayer;
	public GameObject Projectile;
	private Transform ProjectileSpawn;

	private Transform Top;
	private Transform Canon;
	private Transform _transform;

	private bool _firing = false;

	[Range(0.001f, 1000)]
	public float FiringSpeed = 10;

	[Range(1, 1000)]
	public float FiringRange = 10;

	public float ProjectilStrength = 10;

	[Range(0, 1)]
	public float CanonOffsetMultiplier = 0.5f;

	public float PreCalculate = 2;

	public void Awake()
	{
		_transform = this.transform;

		Top = _transform.Search("Top");
		Canon = _transform.Search("Canon");
		ProjectileSpawn = _transform.Search("ProjectileSpawn");
	}

	void Start()
	{	
	}

	void Update()
	{
		SearchForTarget();

		if (Target == null)
		{
			_firing = false;

			StopAllCoroutines();

			return;
		}

		Vector3 pos = Target.position;
		pos.y = Top.position.y;

		Top.LookAt(pos);

		// Aims PreCalculate seconds ahead along the target's rigidbody velocity, so targets need a
		// rigidbody.
		Canon.LookAt(Target.position + Target.rigidbody.velocity * PreCalculate);

		float distance = Vector3.Distance(Target.position + Target.rigidbody.velocity, ProjectileSpawn.position);

		// Raises the barrel by distance times the multiplier: 8 units at 0.5 tilts it 4 degrees.
		Canon.Rotate(Vector3.right, -distance * CanonOffsetMultiplier);

		if (_firing == false)
		{
			this.StartCoroutine("Fire");
		}
	}

	IEnumerator Fire()
	{
		while (Target != null)
		{
			_firing = true;

			GameObject projectile = (GameObject)Instantiate(Projectile, ProjectileSpawn.position, ProjectileSpawn.rotation);

			Vector3 impulse = projectile.transform.forward * ProjectilStrength;
			projectile.rigidbody.AddForce(impulse, ForceMode.Impulse);

			// FiringSpeed is the wait in seconds between shots.
			yield return new WaitForSeconds(FiringSpeed);
		}
	}

	private void SearchForTarget()
	{
		Collider[] colliders = Physics.OverlapSphere(Top.position, FiringRange, TargetLayer);

		if (colliders.Length > 0)
		{
			// Takes the first overlapping collider, not necessarily the nearest.
			Target = colliders[0].transform;
		}
		else
		{
			Target = null;
		}
	}

	public void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.green;

		if (Top == null)
		{
			return;
		}

		Gizmos.DrawWireSphere(Top.position, FiringRange);

		if (Target == null)
		{
			return;
		}

		Gizmos.color = Color.red;

		Gizmos.DrawLine(Canon.position, Target.position);
	}
}
