/*
 * Turns player input into forces on the boat's rigidbody each physics step: rudder angle, a weight
 * shift that rolls the hull, and engine thrust. Start finds named children with the Search
 * extension, so the hierarchy needs Rudder, RollForce.Right, RollForce.Left, EngineForce,
 * RudderForce and FlowPoints. FixedUpdate clears the recorded forces, then steers, shifts weight
 * and pushes, in that order. Every force applied here is also recorded for OnDrawGizmos. Thrust is
 * applied only while the engine point is below the surface reported by the sibling BoatPhysics.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoatPhysics))]
public class BoatController : MonoBehaviour 
{
	Transform _rudder;
	Transform _rollForceRight;
	Transform _rollForceLeft;
	Transform _transform;
	Transform _engineForce;
	Transform _rudderForce;
	List<Transform> FlowPoints;
	/// <summary>
	/// Each entry is a pair: element 0 is where the force acts and element 1 is the force vector.
	/// </summary>
	List<Vector3[]> forces;
	BoatPhysics BoatPhysics;

	public float MoveStrength = 10.0f;

	[Range(1.0f, 90.0f)]
	public float maxRudderRotation = 70.0f;

	[Range(0.0f, 1000.0f)]
	public float WeightShiftStrength = 100.0f;


	void Start()
	{
		BoatPhysics = GetComponent<BoatPhysics>();
		_transform = transform;
		// Search returns null when no descendant has this name, so Start throws on childCount if
		// FlowPoints is absent.
		Transform FlowPointsTransform = _transform.Search("FlowPoints");
		FlowPoints = new List<Transform>();
		for (int i = 0; i < FlowPointsTransform.childCount; i++)
		{
			FlowPoints.Add(FlowPointsTransform.GetChild(i));
		}

		_rudder = _transform.Search("Rudder");
		_rollForceRight = _transform.Search("RollForce.Right");
		_rollForceLeft = _transform.Search("RollForce.Left");
		_engineForce = _transform.Search("EngineForce");
		_rudderForce = _transform.Search("RudderForce");
		forces = new List<Vector3[]>();
	}

	void FixedUpdate()
	{
		forces.Clear();
		SteerLeftAndRight();
		ShiftWeight();
		Move();
	}
	/// <summary>
	/// Applies the force and records it so OnDrawGizmos can draw it; the list is cleared each step
	/// and when gizmos are drawn.
	/// </summary>
	void AddForceAtPosition(Vector3 position, Vector3 force, ForceMode forceMode)
	{
		rigidbody.AddForceAtPosition (force, position, forceMode);
		forces.Add (new Vector3[] { position, force });
	}
	void Move()
	{
		InputManager I = Singleton<InputManager>.Instance;
		float inputAxis = I.BoatControlLeftKeyControlVertical.Value;
		// Any nonzero stick y replaces the keyboard value, so the stick takes over whenever it is
		// off center.
		if(I.BoatControlLeftStick.StickValue.y > 0.0f || I.BoatControlLeftStick.StickValue.y < 0.0f){
			inputAxis = I.BoatControlLeftStick.StickValue.y;
		}

		// GetWaterSurface returns the last cached surface height when BoatPhysics has no water
		// collider.
		if(_engineForce.position.y < BoatPhysics.GetWaterSurface()){
			// Thrust splits 60/40 between the engine and rudder points. For example, input 1,
			// MoveStrength 10 and fixedDeltaTime 0.02 give 0.12 at the engine and 0.08 at the
			// rudder.
			Vector3 engineForce = inputAxis * MoveStrength * 0.6f * Time.fixedDeltaTime * _engineForce.forward;	// Engine Push
			AddForceAtPosition (_engineForce.position, engineForce, ForceMode.Force);

			Vector3 force = inputAxis * MoveStrength * 0.4f * Time.fixedDeltaTime * _rudderForce.forward;		// Other Push
			AddForceAtPosition (_rudderForce.position, force, ForceMode.Force);
		}
	}
	void SteerLeftAndRight()
	{
		InputManager I = Singleton<InputManager>.Instance;
		float inputAxis = I.BoatControlLeftKeyControlHorizontal.Value;
		if(I.BoatControlRightStick.StickValue.x > 0.0f || I.BoatControlRightStick.StickValue.x < 0.0f){
			inputAxis = I.BoatControlRightStick.StickValue.x;
		}

		// Full input turns the rudder to maxRudderRotation, and the sign is flipped on the local y
		// axis. For example, input 0.5 with 70 gives a local yaw of -35 degrees.
		float newRot = inputAxis * maxRudderRotation;
		_rudder.localEulerAngles = new Vector3(0, newRot * -1, 0);
	}

	void ShiftWeight()
	{
		InputManager I = Singleton<InputManager>.Instance;
		float inputAxis = I.BoatControlRightKeyControlHorizontal.Value;
		if(I.BoatControlShoulderButtons.Value > 0.0f || I.BoatControlShoulderButtons.Value < 0.0f){
			inputAxis = I.BoatControlShoulderButtons.Value;
		}
		// Negative input pushes at the right roll point and positive input at the left one.
		// Because of the sign handling, both pushes run opposite their point's right axis with a
		// size of strength times the absolute input.
		if(inputAxis < 0.0f){
			Vector3 rollForce = _rollForceRight.right * WeightShiftStrength * inputAxis * Time.fixedDeltaTime;

			forces.Add (new Vector3[] { _rollForceRight.position, rollForce });
			rigidbody.AddForceAtPosition(rollForce, _rollForceRight.position, ForceMode.Force);
		}
		else if(inputAxis > 0.0f){
			Vector3 rollForce = _rollForceLeft.right * WeightShiftStrength * inputAxis * -1.0f  * Time.fixedDeltaTime;
			
			forces.Add (new Vector3[] { _rollForceLeft.position, rollForce });
			rigidbody.AddForceAtPosition(rollForce, _rollForceLeft.position, ForceMode.Force);
		}
	}
	public void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		if(forces == null)
			return;
		foreach(Vector3[] force in forces){
			// Each line is drawn at twice the force's length.
			Gizmos.DrawLine(force[0], force[0] + force[1] * 2);
		}
		forces.Clear();
	}
}
