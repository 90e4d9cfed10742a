/*
 * Transform helpers for finding a descendant by name and for listing children, either the direct
 * children only or the whole subtree.
 */
using UnityEngine;
using System.Collections.Generic;

public static class TransformExtension
{
	/// <summary>
	/// Depth-first search that checks t itself first, then each child's subtree in order. It
	/// returns the first match or null.
	/// </summary>
	public static Transform GetChildByName(this Transform t, string name)
	{
		Transform result = null;
		if (t.name == name)
		{
			return t;
		}
		else
		{
			for (int i = 0; i < t.childCount; i++)
			{
				result = GetChildByName(t.GetChild(i), name);
				if (result != null)
				{
					return result;
				}
			}
		}
		return null;
	}

	public static Transform[] GetAllChildren(this Transform t)
	{
		List<Transform> result = new List<Transform>();
		for (int i = 0; i < t.childCount; i++)
		{
			result.Add(t.GetChild(i));
		}

		return result.ToArray();
	}

	public static Transform[] GetAllChildrenRecursively(this Transform t)
	{
		// The result includes t itself, and it skips inactive objects because
		// GetComponentsInChildren excludes them by default.
		return t.gameObject.GetComponentsInChildren<Transform>();
	}
}
