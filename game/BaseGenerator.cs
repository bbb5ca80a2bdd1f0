using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Samples the level under this object's box on a gridX by gridZ grid, one ray straight down from
/// the top face per cell, then hands the result to Generate.
/// </summary>
public abstract class BaseGenerator : MonoBehaviour
{
	/// <summary>
	/// A cell of the grid: a is its x index, b its z index.
	/// </summary>
	public struct Place
	{
		public int a, b;
	}

	public int gridX = 64;
	public int gridZ = 64;
	public LayerMask groundLayers;

	protected bool[,] gridBool;
	protected List<Place> places;
	Vector3[,] gridPoint;

	void Start()
	{
		PreStart();
		gridBool = new bool[gridX, gridZ];
		gridPoint = new Vector3[gridX, gridZ];
		places = new List<Place>();
		for (int i = 0; i < gridX; i++)
			for (int j = 0; j < gridZ; j++)
			{
				Vector3 top = transform.TransformPoint(new Vector3((i + 0.5f) / gridX - 0.5f, 0.5f, (j + 0.5f) / gridZ - 0.5f));
				Ray ray = new Ray(top, Vector3.down);
				RaycastHit hit;
				// Cells whose ground hit the condition accepts become places.
				if (Physics.Raycast(ray, out hit, transform.localScale.y, groundLayers) && Condition(hit))
				{
					gridBool[i, j] = true;
					gridPoint[i, j] = hit.point;
					places.Add(new Place { a = i, b = j });
				}
				Sample(i, j, ray, hit);
			}
		Generate();
	}

	protected virtual void PreStart()
	{
	}

	protected virtual bool Condition(RaycastHit hit)
	{
		return true;
	}

	protected virtual void Sample(int i, int j, Ray ray, RaycastHit hit)
	{
	}

	protected abstract void Generate();

	/// <summary>
	/// The ground point that the sampling found for the cell.
	/// </summary>
	protected Vector3 getWorldPosition(int x, int y)
	{
		return gridPoint[x, y];
	}
}
