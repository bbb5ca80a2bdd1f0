/*
 * Flags enum in which Both and Either both equal Positive | Negative, 3.
 */
using UnityEngine;

namespace FenteRex.IO
{
	[System.Flags]
	public enum ControlState
	{
		Positive = 1,
		Negative = 2,
		Neither = 0,
		Both = 3,
		Either = 3
	}
}
