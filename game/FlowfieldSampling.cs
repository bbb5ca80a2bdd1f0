using UnityEngine;

public partial class Flowfield
{
	/// <summary>
	/// The flow of the cell under worldPos as a world direction; false and zero outside the grid.
	/// </summary>
	public bool GetFlow(Vector3 worldPos, out Vector3 flow)
	{
		float u_, v_;
		bool inside = GetFlowUV(worldPos, out u_, out v_);
		flow = transform.TransformDirection(new Vector3(u_, 0, v_));
		return inside;
	}
}
