/*
 * Each frame turns this object toward FlowField.GetFlow's vector and stretches z by its length,
 * otherwise shrinking to 0.01.
 */
using UnityEngine;

public class Sampler : MonoBehaviour
{
	public Flowfield FlowField;
	// Update is called once per frame
	void Update()
	{
		Vector3 vel;
		if (FlowField.GetFlow(transform.position, out vel))
		{
			transform.LookAt(transform.position + vel);
			transform.localScale = new Vector3(0.01f, 0.01f, vel.magnitude * 0.1f);
		}
		else
		{
			transform.localScale = Vector3.one * 0.01f;
		}
	}
}
