/*
 * Caches resources by path in one static dictionary shared by the whole program; GetResource loads
 * through Resources.Load on a miss and stores the result, while AddResource registers an already
 * loaded object.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResCache
{
	private static Dictionary<string, Object> sResDict = new Dictionary<string, Object> ();
	/// <summary>
	/// キャッシュにロードしてあるリソースを登録する。
	/// </summary>
	/// <param name='path'>
	/// リソースのパス。
	/// </param>
	/// <param name='obj'>
	/// リソースを指すポインタ。
	/// </param>
	public static bool AddResource (string path, Object obj)
	{
		// A path already present keeps its first object, and false is returned.
		if (sResDict.ContainsKey (path)) {
			return false;
		}
		sResDict.Add (path, obj);
		return true;

	}
	/// <summary>
	/// キャッシュからリソースを返す。
	/// </summary>
	/// <returns>
	/// リソースのObject。
	/// </returns>
	/// <param name='path'>
	/// リソースのパス。
	/// </param>
	public static Object GetResource (string path)
	{
		Object res = null;
		if (!sResDict.TryGetValue (path, out res)) {
			// A failed load yields null, and that null is cached too, so later calls for the path
			// return null without loading again.
			res = Resources.Load (path);
			sResDict.Add (path, res);
		}
		return res;
	}
	/// <summary>
	/// キャッシュを削除する
	/// </summary>

	public static void ClearCache ()
	{
		sResDict.Clear ();
	}

	/// <summary>
	/// キャッシュ数。
	/// </summary>

	public static int ResCount {
		get {
			return sResDict.Count;
		}
	}
}
