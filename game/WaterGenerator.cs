using UnityEngine;
using System.Collections;

/// <summary>
/// Samples level geometry into a grid and writes land, source velocities and free water into the
/// Flowfield input.
/// </summary>
public class WaterGenerator : BaseGenerator
{

	//Water
	protected Vector3[,] gridVel;
	public LayerMask velLayers;
	public Flowfield Flowfield;

	// Use this for initialization

	protected override void PreStart()
	{	
		// The sample grid matches the flowfield resolution so indices map one to one.
		gridX = Flowfield.W;
		gridZ = Flowfield.H;
		gridVel = new Vector3[gridX, gridZ];
	}

	protected override void Sample(int i, int j, Ray ray, RaycastHit hit)
	{
		if (Physics.Raycast(ray, out hit, transform.localScale.y, velLayers))
		{
			// Velocity follows the hit object's forward direction with 0.8 to 1.2 random jitter on
			// x and z, scaled by its height times 0.1.
			gridVel[i, j] = Vector3.Scale(hit.collider.transform.forward, new Vector3(Random.Range(0.8f, 1.2f), 0, Random.Range(0.8f, 1.2f))) * hit.collider.transform.localScale.y * 0.1f;
		}
		else
		{
			gridVel[i, j] = Vector3.zero;
		}

	}

	protected override void Generate()
	{
		StartCoroutine(Co_Generate());
	}

	IEnumerator Co_Generate()
	{
		//Wait for water update
		yield return null;
		// Waits three frames before writing, for the water to update first.
		yield return null;
		yield return null;


		for (int i = 0; i < gridX; i++)
			for (int j = 0; j < gridZ; j++)
			{
				//x and z are flipped in water texture
				int ii = gridX - 1 - i;
				int jj = gridZ - 1 - j;

				//Set land to bright blue
				if (gridBool[i, j])
				{
					Flowfield.SetInput(ii, jj, new Color32(128, 128, Flowfield.BLOCKER, 255));
				}

				//Don't set sea input
				else if (gridVel[i, j].magnitude > 0.01f)
				{
					// Negated so the written source flow runs opposite the sampled forward
					// direction.
					Vector3 vel = -gridVel[i, j];
					Flowfield.SetWorldspaceVelocity(ii, jj, vel);
				}
				else
				{
					// Blue 0 marks a free cell whose velocity the simulation computes.
					Flowfield.SetInput(ii, jj, new Color32(128, 128, Flowfield.FREE, 255));
				}
			}
		// Must follow all SetInput calls so blocker cells get neighbour bits from the final input.
		Flowfield.RefreshInputVH();
		Flowfield.CalculateStableFlow();
	}


}
