/*
 * Simulates the boat in water: depth-scaled buoyancy and damping at each submerged flow point,
 * pushes from a Flowfield, a rudder deflection force, and a forward speed-keeping force.
 * OnTriggerStay picks up the water collider and its Flowfield by tag; on exit only IsInWater is
 * cleared. Awake disables the Collider child, and Start re-enables it after gathering active flow
 * points and computing volume from mass and density. FixedUpdate also times how long the hull has
 * been upside down and deals damage through a Damage component.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoatPhysics : MonoBehaviour
{
	Transform _transform, _boxColliders;
	List<Transform> FlowPoints;
	Transform _rudderFlowPoint, _engineForce;
	public bool IsInWater;
	public Collider Water;
	[SerializeField]
	string WaterTag = "Water";

	List<Vector3[]> forces;
	public float density = 100; // Density is the mass in the volume of a 1m^3 (1000kg)# kg/m^3
	/// <summary>
	/// Set in Start as mass / density. For example, mass 1000 and density 100 give 10.
	/// </summary>
	float volume; //Volume is the space in meter meter meter


	[Range(0.0f, 10000.0f)]
	public float FlowFactor = 1000.0f;		// Speed Factor
	
	[Range(0.0f, 10000.0f)]
	public float RudderFlowFactor = 1000.0f;
	
	[Range(0.0f, 1.0f)]
	public float DampingFactor = 0.1f;

	[Range(0.0f, 100.0f)]
	public float KeepSpeedFactor = 10.0f;

	public float KeelUpTick = 2.0f;
	public int KeelUpDamagePerTick = 34;

	Vector3 lastVelocity = Vector3.zero;
	public Flowfield FlowField;


	[Range(0.0f, 1000.0f)]
	public float ClampMagnitudeKeepSpeedFactor = 100.0f;

	[Range(0.0f, 100.0f)]
	public float AntiDriftFactor = 1.0f;

	public void Awake()
	{
		forces = new List<Vector3[]>();

		_transform = transform;
		_boxColliders = _transform.Search ("Collider");
		_boxColliders.active = false;
	}
	void Start()
	{
		_rudderFlowPoint = _transform.Search("RudderFlowPoint");
		_engineForce = _transform.Search("EngineForce");

		Transform FlowPointsTransform = _transform.Search("FlowPoints");
		FlowPoints = new List<Transform>();
		for (int i = 0; i < FlowPointsTransform.childCount; i++)
		{
			Transform child = FlowPointsTransform.GetChild(i);
			// Only children active at Start are counted, and buoyancy is shared among these alone.
			if(child.active)
				FlowPoints.Add(child);
		}

		volume = rigidbody.mass / density;

		_boxColliders.active = true;

	}
	float keelUpTime;
	/// <summary>
	/// Adds time while the hull's up vector points below horizontal and deals damage after about
	/// KeelUpTick seconds of continuous inversion. Righting the boat resets the timer, and so does
	/// reaching the tick, even when no Damage component is found.
	/// </summary>
	private void KeelUpDetection(){
		if(_transform.up.y < 0.0f)
		{
			keelUpTime += Time.fixedDeltaTime;
			if(keelUpTime > KeelUpTick)
			{
				keelUpTime = 0.0f;
				Damage damage = GetComponent<Damage>();
				if(damage == null)
					return;
				damage.TakeDamage(KeelUpDamagePerTick);
			}
		}
		else{
			keelUpTime = 0.0f;
		}
	}
	void FixedUpdate()
	{
		forces.Clear();
		KeelUpDetection();
		// Keel-up detection runs before this check, so it works before any water has been entered.
		if(Water == null)
			return;
		if(IsInWater)
		{
			KeepSpeed();

			float surface = GetWaterSurface();
			foreach(Transform point in FlowPoints)
			{
				Vector3 pos = point.position;
				if(pos.y < surface)
				{
					// density times g times volume equals mass times g, shared evenly over all
					// flow points, not just the submerged ones. For example, mass 1000, g 9.81 and
					// 4 points give 2452.5 per point per metre of depth.
					Vector3 buoyance = new Vector3(0, density * Mathf.Abs(Physics.gravity.y) * volume, 0) / (FlowPoints.Count);	// Because Up = positive Force
					float h = surface - pos.y;																				// Height Difference

					Vector3 force = Vector3.zero;
					if(FlowField.GetFlow(pos, out force))
					{
						Vector3 flowForce = force * Time.fixedDeltaTime * FlowFactor;										// Flow Push
						AddForceAtPosition(pos, flowForce, ForceMode.Force);
					}

					Vector3 pointVelocity = rigidbody.GetPointVelocity(pos);
					// Damping opposes the point's velocity relative to the flow, scaled by
					// DampingFactor and mass; force stays zero when no flow is found there.
					Vector3 damping = (-pointVelocity + force) * DampingFactor * rigidbody.mass;

					// Lift grows linearly with depth below the surface, so deeper points push
					// harder than shallow ones.
					Vector3 totalForce = damping + h * buoyance;
					AddForceAtPosition (pos, totalForce, ForceMode.Force);
				}
			}

			Vector3 rdfPoint = _rudderFlowPoint.position;
			Vector3 rudderFlow;
			// The rudder force acts only when its point is under the surface and the flow field
			// reports flow there.
			if(rdfPoint.y < surface && FlowField.GetFlow(rdfPoint, out rudderFlow))
			{
				float reflectDot = Vector3.Dot(_rudderFlowPoint.right, rudderFlow);
				float sign = 1;
				if(reflectDot < 0)
					sign = -1;
				// Reflect mirrors the flow across the rudder's side plane, turning its sideways
				// part back. For example, flow (1,0,0) along the rudder's right axis reflects to
				// (-1,0,0).
				Vector3 refForce = Vector3.Reflect(rudderFlow, _rudderFlowPoint.right * sign);

				AddForceAtPosition (rdfPoint, refForce * Time.fixedDeltaTime * RudderFlowFactor, ForceMode.Force);
			}
		}
	}

	/// <summary>
	/// Pushes the hull forward in proportion to its horizontal speed. The velocity is multiplied by
	/// its dot with forward, so reversing also yields a forward-pointing vector. It is then scaled
	/// by KeepSpeedFactor, capped at ClampMagnitudeKeepSpeedFactor, and averaged with a forward
	/// vector of equal length weighted by AntiDriftFactor. For example, velocity (0,0,2) along
	/// forward gives (0,0,4), then 40, then still 40 after blending: 24 goes to the engine point
	/// and 16 to the rudder point.
	/// </summary>
	void KeepSpeed()
	{
		Vector3 velocity = rigidbody.velocity;
		velocity.y = 0;
		velocity *= Vector3.Dot(velocity, _transform.forward);
		velocity = Vector3.ClampMagnitude(velocity * KeepSpeedFactor, ClampMagnitudeKeepSpeedFactor);
		float f = velocity.magnitude;
		velocity += _transform.forward * f * AntiDriftFactor;
		velocity *= (1/(1+AntiDriftFactor));

		AddForceAtPosition(_engineForce.position, velocity * 0.6f, ForceMode.Force);
		AddForceAtPosition(_rudderFlowPoint.position, _rudderFlowPoint.forward * velocity.magnitude * 0.4f, ForceMode.Force);

		lastVelocity = velocity;
	}

	float lastsurface;

	public float GetWaterSurface()
	{
		if(Water == null)
			return lastsurface;
		// This is the top of the water collider's bounding box, and it is cached for when Water is
		// null.
		lastsurface = Water.bounds.center.y + Water.bounds .size.y / 2;
		return lastsurface;
	}

	void AddForceAtPosition(Vector3 position, Vector3 force, ForceMode forceMode)
	{
		rigidbody.AddForceAtPosition (force, position, forceMode);
		forces.Add (new Vector3[] { position, force });
	}

	/// <summary>
	/// Runs every physics step while overlapping. A water collider without a Flowfield still sets
	/// Water but keeps the previous FlowField.
	/// </summary>
	public void OnTriggerStay(Collider other)
	{
		if(other.tag == WaterTag)
		{
			IsInWater = true;
			Water = other;

			Flowfield flowField = other.GetComponent<Flowfield>();
			if(flowField == null)
				return;
			FlowField = flowField;
		}
	}
	public void OnTriggerExit(Collider other)
	{
		// Only the flag is cleared; Water stays set, so GetWaterSurface keeps reading it.
		if(other.tag == WaterTag)
		{
			IsInWater = false;
		}
	}


	public void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		if(forces == null)
			return;
		foreach(Vector3[] force in forces){
			Vector3 origin = force[0];
			Vector3 dir = force[1];
			Gizmos.DrawLine(origin, origin + dir);
		}
		forces.Clear();
	}

}
