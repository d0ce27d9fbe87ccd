/*
 * Downloads a named stage's asset bundle in a coroutine through Unity's download cache. It stores
 * the loaded bundle by name and raises the static handler event with that name.
 * getOtaStageAssetBundle returns the stored bundle, or null if the name has not finished
 * downloading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageDownloadManager : MonoBehaviour
{
	ArrayList otaStages = new ArrayList();
	Dictionary<string, AssetBundle> dict = new Dictionary<string, AssetBundle>();
	
	string STAGE_DOWNOAD_URL = "http://downloads.example/demo/level_bundles/";

	public static event downloadEventHandlers handler;
	
	void Awake ()
	{
	}

	public void download(string stageName)
	{
		StartCoroutine(_download(stageName));
	}
	
	public bool isOtaStage(string stageName)
	{
		return false;
	}
	
	IEnumerator _download(string name)
	{
		string url = STAGE_DOWNOAD_URL + name + "/bundle_stage.unity3d";
		
		Debug.Log(">>>>> download : " + name + " << " + url);
		
		// Version is fixed at 1, so a bundle already cached for this path is reused instead of
		// fetched again.
		WWW w = WWW.LoadFromCacheOrDownload(url, 1);
		yield return w;

		// A repeated download of the same name replaces the stored bundle.
		dict[name] = w.assetBundle;
		
		Debug.Log("---------------> internet success " + name);
		
		handler(name);
	}
	
	public AssetBundle getOtaStageAssetBundle(string stageName)
	{
		if(dict.ContainsKey(stageName))
		{
			return dict[stageName];
		}
		
		return null;
	}
}
