using UnityEngine;
using System.Collections.Generic;

namespace FenteRex.IO
{
	/// <summary>
	/// A control that InputMaster keeps current.
	/// </summary>
	public abstract class InputControl
	{
		public string Name;

		/// <summary>
		/// Reads the devices once a frame.
		/// </summary>
		public abstract void Refresh();
	}

	/// <summary>
	/// Keeps the controls held in its owner's fields current every frame.
	/// </summary>
	public class InputMaster : MonoBehaviour
	{
		List<InputControl> controls = new List<InputControl>();

		public static InputMaster CreateMaster(MonoBehaviour owner)
		{
			InputMaster master = owner.gameObject.AddComponent<InputMaster>();
			foreach (var field in owner.GetType().GetFields())
			{
				InputControl control = field.GetValue(owner) as InputControl;
				if (control != null)
					master.controls.Add(control);
			}
			return master;
		}

		void Update()
		{
			foreach (InputControl control in controls)
				control.Refresh();
		}
	}
}
