using UnityEngine;
using XInputDotNetPure;

namespace FenteRex.IO.Xbox
{
	/// <summary>
	/// One stick of a pad, zero inside the dead zone.
	/// </summary>
	public class XStickControl : InputControl
	{
		int player;
		XStick stick;
		public float Dead;
		public Vector2 StickValue { get; private set; }

		public XStickControl(int player, XStick stick)
		{
			this.player = player;
			this.stick = stick;
		}

		public override void Refresh()
		{
			Vector2 value = XboxUtilities.GetStick(GamePad.GetState((PlayerIndex)player), stick);
			StickValue = value.magnitude < Dead ? Vector2.zero : value;
		}
	}
}
