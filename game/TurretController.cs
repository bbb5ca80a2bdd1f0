/*
 * Aims and fires the turret from turret controls every frame: Fire first, then horizontal turn,
 * then cannon elevation. Firing starts a coroutine that spawns the projectile with a FireStrength
 * impulse, pushes the boat back at PushBackForce, and blocks new shots through _firing for
 * FiringSpeed seconds. Turn and elevation track their accumulated angles and reject steps past
 * their limits. Awake finds named children and copies FireStrength into CanonAim, so the drawn
 * path uses the shot's power.
 */
using UnityEngine;
using System.Collections;

public class TurretController : MonoBehaviour
{
	Transform _turret, _canon, _transform;
	Transform _projectileSpawn;
	public GameObject Projectile;
	public CannonAim CanonAim;
	bool _firing = false;
	public GameObject Boat;
	Transform _pushBackForce;

	[Range(0.0f, 1.0f)]
	public float BoatPushBackFactor = 0.1f;
	public float FireStrength = 100.0f;
	public float FiringSpeed = 100.0f;

	/// <summary>
	/// The sum of applied turn steps, measured from the turret's pose at start.
	/// </summary>
	float currentTurnAngle;
	public float TurnSpeed = 100.0f;

	[Range(0.0f, 180.0f)]
	public float maxTurnAngle = 160.0f;

	public float UpDownSpeed = 100.0f;
	public float UpperMaxAngle = 60.0f;
	public float BottomMaxAngle;
	float currentCanonAngle;


	void Awake()
	{
		_transform = transform;
		_projectileSpawn = _transform.Search("ProjectileSpawn");


		_turret = _transform.Search("Turret");
		_canon = _transform.Search("Canon");
		_pushBackForce = _transform.Search("PushBackForce");
		CanonAim.power = FireStrength;
	}

	void Update()
	{
		Fire();
		Turn();
		UpDown();
	}

	void Fire()
	{
		InputManager I = Singleton<InputManager>.Instance;
		if(!_firing)
		{
			if(I.TurretFireTrigger.Value > 0 || I.TurretFireKey.Down == FenteRex.IO.ControlState.Positive)
				StartCoroutine("FireCoroutine");
		}
	}
	IEnumerator FireCoroutine()
	{
		Debug.Log("Fire!");
		_firing = true;
		GameObject projectile = (GameObject)Instantiate(Projectile, _projectileSpawn.position, _projectileSpawn.rotation);
		Vector3 impulse = projectile.transform.forward * FireStrength;
		projectile.rigidbody.AddForce(impulse, ForceMode.Impulse);
		// Recoil is the reversed impulse scaled by BoatPushBackFactor and applied as acceleration,
		// so the boat's mass doesn't matter. For example, strength 100 and factor 0.1 give 10.
		Boat.rigidbody.AddForceAtPosition(impulse * -1.0f * BoatPushBackFactor, _pushBackForce.position, ForceMode.Acceleration);
		// FiringSpeed is a delay in seconds, so larger values fire more slowly.
		yield return new WaitForSeconds(FiringSpeed);
		_firing = false;
		yield return null;
	}

	void Turn()
	{
		InputManager I = Singleton<InputManager>.Instance;
		float inputAxis = I.TurretControlLeftKeyControlHorizontal.Value;
		if(I.TurretControlLeftStick.StickValue.x > 0.0f || I.TurretControlLeftStick.StickValue.x < 0.0f){
			inputAxis = I.TurretControlLeftStick.StickValue.x;
		}

		// Runs in Update, so it scales by the frame's deltaTime.
		float angle = inputAxis * TurnSpeed * Time.deltaTime * -1.0f;

		// A step that would pass ±maxTurnAngle is dropped entirely, so the turret can stop up to
		// one step short of the limit.
		if(currentTurnAngle + angle > maxTurnAngle || -(currentTurnAngle + angle) > maxTurnAngle)
			return;
				

		currentTurnAngle += angle;
		//isLocal to fix the "windmill" of the Boat
		_turret.Rotate(Vector3.down, angle, Space.Self);
	}

	void UpDown()
	{
		InputManager I = Singleton<InputManager>.Instance;
		float inputAxis = I.TurretControlRightKeyControlVertical.Value;
		if(I.TurretControlRightStick.StickValue.y > 0.0f || I.TurretControlRightStick.StickValue.y < 0.0f){
			inputAxis = I.TurretControlRightStick.StickValue.y;
		}
		
		float angle = inputAxis * UpDownSpeed * Time.deltaTime * -1.0f;

		// Elevation stays between BottomMaxAngle and UpperMaxAngle. BottomMaxAngle defaults to 0,
		// so the cannon can't pass its start angle in that direction.
		if(currentCanonAngle + angle > UpperMaxAngle || currentCanonAngle + angle < BottomMaxAngle)
			return;

		currentCanonAngle += angle;

		//isLocal to fix the "windmill" of the Cannon
		_canon.Rotate(Vector3.left, angle, Space.Self);
	}
}
