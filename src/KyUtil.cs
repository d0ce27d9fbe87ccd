using UnityEngine;

/// <summary>
/// GameObject helpers. Every path may hold '/' ("dialogBox/btnNo").
/// </summary>
public static class KyUtil
{
	/// <summary>
	/// Shows or hides the renderers of the object and of all its children.
	/// </summary>
	public static void SetVisibleWithChildren(this GameObject obj, bool visible)
	{
		foreach (Renderer r in obj.GetComponents<Renderer>())
		{
			r.enabled = visible;
		}
		foreach (Transform child in obj.transform)
		{
			SetVisibleWithChildren(child.gameObject, visible);
		}
	}

	/// <summary>
	/// Sets the object and all its children active or inactive.
	/// </summary>
	public static void SetActiveWithChildren(GameObject obj, bool active)
	{
		foreach (Transform child in obj.transform)
		{
			SetActiveWithChildren(child.gameObject, active);
		}
		obj.SetActive(active);
	}

	/// <summary>
	/// Finds an object by name or path next to obj, that is, from obj's parent; null when absent.
	/// </summary>
	public static GameObject FindSibling(this GameObject obj, string path)
	{
		Transform parent = obj.transform.parent;
		if (parent == null)
		{
			return GameObject.Find(path);
		}
		Transform found = parent.Find(path);
		return found == null ? null : found.gameObject;
	}

	/// <summary>
	/// Finds a descendant of obj by name or path; null when absent.
	/// </summary>
	public static GameObject FindChild(GameObject obj, string path)
	{
		Transform found = obj.transform.Find(path);
		return found == null ? null : found.gameObject;
	}

	/// <summary>
	/// The T component of the descendant at path.
	/// </summary>
	public static T GetComponentInChild<T>(GameObject obj, string path) where T : Component
	{
		return FindChild(obj, path).GetComponent<T>();
	}

	/// <summary>
	/// Sets the text of the text sprite at path and redraws it.
	/// </summary>
	public static void SetText(GameObject obj, string path, string text)
	{
		SpriteTextCustom sprite = GetComponentInChild<SpriteTextCustom>(obj, path);
		sprite.Text = text;
		sprite.UpdateAll();
	}

	/// <summary>
	/// Puts the object at the top edge of the screen, moved up by offset.
	/// </summary>
	public static void AlignTop(GameObject obj, float offset)
	{
		Vector3 pos = obj.transform.localPosition;
		pos.y = Camera.main.orthographicSize + offset;
		obj.transform.localPosition = pos;
	}

	/// <summary>
	/// Puts the object at the bottom edge of the screen, moved up by offset.
	/// </summary>
	public static void AlignBottom(GameObject obj, float offset)
	{
		Vector3 pos = obj.transform.localPosition;
		pos.y = -Camera.main.orthographicSize + offset;
		obj.transform.localPosition = pos;
	}
}
