using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the scenes. A scene is the prefab named after its class: ChangeScene makes the named scene and
/// removes this one, PushScene opens a scene over this one (which stops updating until the one above is
/// popped), and PopScene closes this scene and wakes the one underneath. The new scene is returned at once,
/// so the caller sets its properties before its Start runs.
/// </summary>
public class KyScene : MonoBehaviour
{
	private static List<KyScene> sStack = new List<KyScene>();

	public virtual void Update()
	{
	}

	public KyScene ChangeScene(string name)
	{
		sStack.Remove(this);
		Destroy(gameObject);
		return Open(name);
	}

	public KyScene PushScene(string name)
	{
		enabled = false;
		return Open(name);
	}

	public void PopScene()
	{
		PopScene(true);
	}

	/// <summary>
	/// Closes this scene; with fadeIn the screen fades in on the scene underneath (a dialog that slid out
	/// passes false).
	/// </summary>
	public void PopScene(bool fadeIn)
	{
		sStack.Remove(this);
		Destroy(gameObject);
		sStack.RemoveAll(scene => scene == null);
		if (sStack.Count > 0)
		{
			sStack[sStack.Count - 1].enabled = true;
		}
		if (fadeIn)
		{
			ScreenFader.Main.FadeIn();
		}
	}

	/// <summary>
	/// Makes the scene from its prefab and puts it on top; null when there is no such scene.
	/// </summary>
	public static KyScene Open(string name)
	{
		GameObject prefab = ResCache.GetResource(name) as GameObject;
		if (prefab == null)
		{
			Debug.LogWarning("no scene " + name);
			return null;
		}
		KyScene scene = ((GameObject)Instantiate(prefab)).GetComponent<KyScene>();
		sStack.Add(scene);
		return scene;
	}
}
