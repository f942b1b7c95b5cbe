// Stand-in for the UI toolkit's NGUITools: the helpers the scripts call (AddChild, FindActive,
// FindInParents, GetActive, Destroy, RandomRange).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	/// <summary>An instance of the prefab as a child of the parent, on the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			var t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>The components of that type on active objects.</summary>
	public static T[] FindActive<T>() where T : Component
	{
		return Object.FindObjectsOfType(typeof(T)) as T[];
	}

	/// <summary>The first component of that type on the object or one of its parents.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
			return null;
		for (var t = go.transform; t != null; t = t.parent)
		{
			var comp = t.GetComponent<T>();
			if (comp != null)
				return comp;
		}
		return null;
	}

	public static bool GetActive(GameObject go)
	{
		return go && go.activeInHierarchy;
	}

	/// <summary>Destroys the object, taking it out of its parent at once so lists rebuilt this frame leave it out.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null)
			return;
		var go = obj as GameObject;
		if (go != null)
			go.transform.parent = null;
		Object.Destroy(obj);
	}

	/// <summary>A random integer from min to max, both included.</summary>
	public static int RandomRange(int min, int max)
	{
		if (min == max)
			return min;
		return Random.Range(min, max + 1);
	}

	/// <summary>The children of a table or grid: active ones only when asked, by name when sorted.</summary>
	internal static List<Transform> GetChildList(Transform parent, bool hideInactive, bool sorted)
	{
		var list = new List<Transform>();
		for (int i = 0; i < parent.childCount; i++)
		{
			var child = parent.GetChild(i);
			if (!hideInactive || GetActive(child.gameObject))
				list.Add(child);
		}
		if (sorted)
			list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return list;
	}
}
