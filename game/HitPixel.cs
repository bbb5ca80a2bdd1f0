/*
 * While the left mouse button is held, casts a ray from this object's camera through the cursor
 * and, on a hit against a textured MeshCollider, stores the hit pixel in x and y; hashit is true
 * only on such frames. h and v take the scaled mouse movement every frame.
 */
using UnityEngine;

public class HitPixel : MonoBehaviour
{
	public int x;
	public int y;
	public bool hashit;

	public float h;
	public float v;

	public float horizontalSpeed = 2.0f;
	public float verticalSpeed = 2.0f;

	void Update()
	{
		hashit = false;

		h = horizontalSpeed * Input.GetAxis("Mouse X");
		v = verticalSpeed * Input.GetAxis("Mouse Y");

		if (!Input.GetMouseButton(0)) return;

		//Raycast
		RaycastHit hit;

		if (!Physics.Raycast(this.camera.ScreenPointToRay(Input.mousePosition), out hit)) return;

		Renderer renderer = hit.collider.renderer;
		MeshCollider meshCollider = hit.collider as MeshCollider;

		if (renderer == null || renderer.sharedMaterial == null || renderer.sharedMaterial.mainTexture == null || meshCollider == null)
			return;

		Texture2D tex = (Texture2D)renderer.material.mainTexture;
		Vector2 pixelUV = hit.textureCoord;
		pixelUV.x *= tex.width;
		pixelUV.y *= tex.height;

		hashit = true;

		x = Mathf.FloorToInt(pixelUV.x);
		y = Mathf.FloorToInt(pixelUV.y);
	}
}
