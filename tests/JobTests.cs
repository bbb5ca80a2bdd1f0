/*
 * Drives the example's Level2 scene through whole game behaviours and checks what each one leaves
 * behind. Each test builds the level with Play.Level, then advances it with Play.Frames or with
 * Play.Hold, which keeps a key down for a number of frames. Input reaches the game through the
 * static Input and GamePad state, and results are read from transforms, rigidbodies, HP, textures
 * and the records in Gizmos.lines and GUILayout.labels. After Play.Park the boat is out of the
 * water, which keeps the current's forces out of force, sound and aim checks. Input, Gizmos,
 * GamePad, RenderSettings and Application.quitCalled are static, so their values are shared across
 * the tests.
 */
using System.Linq;
using UnityEngine;
using XInputDotNetPure;
using Xunit;

/// <summary>One test for each thing the game does, played through the example's Level2.</summary>
public class JobTests
{
	[Fact]
	public void W_pushes_the_boat_forward_D_turns_the_rudder_and_H_shifts_weight()
	{
		Level2 level = Play.Level();
		Transform boat = level.Boat.transform;
		Play.Hold(KeyCode.W, 50);
		// After 50 frames of W, the velocity along the hull's forward axis must exceed 1, which
		// shows the thrust points forward rather than sideways.
		Assert.True(Vector3.Dot(level.Boat.rigidbody.velocity, boat.forward) > 1);

		Play.Hold(KeyCode.D, 20);
		// With the angle range -71 to -69, 20 frames of D must leave the rudder about 70 degrees
		// off the hull's axis.
		Assert.InRange(Play.Angle(boat.forward, boat.Search("Rudder").forward), -71, -69);

		// parked, the weight shift is the only force drawn: 100 x 0.02, drawn twice as long
		Play.Park(level);
		Play.Hold(KeyCode.H, 20);
		// Single throws unless exactly one line was drawn, so any other force drawn while parked
		// makes the test fail.
		Vector3 line = Gizmos.lines.Single()[1] - Gizmos.lines.Single()[0];
		Assert.Equal(4, line.magnitude, 3);
		// A dot product above 0.99 keeps the line within about 8 degrees of the RollForce.Left
		// transform's -right axis, since cos 8° ≈ 0.990.
		Assert.True(Vector3.Dot(line.normalized, -boat.Search("RollForce.Left").right) > 0.99f);
	}

	[Fact]
	public void The_boat_floats_rides_the_flow_and_stops_when_it_leaves_the_water()
	{
		Level2 level = Play.Level();
		BoatPhysics physics = level.Boat.GetComponent<BoatPhysics>();
		level.Boat.transform.position = new Vector3(-12, 0, 0);
		PlayerLoop.gizmos = false;
		Play.Frames(150);
		Assert.True(physics.IsInWater);
		Assert.Same(level.Flowfield, physics.FlowField);
		// After 150 frames starting at x = -12, the boat must sit within half a unit of y = 0 and
		// have drifted more than 2 units toward +x.
		Assert.InRange(level.Boat.transform.position.y, -0.5f, 0.5f);
		Assert.True(level.Boat.transform.position.x > -10, "the current runs toward +x");

		// after frames without gizmos, as in a player build, only the last step's forces are drawn
		PlayerLoop.gizmos = true;
		Play.Frames(1);
		int drawn = Gizmos.lines.Count;
		Play.Frames(1);
		// Equal counts on two gizmo frames in a row show that the lines of the earlier frame do
		// not pile up.
		Assert.Equal(Gizmos.lines.Count, drawn);

		Play.Park(level);
		Assert.False(physics.IsInWater);
	}

	[Fact]
	public void Upside_down_the_boat_takes_keel_up_damage_each_tick_and_upright_resets_the_timer()
	{
		Level2 level = Play.Level();
		Damage damage = level.Boat.GetComponent<Damage>();
		Play.Park(level);
		level.Boat.transform.rotation = Quaternion.Euler(180, 0, 0);
		// This sequence is 90 frames keel up, then 1 frame upright, then 90 more frames keel up.
		Play.Frames(90);
		level.Boat.transform.rotation = Quaternion.identity;
		Play.Frames(1);
		level.Boat.transform.rotation = Quaternion.Euler(180, 0, 0);
		Play.Frames(90);
		// HP is still 100 after those frames, so the upright frame reset the timer; without the
		// reset, 180 frames would already have passed the limit that 101 frames reach below.
		Assert.Equal(100, damage.CurrentHP);
		Play.Frames(11);
		// Eleven more frames make 101 in a row, so one tick takes 34 HP.
		Assert.Equal(100 - 34, damage.CurrentHP);
	}

	[Fact]
	public void Damage_lowers_HP_and_slider_and_kills_at_zero()
	{
		Level2 level = Play.Level();
		Damage boat = level.Boat.GetComponent<Damage>();
		boat.TakeDamage(40);
		// 40 damage leaves the slider at 60, so the boat starts with 100 HP.
		Assert.Equal(60, boat.healthBarSlider.value);

		Damage enemy = level.Enemy.GetComponent<Damage>();
		// Tagging the replacer lets the assertion below check that exactly one wreck was spawned
		// in the enemy's place.
		enemy.DeathReplacer.tag = "Wreck";
		enemy.TakeDamage(30);
		Play.Frames(1);
		// The test expects the destroyed enemy to compare equal to null after one frame, while the
		// enemy's death leaves the game running.
		Assert.True(level.Enemy == null);
		Assert.Single(GameObject.FindGameObjectsWithTag("Wreck"));
		Assert.False(Application.quitCalled);

		boat.TakeDamage(60);
		Play.Frames(1);
		// 100 - 40 - 60 = 0 HP for the boat quits the application instead of destroying the boat.
		Assert.True(Application.quitCalled);
		Assert.False(level.Boat == null);
	}

	[Fact]
	public void A_shell_that_hits_damages_pushes_a_turret_detonates_and_goes()
	{
		Level2 level = Play.Level();
		GameObject prefab = level.Boat.GetComponent<TurretController>().Projectile;
		var shell = (GameObject)Object.Instantiate(prefab, new Vector3(0, 2, 7.35f), Quaternion.identity);
		shell.rigidbody.useGravity = false;
		shell.rigidbody.velocity = new Vector3(0, 0, 5);
		Play.Frames(2);
		// The shell starts 0.35 units in front of the enemy at z = 7.35 and moves at 5 units per
		// second along +z, so two frames are enough for the hit.
		Assert.Equal(20, level.Enemy.GetComponent<Damage>().CurrentHP);
		Assert.True(shell.rigidbody.velocity.y > 0);
		// One play means the shell detonated exactly once.
		Assert.Equal(1, shell.GetComponent<AudioSource>().plays);
		// touching something else before it goes neither hurts it nor detonates again
		shell.transform.position = level.Boat.transform.position;
		Play.Frames(1);
		Assert.Equal(100, level.Boat.GetComponent<Damage>().CurrentHP);
		Assert.Equal(1, shell.GetComponent<AudioSource>().plays);
		// 19 more frames after the hit leave the shell in place, but the 10 after them remove it.
		Play.Frames(19);
		Assert.False(shell == null);
		Play.Frames(10);
		Assert.True(shell == null);

		shell = (GameObject)Object.Instantiate(prefab, new Vector3(0, 30, 0), Quaternion.identity);
		shell.GetComponent<Projectile>().LifeTime = 1;
		var timed = new GameObject("Timed");
		timed.AddComponent<LifeTime>().Time = 1;
		// With both lifetimes set to 1, the 52 frames run past the lifetime. The shell then
		// detonates on its own timer, giving one sound, while the bare LifeTime object is simply
		// destroyed.
		Play.Frames(52);
		Assert.Equal(1, shell.GetComponent<AudioSource>().plays);
		Assert.True(timed == null);
		Play.Frames(30);
		Assert.True(shell == null);
	}

	[Fact]
	public void Keypad0_fires_a_shell_with_recoil_and_the_arrows_aim()
	{
		Level2 level = Play.Level();
		Rigidbody boat = Play.Park(level);
		Transform spawn = Play.Find(level, "ProjectileSpawn");
		// Keypad0 is held for three frames, yet Single below demands exactly one Projectile, so
		// holding the key does not fire again.
		Play.Hold(KeyCode.Keypad0, 3);
		GameObject shell = GameObject.FindGameObjectsWithTag("Projectile").Single();
		Assert.Equal(20, Vector3.Dot(shell.rigidbody.velocity, spawn.forward), 2);
		// The boat recoils at -0.2 along the barrel, one hundredth of the shell's 20.
		Assert.Equal(-0.2f, Vector3.Dot(boat.velocity, spawn.forward), 3);

		Play.Hold(KeyCode.RightArrow, 20);
		Assert.True(Play.Angle(level.Boat.transform.forward, Play.Find(level, "Turret").forward) > 10);
		Play.Hold(KeyCode.DownArrow, 20);
		// A forward y above 0.2 means the barrel is pitched at least about 11.5 degrees, since
		// asin 0.2 ≈ 11.5°.
		Assert.True(spawn.forward.y > 0.2f);
	}

	[Fact]
	public void The_aim_preview_draws_the_shell_arc_at_the_gunner_power()
	{
		Level2 level = Play.Level();
		CannonAim aim = level.Boat.GetComponent<TurretController>().CanonAim;
		Play.Park(level);
		Vector3[] line = aim.GetComponent<LineRenderer>().positions;
		Assert.Equal(100, aim.power);
		Assert.Equal(50, line.Length);
		// At power 100, line[1] is the arc half a second out: 100 × 0.5 = 50 along forward, and ½
		// × 9.81 × 0.5² = 9.81 × 0.125 ≈ 1.23 of drop.
		Vector3 expected = aim.transform.position + aim.transform.forward * 50 - Vector3.up * 9.81f * 0.125f;
		Assert.True(Vector3.Distance(expected, line[1]) < 1e-2f);
	}

	[Fact]
	public void The_enemy_turret_aims_at_the_boat_in_range_and_fires()
	{
		Level2 level = Play.Level();
		level.Boat.transform.position = new Vector3(0, 0, 2);
		level.Enemy.transform.rotation = Quaternion.Euler(0, 90, 0);
		Play.Frames(30);
		Turret turret = level.Enemy.GetComponent<Turret>();
		Assert.Same(level.Boat.transform, turret.Target);
		Vector3 toBoat = level.Boat.transform.position - Play.Find(level, "Top").position;
		// Zeroing y compares only the heading of the top with the heading to the boat, within 1
		// degree.
		toBoat.y = 0;
		Assert.Equal(0, Play.Angle(Play.Find(level, "Top").forward, toBoat), 1);
		// on a turned base the canon still pitches up for the drop, without rolling
		Transform canon = level.Enemy.transform.Search("Canon");
		Assert.Equal(0, canon.right.y, 3);
		Assert.True(canon.forward.y > (level.Boat.transform.position - canon.position).normalized.y + 0.03f);
		Assert.True(Play.Shells() >= 1);
	}

	[Fact]
	public void The_level_becomes_a_stable_flow_on_the_water_material()
	{
		Level2 level = Play.Level();
		Flowfield flow = level.Flowfield;
		Assert.Same(flow.TexFlow, level.Water.GetComponent<MeshRenderer>().material.GetTexture("_FlowMap"));
		Vector3 current;
		Assert.True(flow.GetFlow(new Vector3(-15, 0, 0), out current));
		Assert.True(current.x > 0.5f);
		// a source cell's u of 0.8 to 0.99 is written as red
		Assert.True(flow.TexFlow.GetPixel(56, 32).r > 0.85f);

		flow.showDebug = true;
		Play.Frames(1);
		// With showDebug on, the first label of the frame starts with "inp: ".
		Assert.StartsWith("inp: ", GUILayout.labels[0]);

		var next = Level2.Obj("Next", null, new Vector3(0, 0, 0), new Vector3(40, 2, 40)).AddComponent<Flowfield>();
		// All five renderers point at the level's water, so the second field has a valid target
		// for each slot.
		next.water = next.debug1 = next.debug2 = next.inputdebug = next.flowdebug = level.Water.GetComponent<MeshRenderer>();
		next.preFlowfield = flow;
		next.live = true;
		next.gameObject.SetActive(true);
		Play.Frames(1);
		Vector3 inflow;
		next.GetFlow(new Vector3(-15, 0, 0), out inflow);
		// Chained through preFlowfield, the second field must give the same x current at (-15, 0,
		// 0) to one decimal place.
		Assert.Equal(current.x, inflow.x, 1);
	}

	[Fact]
	public void The_level_gives_blocker_cells_under_land_and_source_cells_under_the_marker()
	{
		Level2 level = Play.Level();
		Color32[] input = level.Flowfield.TexInput.GetPixels32();
		// Texels are indexed as x + W × y in a 64-wide texture, so (15, 15) is input[975].
		int W = 64;
		Assert.True(input[15 + W * 15].b >= Flowfield.BLOCKER, "island at (10, 10)");
		Color32 source = input[58 + W * 32];
		Assert.Equal(Flowfield.SOURCE, source.b);
		// A red value above 200 of 255 marks a source that pushes toward +x.
		Assert.True(source.r > 200, "flow toward +x");
		Assert.Equal(Flowfield.FREE, input[32 + W * 48].b);
	}

	[Fact]
	public void Trees_stand_on_the_island_top_under_one_static_holder()
	{
		Play.Level();
		GameObject holder = GameObject.FindGameObjectsWithTag("Untagged").Single(o => o.name == "TreesInstances");
		Assert.True(holder.isStatic);
		Assert.Equal(10, holder.transform.childCount);
		for (int i = 0; i < 10; i++)
		{
			Vector3 p = holder.transform.GetChild(i).position;
			// The comparison at 3 decimals puts every tree at y = 3, with x between 6 and 14.
			Assert.Equal(3, p.y, 3);
			Assert.InRange(p.x, 6, 14);
		}
	}

	[Fact]
	public void The_sampler_points_along_the_flow_and_shrinks_outside()
	{
		Level2 level = Play.Level();
		Transform sampler = GameObject.FindGameObjectsWithTag("Untagged").Single(o => o.name == "Sampler").transform;
		Vector3 flow;
		level.Flowfield.GetFlow(sampler.position, out flow);
		Assert.True(Vector3.Distance(flow.normalized, sampler.forward) < 1e-3f);
		// The sampler's z scale is one tenth of the flow's speed; a speed of 2 gives 0.2.
		Assert.Equal(flow.magnitude * 0.1f, sampler.localScale.z, 4);

		sampler.position = new Vector3(100, 0, 0);
		Play.Frames(1);
		// At x = 100, outside the field, the z scale falls to the minimum of 0.01.
		Assert.Equal(0.01f, sampler.localScale.z, 4);
	}

	[Fact]
	public void Both_players_keys_and_pads_reach_the_bindings()
	{
		Play.Level();
		InputManager input = Singleton<InputManager>.Instance;
		Play.Hold(KeyCode.W, 5);
		// Five frames of W give 0.4 on the boat's vertical binding.
		Assert.Equal(0.4f, input.BoatControlLeftKeyControlVertical.Value, 3);

		var boatPad = new GamePadState { IsConnected = true };
		boatPad.ThumbSticks.Left.Y = 0.5f;
		boatPad.Buttons.LeftShoulder = ButtonState.Pressed;
		var gunnerPad = new GamePadState { IsConnected = true };
		gunnerPad.Buttons.RightShoulder = ButtonState.Pressed;
		GamePad.SetState(PlayerIndex.One, boatPad);
		// Pad One feeds the boat bindings and pad Two the turret bindings, so the right shoulder
		// of pad Two must show up as the fire trigger.
		GamePad.SetState(PlayerIndex.Two, gunnerPad);
		Play.Frames(1);
		Assert.Equal(0.5f, input.BoatControlLeftStick.StickValue.y);
		Assert.Equal(1, input.BoatControlShoulderButtons.Value);
		Assert.Equal(1, input.TurretFireTrigger.Value);
	}

	[Fact]
	public void Boat_sounds_follow_speed_and_crash_once()
	{
		Level2 level = Play.Level();
		Rigidbody boat = Play.Park(level);
		BoatSounds sounds = level.Boat.GetComponent<BoatSounds>();
		boat.velocity = new Vector3(0, 0, 12);
		Play.Frames(1);
		// At 12 units per second, both pitches read 1.2 and the water volume reads 0.5.
		Assert.Equal(1.2f, sounds.Engine.pitch, 2);
		Assert.Equal(1.2f, sounds.Water.pitch, 2);
		Assert.Equal(0.5f, sounds.Water.volume, 2);

		sounds.OnCollisionEnter(new Collision());
		sounds.OnCollisionEnter(new Collision());
		// The second call comes at once and is ignored, so only one crash plays.
		Assert.Equal(1, sounds.Crash.plays);
		Play.Frames(151);
		sounds.OnCollisionEnter(new Collision());
		// After 151 frames a third call plays the crash again, so the quiet period is shorter than
		// 151 frames.
		Assert.Equal(2, sounds.Crash.plays);
	}

	[Fact]
	public void Spray_follows_the_upward_speed()
	{
		Level2 level = Play.Level();
		Play.Park(level).velocity = new Vector3(0, 500, 0);
		Play.Frames(1);
		ParticleEmitter spray = level.Boat.GetComponent<Boat_Particles>().particleEmitter;
		Assert.Equal(500, spray.localVelocity.y, 1);
		// An upward speed of 500 must reach the emitter's local y velocity and give a minimum
		// emission of 40.
		Assert.Equal(40, spray.minEmission, 1);
	}

	[Fact]
	public void The_overlay_camera_copies_the_main_one_a_depth_earlier()
	{
		Level2 level = Play.Level();
		Camera overlay = level.Overlay.GetComponent<Camera>();
		CamCopy copy = level.Overlay.GetComponent<CamCopy>();
		Assert.Equal(copy.source.depth - 1, overlay.depth);
		Assert.Equal(0.1f, overlay.near);
		Assert.Equal(100, overlay.far);
		// The mask 1 << 4 = 16 lets the overlay camera render only layer 4.
		Assert.Equal(1 << 4, overlay.cullingMask);
		Assert.True(Vector3.Distance(copy.source.transform.position, overlay.transform.position) < 1e-4f);
	}

	[Fact]
	public void Holding_the_left_button_picks_the_texel_under_the_mouse()
	{
		Level2 level = Play.Level();
		HitPixel pick = level.Overlay.GetComponent<HitPixel>();
		// (320, 240) is the centre of the camera's default 640 × 480 pixels, and one held frame
		// must pick texel (32, 30).
		Input.mousePosition = new Vector3(320, 240, 0);
		Input.mouseButtons[0] = true;
		Play.Frames(1);
		Input.mouseButtons[0] = false;
		Assert.True(pick.hashit);
		Assert.Equal(32, pick.x);
		Assert.Equal(30, pick.y);
		Play.Frames(1);
		// Once the button is released, the next frame clears hashit.
		Assert.False(pick.hashit);
	}

	[Fact]
	public void Play_loads_Level2()
	{
		PlayerLoop.Clear();
		// With the argument "-", Main must load Level2 and create a Flowfield in the cleared loop.
		Program.Main(new[] { "-" });
		Assert.Equal("Level2", Application.loadedLevelName);
		Assert.NotNull(Object.FindObjectOfType(typeof(Flowfield)));
	}

	class FogProbe : MonoBehaviour
	{
		public bool fogWhileRendering;
		/// <summary>
		/// OnPreRender records the fog setting at the moment the overlay camera starts rendering.
		/// </summary>
		void OnPreRender() { fogWhileRendering = RenderSettings.fog; }
	}

	[Fact]
	public void Fog_is_off_while_the_fog_layer_camera_renders()
	{
		Level2 level = Play.Level();
		FogProbe probe = level.Overlay.AddComponent<FogProbe>();
		RenderSettings.fog = true;
		Play.Frames(1);
		Assert.False(probe.fogWhileRendering);
		// Fog is off during the overlay's render and on again afterwards, so the setting is
		// restored after rendering.
		Assert.True(RenderSettings.fog);
	}
}
