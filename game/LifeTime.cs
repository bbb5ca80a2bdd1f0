/*
 * Destroys its game object Time seconds after Start, using a coroutine.
 */
using UnityEngine;
using System.Collections;

public class LifeTime : MonoBehaviour
{
	public float Time = 5.0f;
	void Start()
	{
		StartCoroutine("LifeTimer");
	}

	IEnumerator LifeTimer()
	{
		yield return new WaitForSeconds(Time);
		Destroy(gameObject);
	}
}
