/*
 * Drives engine and water audio from the rigidbody's speed every frame. It also plays a crash
 * sound on collisions, with a cooldown so closely spaced hits don't retrigger it.
 */
using UnityEngine;
using System.Collections;

public class BoatSounds : MonoBehaviour
{
	public AudioSource Engine;
	public float EngineSpeedPitchMax = 2.5f;
	public float EngineSpeedPitchMin = 0.8f;
	public float EngineSpeedPitchFactor = 0.1f;

	public AudioSource Water;
	public float WaterPitchMax = 1.5f;
	public float WaterPitchMin = 0.7f;
	public float WaterPitchFactor = 0.1f;

	public AudioSource Crash;
	bool crashing = false;
	public float WaitAfterCrash = 3.0f;


	void Start()
	{
	}
	void Update()
	{
		// Pitch follows speed linearly between the limits. For example, 15 m/s with factor 0.1
		// gives 1.5.
		Engine.pitch = Mathf.Clamp(rigidbody.velocity.magnitude * EngineSpeedPitchFactor, EngineSpeedPitchMin, EngineSpeedPitchMax);

		Water.pitch = Mathf.Clamp(rigidbody.velocity.magnitude * WaterPitchFactor, WaterPitchMin, WaterPitchMax);
		// Volume reuses the water pitch factor and is capped at 0.5.
		Water.volume = Mathf.Clamp(rigidbody.velocity.magnitude * WaterPitchFactor, 0.0f, 0.5f);
	}

	public void OnCollisionEnter(Collision collision)
	{
		// crashing blocks new crash sounds until CrashTimer clears it WaitAfterCrash seconds
		// later.
		if(!crashing)
		{
			crashing = true;
			Crash.Play();
			StartCoroutine("CrashTimer");
		}
	}
	IEnumerator CrashTimer()
	{
		yield return new WaitForSeconds(WaitAfterCrash);
		crashing = false;
	}
}
