/*
 * xUnit facts that each check one rule on a freshly built level or field. The rules are: no thrust
 * out of water, which hits deal damage, shell-on-shell contact, turret limits and reload, input
 * dead zone and paired buttons, losing a target, tree placement, and the flow field's walls and
 * lookup. Each fact starts by clearing the frame loop, and Play.cs turns parallel runs off.
 */
using System.Linq;
using UnityEngine;
using XInputDotNetPure;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
	[Fact]
	public void No_thrust_while_the_engine_is_above_the_surface()
	{
		// Park holds the boat at y = 10 with gravity off, so holding W must leave its speed at
		// zero.
		Rigidbody boat = Play.Park(Play.Level());
		Play.Hold(KeyCode.W, 30);
		Assert.Equal(0, boat.velocity.magnitude, 4);
	}

	/// <summary>
	/// Spawns a box 0.8 ahead of the parked boat (z = -9.2 against -10), moving toward it at the
	/// given speed, for one frame. It then destroys the box and returns the HP lost. Park must run
	/// first.
	/// </summary>
	static int HitBoat(Level2 level, string layer, bool dealer, float speed)
	{
		Damage damage = level.Boat.GetComponent<Damage>();
		int before = damage.CurrentHP;
		GameObject hitter = Level2.Box("Hitter", null, new Vector3(0, 10, -9.2f), Vector3.one, layer);
		if (dealer)
			hitter.AddComponent<DamageDealer>();
		Rigidbody body = hitter.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.velocity = new Vector3(0, 0, -speed);
		hitter.SetActive(true);
		Play.Frames(1);
		// Destroy takes effect after the frame, so a second frame runs before HP is read.
		Object.Destroy(hitter);
		Play.Frames(1);
		return before - damage.CurrentHP;
	}

	[Fact]
	public void Only_hits_from_the_DamageDealer_layer_hurt_by_their_impact()
	{
		Level2 level = Play.Level();
		Play.Park(level);
		// The dealer's 10 applies even at speed 0.5, while a bare box on the layer is scored by
		// its impact, giving 3 at speed 3.
		Assert.Equal(10, HitBoat(level, "DamageDealer", true, 0.5f));
		Assert.Equal(3, HitBoat(level, "DamageDealer", false, 3));
		Assert.Equal(0, HitBoat(level, "Default", true, 3));
	}

	[Fact]
	public void A_shell_that_hits_another_shell_does_nothing()
	{
		Level2 level = Play.Level();
		GameObject prefab = level.Boat.GetComponent<TurretController>().Projectile;
		// The two shells sit 0.1 apart at height 30 and overlap at once; neither may play its
		// sound or be destroyed.
		var a = (GameObject)Object.Instantiate(prefab, new Vector3(0, 30, 0), Quaternion.identity);
		var b = (GameObject)Object.Instantiate(prefab, new Vector3(0, 30, 0.1f), Quaternion.identity);
		Play.Frames(30);
		Assert.Equal(0, a.GetComponent<AudioSource>().plays + b.GetComponent<AudioSource>().plays);
		Assert.False(a == null || b == null);
	}

	[Fact]
	public void The_gunner_stays_within_its_limits_and_waits_between_shots()
	{
		Level2 level = Play.Level();
		Play.Park(level);
		Transform boat = level.Boat.transform, spawn = Play.Find(level, "ProjectileSpawn");
		// 150 frames of yaw run past the turret's limit, so the angle stops between 158 and 160
		// degrees.
		Play.Hold(KeyCode.RightArrow, 150);
		Assert.InRange(Play.Angle(boat.forward, Play.Find(level, "Turret").forward), 158, 160.01f);
		// Up arrow lowers the barrel until it stops at horizontal, y = 0; down arrow then raises
		// it.
		Play.Hold(KeyCode.UpArrow, 20);
		Assert.Equal(0, spawn.forward.y, 3);
		Play.Hold(KeyCode.DownArrow, 100);
		// up to UpperMaxAngle, 60 degrees
		Assert.InRange(spawn.forward.y, 0.84f, 0.8661f);

		// The second press comes 13 frames after the first and is refused, so there is one shell.
		// About 40 frames later a press fires again.
		Play.Hold(KeyCode.Keypad0, 3);
		Play.Frames(10);
		Play.Hold(KeyCode.Keypad0, 3);
		Assert.Equal(1, Play.Shells());
		Play.Frames(40);
		Play.Hold(KeyCode.Keypad0, 3);
		Assert.Equal(2, Play.Shells());
	}

	[Fact]
	public void Key_states_dead_zone_and_two_button_values()
	{
		Play.Level();
		InputManager input = Singleton<InputManager>.Instance;
		// Down reads Both in the frame both keys go down and Neither after ten held frames. The
		// opposed keys cancel to a value of 0.
		Input.keys.Add(KeyCode.A);
		Input.keys.Add(KeyCode.D);
		Play.Frames(1);
		Assert.Equal(FenteRex.IO.ControlState.Both, input.BoatControlLeftKeyControlHorizontal.Down);
		Play.Frames(10);
		Assert.Equal(FenteRex.IO.ControlState.Neither, input.BoatControlLeftKeyControlHorizontal.Down);
		Assert.Equal(0, input.BoatControlLeftKeyControlHorizontal.Value);
		Input.keys.Remove(KeyCode.D);
		Play.Frames(1);
		// A alone pushes the value negative, to -0.08 after one frame.
		Assert.Equal(-0.08f, input.BoatControlLeftKeyControlHorizontal.Value, 4);

		var pad = new GamePadState { IsConnected = true };
		// 0.1 on the right stick is inside the dead zone and reads 0, and both shoulders pressed
		// cancel to 0.
		pad.ThumbSticks.Right.X = 0.1f;
		pad.Buttons.LeftShoulder = pad.Buttons.RightShoulder = ButtonState.Pressed;
		GamePad.SetState(PlayerIndex.One, pad);
		Play.Frames(1);
		Assert.Equal(0, input.BoatControlRightStick.StickValue.x);
		Assert.Equal(0, input.BoatControlShoulderButtons.Value);
		// The right shoulder alone gives -1.
		pad.Buttons.LeftShoulder = ButtonState.Released;
		GamePad.SetState(PlayerIndex.One, pad);
		Play.Frames(1);
		Assert.Equal(-1, input.BoatControlShoulderButtons.Value);
		// A disconnected pad reads 0 even though its state still marks the right shoulder pressed.
		pad.IsConnected = false;
		GamePad.SetState(PlayerIndex.One, pad);
		Play.Frames(1);
		Assert.Equal(0, input.BoatControlShoulderButtons.Value);
	}

	[Fact]
	public void A_turret_that_loses_its_target_stops_firing()
	{
		Level2 level = Play.Level();
		// The boat stays near the enemy for ten frames so the turret can take it as a target. It
		// is then parked at (0, 10, -10), where the target must be dropped and no new shells
		// appear.
		level.Boat.transform.position = new Vector3(0, 0, 2);
		Play.Frames(10);
		Play.Park(level);
		int shells = Play.Shells();
		Play.Frames(100);
		Assert.Null(level.Enemy.GetComponent<Turret>().Target);
		Assert.True(Play.Shells() <= shells);
	}

	[Fact]
	public void Trees_stand_on_no_slope_and_nothing_below_miny()
	{
		Play.Level();
		// High's top is at y = 4, above miny; Low's top is at 1, below miny 2; Slope is tilted 70
		// degrees. Only trees on High can remain, so every instance stands at 4.
		Level2.Box("High", null, new Vector3(26, 2, 30), new Vector3(4, 4, 4), "Ground").SetActive(true);
		Level2.Box("Low", null, new Vector3(30, 0, 30), new Vector3(4, 2, 4), "Ground").SetActive(true);
		GameObject slope = Level2.Box("Slope", null, new Vector3(34, 5, 30), new Vector3(4, 0.2f, 4), "Ground");
		slope.transform.rotation = Quaternion.Euler(0, 0, 70);
		slope.SetActive(true);
		GameObject area = Level2.Obj("Area", null, new Vector3(30, 5, 30), new Vector3(12, 10, 4));
		TreeGenerator trees = area.AddComponent<TreeGenerator>();
		trees.gridX = trees.gridZ = 8;
		// A bit mask for the Ground layer, as the field expects.
		trees.groundLayers = 1 << LayerMask.NameToLayer("Ground");
		trees.miny = 2;
		trees.prefabs = new[] { PlayerLoop.Prefab("Tree") };
		area.SetActive(true);
		Play.Frames(1);
		// The generator's instances are gathered under an object named after the area plus
		// Instances.
		Transform holder = GameObject.FindGameObjectsWithTag("Untagged").Single(o => o.name == "AreaInstances").transform;
		for (int i = 0; i < holder.childCount; i++)
			Assert.Equal(4, holder.GetChild(i).position.y, 3);
	}

	/// <summary>An 8 x 8 field, unturned at the origin, whose cell (i, j) lies at x = 3.5 - i, z = 3.5 - j.</summary>
	static Flowfield Field(Quaternion rotation)
	{
		PlayerLoop.Clear();
		GameObject go = Level2.Obj("Field", null, Vector3.zero, new Vector3(8, 1, 8));
		go.transform.rotation = rotation;
		Flowfield field = go.AddComponent<Flowfield>();
		field.W = field.H = 8;
		// One MeshRenderer fills every renderer slot the field uses.
		field.water = field.debug1 = field.debug2 = field.inputdebug = field.flowdebug = go.AddComponent<MeshRenderer>();
		go.SetActive(true);
		return field;
	}

	static float U(Flowfield field, int i, int j)
	{
		float u, v;
		// Samples cell (i, j) through Field's mapping; for example, cell (3, 4) is at x = 0.5, z =
		// -0.5.
		field.GetFlowUV(new Vector3(3.5f - i, 0, 3.5f - j), out u, out v);
		return u;
	}

	[Fact]
	public void Wall_cells_take_their_free_neighbours_flow()
	{
		Flowfield field = Field(Quaternion.identity);
		field.SetWorldspaceVelocity(2, 4, new Vector3(-0.5f, 0, 0.5f));
		field.SetInput(4, 4, new Color32(0, 0, Flowfield.OUT, 255));
		field.SetInput(4, 2, new Color32(0, 0, Flowfield.BLOCKER, 255));
		field.SetInput(0, 0, new Color32(0, 0, Flowfield.BLOCKER, 255));
		field.SetInput(1, 0, new Color32(0, 0, Flowfield.BLOCKER, 255));
		field.RefreshInputVH();
		Color32[] input = field.TexInput.GetPixels32();
		// RefreshInputVH adds neighbour values to each marked cell's blue channel. The isolated
		// OUT cell gets 15 and the corner blocker (0,0) gets 8. Cell (1,0), which has a blocker
		// beside it, gets 2 + 8.
		Assert.Equal(Flowfield.OUT + 15, input[4 + 8 * 4].b);
		Assert.Equal(Flowfield.BLOCKER + 8, input[0].b);
		Assert.Equal(Flowfield.BLOCKER + 2 + 8, input[1].b);

		// After one step, flow from (2,4) has reached (3,4). The OUT cell (4,4) holds the mean of
		// its four neighbours' u.
		field.CalculateFlowStep();
		Assert.NotEqual(0, U(field, 3, 4));
		Assert.Equal((U(field, 3, 4) + U(field, 5, 4) + U(field, 4, 3) + U(field, 4, 5)) / 4, U(field, 4, 4), 5);
		// a blocker flips u across its top and bottom neighbours
		Assert.Equal((U(field, 3, 2) + U(field, 5, 2) - U(field, 4, 1) - U(field, 4, 3)) / 4, U(field, 4, 2), 5);
	}

	[Fact]
	public void GetFlow_gives_the_cell_under_the_point_turned_with_the_field()
	{
		// The field is turned 90 degrees about y. The local point (1.5/8, -1.5/8) times scale 8 is
		// (1.5, -1.5), the centre of cell (2, 5). The flow read there must match the velocity set,
		// within 0.02.
		Flowfield field = Field(Quaternion.Euler(0, 90, 0));
		Vector3 velocity = new Vector3(0.5f, 0, -0.25f), flow;
		field.SetWorldspaceVelocity(2, 5, velocity);
		field.CalculateFlowStep();
		Assert.True(field.GetFlow(field.transform.TransformPoint(new Vector3(1.5f / 8, 0, -1.5f / 8)), out flow));
		Assert.True(Vector3.Distance(velocity, flow) < 0.02f);

		// A point outside the field returns false and a zero flow.
		Assert.False(field.GetFlow(new Vector3(20, 0, 0), out flow));
		Assert.Equal(Vector3.zero, flow);
	}
}
