using XInputDotNetPure;

namespace FenteRex.IO.Xbox
{
	/// <summary>
	/// Two buttons of a pad as an axis: +1 while the positive one is held, -1 while the negative one
	/// is, 0 for both or neither.
	/// </summary>
	public class XButtonControl : InputControl
	{
		int player;
		XButton positive, negative;
		public float Value { get; private set; }

		public XButtonControl(int player, XButton positive, XButton negative = XButton.None)
		{
			this.player = player;
			this.positive = positive;
			this.negative = negative;
		}

		public override void Refresh()
		{
			GamePadState state = GamePad.GetState((PlayerIndex)player);
			Value = (XboxUtilities.IsPressed(state, positive) ? 1 : 0) - (XboxUtilities.IsPressed(state, negative) ? 1 : 0);
		}
	}
}
