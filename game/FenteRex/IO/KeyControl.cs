using UnityEngine;

namespace FenteRex.IO
{
	/// <summary>
	/// A keyboard axis: Value moves toward +1 while the positive key is held, -1 while the negative
	/// one is and 0 otherwise, by Sensitivity per second.
	/// </summary>
	public class KeyControl : InputControl
	{
		KeyCode positive, negative;
		public float Sensitivity;
		public float Value { get; private set; }

		/// <summary>
		/// The keys pressed this frame.
		/// </summary>
		public ControlState Down { get; private set; }

		public KeyControl(KeyCode positive, KeyCode negative = KeyCode.None)
		{
			this.positive = positive;
			this.negative = negative;
		}

		public override void Refresh()
		{
			float target = (Input.GetKey(positive) ? 1 : 0) - (Input.GetKey(negative) ? 1 : 0);
			Value = Mathf.MoveTowards(Value, target, Sensitivity * Time.deltaTime);
			Down = (Input.GetKeyDown(positive) ? ControlState.Positive : ControlState.Neither)
				| (Input.GetKeyDown(negative) ? ControlState.Negative : ControlState.Neither);
		}
	}
}
