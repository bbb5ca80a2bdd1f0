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
		/// None is the default value 0, meaning no button.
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
		/// <summary>
		/// Identifies which analog stick to read.
		/// </summary>
		StickLeft,
		StickRight
	}

	/// <summary>
	/// Triggers
	/// </summary>
	public enum XTrigger
	{
		/// <summary>
		/// Identifies which analog trigger to read.
		/// </summary>
		TriggerLeft,
		TriggerRight
	}


}
