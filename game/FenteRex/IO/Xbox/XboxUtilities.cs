/*
 * Turns an XInputDotNetPure GamePadState into simple reads. IsPressed maps each XButton value to
 * the matching button or d-pad flag, and GetStick returns the chosen thumbstick as a Vector2. Both
 * methods are static and keep no state, so the caller fetches the pad state and passes it in.
 */
using UnityEngine;

using XInputDotNetPure;

using FenteRex.IO;

namespace FenteRex.IO.Xbox
{
	/// <summary>
	/// Buttons
	/// </summary>
	public enum XButton
	{
		/// <summary>
		/// Default value; IsPressed has no case for it, so it always reads false.
		/// </summary>
		None,
		A,
		B,
		X,
		Y,
		Back,
		Guide,
		Start,
		StickLeft,
		StickRight,
		ShoulderLeft,
		ShoulderRight,
		DPadUp,
		DPadDown,
		DPadLeft,
		DPadRight
	}

	/// <summary>
	/// Sticks
	/// </summary>
	public enum XStick
	{
		StickLeft,
		StickRight
	}

	/// <summary>
	/// Triggers
	/// </summary>
	public enum XTrigger
	{
		TriggerLeft,
		TriggerRight
	}

	/// <summary>
	/// Reads buttons and sticks from a pad state; a pad that is not connected reads zero.
	/// </summary>
	public static class XboxUtilities
	{
		/// <summary>
		/// True only when the pad is connected and the mapped button reads Pressed; None and any
		/// unmapped value fall through to false.
		/// </summary>
		public static bool IsPressed(GamePadState state, XButton button)
		{
			if (!state.IsConnected)
				return false;
			switch (button)
			{
				case XButton.A: return state.Buttons.A == ButtonState.Pressed;
				case XButton.B: return state.Buttons.B == ButtonState.Pressed;
				case XButton.X: return state.Buttons.X == ButtonState.Pressed;
				case XButton.Y: return state.Buttons.Y == ButtonState.Pressed;
				case XButton.Back: return state.Buttons.Back == ButtonState.Pressed;
				case XButton.Guide: return state.Buttons.Guide == ButtonState.Pressed;
				case XButton.Start: return state.Buttons.Start == ButtonState.Pressed;
				case XButton.StickLeft: return state.Buttons.LeftStick == ButtonState.Pressed;
				case XButton.StickRight: return state.Buttons.RightStick == ButtonState.Pressed;
				case XButton.ShoulderLeft: return state.Buttons.LeftShoulder == ButtonState.Pressed;
				case XButton.ShoulderRight: return state.Buttons.RightShoulder == ButtonState.Pressed;
				case XButton.DPadUp: return state.DPad.Up == ButtonState.Pressed;
				case XButton.DPadDown: return state.DPad.Down == ButtonState.Pressed;
				case XButton.DPadLeft: return state.DPad.Left == ButtonState.Pressed;
				case XButton.DPadRight: return state.DPad.Right == ButtonState.Pressed;
				default: return false;
			}
		}

		public static Vector2 GetStick(GamePadState state, XStick stick)
		{
			if (!state.IsConnected)
				return Vector2.zero;
			// Any XStick value other than StickLeft selects the right stick; X and Y are copied
			// straight into the vector.
			GamePadThumbSticks.StickValue value = stick == XStick.StickLeft ? state.ThumbSticks.Left : state.ThumbSticks.Right;
			return new Vector2(value.X, value.Y);
		}
	}
}
