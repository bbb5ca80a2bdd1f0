/*
 * Depth-first search of a transform and its descendants by exact name, returning the first match
 * or null.
 */
using UnityEngine;

public static class Extensions
{
	public static Transform Search(this Transform target, string name)
	{
		if(target.name == name)
			return target;
		for(int i = 0; i < target.childCount; i++)
		{
			Transform child = Search(target.GetChild(i), name);
			if(child != null)
				return child;
		}
		return null;
	}
}
