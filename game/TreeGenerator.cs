/*
 * Places Count random prefabs on random candidate places from the base generator. Raycast hits are
 * accepted only on slopes under 60 degrees and above miny. The instances are parented under a new
 * static holder object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TreeGenerator : BaseGenerator
{
	public GameObject[] prefabs;
	public float miny;
	public int Count = 10;

	protected override bool Condition(RaycastHit hit)
	{
		float val = Vector3.Dot(hit.normal, Vector3.up);
		return val > .5f && hit.point.y > miny;
	}

	protected override void Generate()
	{
		GameObject instancesHolder = new GameObject();
		instancesHolder.name = this.name + "Instances";
		instancesHolder.isStatic = true;
		for(int i = 0; i < Count; i++)
		{
			int tempPlace = Random.Range(0, places.Count);
			int x = places[tempPlace].a;
			int y = places[tempPlace].b;
			int rand = Random.Range(0, prefabs.Length);
			// Each instance gets an x rotation of 270 and a random yaw.
			GameObject t = (GameObject)Instantiate(prefabs[rand], getWorldPosition(x, y), Quaternion.Euler(new Vector3(270,Random.value * 360,0)));
			t.transform.parent = instancesHolder.transform;
			t.isStatic = true;
		}
	}
}
