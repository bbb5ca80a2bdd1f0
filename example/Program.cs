// The host's part, which Unity plays in the game: builds the scenes as plain objects on the Unity
// stand-in (stubs/) and plays frames with the keys that the arguments name.
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The level that the menu's Play loads, built as Unity would load it; art is left blank.
/// </summary>
public class Level2
{
	public GameObject Water, Boat, Enemy, Overlay;
	public Flowfield Flowfield;

	/// <summary>The layer names of the project's settings.</summary>
	public static void Layers()
	{
		LayerMask.names = new[] { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Ground", "Boat", "Flow", "DamageDealer" };
	}

	/// <summary>An object at a local position; a root stays asleep until Build wakes it, so fields can be set first.</summary>
	public static GameObject Obj(string name, GameObject parent, Vector3 position, Vector3 scale)
	{
		var go = new GameObject(name);
		if (parent == null)
			go.SetActive(false);
		else
			go.transform.parent = parent.transform;
		go.transform.localPosition = position;
		go.transform.localScale = scale;
		return go;
	}

	public static GameObject Box(string name, GameObject parent, Vector3 position, Vector3 scale, string layer)
	{
		GameObject go = Obj(name, parent, position, scale);
		go.layer = LayerMask.NameToLayer(layer);
		go.AddComponent<Collider>();
		return go;
	}

	/// <summary>A shell: Projectile, Rigidbody, AudioSource and a collider, tagged Projectile.</summary>
	static GameObject Shell(string name, float mass)
	{
		GameObject shell = PlayerLoop.Prefab(name);
		shell.tag = "Projectile";
		shell.transform.localScale = Vector3.one * 0.2f;
		shell.AddComponent<Projectile>().Detonation = new AudioClip();
		shell.AddComponent<Rigidbody>().mass = mass;
		shell.AddComponent<AudioSource>();
		shell.AddComponent<Collider>();
		return shell;
	}

	public static Level2 Build()
	{
		Layers();
		var level = new Level2();
		Vector3 one = Vector3.one;

		level.Water = Obj("Water", null, Vector3.zero, new Vector3(40, 2, 40));
		level.Water.tag = "Water";
		level.Water.layer = LayerMask.NameToLayer("Water");
		level.Water.AddComponent<MeshCollider>().isTrigger = true;
		MeshRenderer blank = level.Water.AddComponent<MeshRenderer>();
		Flowfield flow = level.Flowfield = level.Water.AddComponent<Flowfield>();
		flow.water = flow.debug1 = flow.debug2 = flow.inputdebug = flow.flowdebug = blank;

		GameObject generator = Obj("WaterGenerator", null, new Vector3(0, 3, 0), new Vector3(40, 8, 40));
		WaterGenerator water = generator.AddComponent<WaterGenerator>();
		water.Flowfield = flow;
		water.groundLayers = 1 << LayerMask.NameToLayer("Ground");
		water.velLayers = 1 << LayerMask.NameToLayer("Flow");
		GameObject island = Box("Island", null, new Vector3(10, 0, 10), new Vector3(8, 6, 8), "Ground");
		// The flow runs along the marker's back: a current toward +x down the west side.
		GameObject marker = Box("FlowMarker", null, new Vector3(-16, 0, 0), new Vector3(30, 10, 4), "Flow");
		marker.transform.rotation = Quaternion.Euler(0, -90, 0);
		marker.GetComponent<Collider>().isTrigger = true;

		GameObject boat = level.Boat = Box("Boat", null, new Vector3(0, 0, -10), one, "Boat");
		boat.tag = "Boat";
		boat.AddComponent<Rigidbody>().mass = 4;
		BoatPhysics physics = boat.AddComponent<BoatPhysics>();
		physics.KeepSpeedFactor = 3;
		physics.ClampMagnitudeKeepSpeedFactor = 6;
		physics.FlowFactor = physics.RudderFlowFactor = 100;
		physics.DampingFactor = 0.25f;
		boat.AddComponent<BoatController>().MoveStrength = 500;
		Damage damage = boat.AddComponent<Damage>();
		damage.healthBarSlider = Obj("HealthBar", boat, Vector3.zero, one).AddComponent<Slider>();
		BoatSounds sounds = boat.AddComponent<BoatSounds>();
		sounds.Engine = boat.AddComponent<AudioSource>();
		sounds.Water = boat.AddComponent<AudioSource>();
		sounds.Crash = boat.AddComponent<AudioSource>();
		boat.AddComponent<Boat_Particles>().particleEmitter = boat.AddComponent<ParticleEmitter>();
		GameObject points = Obj("FlowPoints", boat, Vector3.zero, one);
		for (int i = 0; i < 4; i++)
			Obj("FlowPoint", points, new Vector3(i % 2 * 0.9f - 0.45f, 0, i / 2 * 0.9f - 0.45f), one);
		GameObject rudder = Obj("Rudder", boat, new Vector3(0, 0, -0.5f), one);
		Obj("RudderForce", rudder, Vector3.zero, one);
		Obj("RudderFlowPoint", rudder, new Vector3(0, 0, -0.2f), one);
		Obj("EngineForce", boat, new Vector3(0, 0, -0.5f), one);
		Obj("RollForce.Right", boat, new Vector3(0.5f, 0, 0), one);
		Obj("RollForce.Left", boat, new Vector3(-0.5f, 0, 0), one);
		Obj("Collider", boat, Vector3.zero, one);

		TurretController gunner = boat.AddComponent<TurretController>();
		GameObject canon = Obj("Canon", Obj("Turret", boat, new Vector3(0, 0.5f, 0), one), new Vector3(0, 0.2f, 0), one);
		Obj("ProjectileSpawn", canon, new Vector3(0, 0, 1.2f), one);
		Obj("PushBackForce", boat, new Vector3(0, 0.5f, 0), one);
		gunner.CanonAim = canon.AddComponent<CannonAim>();
		gunner.Boat = boat;
		gunner.FiringSpeed = 1;
		gunner.Projectile = Shell("Shell", 5);

		GameObject enemy = level.Enemy = Box("EnemyTurret", null, new Vector3(0, 2, 8), one, "Default");
		enemy.tag = "Turret";
		Turret turret = enemy.AddComponent<Turret>();
		turret.TargetLayer = 1 << LayerMask.NameToLayer("Boat");
		turret.FiringSpeed = 1;
		turret.ProjectilStrength = 20;
		turret.PreCalculate = 0.5f;
		turret.Projectile = Shell("EnemyShell", 1);
		Damage enemyDamage = enemy.AddComponent<Damage>();
		enemyDamage.HP = 30;
		enemyDamage.DeathReplacer = PlayerLoop.Prefab("Wreck");
		Obj("ProjectileSpawn", Obj("Canon", Obj("Top", enemy, new Vector3(0, 0.6f, 0), one), Vector3.zero, one), new Vector3(0, 0, 1.2f), one);

		GameObject trees = Obj("Trees", null, new Vector3(10, 4, 10), new Vector3(8, 4, 8));
		TreeGenerator scatter = trees.AddComponent<TreeGenerator>();
		scatter.gridX = scatter.gridZ = 8;
		scatter.groundLayers = 1 << LayerMask.NameToLayer("Ground");
		scatter.miny = 2;
		scatter.prefabs = new[] { PlayerLoop.Prefab("Tree") };

		GameObject sampler = Obj("Sampler", null, new Vector3(-10, 1, 0), one);
		sampler.AddComponent<Sampler>().FlowField = flow;

		GameObject main = Obj("Main Camera", null, new Vector3(0, 20, -24), one);
		main.tag = "MainCamera";
		main.transform.LookAt(Vector3.zero);
		main.AddComponent<Camera>();
		level.Overlay = Obj("Overlay Camera", null, Vector3.zero, one);
		CamCopy copy = level.Overlay.AddComponent<CamCopy>();
		copy.source = main.GetComponent<Camera>();
		copy.near = 0.1f;
		copy.far = 100;
		copy.mask = 1 << LayerMask.NameToLayer("Water");
		level.Overlay.AddComponent<FogLayer>();
		level.Overlay.AddComponent<HitPixel>();

		foreach (GameObject root in new[] { level.Water, generator, island, marker, boat, enemy, trees, sampler, main, level.Overlay })
			root.SetActive(true);
		return level;
	}

	static float Heading(Transform t)
	{
		Vector3 f = t.parent == null ? t.forward : Quaternion.Inverse(t.parent.rotation) * t.forward;
		return Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg;
	}

	/// <summary>One line of what the second played.</summary>
	public string Report()
	{
		Vector3 flow;
		Flowfield.GetFlow(Boat.transform.position, out flow);
		string enemy = Enemy == null ? "destroyed" : Enemy.GetComponent<Damage>().CurrentHP.ToString();
		return string.Format("boat {0} heading {1:F0} speed {2:F2} HP {3} rudder {4:F0} gunner {5:F0} shells {6} enemy HP {7} in water {8} flow {9}",
			Boat.transform.position, Heading(Boat.transform), Boat.rigidbody.velocity.magnitude, Boat.GetComponent<Damage>().CurrentHP,
			Heading(Boat.transform.Search("Rudder")), Heading(Boat.transform.Search("Turret")), GameObject.FindGameObjectsWithTag("Projectile").Length,
			enemy, Boat.GetComponent<BoatPhysics>().IsInWater, flow);
	}
}

public static class Program
{
	public static void Main(string[] args)
	{
		// The menu scene: its Play button loads Level2.
		GameObject menu = new GameObject("Menu");
		menu.AddComponent<UIManager>().Play();
		if (Application.loadedLevelName != "Level2")
			return;
		Object.Destroy(menu);
		Level2 level = Level2.Build();

		foreach (string word in args)
		{
			KeyCode key = KeyCode.None;
			if (word != "-" && (!Enum.TryParse(word, out key) || !Enum.IsDefined(typeof(KeyCode), key) || key == KeyCode.None))
			{
				Console.WriteLine("'" + word + "' names no key; skipped");
				continue;
			}
			if (key != KeyCode.None)
				Input.keys.Add(key);
			for (int frame = 0; frame < 50; frame++)
				PlayerLoop.Frame();
			Input.keys.Clear();
			Console.WriteLine(word + ": " + level.Report());
		}
		Console.WriteLine("Application.Quit called: " + Application.quitCalled);
	}
}
