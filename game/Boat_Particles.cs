/*
 * Feeds the rigidbody's vertical speed into the particle emitter.
 */
using UnityEngine;

public class Boat_Particles : MonoBehaviour
{
	public ParticleEmitter particleEmitter;

	void Start()
	{
	}
	void Update()
	{
		float yPos = rigidbody.velocity.y;

		Vector3 vel = particleEmitter.localVelocity;
		vel.y = yPos;
		particleEmitter.localVelocity = vel;

		// Emission is zero while falling and reaches its cap of 80 at a vertical speed of 1000.
		particleEmitter.minEmission = Mathf.Clamp(80 * yPos / 1000, 0, 80);
	}
}
