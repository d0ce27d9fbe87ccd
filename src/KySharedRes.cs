/*
 * Keeps the first awakened instance as a static access point and returns editor-assigned assets by
 * matching each object's name to the requested string.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

// 存放图片等资源的容器
public class KySharedRes  : MonoBehaviour
{
	// 资源名字和引用的映射表
	[Serializable]
	public class ResEntry
	{
		public string name;
		public Object res;
	}

	// 编辑器中指定的资源列表
	public Object[] Resources = null;
	protected static KySharedRes sInstance = null;
	
	void Awake()
	{
		if (sInstance == null)
		{
			sInstance = this;
		}
	}

	public Object GetResource(string name)
	{
		foreach (var e in Resources)
		{
			// First match wins, so later duplicates are never reached; no match returns null.
			if (e.name == name)
			{
				return e;
			}
		}
		return null;
	}

	public static KySharedRes Instance
	{
		get
		{
			return sInstance;
		}
	}
}
