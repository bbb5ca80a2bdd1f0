/*
 * Test helpers that reset the frame loop and both gamepads, build Level2, and then drive it by
 * stepping frames and holding keys. Other helpers park the boat, find named parts, count objects
 * tagged Projectile and measure a signed yaw angle. Level must run first in each test, because it
 * clears the loop that Frames steps.
 */
using UnityEngine;
using XInputDotNetPure;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the example's Level2 on the stand-in's frames and input.</summary>
static class Play
{
	public static Level2 Level()
	{
		PlayerLoop.Clear();
		GamePad.SetState(PlayerIndex.One, new GamePadState());
		GamePad.SetState(PlayerIndex.Two, new GamePadState());
		Level2 level = Level2.Build();
		// Runs five frames so the level has been stepped before the caller acts.
		Frames(5);
		return level;
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			PlayerLoop.Frame();
	}

	public static void Hold(KeyCode key, int frames)
	{
		Input.keys.Add(key);
		Frames(frames);
		Input.keys.Remove(key);
	}

	/// <summary>Lifts the boat out of the water and holds it still.</summary>
	public static Rigidbody Park(Level2 level)
	{
		Rigidbody body = level.Boat.rigidbody;
		body.useGravity = false;
		level.Boat.transform.position = new Vector3(0, 10, -10);
		level.Boat.transform.rotation = Quaternion.identity;
		body.velocity = body.angularVelocity = Vector3.zero;
		Frames(1);
		// The velocities are zeroed again because the frame just run may have set them.
		body.velocity = body.angularVelocity = Vector3.zero;
		return body;
	}

	public static Transform Find(Level2 level, string name)
	{
		return level.Boat.transform.Search(name) ?? level.Enemy.transform.Search(name);
	}

	public static int Shells()
	{
		return GameObject.FindGameObjectsWithTag("Projectile").Length;
	}

	public static float Angle(Vector3 a, Vector3 b)
	{
		// Signed angle about world up, in degrees: atan2 of the cross product's up part over the
		// dot product. For example, forward to right gives +90.
		return Mathf.Atan2(Vector3.Dot(Vector3.Cross(a, b), Vector3.up), Vector3.Dot(a, b)) * Mathf.Rad2Deg;
	}
}
