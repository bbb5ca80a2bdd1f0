/*
 * Draws the predicted shell path from this transform's forward direction into a LineRenderer,
 * every frame and in the editor. setTrajectoryPoints splits the direction into horizontal and
 * vertical parts, derives the elevation angle, and samples projectile motion at dt intervals.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(LineRenderer))]
public class CannonAim : MonoBehaviour {
	public LineRenderer Trajectory;

	public int numOfTrajectoryPoints = 50;
	public float dt = 0.5f;
	public float power = 100;

	void OnEnable()
	{
		Trajectory = GetComponent<LineRenderer>();
		// The vertex count is set only on enable.
		Trajectory.SetVertexCount(numOfTrajectoryPoints);
	}
	void Update()
	{
		setTrajectoryPoints(transform.position, transform.forward, power);
	}
	public void setTrajectoryPoints(Vector3 o, Vector3 dir, float velocity)
	{
		dir = dir.normalized;
		// planeNormal is the vertical component of dir, and planeDirection is the horizontal
		// remainder.
		Vector3 planeNormal = Vector3.up * Vector3.Dot(Vector3.up, dir);
		Vector3 planeDirection = dir - planeNormal;
		Vector3 fireDirection = planeDirection.normalized;
		// Elevation angle above horizontal, e.g. a direction of (1,1,0) gives 45 degrees and one
		// below the horizon a negative angle.
		float angle = Mathf.Rad2Deg * Mathf.Atan2(planeNormal.y, planeDirection.magnitude);
		
		
		float timeElapsed = 0;
		
		Trajectory.SetPosition(0, o);
		
		timeElapsed += dt;
		
		for (int i = 1; i < numOfTrajectoryPoints; i++) {
			
			
			float x = velocity  * timeElapsed * Mathf.Cos(angle * Mathf.Deg2Rad);
			// Uses the 2D physics gravity. For example, velocity 100 at 45 degrees after 1 s gives
			// about 70.7 forward and 70.7 minus half of gravity up.
			float y = velocity * timeElapsed * Mathf.Sin(angle * Mathf.Deg2Rad) - (Physics2D.gravity.magnitude) * timeElapsed * timeElapsed / 2f;
			
			Vector3 position = o + Vector3.up * y + fireDirection * x;
			
			Trajectory.SetPosition(i, position);
			
			timeElapsed += dt;
		}
	}
}
