// Stand-in for XInputDotNetPure, which reads Xbox pads through a Windows DLL and is served by no
// registry: GetState returns the state that the host or a test set for that pad, not connected
// and all zero by default.
namespace XInputDotNetPure
{
	public enum PlayerIndex { One, Two, Three, Four }
	public enum ButtonState { Released, Pressed }

	public struct GamePadThumbSticks
	{
		public struct StickValue { public float X, Y; }
		public StickValue Left, Right;
	}

	public struct GamePadButtons
	{
		public ButtonState A, B, X, Y, Back, Guide, Start, LeftStick, RightStick, LeftShoulder, RightShoulder;
	}

	public struct GamePadDPad
	{
		public ButtonState Up, Down, Left, Right;
	}

	public struct GamePadState
	{
		public bool IsConnected;
		public GamePadThumbSticks ThumbSticks;
		public GamePadButtons Buttons;
		public GamePadDPad DPad;
	}

	public static class GamePad
	{
		static GamePadState[] states = new GamePadState[4];
		public static GamePadState GetState(PlayerIndex playerIndex) { return states[(int)playerIndex]; }
		/// <summary>Stand-in only: what the pad reads from now on.</summary>
		public static void SetState(PlayerIndex playerIndex, GamePadState state) { states[(int)playerIndex] = state; }
	}
}
