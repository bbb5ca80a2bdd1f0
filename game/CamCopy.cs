/*
 * Mirrors the source camera every frame, even in edit mode, but uses its own clip planes and mask
 * and renders one depth step earlier.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CamCopy : MonoBehaviour {

	public Camera 		source;
	public float 		near, far;
	public LayerMask	mask;

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		camera.CopyFrom(source);
		camera.near = near;
		camera.far = far;
		camera.depth = source.depth - 1;
		camera.cullingMask = mask;
	}
}
