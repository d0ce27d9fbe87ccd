/*
 * Keeps one shared instance of each prefab as a child of the first StaticManager to wake,
 * instantiating and naming it on first request; that Awake must run before any call.
 */
using UnityEngine;

public class StaticManager : MonoBehaviour
{
	static StaticManager sInstance;

	void Awake ()
	{
		if (sInstance == null) {
			sInstance = this;
		}
	}
	//インスタンスを返すスタチック関数
	static public GameObject GetInstanceOf (GameObject prefab)
	{
		if (sInstance == null) {
			DebugUtil.Log ("instance is null");
		}
		
		// Matching is by name alone, so two prefabs with the same name share one object.
		foreach (Transform child in sInstance.transform) {
			if (child.gameObject.name == prefab.name) {
				//name関数で名前が一致するか判定
				return child.gameObject;
			}
		}
		GameObject obj;
		obj = (GameObject)GameObject.Instantiate (prefab);
		obj.name = prefab.name;
		obj.transform.parent = sInstance.transform;
		DebugUtil.Log ("instantiate " + obj.name);
		return obj;
	}
}
